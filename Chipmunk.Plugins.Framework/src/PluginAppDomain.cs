/*
 * Loads a plugin assembly into a newly created application domain and exposes it to the calling
 * domain through IPluginAssembly. LoadAssembly builds the domain, creates a RemoteLoader inside it
 * and hands it the file and plugin interface. Later property reads and Unload are forwarded to
 * that loader. Shadow copying is read only when the domain is created, so ShadowCopy must be set
 * before LoadAssembly. Unload disposes the loader's plugins and then discards the whole domain.
 */
namespace Chipmunk.Plugins.Framework
{
    #region Using Directives

    using System;
    using System.IO;
    using System.Security.Policy;

    #endregion


    #region PluginAppDomain

    [Serializable]
    internal class PluginAppDomain : MarshalByRefObject, IPluginAssembly, IDisposable
    {
        #region Constructors

        /// <summary>
        /// Initialises a new instance of the <see cref="PluginAppDomain"/> class.
        /// </summary>
        public PluginAppDomain()
        {
            useShadowCopy = false;
        }

        #endregion


        #region Fields

        /// <summary>
        /// Proxy to the loader in the plugin domain. It is null when nothing is loaded, and
        /// Plugins, AssemblyFile and AssemblyLocation check it for that case.
        /// </summary>
        private RemoteLoader assembly;
        private AppDomain domain;

        private bool useShadowCopy;

        #endregion


        #region Events

        #region Implemented from IPluginAssembly

        public event FileSystemEventHandler AssemblyFileChanged;
        public event LoadedPluginEventHandler PluginLoaded;

        #endregion

        #endregion


        #region Methods

        public void LoadAssembly(string assemblyFile, Type pluginInterfaceType)
        {
            // Discards any earlier domain and also removes this wrapper from PluginManager's list.
            // PluginManager.LoadFromFile adds the wrapper only after this method returns, so the
            // removal does not undo the new registration.
            this.Unload();

            AppDomainSetup domainSetup = new AppDomainSetup();

            domainSetup.ApplicationName = "Plugins";
            domainSetup.DisallowApplicationBaseProbing = true;
            domainSetup.ShadowCopyDirectories = Path.GetDirectoryName(assemblyFile);
            // bool.ToString gives "True" or "False", and lowering it yields the "true" or "false"
            // string this setup property takes.
            domainSetup.ShadowCopyFiles = ShadowCopy.ToString().ToLower();

            // The "N" format writes the GUID as 32 hex digits without hyphens, so each plugin
            // domain gets its own name.
            string domainName = "PluginManager." + Guid.NewGuid().ToString("N");

            Evidence domainsEvidence = AppDomain.CurrentDomain.Evidence;

            this.domain = AppDomain.CreateDomain(domainName, domainsEvidence, domainSetup);

            string path = this.GetType().Assembly.Location;
            string assemblyName = typeof(RemoteLoader).ToString();

            // Creates the loader from this framework's own assembly file inside the new domain.
            // RemoteLoader is a MarshalByRefObject, so the result is a proxy and every later call
            // on it runs in the plugin domain. ToString supplies the namespace-qualified type
            // name.
            this.assembly = domain.CreateInstanceFromAndUnwrap(path, assemblyName) as RemoteLoader;
            // The relay is attached only while the load runs, so each PluginLoaded raised during
            // it reaches this wrapper's subscribers. The loader passes itself as the sender, so
            // handlers receive the loader rather than this wrapper.
            this.assembly.PluginLoaded += new LoadedPluginEventHandler(OnPluginLoaded);
            this.assembly.Domain = this.domain;
            this.assembly.ShadowCopy = this.ShadowCopy;
            this.assembly.LoadAssembly(assemblyFile, pluginInterfaceType);
            this.assembly.PluginLoaded -= new LoadedPluginEventHandler(OnPluginLoaded);
            this.assembly.AssemblyFileChanged += new FileSystemEventHandler(assembly_AssemblyFileChanged);
        }

        #region Implemented from IPluginAssembly + IDisposable

        public void Unload()
        {
            PluginManager.RemoveAssemblyFromList(this);

            if (this.domain != null)
            {
                // The loader disposes the plugin instances inside the domain before the domain
                // itself is discarded.
                this.assembly.Unload();
                AppDomain.Unload(this.domain);
                this.domain = null;
                this.assembly = null;
                GC.Collect();
            }
        }

        #endregion

        #endregion


        #region Properties

        #region Implemented from IPluginAssembly

        public string FriendlyName
        {
            get
            {
                // This is forwarded to the loader, so reading or writing it before LoadAssembly,
                // or after Unload, throws NullReferenceException.
                return assembly.FriendlyName;
            }
            set
            {
                assembly.FriendlyName = value;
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
        
        public PluginCollection Plugins
        {
            get
            {
                if (assembly == null)
                {
                    throw new NullReferenceException("No assembly is currently loaded");
                }

                return assembly.Plugins;
            }
        }

        public string AssemblyFile
        {
            get
            {
                if (assembly == null)
                {
                    throw new NullReferenceException("No assembly is currently loaded");
                }

                return assembly.AssemblyFile;
            }
        }

        public string AssemblyLocation
        {
            get
            {
                if (assembly == null)
                {
                    // Unlike Plugins and AssemblyFile, this returns an empty string rather than
                    // throwing when nothing is loaded.
                    return "";
                }

                return assembly.AssemblyLocation;
            }
        }

        #endregion

        #endregion


        #region Events handlers

        private void assembly_AssemblyFileChanged(object sender, FileSystemEventArgs e)
        {
            if (AssemblyFileChanged != null)
                AssemblyFileChanged(this, e);
        }

        private void OnPluginLoaded(IPluginAssembly assembly, ILoadedPluginEventArgs e)
        {
            if (PluginLoaded != null)
                PluginLoaded(assembly, e);
        }

        #endregion


        #region IDisposable Members

        public void Dispose()
        {
            this.Unload();
        }

        #endregion
    }

    #endregion
}
