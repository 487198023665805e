using System.Xml.Serialization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Reflection;

namespace Chipmunk.Plugins
{
	/// <summary>
	/// Provides static methods to read/write isolated storage settings
	/// </summary>
	public static class IsolatedStorage
	{
		private static IsolatedStorageFile isoStore;
		

		static IsolatedStorage()
		{
			// The store is per user and per assembly of this library, so every plugin using it
			// shares one store, with files kept apart by name.
			isoStore = IsolatedStorageFile.GetUserStoreForAssembly();
		}


		/// <summary>
		/// Returns previously saved settings from isolated storage, or the provided default settings if settings are not found
		/// </summary>
		/// <param name="defaultSettings">The settings object to attempt to read from isolated storage. This object will also be returned if settings cannot be read from isolated storage</param>
		/// <returns>An object containing the previously saved settings read from isolated storage, or the provided default settings object if settings are not found</returns>
		public static object ReadSettings(object defaultSettings)
		{
			if (isoStore != null && defaultSettings != null)
			{
				// The file name comes from the calling assembly, so each plugin gets its own file,
				// for example MyPlugin.dll gives MyPlugin.xml.
				string filename = Path.GetFileNameWithoutExtension(Assembly.GetCallingAssembly().Location) + ".xml";
                // GetFileNames takes a search pattern, so the exact-name check below is still
                // needed.
                string[] fileNames = isoStore.GetFileNames(filename);

				foreach (string fileName in fileNames)
				{
					if (fileName == filename)
					{
						using (IsolatedStorageFileStream isoStream = new IsolatedStorageFileStream(filename, FileMode.Open, isoStore))
						{
							XmlSerializer xmlSerializer = new XmlSerializer(defaultSettings.GetType());

							// Throws on bad or mismatched XML instead of falling back to the
							// defaults.
							return xmlSerializer.Deserialize(isoStream);
						}
					}
				}
			}

			// Also returned when defaultSettings is null, giving null.
			return defaultSettings;
		}

		/// <summary>
		/// Saves the provided settings to isolated storage
		/// </summary>
		/// <param name="settings">The settings object to be saved to isolated storage</param>
		public static void SaveSettings(object settings)
		{
			if (isoStore != null)
			{
				string filename = Path.GetFileNameWithoutExtension(Assembly.GetCallingAssembly().Location) + ".xml";

				// FileMode.Create replaces any earlier file for that assembly.
				using (IsolatedStorageFileStream isoStream = new IsolatedStorageFileStream(filename, FileMode.Create, isoStore))
				{
					// Null settings throw here.
					XmlSerializer xmlSerializer = new XmlSerializer(settings.GetType());

					xmlSerializer.Serialize(isoStream, settings);
				}
			}
		}
	}
}
