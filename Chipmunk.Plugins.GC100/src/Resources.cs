/*
 * Loads icons embedded in this assembly, finding each by its name prefixed with this class's
 * namespace and a dot.
 */
using System.Drawing;
using System.IO;
using System.Reflection;

using Microsoft.Win32;

namespace Chipmunk.Plugins.GC100
{
   // Resource manager for loading assets from the current namespace
   internal class Resources
   {
      static Assembly assembly;
      static string nameSpace;

      static Resources()
      {
         assembly = typeof(Resources).Assembly;
         nameSpace = typeof(Resources).Namespace;
      }

      /// <summary>
      /// Any exception, such as a missing resource or data that is not a valid icon, yields null
      /// instead; the stream is closed in finally on both paths.
      /// </summary>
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
            if(s != null)
            {
               s.Close();
            }
         }
      }
   }
}
