/*
 * Does the reflection work inside whichever application domain it is created in. PluginAppDomain
 * creates one in a private plugin domain and calls LoadAssembly on it, so plugins are created and
 * later disposed in that domain. PluginDefaultDomain creates one in PluginManager.TempDomain only
 * to call GetMatchingTypes and then Unload. The assembly and instances it holds stay in its own
 * domain. Callers elsewhere reach them only through property reads, return values and events.
 */
namespace Chipmunk.Plugins.Framework
{
    #region Using Directives

    using System;
    using System.Collections;
    using System.IO;
    using System.Reflection;
    using System.Security.Policy;

    #endregion


    #region RemoteLoader

    /// <summary>
    /// As a MarshalByRefObject, a loader created in another domain is reached through a proxy, so
    /// its methods execute in that domain.
    /// </summary>
    internal class RemoteLoader : MarshalByRefObject, IPluginAssembly, IDisposable
    {
        #region Constructors

        public RemoteLoader()
        {
            this.assemblyFile = "";
            this.plugins = new PluginCollection();
            this.domain = AppDomain.CurrentDomain;
        }

        #endregion


        #region Fields

        private string assemblyFile;
        private PluginCollection plugins;
        private Assembly assembly;
        private AppDomain domain;

        private bool useShadowCopy;
        private string friendlyName;

        #endregion


        #region Events

        #region Implemented from IPluginAssembly

        public event FileSystemEventHandler AssemblyFileChanged;
        public event LoadedPluginEventHandler PluginLoaded;

        #endregion

        #endregion


        #region Properties

        #region Normal

        public AppDomain Domain
        {
            get
            {
                return domain;
            }
            set
            {
                // Disposes and clears any plugins made in the previous domain before switching.
                // PluginAppDomain sets this right after creating the loader, while the list is
                // still empty.
                Unload();
                domain = value;
            }
        }

        #endregion


        #region Implemented from IPluginAssembly

        public string FriendlyName
        {
            get
            {
                return friendlyName;
            }
            set
            {
                friendlyName = value;
            }
        }

        public bool ShadowCopy
        {
            get
            {
                return useShadowCopy;
            }
            set
            {
                useShadowCopy = value;
            }
        }
        
        public string AssemblyFile
        {
            get
            {
                return assemblyFile;
            }
        }

        public string AssemblyLocation
        {
            get
            {
                if (assembly == null)
                {
                    return "";
                }

                return assembly.Location;
            }
        }

        public PluginCollection Plugins
        {
            get
            {
                return plugins;
            }
        }

        #endregion

        #endregion


        #region Methods

        #region Normal

        public void LoadAssembly(string assemblyFile, Type pluginInterfaceType)
        {
            this.assemblyFile = assemblyFile;
            // LoadFrom by path loads the plugin assembly into this loader's domain, where its
            // exported types are then enumerated.
            this.assembly = Assembly.LoadFrom(assemblyFile);

            object plugin;

            foreach (Type type in assembly.GetExportedTypes())
            {
                // Only classes are taken; interfaces that extend the plugin interface are skipped.
                // Abstract classes are skipped as well.
                if (type.IsClass && !type.IsAbstract && pluginInterfaceType.IsAssignableFrom(type))
                {
                    // Each instance is created from the file path and the namespace-qualified type
                    // name in the configured domain. Nothing here is caught, so a failure ends the
                    // loop and reaches the caller, and plugins added before it stay in the list.
                    plugin = domain.CreateInstanceFromAndUnwrap(AssemblyFile, type.ToString());
                    // The plugin is marked as external, and PluginType holds the requested
                    // interface rather than the concrete class.
                    LoadedPlugin loadedPlugin = new LoadedPlugin(plugin, pluginInterfaceType, true);
                    plugins.Add(loadedPlugin);

                    if (PluginLoaded != null)
                    {
                        PluginLoaded(this, new LoadedPluginEventArgs(loadedPlugin));
                    }
                }
            }
        }

        #region Implemented from IPluginAssembly

        public void Unload()
        {
            // Static fields are per application domain, so this changes the PluginManager list of
            // the domain the loader lives in.
            PluginManager.RemoveAssemblyFromList(this);

            if (plugins != null)
            {
                // Each plugin that is IDisposable is disposed before the list empties; the
                // assembly itself stays loaded until its domain is unloaded.
                foreach (LoadedPlugin loadedPlugin in plugins)
                {
                    IDisposable disposable = loadedPlugin.Plugin as IDisposable;
                    if (disposable != null)
                        disposable.Dispose();
                }
                assembly = null;
                plugins.Clear();
                // Resetting the path marks the loader as empty; PluginDefaultDomain.Unload, by
                // contrast, keeps its path.
                assemblyFile = "";
                GC.Collect();
            }
        }
        #endregion

        #endregion


        #region Internal

        /// <summary>
        /// Returns names rather than Type objects, so the caller can create instances by name in
        /// its own domain. For example, an exported class Plugins.Echo that implements the
        /// interface yields the string "Plugins.Echo". Abstract classes are not filtered out here,
        /// unlike in LoadAssembly.
        /// </summary>
        internal string[] GetMatchingTypes(string assemblyFile, Type pluginInterfaceType)
        {
            ArrayList tempList = new ArrayList();

            Assembly assembly = Assembly.LoadFrom(assemblyFile);

            foreach (Type type in assembly.GetExportedTypes())
            {
                if (type.IsClass && pluginInterfaceType.IsAssignableFrom(type))
                {
                    tempList.Add(type.ToString());
                }
            }

            // ToArray with typeof(string) builds a typed string array, which is empty rather than
            // null when nothing matches.
            return (string[])tempList.ToArray(typeof(string));
        }

        #endregion

        #endregion


        #region IDisposable Members

        public void Dispose()
        {
            Unload();
        }

        #endregion


        #region Event Handling

        private void watcher_FileChanged(object sender, FileSystemEventArgs e)
        {
            if (AssemblyFileChanged != null)
            {
                AssemblyFileChanged(this, e);
            }
        }

        #endregion


        public override object InitializeLifetimeService()
        {
            // Returning null designates an infinite non-expiring lease.
            // We must therefore ensure that RemoteLoader objects are
            // unloaded when no longer needed to avoid
            // memory leaks.
            return null;
        }
    }

    #endregion
}
