/*
 * Converts an object to an XmlElement owned by a given XmlDocument and back, using an
 * XmlSerializer built on the object's runtime type; the same steps as XmlPersistable, but for any
 * object.
 */
using System.Xml;
using Chipmunk.Plugins.Interfaces;
using System.IO;
using System.Xml.Serialization;

namespace Chipmunk.Plugins
{
	/// <summary>
	/// Provides static methods for Chipmunk Plugin utilities
	/// </summary>
	public sealed class Utilities
	{
		#region Constructor

		/// <summary>
		/// Disable public constructor. This is a static class only.
		/// </summary>
		private Utilities()
		{ 
		
		}

		#endregion Constructor 


		#region Methods

		public static XmlElement WriteToXml(XmlDocument xmlDocument, object o)
		{
			XmlElement xmlElement = null;

			XmlSerializer xmlSerializer = new XmlSerializer(o.GetType());

			XmlDocument tempXmlDocument = new XmlDocument();
			using (MemoryStream memoryStream = new MemoryStream())
			{
				xmlSerializer.Serialize(memoryStream, o);
				// Rewind so Load reads the serialized text from its start.
				memoryStream.Position = 0;
				tempXmlDocument.Load(memoryStream);
			}

			// ImportNode copies the root into the target document without attaching it anywhere.
			xmlElement = xmlDocument.ImportNode(tempXmlDocument.DocumentElement, true) as XmlElement;

			return xmlElement;
		}

		public static IXmlPersistable CreateFromXml(XmlElement xmlElement, object o)
		{
			// o only supplies the type; a result that is not IXmlPersistable becomes null.
			XmlSerializer xmlSerializer = new XmlSerializer(o.GetType());

			XmlNodeReader xmlNodeReader = new XmlNodeReader(xmlElement);

			IXmlPersistable o1 = xmlSerializer.Deserialize(xmlNodeReader) as IXmlPersistable;

			xmlNodeReader.Close();

			return o1;
		}

		#endregion Methods
	}
}
