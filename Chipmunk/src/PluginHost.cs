using System;
using System.IO;
using System.Collections;
using System.Reflection;
using System.Threading;
using System.Security.Policy;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Remoting.Messaging;

using Chipmunk.Plugins;
using Chipmunk.Common;
using Chipmunk.Plugins.Framework;
using Chipmunk.Plugins.Interfaces;


namespace Chipmunk
{
    #region PluginHost Class
    /// <summary>
    /// Represents the Plug-in Host.
    /// </summary>
    public class PluginHost : MarshalByRefObject, IPluginHost
    {
        #region Private Delegates
        private delegate IPayload LaunchCommandDialogHandler(IPayload payload);
        private delegate void TransmitAsyncHandler(IPayload payload);
        private delegate string LaunchLuaScriptEditorInvoker(string script);
        #endregion
        #region Private Data Members

        [NonSerialized] 
        private string pluginFolder;
        [NonSerialized]
        private AutoResetEvent queueWaitHandle = new AutoResetEvent(false);
        [NonSerialized]
        private static PluginHost pluginHost;
        [NonSerialized]
        private static readonly object syncRoot = new object();

        [NonSerialized]
        private static bool eventsEnabled = true;

        
        // Queues the async plugin host events
        [NonSerialized]
        private Queue queue;
        [NonSerialized]
        private static readonly object queueSync = new object();
        [NonSerialized]
        private Queue syncQueue;

        // The async event channel executed by taking requests off of te queue
        [NonSerialized]
        private PluginHostEventHandler pluginEventHandler;

        /// <summary>
        /// Occurs when All Plug-in Events are Enabled
        /// </summary>
        private EventHandler pluginEventsEnabledHandler;
        public event EventHandler PluginEventsEnabled
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { pluginEventsEnabledHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { pluginEventsEnabledHandler -= value; }
        }

        /// <summary>
        /// Occurs when All Plug-in Events are Disabled
        /// </summary>
        private EventHandler pluginEventsDisabledHandler;
        public event EventHandler PluginEventsDisabled
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { pluginEventsDisabledHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { pluginEventsDisabledHandler -= value; }
        }

        /// <summary>
        /// Occurs when payloads need to be compared.
        /// </summary>
        private ComparePayloadsEventHandler comparePayloadsHandler;
        public event ComparePayloadsEventHandler ComparePayloads
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { comparePayloadsHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { comparePayloadsHandler -= value; }
        }

        #endregion
        #region Constructors & Destructor
        // Singleton has a private constructor
        private PluginHost()
        {
            Splasher.Status = "Initializing Plugin Host...";

            // Create the Events Queue
            queue = new Queue();
            // Queue.Synchronized wraps the queue, so producer threads and the dispatcher thread
            // share it through this wrapper. The raw queue field must not be used directly.
            syncQueue = Queue.Synchronized(queue);

            // Get the "Plugin" Folder Path
            pluginFolder = Path.Combine(Application.UserAppDataPath, "Plugins");

            // Register the Assembly Loaded Event
            PluginManager.PluginLoaded += new LoadedPluginEventHandler(OnPluginLoaded);

            // The dispatcher runs as an async delegate on a pool thread, so the singleton's
            // constructor returns without waiting for it. Its completion callback only runs if
            // BeginDispatchEvents throws, because the loop itself never returns.
            MethodInvoker asyncDispatchEvents = new MethodInvoker(BeginDispatchEvents);
            asyncDispatchEvents.BeginInvoke(new AsyncCallback(DispatchEventsComplete), null);
        }
        /// <summary>
        /// Returning null gives this remoting object an infinite lease. Proxies held by plugins in
        /// other AppDomains therefore never see the host collected.
        /// </summary>
        public override Object InitializeLifetimeService()
        {
            // Returning null as the actual service object ensures that the
            // object lives forever. Alternatively, you can return a new sponsor
            // object based on the ILease interface.
            return null;
        }
        #endregion
        #region Internal Properties
        internal string PluginFolder
        {
            get { return pluginFolder; }
            set { pluginFolder = value; }
        }
        internal static bool EventsEnabled
        {
            get { return eventsEnabled; }
            set
            {
                // The lock serialises changes so that each real toggle raises exactly one Enabled
                // or Disabled notification. Setting the current value again raises nothing.
                lock(syncRoot)
                {
                    if (value != eventsEnabled)
                    {
                        eventsEnabled = value;
                        // This dereferences the singleton, so the setter assumes GetInstance has
                        // already run.
                        if (value == true)
                            pluginHost.RaisePluginEventsEnabled();
                        else
                            pluginHost.RaisePluginEventsDisabled();
                    }
                }
            }
        }
        #endregion
        #region Internal Methods

        
        
