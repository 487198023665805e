/*
 * Base class giving derived types XML round-tripping through an XmlSerializer built on the
 * instance's runtime type. WriteToXml serializes this object into a scratch document and imports
 * its root into the caller's document; CreateFromXml reads a new instance from an element and
 * leaves this one unchanged.
 */
using System;
using System.Xml;
using Chipmunk.Plugins.Interfaces;
using System.IO;
using System.Xml.Serialization;

namespace Chipmunk.Plugins
{
	/// <summary>
	/// Allows an object to be persisted to, and loaded from, xml
	/// </summary>
	[Serializable]
	public abstract class XmlPersistable : IXmlPersistable
	{
		public IXmlPersistable CreateFromXml(XmlElement xmlElement)
		{
			XmlSerializer xmlSerializer = new XmlSerializer(this.GetType());

			XmlNodeReader xmlNodeReader = new XmlNodeReader(xmlElement);

			// Returns null when the deserialized object is not an IXmlPersistable.
			IXmlPersistable o = xmlSerializer.Deserialize(xmlNodeReader) as IXmlPersistable;

			xmlNodeReader.Close();

			return o;
		}


		public XmlElement WriteToXml(XmlDocument xmlDocument)
		{
			XmlElement xmlElement = null;
				
			XmlSerializer xmlSerializer = new XmlSerializer(this.GetType());

			XmlDocument tempXmlDocument = new XmlDocument();

			using (MemoryStream memoryStream = new MemoryStream())
			{
				xmlSerializer.Serialize(memoryStream, this);
				memoryStream.Position = 0;
				tempXmlDocument.Load(memoryStream);
			}

			xmlElement = xmlDocument.ImportNode(tempXmlDocument.DocumentElement, true) as XmlElement;

			return xmlElement;
		}
	}
}
