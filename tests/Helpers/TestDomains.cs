using System;
using System.IO;
using System.Reflection;
using Chipmunk.Plugins.Framework;

namespace Chipmunk.Tests.Helpers
{
	/// <summary>
	/// Under Mono a new application domain takes the process's base folder, which for the test
	/// host is not the folder that holds the contract; Chipmunk.exe's own base folder does hold it.
	/// This gives the plugin manager's scanning domain the tests' folder, as Chipmunk.exe's has.
	/// </summary>
	public static class TestDomains
	{
		public static void UseTestFolderForTempDomain()
		{
			AppDomainSetup setup = new AppDomainSetup();
			setup.ApplicationBase = Path.GetDirectoryName(typeof(PluginManager).Assembly.Location);
			AppDomain domain = AppDomain.CreateDomain("TempDom" + Guid.NewGuid().ToString(), null, setup);
			typeof(PluginManager).GetProperty("TempDomain", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, domain, null);
		}
	}
}
