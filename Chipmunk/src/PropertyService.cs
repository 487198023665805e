/*
 * Provides one shared settings store, created lazily with double-checked locking, that saves to a
 * file and loads from it. The file has a PropertyFile root tagged with a version. Contents are
 * loaded only when the version matches exactly. Failures go to GlobalErrorHandler instead of being
 * thrown, and a read failure also ends the process.
 */
using System;
using Chipmunk.Plugins.Interfaces;
using System.IO;
using System.Xml;

namespace Chipmunk
{
	public class PropertyService: PluginProperties
	{
		private const string propertyFileVersion="1.0.0";
		private const string propertyDocElement="PropertyFile";

		static readonly object syncRoot = new object();
		private static PropertyService instance;
		private PropertyService()
			: base()
		{ }
		/// <summary>
		/// The second null check inside the lock stops two threads that both passed the first check
		/// from each creating an instance.
		/// </summary>
		public static PropertyService GetInstance()
		{
			if (instance==null)
			{
				lock (syncRoot)
				{
					if (instance == null)
						instance = new PropertyService();
				}
			}
			return instance;
		}


		public void WriteToFile(string filename)
		{
			XmlDocument document=new XmlDocument();
			try
			{
				// The properties element built by WriteToXml goes under a root that carries the
				// version ReadFromFile checks.
				document.LoadXml("<?xml version=\"1.0\"?><" + propertyDocElement + " Version=\"" + propertyFileVersion + "\" />");
				document.DocumentElement.AppendChild(WriteToXml(document));
				document.Save(filename);
			}
			catch (Exception ex)
			{
				string message = string.Format("There was an error while attempting to write plugin settings to the {0} file.", Path.GetFileName(filename));
				ApplicationException iopex = new ApplicationException(message, ex);
				GlobalErrorHandler.OnChipmunkException(this, new ExceptionEventArgs(iopex));
			}
			finally
			{
				document = null;
			}
		}

		public void ReadFromFile(string filename)
		{
			XmlDocument document=new XmlDocument();
			try
			{
				// A missing file leaves the current properties as they are. So does a missing or
				// different Version, whose contents are ignored.
				if (File.Exists(filename))
				{
					StreamReader reader = new StreamReader(filename);
					document.Load(reader);
					reader.Close();
					string version = "";
					if (document.DocumentElement.Attributes["Version"] != null)
						version = document.DocumentElement.Attributes["Version"].InnerText;

					if (version == propertyFileVersion)
					{
						ReadXmlProperties(document.DocumentElement["Properties"]);
					}
				}
			}
			catch (Exception ex)
			{
				string message = string.Format("There was an error while attempting to read plugin settings from the {0} file.", Path.GetFileName(filename));
				ApplicationException iopex = new ApplicationException(message, ex);
				GlobalErrorHandler.OnChipmunkException(this, new ExceptionEventArgs(iopex));
				// After the error is reported, the process exits with code 0.
				Environment.Exit(0);
			}
			finally
			{
				document = null;
			}
		}
	}
}