        /// <summary>
        /// Gets a Singleton instance of the PluginHost Class.
        /// </summary>
        internal static PluginHost GetInstance()
        {
            // Uses a Double Null Pattern with a syncRoot Sync Object
            if (pluginHost == null)
            {
                // The second null check inside the lock stops two threads that both saw null from
                // each building a host, and so from starting two dispatchers.
                lock (syncRoot)
                {
                    if (pluginHost == null)
                        pluginHost = new PluginHost();
                }
            }
            return pluginHost;
        }
        /// <summary>
        /// Loads IAppDomainPlugin and IChipmunkPlugin Plugins
        /// </summary>
        internal void LoadPlugins()
        {
            try
            {
                #region Assure a Valid Plugin Folder
                // Create the Plugin Folders if they don't Exist
                if (!Directory.Exists(Path.Combine(pluginFolder,"IAppDomainPlugins")))
                    Directory.CreateDirectory(Path.Combine(pluginFolder,"IAppDomainPlugins"));
                // Both subfolders are created up front so that the loader always has a folder to
                // scan. On first run both are empty and no plugins load.
                if (!Directory.Exists(Path.Combine(pluginFolder,"IChipmunkPlugins")))
                    Directory.CreateDirectory(Path.Combine(pluginFolder,"IChipmunkPlugins"));
                #endregion
                // Load IAppDomainPlugins
                PluginManager.LoadFromFolder(Path.Combine(pluginFolder,"IAppDomainPlugins"),"*.dll", typeof(IAppDomainPlugin), true, true, false);
                // Load IChipmunkPlugins
                PluginManager.LoadFromFolder(Path.Combine(PluginFolder,"IChipmunkPlugins"),"*.dll", typeof(IChipmunkPlugin), true, false, false);
            }
            catch (Exception ex)
            {
                // Load failures are wrapped and reported rather than thrown, so startup continues
                // with whatever plugins had already loaded.
                ApplicationException aex = new ApplicationException("There was an error while loading plugins.", ex);
                GlobalErrorHandler.OnChipmunkException(this, new ExceptionEventArgs(aex));
            }
        }
        /// <summary>
        /// Transmits an IPayload to the specified Plug-in ID.
        /// </summary>
        /// <param name="deviceID"></param>
        /// <param name="payload"></param>
        internal void Transmit(int deviceID, IPayload payload)
        {
            // Loop thru the Plug-ins
            foreach (LoadedPlugin loadedPlugin in PluginManager.LoadedPlugins)
            {
                // The as cast yields null for a plugin object that is not an IPlugin, and the
                // DeviceID access on the next line then throws.
                IPlugin plugin = loadedPlugin.Plugin as IPlugin;
                // Check the Plug-in ID
                if (plugin.DeviceID == deviceID)
                {
                    // Preemptive call to the Plug-in function                    
                    try
                    {
                        // Hitting up the Plug-in Using a IPayload
                        plugin.Transmit(payload);
                    }
                    catch (Exception ex)
                    {
                        string errorMessage = String.Format("There was an error while attempting to transmit a command to the \"{0}\" plugin.", plugin.Name);
                        ApplicationException transferException = new ApplicationException(errorMessage, ex);
                        // Unlike the dialog methods, transmit failures are rethrown to the caller
                        // with the plugin name added, not routed to the global error handler.
                        throw transferException;
                    }
                    // We are done here
                    return;
                }
            }
            // Tell 'em we don know about this Plug-in
            string errorMsg = String.Format("Plugin ID {0} is Invalid. The Plugin is not currently loaded.", deviceID);
            ApplicationException exception = new ApplicationException(errorMsg);
            throw exception;
        }
        /// <summary>
        /// Asynchronously Transmits an IPayload to the specified Plug-in ID.
        /// </summary>
        /// <param name="deviceID"></param>
        /// <param name="payload"></param>
        internal void TransmitAsync(int deviceID, IPayload payload)
        {
            // Loop thru the Plug-ins
            foreach (LoadedPlugin loadedPlugin in PluginManager.LoadedPlugins)
            {
                IPlugin plugin = loadedPlugin.Plugin as IPlugin;
                // Check the Plug-in ID
                if (plugin.DeviceID == deviceID)
                {
                    // Preemptive call to the Plug-in function                    
                    TransmitAsyncHandler transmit = new TransmitAsyncHandler(plugin.Transmit);
                    AsyncCallback asyncCallback = new AsyncCallback(this.TransmitCallback);
                    // The target plugin is passed as the async state so that TransmitCallback can
                    // report failures by plugin name. This method itself never throws for plugin
                    // errors, only for an unknown ID.
                    transmit.BeginInvoke(payload, asyncCallback, plugin);
                    // We are done here
                    return;
                }
            }
            // Tell 'em we don know about this Plug-in
            string errorMsg = String.Format("Plugin ID {0} is Invalid. The Plugin is not currently loaded.", deviceID);
            ApplicationException exception = new ApplicationException(errorMsg);
            throw exception;
        }

