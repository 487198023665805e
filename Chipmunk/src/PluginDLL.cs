/*
 * Holds one plugin library's path, an installed flag and a plugin type as plain settable state.
 * Nothing is validated or cached: the display name is recomputed from the path on each read, so
 * setting FullPath also changes Name and ToString.
 */
using Chipmunk.Common;
using System.IO;

namespace Chipmunk
{
    internal class PluginDLL
    {
        private string path;
        private bool installed;
        private PluginType pluginType;

        internal PluginDLL(string path, bool installed, PluginType pluginType)
        {
            this.path = path;
            this.installed = installed;
            this.pluginType = pluginType;
        }

        internal string Name
        {
            get
            {
                // Path.GetFileName keeps only what follows the last directory separator, so
                // plugins\Sample.dll gives Sample.dll.
                return Path.GetFileName(this.path);
            }
        }

        internal string FullPath
        {
            get
            {
                return this.path;
            }
            set
            {
                this.path = value;
            }
        }

        internal bool Installed
        {
            get
            {
                return this.installed;
            }
            set
            {
                this.installed = value;
            }
        }

        internal PluginType PluginType
        {
            get { return this.pluginType; }
            set { this.pluginType = value; }
        }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
