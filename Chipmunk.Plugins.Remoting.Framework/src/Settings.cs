using System.IO;
using System.Xml.Serialization;

namespace Chipmunk.Plugins.Remoting.Framework
{
	/// <summary>
	/// Saves and reads settings objects as XML files.
	/// </summary>
	public class Settings
	{
		/// <summary>
		/// Saves the settings.
		/// </summary>
		/// <param name="filePath">File path.</param>
		/// <param name="settings">Settings.</param>
		public static void SaveSettings(string filePath, object settings)
		{
			// A null settings object writes nothing and leaves any existing file untouched.
			if (settings != null)
			{
				// Creates the missing parent folder first so the FileStream below can open the
				// path.
				if (!Directory.Exists(Path.GetDirectoryName(filePath)))
				{
					Directory.CreateDirectory(Path.GetDirectoryName(filePath));
				}

				XmlSerializer serial = new XmlSerializer(settings.GetType());
				// FileMode.Create truncates an existing file, so old content is fully replaced.
				using (FileStream stream = new FileStream(filePath, FileMode.Create))
				{
					serial.Serialize(stream, settings);
				}
			}
		}
		
	
		/// <summary>
		///  Gets the Saved settings if exists otherwise otherwise supply default
		/// </summary>
		/// <param name="filePath">File path.</param>
		/// <param name="defaultSettings">Default settings.</param>
		/// <returns></returns>
		public static object ReadSettings(string filePath, object defaultSettings)
		{
			if (File.Exists(filePath))
			{
				// The defaults fix the type to deserialize, so they must be non-null whenever the
				// file exists.
				XmlSerializer serial = new XmlSerializer(defaultSettings.GetType());

				using (StreamReader stream = new StreamReader(filePath))
				{
					return serial.Deserialize(stream);
				}
			}
			else
			{
				return defaultSettings;
			}
		}
	}
}
