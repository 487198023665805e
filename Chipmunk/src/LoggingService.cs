/*
 * Runs a background log writer fed by a synchronized queue. Callers and plugin events enqueue
 * entries and signal an AutoResetEvent, and a single consumer on a thread-pool thread drains the
 * queue into a per-day .log file as XML fragments. Start and Stop, called directly or through
 * settings events, switch the service on and off. The consumer's completion callback marks the
 * service stopped and writes a final entry. A thread-pool timer periodically deletes old log
 * files. A size cap halts writing until a new day's file starts or the size setting changes. Flags
 * shared between the calling, consumer and timer threads are read and written under their own
 * locks.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows.Forms;
using System.Threading;
using System.Collections;
using System.Runtime.Remoting.Messaging;
using System.Xml;

using Chipmunk.Common;
using Chipmunk.Plugins;
using Chipmunk.Plugins.Interfaces;

namespace Chipmunk
{
    static class LoggingService
    {
        /// <summary>
        /// Runs once, on first use of the class, and subscribes to the settings and plugin events.
        /// The timer is created without a schedule and stays idle until OnDeleteLogsEnable gives it
        /// one.
        /// </summary>
        static LoggingService()
        {
            Splasher.Status = "Initializing logging service...";

            invoker = new MethodInvoker(ConsumeMessages);
            queue = new Queue();
            // All access goes through the synchronized wrapper, since entries are added from other
            // threads while the consumer removes them.
            syncQueue = Queue.Synchronized(queue);
            // Starts unsignaled, so the consumer blocks until the first entry or a stop request
            // arrives.
            consumerWait = new AutoResetEvent(false);
            IsolatedStorage.Settings.LoggingEnable += new EventHandler(OnLoggingEnable);
            IsolatedStorage.Settings.LoggingDisable += new EventHandler(OnLoggingDisable);
            IsolatedStorage.Settings.DeleteLogsEnable += new EventHandler(OnDeleteLogsEnable);
            IsolatedStorage.Settings.DeleteLogsDisable += new EventHandler(OnDeleteLogsDisable);
            IsolatedStorage.Settings.LogSizeChange += new EventHandler(OnLogSizeChange);
            IsolatedStorage.Settings.LogDeletionAgeChange += new EventHandler(OnLogDeletionAgeChange);

            PluginHost.GetInstance().PluginEvent += new PluginHostEventHandler(OnPluginEvent);

            timer = new System.Threading.Timer(new TimerCallback(OnTimerTick));
        }

        internal static bool Running
        {
            get
            {
                lock(runningLock)
                {
                    return running;
                }
            }

            private set
            {
                lock(runningLock)
                {
                    running = value;
                }
            }
        }

        static bool TimerRunning
        {
            get
            {
                lock (timerLock)
                {
                    return timerRunning;
                }
            }

            set
            {
                lock (timerLock)
                {
                    timerRunning = value;
                }
            }
        }

        /// <summary>
        /// Used during the Logging Service shutdown process to control the
        /// loop in the ConsumeMessages method.
        /// </summary>
        static bool ContinueProcessing
        {
            get
            {
                lock(continueProcLock)
                {
                    return continueProcessing;
                }
            }

            set
            {
                lock(continueProcLock)
                {
                    continueProcessing = value;
                }
            }
        }

        /// <summary>
        /// If the log is full, we no longer log over the max size that has been set.
        /// </summary>
        static bool LogFull
        {
            get
            {
                lock (logLock)
                {
                    return logFull;
                }
            }

            set
            {
                lock (logLock)
                {
                    logFull = value;
                }
            }
        }

        /// <summary>
        /// The body is empty; calling it only forces the static constructor to run.
        /// </summary>
        internal static void Initialize()
        {

        }

        /// <summary>
        /// Starts the Chipmunk Logging Services.  This, in turn, starts the invocation of ConsumeMessages
        /// which is the core of the logging service.
        /// </summary>
        internal static void Start()
        {
            if (!Running )
            {
                // Running must be true before the first AddLogEntry, which drops entries while the
                // service is stopped.
                Running = true;
                ContinueProcessing = true;
                
                AddLogEntry("Logging Started ", "The QuaroTra Controller logging service started normally");
                // BeginInvoke runs ConsumeMessages on a thread-pool thread and calls
                // OnConsumeMessagesComplete when it returns.
                invoker.BeginInvoke(new AsyncCallback(OnConsumeMessagesComplete), null); 

                if (IsolatedStorage.Settings.LogDeletion)
                {
                    OnDeleteLogsEnable(null, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Stops the Chipmunk Logging Services.
        /// </summary>
        internal static void Stop()
        {
            if (Running)
            {
                // Clearing the flag and then signaling wakes the consumer, so its loop test sees
                // false and exits. Running stays true until the completion callback clears it.
                ContinueProcessing = false;
                consumerWait.Set();

                OnDeleteLogsDisable(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Builds an entry attributed to plugin ID 0 and queues it as Internal, which skips the
        /// per-plugin filters.
        /// </summary>
        internal static void AddLogEntry(string caption, string description, LogEntryType logEntryType)
        {
            if (Running )
            {
                ILogEntry le = new LogEntry();

                le.Caption = caption;
                le.Description = description;
                le.LogEntryType = logEntryType;
                le.LogEntryTime = DateTime.Now;
                le.PluginID = 0;
                le.PluginName = "QuaroTra Controller";

                AddLogEntry(le, LogCategoryType.Internal);
            }
        }

        internal static void AddLogEntry( ILogEntry logEntry, LogCategoryType logCategoryType )
        {
            if (Running )
            {
                // Internal entries are always queued. Message and Event entries are queued only
                // when their PluginID appears in the matching settings list. Any other category is
                // dropped.
                if (logCategoryType == LogCategoryType.Internal)
                {
                    syncQueue.Enqueue(logEntry);
                    consumerWait.Set();
                }
                else if (logCategoryType == LogCategoryType.Message)
                {
                    foreach (int pluginID in IsolatedStorage.Settings.MessagingPlugins)
                    {
                        if (pluginID == logEntry.PluginID)
                        {
                            syncQueue.Enqueue(logEntry);
                            consumerWait.Set();
                            break;  // we could be a member of logging and messaging so don't log double.
                        }
                    }
                }
                else if (logCategoryType == LogCategoryType.Event)
                {
                    foreach (int pluginID in IsolatedStorage.Settings.LoggablePlugins)
                    {
                        if (pluginID == logEntry.PluginID)
                        {
                            syncQueue.Enqueue(logEntry);
                            consumerWait.Set();
                            break;  // we could be a member of logging and messaging so don't log double.
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles the LoggingDisable event in the LoggingEvents singleton class
        /// </summary>
        static void OnLoggingDisable(object sender, EventArgs e)
        {
            Stop();
        }

        /// <summary>
        /// Handles the LoggingEnable event in the LogginEvents singleton class
        /// </summary>
        static void OnLoggingEnable(object sender, EventArgs e)
        {
            Start();
        }

        static void OnDeleteLogsEnable(object sender, EventArgs e)
        {
            // The first tick comes one second after enabling, then every four hours; TimerRunning
            // prevents a repeated enable from resetting the schedule.
            if (Running && !TimerRunning)
            {
                timer.Change(TimeSpan.FromSeconds(1), TimeSpan.FromHours(4));
                TimerRunning = true;
            }
        }

        static void OnDeleteLogsDisable(object sender, EventArgs e)
        {
            if (TimerRunning)
            {
                // Passing Timeout.Infinite for both arguments halts the timer without disposing
                // it, so it can be restarted later.
                timer.Change(Timeout.Infinite, Timeout.Infinite);
                TimerRunning = false;
            }
        }

        static void OnLogDeletionAgeChange(object sender, EventArgs e)
        {
            if (Running && TimerRunning)
            {
                // Rescheduling makes the new age take effect one second from now instead of at the
                // next four-hour tick.
                timer.Change(TimeSpan.FromSeconds(1), TimeSpan.FromHours(4));
            }
        }

        static void OnLogSizeChange(object sender, EventArgs e)
        {
            // Clearing the flag lets writing resume, since the cap may now be larger.
            LogFull = false;
        }

        /// <summary>
        /// Deletes log entries that are overdue
        /// Is invoked by the timer object on the calling thread (from the threadpool!)
        /// </summary>
        private static void OnTimerTick(object timer)
        {       
            // syncLock keeps overlapping ticks from deleting in the same directory at once.
            lock(syncLock)
            {
                if (running && IsolatedStorage.Settings.LogDeletion)
                {
                    if (Directory.Exists(IsolatedStorage.Settings.LogPath) )
                    {
                        try
                        {
                            DirectoryInfo dirInfo = new DirectoryInfo(IsolatedStorage.Settings.LogPath);

                            foreach (FileInfo fInfo in dirInfo.GetFiles())
                            {
                                if (fInfo.Extension.ToLower() == ".log")
                                {
                                    // A .log file is deleted when it was created before now minus
                                    // LogDeletionAge days. With an age of 7, a file created eight
                                    // days ago is deleted and one created six days ago stays. The
                                    // extension test ignores case.
                                    if (DateTime.Now.Subtract(TimeSpan.FromDays(IsolatedStorage.Settings.LogDeletionAge)) > fInfo.CreationTime)
                                    {
                                        fInfo.Delete();
                                    }
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // Failures are logged rather than thrown, so an error ends the current
                            // pass but the timer keeps its schedule.
                            AddLogEntry("Logging Service", e.ToString(), LogEntryType.Error);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Handles the PluginEvent in the PluginHost singleton class
        /// </summary>
        static void OnPluginEvent(object sender, PluginHostEventArgs e)
        {
            if (running)
            {
                ILogEntry le = new LogEntry();
                le.Description = e.Payload.ToString();
                le.LogEntryType = LogEntryType.Event;
                le.LogEntryTime = DateTime.Now;
                le.PluginID = e.Payload.DeviceID;

                // Device ID 0 marks the controller's own events, which are logged only when
                // LogChipmunkEvents is set; any other ID goes through the Event filter by plugin
                // ID.
                if (e.Payload.DeviceID == 0)
                {
                    if (IsolatedStorage.Settings.LogChipmunkEvents)
                    {
                        le.Caption = "Chipmunk Event";
                        le.PluginName = "QuaroTra Controller";
                        AddLogEntry(le, LogCategoryType.Internal);
                    }
                }
                else
                {
                    // A sender that is not an IPlugin is labelled as a Lua plugin, and its name is
                    // looked up from the host by device ID.
                    IPlugin plugin = sender as IPlugin;

                    if (plugin != null )
                    {
                        le.Caption = "Plugin Event";
                        le.PluginName = plugin.Name;
                    }
                    else
                    {
                        le.Caption="Plugin Event (Lua)";
                        le.PluginName = PluginHost.GetInstance().GetPluginName(e.Payload.DeviceID);
                    }
                    
                    AddLogEntry(le, LogCategoryType.Event);
                }
            }
        }

        /// <summary>
        /// The message consumer method.
        /// </summary>
        private static void ConsumeMessages()
        {
            // Each pass drains everything queued, then blocks. Because one write empties the
            // queue, several Set calls that collapse into one signal lose no entries.
            while (ContinueProcessing)
            {
                WriteLogEntry();
                consumerWait.WaitOne();
            }
        }

        /// <summary>
        /// Writes log entries to the logging file.
        /// </summary>
        private static void WriteLogEntry()
        {
            // One file per day, named from today's date in year-month-day form with a .log
            // extension.
            string logFile = Path.Combine(IsolatedStorage.Settings.LogPath, DateTime.Today.ToString("yyyy-MM-dd") + ".log");

            if (!File.Exists(logFile))
            {
                // A missing file means a new day's log, so the cap is lifted.
                LogFull = false;
            }

            // basically, we keep flushing the queue until we are done with it
            // not actually logging anything because we've filled it to capacity.
            if ( LogFull )
            {
                // While the cap is reached, queued entries are discarded instead of written.
                syncQueue.Clear();
            }
            else
            {
                using (StreamWriter frmLog = File.AppendText(logFile))
                {
                    while (syncQueue.Count > 0)
                    {
                        // LogSize is in megabytes, so a setting of 2 gives a limit of 2,097,152
                        // bytes. When the limit is reached the flag is set, and the remaining
                        // entries stay queued until the next call discards them.
                        if( frmLog.BaseStream.Length > IsolatedStorage.Settings.LogSize * 1048576 )
                        {
                            LogFull = true;
                            break;
                        }

                        frmLog.WriteLine(ToXML(syncQueue.Dequeue() as ILogEntry));
                    }
                }
            }
        }

        /// <summary>
        /// Our AsynchCallback.
        /// </summary>
        private static void OnConsumeMessagesComplete(IAsyncResult result)
        {
            AsyncResult aResult = result as AsyncResult;
            // AsyncDelegate is the delegate BeginInvoke was called on, so EndInvoke can be called
            // on it here.
            MethodInvoker invoker = (MethodInvoker)aResult.AsyncDelegate;

            if (!aResult.EndInvokeCalled)
            {
                ILogEntry logEntry = new LogEntry();
                logEntry.LogEntryTime = DateTime.Now;
                logEntry.Caption = "Logging Stopped";
                logEntry.PluginID = 0;
                logEntry.PluginName = "QuaroTra Controller";

                // The service is marked stopped before EndInvoke, so a Start after this point can
                // launch a new consumer.
                Running = false;

                try
                {
                    // EndInvoke rethrows any exception that ended ConsumeMessages, which selects
                    // the abnormal branch below.
                    invoker.EndInvoke(result);

                    logEntry.Description = "The QuaroTra Controller logging service stopped normally.";
                    logEntry.LogEntryType = LogEntryType.Event;

                    syncQueue.Enqueue(logEntry);
                    // Written directly because the consumer loop has ended and nothing else drains
                    // the queue.
                    WriteLogEntry();
                }
                catch (Exception ex)
                {
                    // abnormal termination of logging 
                    // disable it or it will cause a never ending loop in AddLogEntry.
                    IsolatedStorage.Settings.EnableLogging = false;

                    logEntry.Description = string.Format("The QuaroTra Controller logging service stopped abnormally. {0}{0}{1}", Environment.NewLine, ex.ToString());
                    logEntry.LogEntryType = LogEntryType.Error;

                    // The entry is only queued here; the exception itself goes to the global error
                    // handler.
                    syncQueue.Enqueue(logEntry);
                    GlobalErrorHandler.OnChipmunkException(null, new ExceptionEventArgs(ex));
                }
            }        
        }

        /// <summary>
        /// Serializes one entry as an indented LogEntry element, with time, device ID, source and
        /// type as attributes and caption and description as child elements. Each call yields a
        /// standalone fragment, so a log file is a series of elements with no shared root.
        /// </summary>
        static string ToXML(ILogEntry logEntry)
        {
            string strXml;

            using (StringWriter writer = new StringWriter())
            {
                XmlTextWriter xmlWriter = new XmlTextWriter(writer);

                xmlWriter.Formatting = Formatting.Indented;
                xmlWriter.Indentation = 4;

                xmlWriter.WriteStartElement("LogEntry");
                xmlWriter.WriteAttributeString("DateTime", logEntry.LogEntryTime.ToString());
                xmlWriter.WriteAttributeString("DeviceID", logEntry.PluginID.ToString());
                xmlWriter.WriteAttributeString("Source", logEntry.PluginName);
                xmlWriter.WriteAttributeString("LogEntryType", logEntry.LogEntryType.ToString());
                xmlWriter.WriteElementString("Caption", logEntry.Caption);
                xmlWriter.WriteElementString("Description", logEntry.Description);

                xmlWriter.WriteEndElement(); // </LogEntry>

                xmlWriter.Close();

                strXml = writer.ToString();
            }

            return strXml;
        }

        /// <summary>
        /// Used by the logging service to log its status
        /// </summary>
        static void AddLogEntry(string caption, string description)
        {
            AddLogEntry(caption, description, LogEntryType.Event);
        }

        static MethodInvoker invoker;   // producer
        static AutoResetEvent consumerWait;

        static Queue queue;             // the actual message queue.
        static Queue syncQueue;         // the synchronized wrapper
             
        static bool continueProcessing; // used during shutdown
        static bool running;            // logging service is running or not.
        static bool timerRunning;       // timer is running or not.
        static bool logFull;            // have we logged "Max Log" so do not bother logging anything more.

        static System.Threading.Timer timer;
        static readonly object syncLock = new object();
        static readonly object continueProcLock = new object();
        static readonly object runningLock = new object();
        static readonly object timerLock = new object();
        static readonly object logLock = new object();
    }
}
