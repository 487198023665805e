using System.Drawing;
using System.IO;
using System.Reflection;

namespace Chipmunk.Plugins.X10.CM17A
{
	/// <summary>
	/// Loads art embedded in this namespace.
	/// </summary>
	internal class Resources
	{
		internal static Icon GetIcon(string fileName)
		{
			Stream s = null;
			try
			{
				s = typeof(Resources).Assembly.GetManifestResourceStream(typeof(Resources).Namespace + "." + fileName);
				return new Icon(s);
			}
			catch
			{
				// A missing resource gives no icon.
				return null;
			}
			finally
			{
				if (s != null) s.Close();
			}
		}
	}
}
