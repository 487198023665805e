namespace Chipmunk.Plugins.Framework
{
    /// <summary>
    /// Exposes only the loaded plugin, so handlers cannot swap it out.
    /// </summary>
    public interface ILoadedPluginEventArgs
    {
        /// <summary>
        /// Gets the loaded plugin.
        /// </summary>
        /// <value>The loaded plugin.</value>
        ILoadedPlugin LoadedPlugin { get; }
    }
}
