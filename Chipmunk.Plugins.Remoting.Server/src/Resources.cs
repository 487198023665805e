/*
 * Loads an icon or bitmap embedded in the calling assembly, building the resource name from the
 * plugin namespace and file name; any failure yields null.
 */
using System.Drawing;
using System.IO;
using System.Reflection;

namespace Chipmunk.Plugins.Remoting.Server
{
	internal class Resources
	{
		/// <summary>
		/// Loads an icon embedded in the calling assembly.
		/// </summary>
		internal static Icon GetIcon(string fileName)
		{
			Stream stream = null;
			// For example, "app.ico" becomes "Chipmunk.Plugins.Remoting.Server.app.ico".
			string resourceName = "Chipmunk.Plugins.Remoting.Server." + fileName;

			try
			{
				stream = Assembly.GetCallingAssembly().GetManifestResourceStream(resourceName);
				return new Icon(stream);
			}
			catch
			{
				return null;
			}
			finally
			{
				if (stream != null)
					stream.Close();
			}
		}

		/// <summary>
		/// Loads an image embedded in the calling assembly.
		/// </summary>
		internal static Bitmap GetImage(string fileName)
		{
			Stream stream = null;
			string resourceName = "Chipmunk.Plugins.Remoting.Server." + fileName;

			try
			{
				stream = Assembly.GetCallingAssembly().GetManifestResourceStream(resourceName);
				// The bitmap is copied so the returned image does not depend on the stream closed
				// in the finally block.
				using (Bitmap source = new Bitmap(stream))
					return new Bitmap(source);
			}
			catch
			{
				return null;
			}
			finally
			{
				if (stream != null)
					stream.Close();
			}
		}
	}
}
