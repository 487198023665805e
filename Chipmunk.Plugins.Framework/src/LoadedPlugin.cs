namespace Chipmunk.Plugins.Framework
{
    #region Using Directives

    using System;

    #endregion


    #region LoadedPlugin

    /// <summary>
    ///	Represents the loaded plugin.
    /// </summary>

    [Serializable]
    public class LoadedPlugin : ILoadedPlugin
    {
        #region Constructors

        /// <summary>
        /// Initialises a new instance of the <see cref="LoadedPlugin"/> class.
        /// </summary>
        /// <param name="plugin">The initialized plugin.</param>
        /// <param name="pluginType">The type of plugin.</param>
        /// <param name="externalAppDomain"><b>True</b> if the appdomain is external otherwise <b>false</b>.</param>
        internal LoadedPlugin(object plugin, Type pluginType, bool externalAppDomain)
        {
            // Stores the instance as handed over; when it was created in another application
            // domain this is a remoting proxy, not a local object.
            this.plugin = plugin;
            this.pluginType = pluginType;
            this.externalAppDomain = externalAppDomain;
            // Local clock time at construction, so it records when this wrapper was built rather
            // than when the assembly file was read.
            this.lastLoaded = DateTime.Now;
        }

        #endregion


        #region Fields

        private object plugin;
        private Type pluginType;
        private bool externalAppDomain;
        private DateTime lastLoaded;

        #endregion


        #region Properties

        /// <summary>
        /// Gets the plugin.
        /// </summary>
        /// <value>The plugin.</value>
        public object Plugin
        {
            // Typed as object because the instance may live in another application domain; callers
            // cast it to the plugin interface themselves.
            get
            {
                return this.plugin;
            }
            internal set
            {
                this.plugin = value;
            }
        }

        /// <summary>
        /// Gets the type of the plugin.
        /// </summary>
        /// <value>The type of the plugin.</value>
        public Type PluginType
        {
            // Both loaders pass the requested plugin interface here, not the concrete class, so
            // this holds the interface type the plugin was matched against.
            get
            {
                return this.pluginType;
            }
            internal set
            {
                this.pluginType = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the plugin is loaded in an external app domain.
        /// </summary>
        /// <value><b>true</b> if in an external domain; otherwise, <b>false</b>.</value>
        public bool ExternalAppDomain
        {
            get
            {
                return this.externalAppDomain;
            }
            internal set
            {
                this.externalAppDomain = value;
            }
        }

        /// <summary>
        /// Gets the date the plugin was last loaded.
        /// </summary>
        /// <value>The last date loaded.</value>
        public DateTime LastLoaded
        {
            // Setters stay internal so only the loaders can refresh these values after
            // construction.
            get
            {
                return this.lastLoaded;
            }
            internal set
            {
                this.lastLoaded = value;
            }
        }

        #endregion
    }

    #endregion
}
