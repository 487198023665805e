extern alias chipmunk;
using System;
using System.IO;
using Chipmunk.Plugins.Interfaces;
using Xunit;

namespace Chipmunk.Tests.Services
{
	using chipmunk::Chipmunk;

	[Collection("Chipmunk program")]
	public class PluginSettingsTests
	{
		/// <summary>
		/// A plugin's settings go to Chipmunk.Plugins.Properties.config through PropertyManager and
		/// come back on the next start; a session that leaves them untouched (the plugin was not
		/// loaded) writes them again unchanged.
		/// </summary>
		[Fact]
		public void PluginSettingsSurviveSessionsThatDoNotReadThem()
		{
			string file = Path.Combine(Path.GetTempPath(), "h1b-properties-" + Guid.NewGuid() + ".config");
			PropertyService service = PropertyService.GetInstance();
			PropertyManager manager = PropertyManager.GetInstance();
			IPlugin plugin = new Chipmunk.Plugins.TCPClient.Program();
			try
			{
				service.Clear();
				manager.LoadProperties();
				manager.GetPluginProperties(plugin).SetProperty("Host", "127.0.0.1");
				manager.GetPluginProperties(plugin).SetProperty("Port", 8123);
				service.WriteToFile(file);

				// a session in which the plugin is not loaded
				service.Clear();
				service.ReadFromFile(file);
				manager.LoadProperties();
				service.WriteToFile(file);

				service.Clear();
				service.ReadFromFile(file);
				manager.LoadProperties();
				IProperties settings = manager.GetPluginProperties(plugin);
				Assert.Equal(8123, settings.GetProperty("Port", 0));
				Assert.Equal("127.0.0.1", settings.GetProperty("Host", string.Empty));
				Assert.DoesNotContain("System.Xml.XmlElement", File.ReadAllText(file));
			}
			finally
			{
				service.Clear();
				manager.LoadProperties();
				File.Delete(file);
			}
		}

		/// <summary>
		/// A second plugin with a DeviceID already registered is left out instead of stopping the
		/// plugins after it from loading.
		/// </summary>
		[Fact]
		public void SecondPluginWithTheSameDeviceIdIsLeftOut()
		{
			PropertyManager manager = PropertyManager.GetInstance();
			IPlugin first = new Chipmunk.Plugins.TCPClient.Program();
			try
			{
				manager.RegisterPlugin(first);
				manager.RegisterPlugin(new Chipmunk.Plugins.TCPClient.Program());
				Assert.Same(first, Assert.Single(manager.GetSectionPlugins(first.Section)));
			}
			finally
			{
				manager.Clear();
			}
		}
	}
}