        /// <summary>
        /// Launches the Plug-in Settings Dialog
        /// </summary>
        /// <param name="plugin"></param>
        internal void LaunchSettingsDialog(IPlugin plugin)
        {
            try
            {
                // Preemptive call to the Plug-in function
                plugin.LaunchSettingsDialog();
            }
            catch (Exception ex)
            {
                string errorMessage = String.Format("There was an error while attempting to launch the \"{0}\" plugin settings Dialog.", plugin.Name);
                ApplicationException settingsDialogException = new ApplicationException(errorMessage, ex);
                GlobalErrorHandler.OnChipmunkException(this, new ExceptionEventArgs(settingsDialogException));
            }
        }
        /// <summary>
        /// Launches the Plug-in Learn Dialog
        /// </summary>
        /// <param name="deviceID"></param>
        /// <param name="payload"></param>
        internal IPayload LaunchPluginLearnDialog(int deviceID, IPayload payload)
        {
            // Get the Plug-ins
            foreach (LoadedPlugin loadedPlugin in PluginManager.LoadedPlugins)
            {
                IPlugin plugin = loadedPlugin.Plugin as IPlugin;
                if (plugin.DeviceID == deviceID)
                {
                    try
                    {
                        // Preemptive call to the Plug-in function
                        return plugin.LaunchLearnDialog(payload);
                    }
                    catch (Exception ex)
                    {
                        string errorMessage = String.Format("There was an error while attempting to launch the \"{0}\" plugin Learn Event Dialog.", plugin.Name);
                        ApplicationException learnDialogException = new ApplicationException(errorMessage, ex);
                        GlobalErrorHandler.OnChipmunkException(this, new ExceptionEventArgs(learnDialogException));
                    }
                    // When the plugin's Learn dialog throws, the error is reported and the caller
                    // receives null, the same result as for an unknown ID.
                    break;
                }
            }
            return null;
        }

