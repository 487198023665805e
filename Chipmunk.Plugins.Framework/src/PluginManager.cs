namespace Chipmunk.Plugins.Framework
{
    #region Using Directives

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;

    #endregion


    #region PluginManager

    /// <summary>
    /// Provides static methods for finding, loading and unloading plugin assemblies.
    /// </summary>
    /// <remarks>Assemblies can be handled like entire entities by creating PluginAssembly instances or you can just
    /// retrieve the plugins directly from known plugin types or go through all plugins that have been loaded.</remarks>
    [Serializable]
    public sealed class PluginManager
    {
        #region Events

        /// <summary>
        /// Occurs when a plugin is loaded.
        /// </summary>
        public static event LoadedPluginEventHandler PluginLoaded;

        #endregion


        #region Fields

        /// <summary>
        /// Shared across every caller in the process; each loader removes itself from this list
        /// when it unloads.
        /// </summary>
        private static List<IPluginAssembly> assemblies;
        /// <summary>
        /// Set while a folder scan runs so that single-file loads inside it leave the shared
        /// temporary domain alive for the next file.
        /// </summary>
        private static bool loadFromFolder;

        #endregion


        #region Static Constructors

        static PluginManager()
        {
            // Created once per process, so the list outlives any single load call.
            assemblies = new List<IPluginAssembly>();
        }

        #endregion


        #region Properties

        /// <summary>
        /// Gets the collection of all loaded assembly wrappers.
        /// </summary>
        /// <value>The loaded assemblies.</value>
        public static ICollection<IPluginAssembly> LoadedAssemblies
        {
            // Returns the live list, so changes made through it affect the manager directly.
            get
            {
                return assemblies;
            }
        }

        /// <summary>
        /// Gets the collection of all loaded plugins.
        /// </summary>
        /// <value>The loaded plugins.</value>
        public static ICollection<LoadedPlugin> LoadedPlugins
        {
            // Built fresh on every read by copying each assembly's plugins, so the result is a
            // snapshot and costs a full walk each time.
            get
            {
                PluginCollection plugins = new PluginCollection();

                foreach (IPluginAssembly assembly in assemblies)
                {
                    assembly.Plugins.CopyTo(plugins);
                }

                return plugins;
            }
        }

        #endregion


        #region Internals
        private static AppDomain tempDomain;

        /// <summary>
        /// Created lazily under a unique name; the loader in the current domain uses it only to
        /// inspect types, and it is unloaded and reset to null after the loads that use it.
        /// </summary>
        internal static AppDomain TempDomain
        {
            get
            {
                if (tempDomain == null)
                {
                    tempDomain = AppDomain.CreateDomain("TempDom" + Guid.NewGuid().ToString());
                }

                return tempDomain;
            }
            set
            {
                tempDomain = value;
            }
        }

        #endregion


        #region Methods

        #region Static Methods (FromFile)

        /// <summary>
        /// Loads an assembly from a file, binding all objects that are assignable from the specified plugin interface.
        /// </summary>
        /// <param name="assemblyPath">The assembly file path.</param>
        /// <param name="friendlyName">The friendly name.</param>
        /// <param name="pluginInterfaceType">The plugin interface to load.</param>
        /// <param name="shadowCopy">if set to <see langword="true"/> shadow copy is enabled.</param>
        /// <param name="loadInNewAppDomain">if set to <see langword="true"/> current assembly is loaded in a new AppDomain.</param>
        /// <returns>Returns an IPluginAssembly instance wrapping the plugin assembly.</returns>
        /// <exception cref="System.IO.FileNotFoundException">Thrown when the file specified does not exist.</exception>
        /// <exception cref="System.ArgumentNullException">Thrown when the plugin interface passed in is <see langword="null"/>.</exception>
        public static IPluginAssembly LoadFromFile(string assemblyPath, string friendlyName, Type pluginInterfaceType, bool shadowCopy, bool loadInNewAppDomain)
        {
            // A null friendly name throws NullReferenceException here, not ArgumentException,
            // because Trim is called on it first.
            if (friendlyName.Trim() == "")
            {
                throw new ArgumentException("FriendlyName cannot be null or an empty string", "FriendlyName");
            }

            if (pluginInterfaceType == null)
            {
                throw new ArgumentNullException("PluginInterfaceType cannot be null", "PluginInterfaceType");
            }

            if (!File.Exists(assemblyPath))
            {
                throw new FileNotFoundException("Assembly not found: " + assemblyPath, assemblyPath);
            }

            IPluginAssembly asm;

            // An isolated domain can later be unloaded as a whole; the default-domain loader keeps
            // the assembly in the host process until the process ends.
            if (loadInNewAppDomain)
            {
                asm = new PluginAppDomain();
            }
            else
            {
                asm = new PluginDefaultDomain();
            }

            // Attached only for the duration of LoadAssembly so per-plugin notifications reach the
            // static PluginLoaded event during loading and not afterwards.
            asm.PluginLoaded += new LoadedPluginEventHandler(OnPluginLoaded);
            asm.ShadowCopy = shadowCopy;
            asm.LoadAssembly(assemblyPath, pluginInterfaceType);
            // Set after loading because the isolated loader's remote object only exists once
            // LoadAssembly has created it; setting it earlier would fail.
            asm.FriendlyName = friendlyName;

            assemblies.Add(asm);

            asm.PluginLoaded -= new LoadedPluginEventHandler(OnPluginLoaded);

            // Only the default-domain loader uses the temporary domain; during a folder scan it is
            // kept for reuse and unloaded once at the end.
            if (!loadFromFolder && (!loadInNewAppDomain))
            {
                AppDomain.Unload(TempDomain);
                TempDomain = null;
            }

            return asm;
        }

        /// <summary>
        /// Null check keeps loading working when no host has subscribed.
        /// </summary>
        internal static void OnPluginLoaded(IPluginAssembly assembly, ILoadedPluginEventArgs e)
        {
            if (PluginLoaded != null)
            {
                PluginLoaded(assembly, e);
            }
        }


        /// <summary>
        /// Loads an assembly from a file, binding all objects that are assignable from the specified plugin interface.
        /// </summary>
        /// <param name="assemblyPath">The assembly file path.</param>
        /// <param name="pluginInterfaceType">The plugin interface to load.</param>
        /// <param name="shadowCopy">if set to <see langword="true"/> shadow copy is enabled.</param>
        /// <param name="loadInNewAppDomain">if set to <see langword="true"/> current assembly is loaded in a new AppDomain.</param>
        /// <returns>Returns an IPluginAssembly instance wrapping the plugin assembly.</returns>
        /// <exception cref="System.IO.FileNotFoundException">Thrown when the file specified does not exist.</exception>
        /// <exception cref="System.ArgumentNullException">Thrown when the plugin interface passed in is <see langword="null"/>.</exception>
        public static IPluginAssembly LoadFromFile(string assemblyPath, Type pluginInterfaceType, bool shadowCopy, bool loadInNewAppDomain)
        {
            // The friendly name defaults to the file name without extension, for example
            // "Tools.dll" gives "Tools".
            return LoadFromFile(assemblyPath, Path.GetFileNameWithoutExtension(assemblyPath), pluginInterfaceType, shadowCopy, loadInNewAppDomain);
        }

        /// <summary>
        /// Loads an assembly from a file, binding all objects that are assignable from the specified plugin interface.
        /// </summary>
        /// <param name="assemblyPath">The assembly file path.</param>
        /// <param name="pluginInterfaceType">The plugin interface to load.</param>
        /// <param name="shadowCopy">if set to <see langword="true"/> <see cref="AppDomain.ShadowCopyFiles"/> is enabled.</param>
        /// <returns>Returns an IPluginAssembly instance wrapping the plugin assembly.</returns>
        /// <exception cref="System.IO.FileNotFoundException">Thrown when the file specified does not exist.</exception>
        /// <exception cref="System.ArgumentNullException">Thrown when the plugin interface passed in is <see langword="null"/>.</exception>
        public static IPluginAssembly LoadFromFile(string assemblyPath, Type pluginInterfaceType, bool shadowCopy)
        {
            return LoadFromFile(assemblyPath, pluginInterfaceType, shadowCopy, false);
        }

        /// <summary>
        /// Loads an assembly from a file, binding all objects that are assignable from the specified plugin interface.
        /// </summary>
        /// <remarks>Shadowcopy on and in a new app domain are set to <b>false</b> by default.</remarks>
        /// <param name="assemblyPath">The assembly file path.</param>
        /// <param name="pluginInterfaceType">The plugin interface to load.</param>
        /// <returns>Returns an IPluginAssembly instance wrapping the plugin assembly.</returns>
        /// <exception cref="System.IO.FileNotFoundException">Thrown when the file specified does not exist.</exception>
        /// <exception cref="System.ArgumentNullException">Thrown when the plugin interface passed in is <see langword="null"/>.</exception>
        public static IPluginAssembly LoadFromFile(string assemblyPath, Type pluginInterfaceType)
        {
            return LoadFromFile(assemblyPath, pluginInterfaceType, false, false);
        }



        /// <summary>
        /// Loads multiple assemblies from a directory, binding all objects which match a pattern and that are assignable from
        /// the specified plugin interface.
        /// </summary>
        /// <param name="folderPath">The folder path.</param>
        /// <param name="SearchPattern">The search pattern to use to find matching files.</param>
        /// <param name="pluginInterfaceType">The plugin interface to load.</param>
        /// <param name="shadowCopy">if set to <see langword="true"/> shadow copy is enabled.</param>
        /// <param name="loadInNewAppDomain">if set to <see langword="true"/> current assembly is loaded in a new AppDomain.</param>
        /// <param name="includeSubFolders">if set to <see langword="true"/> the code also includes files in subfolders.</param>
        /// <exception cref="System.IO.DirectoryNotFoundException">The folderpath specified does not exist.</exception>
        /// <exception cref="System.ArgumentNullException">The plugin interface passed in is <see langword="null"/>.</exception>
        public static void LoadFromFolder(string folderPath, string SearchPattern, Type pluginInterfaceType, bool shadowCopy, bool loadInNewAppDomain, bool includeSubFolders)
        {
            // Every file in the folder goes through the single-file loader, which checks this flag
            // before unloading the temporary domain.
            loadFromFolder = true;

            IPluginAssembly p;

            foreach (string file in Directory.GetFiles(folderPath, SearchPattern))
            {
                p = PluginManager.LoadFromFile(file, pluginInterfaceType, shadowCopy, loadInNewAppDomain);
                // Files that expose no matching class are dropped straight away so they do not
                // remain in the loaded list.
                if (p.Plugins.Count == 0)
                {
                    p.Unload();
                }
            }

            if (includeSubFolders)
            {
                foreach (string dir in Directory.GetDirectories(folderPath))
                {
                    // The recursive call sets the flag back to false on return, so the parent's
                    // own check afterwards sees false and skips its unload.
                    PluginManager.LoadFromFolder(dir, SearchPattern, pluginInterfaceType, shadowCopy, loadInNewAppDomain, includeSubFolders);
                }
            }

            if (loadFromFolder && (!loadInNewAppDomain))
            {
                AppDomain.Unload(TempDomain);
                TempDomain = null;
            }

            loadFromFolder = false;
        }

        #endregion


        #region Static Methods (Finding)

        /// <summary>
        /// Searches for an assembly wrapper with the specified friendly name.
        /// </summary>
        /// <param name="friendlyName">The friendlyname of the assembly wrapper.</param>
        /// <returns>Returns the assembly wrapper found or <see langword="null"/> if none was found.</returns>

        public static IPluginAssembly FindAssembly(string friendlyName)
        {
            foreach (IPluginAssembly assembly in assemblies)
            {
                // The comparison ignores case by lowering both sides; a null friendly name
                // argument throws.
                if (assembly.FriendlyName.ToLower() == friendlyName.ToLower())
                {
                    return assembly;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the plugins filtering by exact type.
        /// </summary>
        /// <remarks>If exactTypeOnly is <see langword="true"/>, the plugin type must exactly match, as with a base class and it's derivatives.
        /// Otherwise both exact types and derivatives will be matched.</remarks>
        /// <param name="pluginType">The type of plugin to retrieve.</param>
        /// <param name="exactTypeOnly">if set to <see langword="true"/> only plugins with same type will be returned.</param>
        /// <returns>Returns a PluginCollection instance with all plugins of the specified type.</returns>
        /// <exception cref="System.ArgumentNullException">Thrown when the plugin interface passed in is <see langword="null"/>.</exception>
        public static PluginCollection GetPluginsOfType(Type pluginType, bool exactTypeOnly)
        {
            PluginCollection plugins = new PluginCollection();

            foreach (LoadedPlugin plugin in LoadedPlugins)
            {
                if (exactTypeOnly)
                {
                    // Exact mode compares against the stored type, which the loaders set to the
                    // requested interface, so it matches only when the same interface is passed.
                    if (plugin.PluginType.Equals(pluginType))
                    {
                        plugins.Add(plugin);
                    }
                }
                else
                {
                    // Non-exact mode accepts the stored type or any type derived from the given
                    // one; a null pluginType throws here.
                    if (pluginType.IsAssignableFrom(plugin.PluginType))
                    {
                        plugins.Add(plugin);
                    }
                }
            }

            return plugins;
        }

        #endregion


        #region Static Methods (Unloading)

        /// <summary>
        /// Unloads the specified assembly.
        /// </summary>
        /// <param name="assembly">The assembly to unload.</param>
        public static void Unload(IPluginAssembly assembly)
        {
            // Removed from the list first, so the entry is gone even if the unload itself throws.
            RemoveAssemblyFromList(assembly);
            assembly.Unload();
        }

        /// <summary>
        /// Unloads the specified assembly.
        /// </summary>
        /// <param name="friendlyName">The friendlyname of the assembly wrapper.</param>
        public static void Unload(string friendlyName)
        {
            IPluginAssembly assembly = FindAssembly(friendlyName);
            if (assembly != null)
                assembly.Unload();
        }

        /// <summary>
        /// Unloads all loaded assemblies.
        /// </summary>
        public static void UnloadAll()
        {
            // Iterates over a copy because each unload removes its entry from the shared list.
            List<IPluginAssembly> assemblyList = new List<IPluginAssembly>(assemblies);
            foreach (IPluginAssembly assembly in assemblyList)
            {
                Unload(assembly);
            }
        }

        #endregion

        internal static void RemoveAssemblyFromList(IPluginAssembly assembly)
        {
            assemblies.Remove(assembly);
        }

        #endregion
    }

    #endregion
}
