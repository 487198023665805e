namespace Chipmunk
{
    using System;
    using System.IO;
    using System.Runtime.Remoting.Messaging;
    using System.Security.Permissions;
    using System.Threading;
    using System.Windows.Forms;

    using Chipmunk.Common;

    using Environment = System.Environment;
    using Path = System.IO.Path;

    /// <summary>
    /// A singleton that serializes Chipmunk's plugin loading using a lock.
    /// </summary>
    internal class Loader
    {
        #region Events

        /// <summary>
        /// Triggered when the function listview on the main form should be updated.
        /// </summary>
        internal static event EventHandler PopulateChipmunkCommandsList;

        /// <summary>
        /// Triggered when the event filter drop-down menu should be updated.
        /// </summary>
        internal static event EventHandler PopulateEventFilterCombo;

        /// <summary>
        /// Triggered when the plugin tree of the property manager should be updated.
        /// </summary>
        internal static event EventHandler GetPluginTree;

        /// <summary>
        /// Triggered before the main window is activated.
        /// </summary>
        internal static event EventHandler LoaderInitialized;

        #endregion

        #region Fields

        private static Loader loader = null;
        private static object syncRoot = new object();
        private static PluginHost pluginHost = null;
        /// <summary>
        /// Set and cleared only inside the syncRoot lock in ReloadPlugins, so a second reload
        /// requested while one is running returns at once instead of unloading plugins mid-load.
        /// </summary>
        private static bool reloading;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="Loader"/> class.
        /// </summary>
        [StrongNameIdentityPermission(SecurityAction.Demand, PublicKey = "0024000004800000940000000602000000240000525341310004000001000100e1ef22c2988814adfd071e27b9332207c1426530881f3abc6a3bd4244ae70fd1c69f4790dd0e30555a49841073ed3f820c4877249a9a0e3b587df6485b7dab6e24d2d5a0eec8c8ef512edf6475b50af1b74ef8225b77615b3abb38c2902ab86c1933b34f68ea0649345c897ed0ffdac49af04e3e4c7a3f33df0df894a4aa7bc0")]
        private Loader()
        {
            pluginHost = PluginHost.GetInstance();
        }

        /// <summary>
        /// Gets the singleton instance of <see cref="Loader"/>.
        /// </summary>
        /// <returns>An instance of <see cref="Loader"/> object.</returns>
        internal static Loader GetInstance()
        {
            // Double-checked creation: the outer test skips the lock once the instance exists, the
            // inner test stops two threads that both saw null from each building a Loader.
            if (loader == null)
            {
                lock (syncRoot)
                {
                    if (loader == null)
                    {
                        loader = new Loader();
                    }
                }
            }

            return loader;
        }

        /// <summary>
        /// Initializes the <see cref="Loader"/> instance.
        /// </summary>
        internal void Initialize()
        {
            string user;

            // display registration information...
            if (StateService.LicenseMode == LicenseMode.Trial)
            {
                user = string.Format(
                           "Evaluation license: Day {0} of {1} day evaluation",
                           StateService.DaysInUse,
                           StateService.TrialPeriod);
            }
            else
            {
                user = string.Format("Product licensed to: {0}", StateService.LicensedUser);
            }

            // Each assignment to Splasher.Status replaces the previous line on the splash screen,
            // so the serial number message below overwrites the licence text when both are
            // present.
            Splasher.Status = user;

            // display sn info...
            if (StateService.SerialNumber != string.Empty)
            {
                Splasher.Status = "Serial No: " + StateService.SerialNumber;
            }

            // get the dawn dusk singleton instance...
            DawnDusk.GetInstance();

            // display dawn dusk startup information...
            Splasher.Status = IsolatedStorage.Settings.EnableDawnDusk ? "Dawn/Dusk service started..." : "Dawn/Dusk service stopped...";

            // create the event and function lists...
            StateService.ChipmunkEvents = new Chipmunk.Factory.ChipmunkEventCreator().Items;
            // Both lists must exist before the listview is populated and before
            // SendOnChipmunkOpenEvent indexes ChipmunkEvents by event type.
            StateService.ChipmunkCommands = new Chipmunk.Factory.ChipmunkCommandCreator().Items;

            // ...and populate the function listview
            this.OnPopulateChipmunkFunctionListView();

            // restore settings here so that it doesn't get overridden by plugin defaults...
            StateService.ReadApplicationSettings();

            // load command tree
            FileIO.GetCommandTree();

            // update plugins directories...
            this.CopyPlugins();

            // start the event service, which runs the command tree for each event...
            EventService.GetInstance();

            // load plugins...
            this.LoadPlugins();

            // update the status...
            StateService.Status = Status.Idle;

            // create the event filter list...
            StateService.ChipmunkEventFilters = new Chipmunk.Factory.ChipmunkEventFilterCreator(pluginHost).Items;

            // ...and populate the combobox
            this.OnPopulateEventFilterCombo();

            // get the plugin tree...
            this.OnGetPluginTree();

            // display restore information...
            Splasher.Status = "Retrieving plugin settings...";

            // restore the plugin settings...
            this.LoadPropertiesAll();

            // mark that properties have been loaded...
            StateService.PluginPropertiesLoaded = true;

            // display loading complete...
            Splasher.Status = "Loading complete...";

            // update the status, notify listeners and close the splash screen...
            this.OnLoadingComplete();
        }

        /// <summary>
        /// Copy plugins and related files to the user's application data folder.
        /// </summary>
        private void CopyPlugins()
        {
            // evaluate version number
            if (StateService.AssemblyVersion > new Version(IsolatedStorage.Settings.Build))
            {
                // Storing the new build first means the copy below runs once per upgrade;
                // FirstTime stays true until the copy succeeds, so a failed copy is retried on the
                // next start.
                IsolatedStorage.Settings.Build = StateService.AssemblyVersion.ToString();
                IsolatedStorage.Settings.FirstTime = true;
                Splasher.Status = "New version detected...";
            }

            if (IsolatedStorage.Settings.FirstTime)
            {
                // Source is the machine-wide plugin folder and target the per-user one; the
                // ~Plugins folder lives inside the target.
                DirectoryInfo source = new DirectoryInfo(Path.Combine(Application.CommonAppDataPath, "Plugins"));
                DirectoryInfo target = new DirectoryInfo(Path.Combine(Application.UserAppDataPath, "Plugins"));
                DirectoryInfo rename = new DirectoryInfo(Path.Combine(target.FullName, "~Plugins"));
                bool performRename = false;

                try
                {
                    // check if this is an upgrade...
                    if (rename.Exists)
                    {
                        // we assume that if the ~Plugins directory exists and has
                        // any plugin directories that we have an upgrade...
                        foreach (DirectoryInfo di in rename.GetDirectories())
                        {
                            // An empty subfolder does not count; only a subfolder holding at least
                            // one file marks the upgrade.
                            if (di.GetFiles().Length > 0)
                            {
                                performRename = true;
                                break;
                            }
                        }

                        // this is an upgrade?
                        if (performRename)
                        {
                            // yes, rename the user's plugin directory...
                            rename.MoveTo(Path.Combine(target.FullName, "$Uninstall" + Guid.NewGuid() + "$"));
                        }
                    }

                    // copy plugins to the user's application data folder...
                    Splasher.Status = "Copying plugins to " + Environment.UserName + "'s application data folder...";
                    // Any exception here is logged and swallowed, leaving FirstTime true; startup
                    // then carries on loading whatever plugins are already in the target.
                    Utilities.CopyDirectory(source, target, true);
                    IsolatedStorage.Settings.FirstTime = false;
                }
                catch (Exception e)
                {
                    LoggingService.AddLogEntry("Plugin Upgrade", e.ToString(), LogEntryType.Error);
                }
            }
        }

        /// <summary>
        /// Loads Chipmunk plugins.
        /// </summary>
        private void LoadPlugins()
        {
            // update the status
            StateService.Status = Status.PluginLoading;

            // load plugins from file...
            pluginHost.LoadPlugins();
        }

        /// <summary>
        /// Notifies plugins of the open event.
        /// </summary>
        internal void SendOnChipmunkOpenEvent()
        {
            // Guards against being called before Initialize has built the event list or the host.
            if (StateService.ChipmunkEvents != null && pluginHost != null)
            {
                Chipmunk.CommandTree.Payload payload = StateService.ChipmunkEvents[EventType.OnChipmunkOpen].GetPayload();
                pluginHost.SendInternalEvent(payload.ToPluginPayload());
            }
        }

        /// <summary>
        /// Loads the plugins property settings from a isolated storage.
        /// </summary>
        private void LoadPropertiesAll()
        {
            // send settings to all plugins...
            foreach (Plugins.Framework.LoadedPlugin loadedPlugin in Plugins.Framework.PluginManager.LoadedPlugins)
            {
                // A plugin that does not implement IPlugin comes through as null here and
                // LoadProperties will throw on it.
                Plugins.Interfaces.IPlugin plugin = loadedPlugin.Plugin as Plugins.Interfaces.IPlugin;

                // send settings...
                this.LoadProperties(plugin);
            }
        }

        /// <summary>
        /// Sends the plugin its stored property settings.
        /// </summary>
        /// <param name="plugin">The plugin to send properties to.</param>
        private void LoadProperties(Chipmunk.Plugins.Interfaces.IPlugin plugin)
        {
            // Runs after ReadApplicationSettings and plugin loading, so stored values replace the
            // defaults the plugins set while loading.
            plugin.LoadSettings(StateService.PropertyPageManager.GetPluginProperties(plugin));
            Splasher.Status = "Settings restored to " + plugin.Name + " plugin. Initializing...";
        }

        /// <summary>
        /// Called when loading of Chipmunk is complete.
        /// </summary>
        private void OnLoadingComplete()
        {
            StateService.Status = Status.Activated;
            // LoaderInitialized handlers run asynchronously, so they may still be running when the
            // open event is sent and the splash closes.
            OnLoaderInitialized();
            Splasher.Status = "Sending OnChipmunkOpen event...";
            this.SendOnChipmunkOpenEvent();
            Splasher.Status = "Waiting...";
            // Keeps the final splash message visible for one second before closing.
            Thread.Sleep(1000);
            Splasher.Close(CloseSplashSource.Loader);
        }

        /// <summary>
        /// Disconnects the delegate.
        /// </summary>
        /// <param name="result">Async result.</param>
        private void EventComplete(IAsyncResult result)
        {
            // if the client does not call EndInvoke or holds a reference to 
            // the IAsyncResult, then the memory for work item will no be 
            // released and we will have a memory leak...
            AsyncResult asyncResult = (AsyncResult)result;
            // Every BeginInvoke in this class passes this callback, so AsyncDelegate is always a
            // single EventHandler.
            EventHandler eventHandler = (EventHandler)asyncResult.AsyncDelegate;

            try
            {
                // was end invoke already called?
                if (!asyncResult.EndInvokeCalled)
                {
                    // EndInvoke releases the async call's resources and rethrows any exception the
                    // handler raised on the pool thread, which is then routed to the global
                    // handler.
                    eventHandler.EndInvoke(result);
                }
            }
            catch (Exception e)
            {
                GlobalErrorHandler.OnChipmunkException(this, new ExceptionEventArgs(e));
            }
        }

        /// <summary>
        /// Update the function listview on the main form.
        /// </summary>
        private void OnPopulateChipmunkFunctionListView()
        {
            if (PopulateChipmunkCommandsList != null)
            {
                // Each subscriber is invoked separately on a thread-pool thread, so a slow or
                // failing handler does not block loading or the others; handlers must marshal to
                // the UI thread themselves.
                AsyncCallback callback = new AsyncCallback(this.EventComplete);

                // call each delegate...
                foreach (Delegate d in PopulateChipmunkCommandsList.GetInvocationList())
                {
                    EventHandler del = (EventHandler)d;
                    del.BeginInvoke(this, new EventArgs(), callback, null);
                }
            }
        }

        /// <summary>
        /// Update the event filter drop-down menu.
        /// </summary>
        private void OnPopulateEventFilterCombo()
        {
            if (PopulateEventFilterCombo != null)
            {
                AsyncCallback callback = new AsyncCallback(this.EventComplete);

                // call each delegate...
                foreach (Delegate d in PopulateEventFilterCombo.GetInvocationList())
                {
                    EventHandler del = (EventHandler)d;
                    del.BeginInvoke(this, new EventArgs(), callback, null);
                }
            }
        }

        /// <summary>
        /// Update the plugin tree.
        /// </summary>
        private void OnGetPluginTree()
        {
            if (GetPluginTree != null)
            {
                AsyncCallback callback = new AsyncCallback(this.EventComplete);

                // call each delegate...
                foreach (Delegate d in GetPluginTree.GetInvocationList())
                {
                    EventHandler del = (EventHandler)d;
                    del.BeginInvoke(this, new EventArgs(), callback, null);
                }
            }
        }

        /// <summary>
        /// Signafies that the Chipmunk Loader thread is complete.
        /// </summary>
        private void OnLoaderInitialized()
        {
            if (LoaderInitialized != null)
            {
                AsyncCallback callback = new AsyncCallback(this.EventComplete);

                // call each delegate...
                foreach (Delegate d in LoaderInitialized.GetInvocationList())
                {
                    EventHandler del = (EventHandler)d;
                    del.BeginInvoke(this, System.EventArgs.Empty, callback, null);
                }
            }
        }

        /// <summary>
        /// Unloads Chipmunk plugins.
        /// </summary>
        internal void UnloadPlugins()
        {
            // Settings are saved only if Initialize got as far as loading them, so a failed
            // startup does not overwrite stored settings with plugin defaults.
            if ((Plugins.Framework.PluginManager.LoadedPlugins.Count > 0) && (StateService.PluginPropertiesLoaded == true))
            {
                // save plugin properties...
                this.SavePropertiesAll();

                // save application settings...
                StateService.WriteApplicationSettings();
            }

            // clear our property manager...
            PropertyManager.GetInstance().Clear();

            // unload plugins...
            pluginHost.UnloadPlugins();
        }

        /// <summary>
        /// Saves the property settings of all loaded plugins.
        /// </summary>
        private void SavePropertiesAll()
        {
            // retrieve plugins...
            foreach (Plugins.Framework.LoadedPlugin loadedPlugin in Plugins.Framework.PluginManager.LoadedPlugins)
            {
                Chipmunk.Plugins.Interfaces.IPlugin plugin = loadedPlugin.Plugin as Chipmunk.Plugins.Interfaces.IPlugin;

                // store the settings...
                this.SaveProperties(plugin);
            }
        }

        /// <summary>
        /// Gets the plugin property settings and stores them.
        /// </summary>
        /// <param name="plugin">The plugin to get properties from.</param>
        private void SaveProperties(Chipmunk.Plugins.Interfaces.IPlugin plugin)
        {
            plugin.SaveSettings(StateService.PropertyPageManager.GetPluginProperties(plugin));
        }

        /// <summary>
        /// Reload plugins while Chipmunk is running.
        /// </summary>
        internal void ReloadPlugins()
        {
            // Serializes reloads; unloading, rereading settings and reloading must not interleave
            // with another reload.
            lock (syncRoot)
            {
                if (reloading)
                {
                    return;
                }

                reloading = true;
                try
                {
                    // unload...
                    this.UnloadPlugins();

                    // restore settings here so that it doesn't get overridden
                    StateService.ReadApplicationSettings();

                    // load...
                    this.LoadPlugins();

                    // update the status...
                    StateService.Status = Status.Idle;

                    // re-create the event filter list...
                    StateService.ChipmunkEventFilters = new Chipmunk.Factory.ChipmunkEventFilterCreator(pluginHost).Items;

                    // ...and populate the event filter combobox
                    this.OnPopulateEventFilterCombo();

                    // get the plugin tree...
                    this.OnGetPluginTree();

                    // restore the plugin settings...
                    this.LoadPropertiesAll();

                    // update the status...
                    StateService.Status = Status.Activated;
                }
                catch (Exception e)
                {
                    // A failure leaves plugins possibly unloaded and Status not set back to
                    // Activated; the finally still clears the flag so a later reload can be tried.
                    LoggingService.AddLogEntry("Reload Plugins", e.ToString(), LogEntryType.Critical);
                }
                finally
                {
                    reloading = false;
                }
            }
        }
    }
}
