namespace Chipmunk.Plugins.Framework
{
    #region Using Directives

    using System;
    using System.IO;

    #endregion


    #region IPluginAssembly

    /// <summary>
    ///	Represents a handle to manipulate plugin assemblies just like an Assembly instance.
    /// </summary>
    public interface IPluginAssembly : IDisposable
    {
        #region Events

        /// <summary>
        /// Raised when the assembly file changes on disk, in whichever domain observes it.
        /// </summary>
        event FileSystemEventHandler AssemblyFileChanged;
        /// <summary>
        /// Raised once for each plugin instance as it is created during LoadAssembly.
        /// </summary>
        event LoadedPluginEventHandler PluginLoaded;

        #endregion


        #region Properties

        /// <summary>
        /// Gets or sets the friendly name.
        /// </summary>
        /// <value>The friendly name of the assembly.</value>
        string FriendlyName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether shadow copy is enabled.
        /// </summary>
        /// <value><b>True</b> if shadow copy is enabled, otherwise <b>False</b>.</value>
        bool ShadowCopy { get; set; }

        /// <summary>
        /// Gets the assembly file.
        /// </summary>
        /// <value>The assembly file path.</value>
        string AssemblyFile { get; }

        /// <summary>
        /// Gets the assembly location.
        /// </summary>
        /// <value>The assembly location.</value>
        string AssemblyLocation { get; }

        /// <summary>
        /// Gets the plugins.
        /// </summary>
        /// <value>The plugins.</value>
        PluginCollection Plugins { get; }

        #endregion


        #region Methods

        /// <summary>
        /// Unloads a possibly loaded assembly.
        /// </summary>
        void Unload();

        /// <summary>
        /// Loads an assembly from a file, binding all objects that are assignable from the specified plugin interface.
        /// </summary>
        /// <param name="assemblyPath">The assembly file path.</param>
        /// <param name="pluginInterfaceType">The plugin interface to load.</param>
        /// <exception cref="System.ArgumentNullException">Thrown when the plugin interface passed in is <see langword="null"/>.</exception>
        void LoadAssembly(string assemblyPath, Type pluginInterfaceType);

        #endregion
    }

    #endregion
}