        /// <summary>
        /// Unloads All Plug-ins
        /// </summary>
        internal bool UnloadPlugins()
        {
            try
            {
                // Unload all Plug-ins
                PluginManager.UnloadAll();
            }
            catch (Exception ex)
            {
                string errorMessage = String.Format("There was an error while attempting to unload all plugins.");
                ApplicationException unloadException = new ApplicationException(errorMessage, ex);
                GlobalErrorHandler.OnChipmunkException(this, new ExceptionEventArgs(unloadException));
                return false;
            }
            return true;
        }
        /// <summary>
        /// Unloads a specific Plug-in
        /// </summary>
        /// <param name="deviceID"></param>
        internal bool UnloadPlugin(int deviceID)
        {
            // Get the Plug-ins
            foreach (IPluginAssembly assembly in PluginManager.LoadedAssemblies)
            {
                foreach (LoadedPlugin loadedPlugin in assembly.Plugins)
                {
                    IPlugin plugin = loadedPlugin.Plugin as IPlugin;
                    // Unloading the assembly removes every plugin it contains, not only the one
                    // with this ID. True means a match was found, even if the unload itself failed
                    // and was reported.
                    if (plugin.DeviceID == deviceID)
                    {
                        try
                        {
                            // Unload the assembly (auto-unloads all the Plug-ins inside)
                            PluginManager.Unload(assembly);
                        }
                        catch (Exception ex)
                        {
                            string errorMessage = String.Format("There was an error while attempting to unload the \"{0}\" plugin in {1} assembly.", plugin.Name,assembly.FriendlyName);
                            ApplicationException unloadException = new ApplicationException(errorMessage, ex);
                            GlobalErrorHandler.OnChipmunkException(this, new ExceptionEventArgs(unloadException));
                        }
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Unloads a Plug-in and the assembly it is in.
        /// </summary>
        /// <param name="assemblyPath"></param>
        internal bool UnloadPlugin(string assemblyPath)
        {
            // Unload the Plug-in
            foreach (IPluginAssembly assembly in PluginManager.LoadedAssemblies)
            {
                // The path is compared by exact string equality, so differences in case or in path
                // form do not match.
                if (assembly.AssemblyFile == assemblyPath)
                {
                    try
                    {
                        // Unload the assembly (auto-unloads all the Plug-ins inside)
                        PluginManager.Unload(assembly);
                    }
                    catch (Exception ex)
                    {
                        string errorMessage = String.Format("There was an error while attempting to unload the {0} assembly.",assembly.FriendlyName);
                        ApplicationException unloadException = new ApplicationException(errorMessage, ex);
                        GlobalErrorHandler.OnChipmunkException(this, new ExceptionEventArgs(unloadException));
                    }
                    // True means a match was found, even when the unload threw and was reported.
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Gets the Plug-in Name based on it's DeviceID
        /// </summary>
        /// <param name="deviceID"></param>
        internal string GetPluginName(int deviceID)
        {
            // Get the Plug-ins
            foreach (LoadedPlugin loadedPlugin in PluginManager.LoadedPlugins)
            {
                IPlugin plugin = loadedPlugin.Plugin as IPlugin;
                if (plugin.DeviceID == deviceID)
                {
                    return plugin.Name;
                }
            }
            // An unknown ID yields an empty string, not null.
            return String.Empty;
        }
        /// <summary>
        /// Tests if the Plug-in is Available
        /// </summary>
        /// <param name="deviceID"></param>
        internal bool IsPluginAvailable(int deviceID)
        {
            // Get the Plug-ins
            foreach (LoadedPlugin loadedPlugin in PluginManager.LoadedPlugins)
            {
                IPlugin plugin = loadedPlugin.Plugin as IPlugin;
                if (plugin.DeviceID == deviceID)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Gets the Plug-in Path based on it's DeviceID
        /// </summary>
        /// <param name="deviceID"></param>
        internal string GetPluginPath(int deviceID)
        {
            foreach (IPluginAssembly assembly in PluginManager.LoadedAssemblies)
            {
                // Get the Plug-ins
                foreach (LoadedPlugin loadedPlugin in assembly.Plugins)
                {
                    IPlugin plugin = loadedPlugin.Plugin as IPlugin;
                    if (plugin.DeviceID == deviceID)
                    {
                        return assembly.AssemblyFile;
                    }
                }
            }
            // An unknown ID yields an empty string, not null.
            return String.Empty;
        }
        /// <summary>
        /// Gets the Plug-in Version based on it's DeviceID
        /// </summary>
        /// <param name="deviceID"></param>
        internal Version GetPluginVersion(int deviceID)
        {
            // Get the Plug-ins
            foreach (LoadedPlugin loadedPlugin in PluginManager.LoadedPlugins)
            {
                IPlugin plugin = loadedPlugin.Plugin as IPlugin;
                if (plugin.DeviceID == deviceID)
                {
                    return plugin.Version;
                }
            }
            // An unknown ID yields null.
            return null;
        }
        /// <summary>
        /// Gets the Plug-in Learn Dialog type based on it's DeviceID
        /// </summary>
        /// <param name="deviceID"></param>
        internal Common.LearnDialog GetPluginLearnDialog(int deviceID)
        {
            // Get the Plug-ins
            foreach (LoadedPlugin loadedPlugin in PluginManager.LoadedPlugins)
            {
                IPlugin plugin = loadedPlugin.Plugin as IPlugin;
                if (plugin.DeviceID == deviceID)
                {
                    return plugin.UsesLearnDialog;
                }
            }
            // An unknown ID falls back to LearnDialog.Default.
            return LearnDialog.Default;
        }
        /// <summary>
        /// Tests if the Plug-in has a Command Dialog based on it's DeviceID
        /// </summary>
        /// <param name="deviceID"></param>
        internal bool GetPluginUsesCommandDialog(int deviceID)
        {
            // Get the Plug-ins
            foreach (LoadedPlugin loadedPlugin in PluginManager.LoadedPlugins)
            {
                IPlugin plugin = loadedPlugin.Plugin as IPlugin;
                if (plugin.DeviceID == deviceID)
                {
                    return plugin.UsesCommandDialog;
                }
            }
            return false;
        }


        /// <summary>
        /// Relays a Payload from Chipmunk's ASCII Control Protocal to the Event Service
        /// </summary>
        /// <param name="payload"></param>
        internal void SendInternalEvent(IPayload payload)
        {
            // Device ID 0 is reserved for internal traffic, so it bypasses the loaded-plugin check
            // and is queued even though no plugin can carry that ID. Any other ID must belong to a
            // loaded plugin, or the caller gets an ApplicationException and nothing is queued.
            if (!(payload.DeviceID == 0) && (!IsPluginAvailable(payload.DeviceID)))
            {
                string exceptionMessage = String.Format("Plugin ID {0} is invalid. The Plugin is not currently loaded.", payload.DeviceID);
                throw new ApplicationException(exceptionMessage);
            }
            // Unlike SendEvent, this path neither checks EventsEnabled nor requires a subscriber.
            // If nobody has subscribed, the next dispatch pass clears the item without delivering
            // it.
            syncQueue.Enqueue(new PluginEventState(this, new PluginHostEventArgs(payload)));
            // Set must come after Enqueue so the dispatcher wakes only once the item is visible.
            // Several Sets before one wake collapse into a single signal, which is fine because
            // DispatchEvents drains the whole queue.
            queueWaitHandle.Set();
        }
        #endregion
        #region Internal Events
        internal event PluginHostEventHandler PluginEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { pluginEventHandler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { pluginEventHandler -= value; }
        }
        internal void RaisePluginEventsDisabled()
        {
            if (pluginEventsDisabledHandler != null)
            {
                foreach (EventHandler hostEvent in pluginEventsDisabledHandler.GetInvocationList())
                {
                    try
                    {
                        // Each subscriber is called separately with a null sender, so one that
                        // throws cannot stop the others from being notified.
                        hostEvent(null, EventArgs.Empty);
                    }
                    catch (Exception ex)
                    {
                        GlobalErrorHandler.OnChipmunkException(this, new ExceptionEventArgs(ex));
                    }
                }
            }
        }
        internal void RaisePluginEventsEnabled()
        {
            if (pluginEventsEnabledHandler != null)
            {
                foreach (EventHandler hostEvent in pluginEventsEnabledHandler.GetInvocationList())
                {
                    try
                    {
                        hostEvent(null, EventArgs.Empty);
                    }
                    catch (Exception ex)
                    {
                        GlobalErrorHandler.OnChipmunkException(this, new ExceptionEventArgs(ex));
                    }
                }
            }
        }
        internal bool RaiseComparePayloads(Chipmunk.CommandTree.Payload ctPayload, Chipmunk.CommandTree.Payload plPayload)
        {
            if (comparePayloadsHandler != null)
            {
                foreach(ComparePayloadsEventHandler hostEvent in comparePayloadsHandler.GetInvocationList())
                {
                    try
                    {
                        // The first subscriber whose target is a plugin with the command-tree
                        // payload's DeviceID decides the result, and the remaining subscribers are
                        // skipped. Subscribers whose target is not an IPlugin are never called.
                        if (hostEvent.Target is IPlugin && ((IPlugin)hostEvent.Target).DeviceID == ctPayload.DeviceID)
                        {
                            IPayload ipPayload = ctPayload.ToPluginPayload();
                            IPayload pPayload = plPayload.ToPluginPayload();
                            bool result = hostEvent(this, new Chipmunk.Plugins.PayloadEventArgs(ipPayload, pPayload));
                            return result;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A throwing comparer is logged and the loop moves on, so a failure falls
                        // through to the next match or to the plain comparison.
                        LoggingService.AddLogEntry("Compare Payloads", ex.ToString(), LogEntryType.Error);
                    }
                }
            }
            // return the native comparison
            return ctPayload.EventString == plPayload.EventString;
        }
        #endregion
        #region Private Methods

        /// <summary>
        /// Plug-in Loaded AssemblyEvent Callback
        /// </summary>
        /// <param name="assembly">The Assembly containing the plugin(s)</param>
        /// <param name="e">The Event Arguments containing the loaded plugin into the AppDomain</param>
        void OnPluginLoaded(IPluginAssembly assembly, ILoadedPluginEventArgs e)
        {
            IPlugin plugin = e.LoadedPlugin.Plugin as IPlugin;
            // A plugin reporting ID 0 would collide with internal traffic. UnloadPlugin(0) unloads
            // the whole assembly that contains it, along with any other plugins in that assembly.
            if (plugin.DeviceID == 0)
            {
                string exceptionMessage = String.Format("Plugin: \"{0}\" has an incorrect DeviceID assignment. ", plugin.Name);
                       exceptionMessage+= "DeviceID \"0\" is reserved for internal use. Use another DeviceID. The plugin has been unloaded.";
                ApplicationException exception = new ApplicationException(exceptionMessage);
                this.UnloadPlugin(0);
                GlobalErrorHandler.OnChipmunkException(this, new ExceptionEventArgs(exception));
                // Returning early means the rejected plugin never receives its PluginHost
                // reference and is never registered with the property page manager.
                return; // devices with ID 0 reserved for internal communication
            }
            string splashScreenText = String.Format("Plugin: {0} loaded{1}", plugin.Name, (e.LoadedPlugin.ExternalAppDomain) ? " (New AppDomain)":"");
            Splasher.Status = splashScreenText;
            // The plugin gets its host reference before its properties are registered, so the
            // plugin can already reach the host during registration.
            plugin.PluginHost = this as IPluginHost;
            // Register the plugin properties with Chipmunk.Common
            StateService.PropertyPageManager.RegisterPlugin(plugin);
        }
        /// <summary>
        /// Receive Event method.
        /// </summary>
        /// <param name="r"></param>
        private void ReceiveEventCallback(IAsyncResult r)
        {
            AsyncResult a = (AsyncResult)r;
            PluginHostEventHandler dlgt = (PluginHostEventHandler)a.AsyncDelegate;
            try
            {
                // EndInvoke may only be called once per async call. The check stops a second call
                // if the result was already ended elsewhere.
                if (!a.EndInvokeCalled)
                    dlgt.EndInvoke(r);
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.OnChipmunkException(this, new ExceptionEventArgs(ex));
            }
        }
        /// <summary>
        /// Transmit method
        /// </summary>
        /// <param name="r"></param>
        private void TransmitCallback(IAsyncResult r)
        {
            // Async callbacks of this kind receive the framework's AsyncResult, and the cast
            // recovers the delegate that was invoked. AsyncState carries the plugin passed to
            // BeginInvoke, which is used to name it in errors.
            AsyncResult a = (AsyncResult)r;
            TransmitAsyncHandler dlgt = (TransmitAsyncHandler)a.AsyncDelegate;
            IPlugin invokedPlugin = (IPlugin)a.AsyncState;

            try
            {
                // Calling EndInvoke is what rethrows any exception the plugin's Transmit raised on
                // the pool thread.
                if (!a.EndInvokeCalled)
                    dlgt.EndInvoke(r);
            }
            catch (Exception ex)
            {
                string errorMessage = String.Format("There was an error while attempting to transmit a command to the \"{0}\" plugin.", invokedPlugin.Name);
                ApplicationException transferException = new ApplicationException(errorMessage, ex);
                GlobalErrorHandler.OnChipmunkException(this, new ExceptionEventArgs(transferException));
            }
        }        

        /// <summary>
        /// SaveSettings method
        /// </summary>
        /// <param name="r"></param>
        private void SaveSettingsCallback(IAsyncResult r)
        {
            AsyncResult a = (AsyncResult)r;
            MethodInvoker dlgt = (MethodInvoker)a.AsyncDelegate;
            IPlugin invokedPlugin = (IPlugin)a.AsyncState;

            try
            {
                if (!a.EndInvokeCalled)
                    dlgt.EndInvoke(r);
            }
            catch (Exception ex)
            {
                string errorMessage = String.Format("There was an error while attempting to save settings for the \"{0}\" plugin.", invokedPlugin.Name);
                ApplicationException transferException = new ApplicationException(errorMessage, ex);
                GlobalErrorHandler.OnChipmunkException(this, new ExceptionEventArgs(transferException));
            }
        }    

        /// <summary>
        /// BeginDispatchEvents
        /// </summary>
        private void BeginDispatchEvents()
        {
            // This loop never exits, so the dispatcher holds one thread-pool thread for the life
            // of the process. Draining before the first WaitOne delivers anything queued before
            // the thread started.
            while (true)
            {
                DispatchEvents();
                // AutoResetEvent resets itself on release. A Set that lands while DispatchEvents
                // is running stays signalled, so the next wait returns at once and the late item
                // is not stranded.
                queueWaitHandle.WaitOne();
            }
        }
        /// <summary>
        /// DispatchEventsComplete
        /// </summary>
        /// <param name="r"></param>
        private void DispatchEventsComplete(IAsyncResult r)
        {
            AsyncResult a = (AsyncResult)r;
            MethodInvoker dlgt = (MethodInvoker)a.AsyncDelegate;

            try
            {
                if (!a.EndInvokeCalled)
                    dlgt.EndInvoke(r);
            }
            catch (Exception ex)
            {
                LoggingService.AddLogEntry("Event Service", ex.ToString(), LogEntryType.Error);
            }
        }

        /// <summary>
        /// DispathEvents
        /// </summary>
        private void DispatchEvents()
        {
            // With no subscribers the queue is emptied rather than left to grow. Events that
            // arrive while nobody listens are dropped, not held for later subscribers.
            if (pluginEventHandler != null)
            {
                // Items are delivered in the order they were enqueued. Each one goes to every
                // subscriber before the next item is dequeued.
                while (syncQueue.Count > 0)
                {
                    // Take the sync queue
                    PluginEventState state = syncQueue.Dequeue() as PluginEventState;

                    // Each subscriber is invoked on its own so that one that throws is logged and
                    // the rest still receive the event.
                    foreach (PluginHostEventHandler hostEvent in pluginEventHandler.GetInvocationList())
                    {
                        try
                        {
                            hostEvent(state.Sender, state.PluginHostEventArgs);
                        }
                        catch (Exception ex)
                        {
                            LoggingService.AddLogEntry("Plugin Host", ex.ToString(), LogEntryType.Error);
                        }
                    }
                }
            }
            else
                syncQueue.Clear();
        }

        #endregion
        #region IPluginHost Members

        /// <summary>
        /// Queues an Event
        /// </summary>
        /// <param name="plugin"></param>
        /// <param name="payload"></param>
        public void SendEvent(IPlugin plugin, IPayload payload)
        {
            // Event sends are stopped if this property is false;
            if (!EventsEnabled)
                return;
            // Events are dispatched via the .NET's Event Queue Paradigm.
            if (pluginEventHandler != null && payload != null)
            {
                // Payloads are passed through Utilities.ValidateIPayload before they are queued,
                // so subscribers only see validated payloads. A null payload or no subscribers
                // means nothing is queued.
                PluginHostEventArgs hostEventArgs = new PluginHostEventArgs(Utilities.ValidateIPayload(payload));
                syncQueue.Enqueue(new PluginEventState(plugin, hostEventArgs));
                queueWaitHandle.Set();
            }
        }
        /// <summary>
        /// Launches the DeviceID's settings Dialog
        /// </summary>
        /// <param name="deviceID"></param>
        public void LaunchSettingsDialog(int deviceID)
        {
            // Get the Plug-ins
            foreach (LoadedPlugin loadedPlugin in PluginManager.LoadedPlugins)
            {
                IPlugin plugin = loadedPlugin.Plugin as IPlugin;
                // There is no break after a match, so every plugin sharing this ID opens its
                // settings dialog in turn.
                if (plugin.DeviceID == deviceID)
                {
                    LaunchSettingsDialog(plugin);
                }
            }
        }
        /// <summary>
        /// Launches the Plug-in Command Dialog
        /// </summary>
        /// <param name="deviceID"></param>
        /// <param name="payload"></param>
        public IPayload LaunchCommandDialog(int deviceID, IPayload payload)
        {
            // Get the Plug-ins
            foreach (LoadedPlugin loadedPlugin in PluginManager.LoadedPlugins)
            {
                IPlugin plugin = loadedPlugin.Plugin as IPlugin;
                if (plugin.DeviceID == deviceID)
                {
                    try
                    {
                        // Preemptive call to the Plug-in function
                        if (StateService.MainWindow.InvokeRequired)
                        {
                            LaunchCommandDialogHandler dlgt = new LaunchCommandDialogHandler(plugin.LaunchCommandDialog);
                            return (IPayload)StateService.MainWindow.Invoke(dlgt, new object[]{payload});
                        }
                        // Failures are reported to the global error handler and the caller
                        // receives null.
                        return plugin.LaunchCommandDialog(payload);
                    }
                    catch (Exception ex)
                    {
                        string errorMessage = String.Format("There was an error while attempting to launch the \"{0}\" plugin Command Dialog.", plugin.Name);
                        ApplicationException commandDialogException = new ApplicationException(errorMessage, ex);
                        GlobalErrorHandler.OnChipmunkException(this, new ExceptionEventArgs(commandDialogException));
                    }
                    break;
                }
            }
            return null;
        }
        /// <summary>
        /// Launches the Plug-in Command Dialog
        /// </summary>
        /// <param name="deviceID"></param>
        public IPayload LaunchCommandDialog(int deviceID)
        {
            // A null payload asks the plugin's Command dialog to start with no existing command.
            return this.LaunchCommandDialog(deviceID, null);
        }
        /// <summary>
        /// Save the Plug-in's settings
        /// </summary>
        /// <param name="plugin"></param>
        public void SaveSettings(IPlugin plugin)
        {
            // The lock on syncRoot serialises settings saves across plugins, and also blocks
            // EventsEnabled changes while a save is running. The plugin's SaveSettings runs
            // synchronously under the lock.
            lock(syncRoot)
            {
                // Hit up the Plug-in
                plugin.SaveSettings(StateService.PropertyPageManager.GetPluginProperties(plugin));
                // Save the settings to file 
                try
                {
                    // Only the settings file write runs asynchronously. Its errors surface through
                    // SaveSettingsCallback with the plugin's name, not in the catch below.
                    MethodInvoker dlgt = new MethodInvoker(StateService.WriteApplicationSettings);
                    dlgt.BeginInvoke(new AsyncCallback(SaveSettingsCallback), plugin);
                }
                catch (Exception ex)
                {
                    string errorMessage = "There was an error while attempting to save application settings.";
                    ApplicationException exception = new ApplicationException(errorMessage, ex);
                    GlobalErrorHandler.OnChipmunkException(this, new ExceptionEventArgs(exception));
                }
            }
        }
        /// <summary>
        /// Gets the Scripting Engine Host associated witht the Plug-in Host
        /// </summary>
        IScriptingHost IPluginHost.ScriptingHost
        {
            get { return ScriptingHost.GetInstance(); }
        }

        /// <summary>
        /// Launches the Script Editor
        /// </summary>
        public string LaunchLuaScriptEditor(string script)
        {
            // The script editor is a modal form and must be created on the UI thread. Calls from
            // other threads re-enter this method through the main window's Invoke and block until
            // the dialog closes.
            if (StateService.MainWindow.InvokeRequired)
            {
                MainForm mainForm = StateService.MainWindow;
                LaunchLuaScriptEditorInvoker dlgt = new LaunchLuaScriptEditorInvoker(this.LaunchLuaScriptEditor);
                return (string)mainForm.Invoke(dlgt, new object[]{script});
            }
            // Launch the editor and show the dialog
            using (LuaScriptEditor editor = new LuaScriptEditor(ScriptingHost.GetInstance(), script))
            {
                if (editor.ShowDialog() == DialogResult.OK)
                    return editor.Script;
            }
            // If the dialog is cancelled or closed, the caller's script comes back unchanged.
            return script;
        }
        /// <summary>
        /// Gets the Chipmunk Status data
        /// </summary>
        public Common.Status Status
        {
            get { return StateService.Status; }
        }
        /// <summary>
        /// Add a Log entry to the Logging Service window
        /// </summary>
        /// <param name="logEntry"></param>
        public void AddLogEntry(ILogEntry logEntry)
        {
            LoggingService.AddLogEntry(logEntry, LogCategoryType.Message);
        }
        /// <summary>
        /// Invokes a Delegate on the Chipmunk UI Thread
        /// </summary>
        /// <param name="method"></param>
        /// <param name="args"></param>
        object IPluginHost.Invoke(Delegate method, object[] args)
        {
            // This runs synchronously on the UI thread and returns the delegate's result. Calling
            // it from the UI thread itself runs the delegate directly.
            return StateService.MainWindow.Invoke(method, args);
        }
        /// <summary>
        /// Invokes a Delegate on the Chipmunk UI Thread
        /// </summary>
        /// <param name="invoker"></param>
        object IPluginHost.Invoke(ISurrogateInvoker invoker)
        {
            // The invoker is wrapped in a host-side delegate so that the call can be marshalled to
            // the UI thread with no arguments.
            SurrogateInvokerHandler dlgt = new SurrogateInvokerHandler(invoker.Invoke);
            return StateService.MainWindow.Invoke(dlgt);
        }
        /// <summary>
        /// Gets the Chipmunk's IWin32Window
        /// </summary>
        public IWin32Window IWin32Window
        {
            get { return StateService.MainWindow; }
        }

        #endregion
    }
    #endregion
}
