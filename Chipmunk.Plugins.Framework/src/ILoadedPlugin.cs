namespace Chipmunk.Plugins.Framework
{
    #region Using Directives

    using System;

    #endregion


    #region ILoadedPlugin

    /// <summary>
    ///	Interface that represents the information about a loaded plugin.
    /// </summary>

    public interface ILoadedPlugin
    {
        /// <summary>
        /// May be a proxy to an object in another application domain.
        /// </summary>
        object Plugin { get; }

        /// <summary>
        /// Holds the interface the plugin was matched against, as the loaders set it.
        /// </summary>
        Type PluginType { get; }

        bool ExternalAppDomain { get; }

        DateTime LastLoaded { get; }
    }

    #endregion
}
