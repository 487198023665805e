/*
 * Loads an icon embedded in this assembly as a manifest resource and returns null instead of
 * throwing when it cannot be loaded.
 */
namespace Chipmunk.Plugins.Scheduler
{
	using System;
	using System.IO;
	using System.Drawing;
	using System.Reflection;

	internal class Resources
	{
		private static Assembly assembly;
		private static String nameSpace;

		static Resources()
		{
			assembly = typeof(Resources).Assembly;
			nameSpace = typeof(Resources).Namespace;
		}

	    internal static Icon GetIcon(string fileName)
		{
			Stream stream = null;
			try
			{
			    // For a fileName of "clock.ico", the name looked up is
			    // "Chipmunk.Plugins.Scheduler.clock.ico".
			    stream = assembly.GetManifestResourceStream(nameSpace + "." + fileName);
				return new Icon(stream);
			}
			catch
			{
				// Any exception while reading or building the icon yields null.
				return null;
			}
			finally
			{
				if (stream != null)
				{
					stream.Close();
				}
			}
		}
	}
}
