/*
 * Loads icons and bitmaps embedded as manifest resources in this assembly. Each resource name is
 * the class's namespace plus the given file name, and any failure returns null.
 */
using System.Drawing;
using System.IO;
using System.Reflection;

namespace Chipmunk.Plugins.RedRat3
{
	internal class Resources
	{
		static Resources()
		{
			assembly = typeof(Resources).Assembly;
			nameSpace = typeof(Resources).Namespace;
		}

		internal static Icon GetIcon(string fileName)
		{
			Stream s = null;
			try
			{
				s = assembly.GetManifestResourceStream(nameSpace + "." + fileName);
				return new Icon(s);
			}
			catch
			{
				return null;
			}
			finally
			{
				if (s != null) s.Close();
			}
		}
		internal static Bitmap GetImage(string fileName)
		{
			Stream s = null;
			try
			{
				s = assembly.GetManifestResourceStream(nameSpace + "." + fileName);
				// Copying into a second Bitmap keeps the result usable after the stream is closed
				// in the finally block.
				using (Bitmap b = new Bitmap(s))
					return new Bitmap(b);
			}
			catch
			{
				return null;
			}
			finally
			{
				if (s != null) s.Close();
			}
		}
		#region Data Members
		private static Assembly assembly;
		private static string nameSpace;
		#endregion 
	}
}
