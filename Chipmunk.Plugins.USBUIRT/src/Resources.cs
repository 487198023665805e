using System.Drawing;
using System.IO;
using System.Reflection;

namespace Chipmunk.Plugins.USBUIRT
{
    internal class Resources
    {
        /// <summary>
        /// Returns an icon embedded in the assembly, or null if the given icon could not be created.
        /// </summary>
        /// <param name="fileName">The filename of the icon to be retrieved</param>
        internal static Icon GetIcon(string fileName)
        {
            Stream imageStream = null;
            // The resource name is the fixed namespace prefix plus the file name, so the file name
            // must match the embedded name exactly, including any folder part written with dots.
            string stream = "Chipmunk.Plugins.USBUIRT." + fileName;
            try
            {
                // GetCallingAssembly looks in the assembly of the caller, so a call from another
                // assembly searches that assembly's resources instead of this one.
                imageStream = Assembly.GetCallingAssembly().GetManifestResourceStream(stream);
                return new Icon(imageStream);
            }
            catch
            {
                // A missing resource gives a null stream, and the constructor then throws; any
                // failure is turned into a null return.
                return null;
            }
            finally
            {
                if (imageStream != null)
                    imageStream.Close();
            }
        }

        /// <summary>
        /// Returns an image embedded in the assembly, or null if the given image could not be created.
        /// </summary>
        /// <param name="fileName">The filename of the image to be created.</param>
        internal static Bitmap GetImage(string fileName)
        {
            Stream imageStream = null;
            string stream = "Chipmunk.Plugins.USBUIRT."+ fileName;
            try
            {
                imageStream = Assembly.GetCallingAssembly().GetManifestResourceStream(stream);
                // The stream is closed in the finally block once the bitmap is returned.
                using (Bitmap streamBitmap = new Bitmap(imageStream))
                    return new Bitmap(streamBitmap);
            }
            catch
            {
                return null;
            }
            finally
            {
                if(imageStream != null)
                    imageStream.Close();
            }
        }
    }
}
