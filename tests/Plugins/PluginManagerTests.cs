using System;
using System.Collections.Generic;
using System.IO;
using Chipmunk.Plugins.Framework;
using Chipmunk.Plugins.Interfaces;
using Chipmunk.Tests.Helpers;
using Xunit;

namespace Chipmunk.Tests.Plugins
{
	public class PluginManagerTests
	{
		/// <summary>
		/// A folder holding only the TCP client plugin, as the plugin folder would.
		/// </summary>
		private static string PluginFolder()
		{
			string folder = Path.Combine(Path.GetTempPath(), "chipmunk-plugins-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			string plugin = typeof(Chipmunk.Plugins.TCPClient.Program).Assembly.Location;
			File.Copy(plugin, Path.Combine(folder, Path.GetFileName(plugin)));
			return folder;
		}

		[Fact]
		public void LoadFromFolderFindsTheTcpClientPlugin()
		{
			string folder = PluginFolder();
			TestDomains.UseTestFolderForTempDomain();
			List<string> loaded = new List<string>();
			LoadedPluginEventHandler handler = (sender, e) => loaded.Add(((IPlugin)e.LoadedPlugin.Plugin).Name);
			PluginManager.PluginLoaded += handler;
			try
			{
				PluginManager.LoadFromFolder(folder, "*.dll", typeof(IChipmunkPlugin), false, false, false);

				Assert.Contains("TCP Client", loaded);
				IPlugin plugin = null;
				foreach (LoadedPlugin p in PluginManager.LoadedPlugins)
				{
					plugin = (IPlugin)p.Plugin;
				}
				Assert.Equal(18, plugin.DeviceID);
			}
			finally
			{
				PluginManager.PluginLoaded -= handler;
				PluginManager.UnloadAll();
			}
		}
	}
}
