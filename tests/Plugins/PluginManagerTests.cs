/*
 * Loads real plugin assemblies through the static PluginManager from a temporary folder holding a
 * single copied plugin DLL, after pointing the manager's scanning domain at the test folder. One
 * test checks that the TCP Client plugin is found and announced. The other loads the TCP Server,
 * starts it on a free loopback port and checks that UnloadAll releases that port. Both unload in
 * finally, because the manager's loaded plugins and its event are shared across tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Chipmunk.Plugins.Framework;
using Chipmunk.Plugins.Interfaces;
using Chipmunk.Tests.Helpers;
using Xunit;

namespace Chipmunk.Tests.Plugins
{
	public class PluginManagerTests
	{
		/// <summary>
		/// A folder holding only the given plugin, as the plugin folder would.
		/// </summary>
		private static string PluginFolder(Type pluginType)
		{
			// A new GUID gives each call a folder of its own; the folder is left in place
			// afterwards.
			string folder = Path.Combine(Path.GetTempPath(), "chipmunk-plugins-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			string plugin = pluginType.Assembly.Location;
			File.Copy(plugin, Path.Combine(folder, Path.GetFileName(plugin)));
			return folder;
		}

		[Fact]
		public void LoadFromFolderFindsTheTcpClientPlugin()
		{
			string folder = PluginFolder(typeof(Chipmunk.Plugins.TCPClient.Program));
			// Must run before LoadFromFolder, so that the scan's domain can resolve the contract
			// assembly from the tests' folder.
			TestDomains.UseTestFolderForTempDomain();
			List<string> loaded = new List<string>();
			LoadedPluginEventHandler handler = (sender, e) => loaded.Add(((IPlugin)e.LoadedPlugin.Plugin).Name);
			PluginManager.PluginLoaded += handler;
			try
			{
				PluginManager.LoadFromFolder(folder, "*.dll", typeof(IChipmunkPlugin), false, false, false);

				Assert.Contains("TCP Client", loaded);
				IPlugin plugin = null;
				// The loop keeps the last loaded plugin; with only one DLL in the folder, that is
				// the TCP client.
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

		[Fact]
		public void UnloadAllDisposesTheTcpServerPluginAndFreesItsPort()
		{
			string folder = PluginFolder(typeof(Chipmunk.Plugins.TCPServer.Program));
			TestDomains.UseTestFolderForTempDomain();
			// Binding to port 0 lets the system choose a free port, and stopping right away leaves
			// it free for the plugin to bind.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			TestPluginHost host = new TestPluginHost();
			try
			{
				PluginManager.LoadFromFolder(folder, "*.dll", typeof(IChipmunkPlugin), false, false, false);
				foreach (LoadedPlugin p in PluginManager.LoadedPlugins)
				{
					TestProperties settings = new TestProperties();
					settings.SetProperty("IPAddress", "127.0.0.1");
					settings.SetProperty("Port", port);
					settings.SetProperty("Running", true);
					((IPlugin)p.Plugin).PluginHost = host;
					((IPlugin)p.Plugin).LoadSettings(settings);
				}
				// The started event shows the server is listening, so the port is in use before
				// UnloadAll runs.
				Assert.NotNull(host.WaitForEvent("OnTCPServerStarted"));
			}
			finally
			{
				PluginManager.UnloadAll();
			}
			// As at File > Exit: the listener was stopped, so the port can be bound again.
			TcpListener again = new TcpListener(IPAddress.Loopback, port);
			again.Start();
			again.Stop();
		}
	}
}
