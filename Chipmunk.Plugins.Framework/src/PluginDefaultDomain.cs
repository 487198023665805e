/*
 * Creates plugin instances in the calling application domain, after the assembly has first been
 * inspected in a separate domain. The public LoadAssembly records the path and drops earlier
 * plugins. It then asks a RemoteLoader created in PluginManager.TempDomain for the names of
 * matching classes. The private overload loads the assembly here and creates one instance per
 * name, adding each to the collection and raising PluginLoaded. Because the assembly lives in the
 * host domain, Unload can dispose the plugins and clear the list but cannot remove the assembly
 * from memory.
 */
namespace Chipmunk.Plugins.Framework
{
    #region Using Directives

    using System;
    using System.IO;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Security.Policy;

    #endregion


    #region PluginDefaultDomain

    [Serializable]
    internal class PluginDefaultDomain : IPluginAssembly, IDisposable
    {
        #region Constructors

        /// <summary>
        /// Initialises a new instance of the <see cref="PluginDefaultDomain"/> class.
        /// </summary>
        public PluginDefaultDomain()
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

        public AppDomain Domain
        {
            get
            {
                return domain;
            }
            set
            {
                // Plugins created in the old domain are disposed and dropped before the domain is
                // replaced.
                this.Unload();
                domain = value;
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

        #endregion

        #endregion


        #region Methods

        public virtual void LoadAssembly(string assemblyFile, Type pluginInterfaceType)
        {
            // The path is stored before Unload, which leaves assemblyFile untouched, so the
            // private overload can read it back through AssemblyFile.
            this.assemblyFile = assemblyFile;
            this.Unload();

            if (this.ShadowCopy)
            {
                // This turns on shadow copying for the whole current domain, not only for this
                // plugin assembly.
                domain.SetShadowCopyFiles();
            }

            string path = System.Reflection.Assembly.GetExecutingAssembly().Location;
            string assemblyName = typeof(RemoteLoader).ToString();

            // Type discovery runs in the temporary domain. PluginManager unloads that domain after
            // LoadFromFile or LoadFromFolder finishes, not here.
            RemoteLoader ld = PluginManager.TempDomain.CreateInstanceFromAndUnwrap(path, assemblyName) as RemoteLoader;
            string[] types = ld.GetMatchingTypes(assemblyFile, pluginInterfaceType);
            // This clears only the loader's own state; the temporary domain stays alive for
            // further loads.
            ld.Unload();
            this.LoadAssembly(types, pluginInterfaceType);
        }

        private void LoadAssembly(string[] types, Type pluginInterfaceType)
        {
            // With no matching names nothing is loaded, assembly stays null and AssemblyLocation
            // reports an empty string. LoadFromFolder unloads such wrappers because their Plugins
            // count is zero.
            if (types.Length > 0)
            {
                this.assembly = Assembly.LoadFrom(this.AssemblyFile);

                object plugin;
                foreach (string type in types)
                {
                    // Any exception while creating one instance is swallowed, so that type is left
                    // out and the loop goes on with the rest. An abstract class, which
                    // GetMatchingTypes does not filter out, is skipped this way.
                    try
                    {
                        plugin = domain.CreateInstanceFromAndUnwrap(this.assemblyFile, type);
                        // PluginType records the requested interface, not the concrete class, so
                        // PluginManager.GetPluginsOfType matches against that interface.
                        LoadedPlugin loadedPlugin = new LoadedPlugin(plugin, pluginInterfaceType, false);
                        plugins.Add(loadedPlugin);

                        if (PluginLoaded != null)
                        {
                            PluginLoaded(this, new LoadedPluginEventArgs(loadedPlugin));
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        #region Implemented from IPluginAssembly + IDisposable

        public virtual void Unload()
        {
            PluginManager.RemoveAssemblyFromList(this);

            if (plugins != null)
            {
                // Each plugin that is IDisposable releases its ports, sockets and threads before
                // the list empties; dropping the reference does not unload the assembly from the
                // host domain.
                foreach (LoadedPlugin loadedPlugin in plugins)
                {
                    IDisposable disposable = loadedPlugin.Plugin as IDisposable;
                    if (disposable != null)
                        disposable.Dispose();
                }
                assembly = null;
                plugins.Clear();
                GC.Collect();
            }
        }

        /// <summary>
        /// Calls Unload()
        /// </summary>
        public void Dispose()
        {
            this.Unload();
        }

        #endregion

        #endregion


        #region Events

        #region Event Handling

        /// <summary>
        /// Relays a file system change to AssemblyFileChanged subscribers, with this wrapper as the
        /// sender.
        /// </summary>
        private void watcher_FileChanged(object sender, FileSystemEventArgs e)
        {
            if (AssemblyFileChanged != null)
            {
                AssemblyFileChanged(this, e);
            }
        }

        #endregion

        #endregion
    }

    #endregion
}
