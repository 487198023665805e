using System;
using System.Collections.ObjectModel;

namespace Chipmunk.Plugins.Framework
{
    /// <summary>
    /// The plugins of one or more assemblies. It crosses application domains by value.
    /// </summary>
    [Serializable]
    public class PluginCollection : Collection<LoadedPlugin>
    {
        /// <summary>
        /// Adds every plugin of this collection to another.
        /// </summary>
        /// <param name="plugins">The collection to add to.</param>
        public void CopyTo(PluginCollection plugins)
        {
            foreach (LoadedPlugin plugin in this)
            {
                plugins.Add(plugin);
            }
        }
    }
}
