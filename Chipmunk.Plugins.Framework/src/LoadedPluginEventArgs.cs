namespace Chipmunk.Plugins.Framework
{
    #region Using Directives
    using System;

    #endregion


    #region LoadedPluginEventArgs

    /// <summary>
    /// Provides a wrapper for the plugin being loaded.
    /// </summary>
    [Serializable]
    public class LoadedPluginEventArgs : EventArgs, ILoadedPluginEventArgs
    {
        #region Constructors

        /// <summary>
        /// Initialises a new instance of the <see cref="LoadedPluginEventArgs"/> class.
        /// </summary>
        /// <param name="plugin">The plugin being loaded.</param>
        internal LoadedPluginEventArgs(ILoadedPlugin plugin)
        {
            // Kept as the interface so handlers see the same read-only view whichever loader
            // raised the event.
            this.plugin = plugin;
        }

        #endregion


        #region Fields

        private ILoadedPlugin plugin;

        #endregion


        #region Properties

        /// <summary>
        /// Gets the loaded plugin.
        /// </summary>
        /// <value>The loaded plugin.</value>
        public ILoadedPlugin LoadedPlugin
        {
            // Never null when raised by the loaders, because each builds the wrapper immediately
            // before raising the event.
            get
            {
                return this.plugin;
            }
        }

        #endregion

    }

    #endregion
}
