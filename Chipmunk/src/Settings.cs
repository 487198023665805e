using System;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Security.Permissions;

namespace Chipmunk
{
	/// <summary>
	/// Primary class to hold the user's Chipmunk preferences.
	/// </summary>
	[Serializable()]
	public class Settings
	{
		/// <summary>
		/// Location of the save file.
		/// </summary>
		private string filePath = string.Empty;
		/// <summary>
		/// Determines if the Chipmunk form is hidden on startup.
		/// </summary>
		private bool hideOnStartup;
		/// <summary>
		/// Indicator if we're starting on machine startup.
		/// </summary>
		private bool autoStartup;
		/// <summary>
		/// Holds the previous event date/time.
		/// </summary>
		private string previouslyStarted = string.Empty;
		/// <summary>
		/// Holds the date/time the last exit occurred.
		/// </summary>
		private string previouslyStopped = string.Empty;
		/// <summary>
		/// Determines if Chipmunk will expand on startup.
		/// </summary>
		private bool expandOnStartup = true;
		/// <summary>
		/// Determines if the splash screen will be presented on startup.
		/// </summary>
		private bool showSplashScreen = true;
		/// <summary>
		/// Determines if tool tips are disabled.
		/// </summary>
		private bool disableToolTip;
		/// <summary>
		/// Determines the enabling of visual styles for Chipmunk (based on the system).
		/// </summary>
		private bool enableVisualStyles;
		/// <summary>
		/// Determines if quick commands will be enabled in the editor.
		/// </summary>
		private bool enableQuickCommandEditing = true;
		/// <summary>
		/// Determines if the application is automatically connecting to Brainchild API.
		/// </summary>
		private bool autoConnect;
		/// <summary>
		/// First time startup.
		/// </summary>
		private bool firstTime = true;
		/// <summary>
		/// Defines if the dawn & dusk automation should occur.
		/// </summary>
		private bool enableDawnDusk;
		/// <summary>
		/// Determines if commands are logged.
		/// </summary>
		private bool logCommands = true;
		/// <summary>
		/// Determines if Chipmunk events are logged.
		/// </summary>
		private bool logChipmunkEvents = true;
		/// <summary>
		/// Determines if the scripting host will log its actions.
		/// </summary>
		private bool logScriptingHost = true;
		/// <summary>
		/// The current window state of the form.
		/// </summary>
		private FormWindowState formState;
		/// <summary>
		/// The current window state of the editor.
		/// </summary>
		private FormWindowState editorState;
		/// <summary>
		/// Holds the window size for location purposes.
		/// </summary>
		private Size formSize = new Size(585, 585);
		/// <summary>
		/// Holds the last known location of the form.
		/// </summary>
		private Point location = Point.Empty;
		/// <summary>
		/// Holds the window size for location purposes.
		/// </summary>
		private Size editorSize = new Size(585, 585);
		/// <summary>
		/// Holds the last known location of the editor.
		/// </summary>
		private Point editorLocation = Point.Empty;
		/// <summary>
		/// Specifies what plugins should be logged during actions with the plugin.
		/// </summary>
		private int[] loggablePlugins = new int[] { };
		/// <summary>
		/// Specifies the messaging plugins.
		/// </summary>
		private int[] messagingPlugins = new int[] { };
		/// <summary>
		/// Longitude for the dawn/dusk support.
		/// </summary>
		private double longitude;
		/// <summary>
		/// Latitude for the dawn/dusk support.
		/// </summary>
		private double latitude;
		/// <summary>
		/// The sun threshold for the dawn/dusk support.
		/// </summary>
		private SunThreshold sunThreshold;
		/// <summary>
		/// Defines if we're going to log the Chipmunk output.
		/// </summary>
		private bool enableLogging;
		/// <summary>
		/// Location of the logs.
		/// </summary>
		private string logPath = Path.Combine(Application.UserAppDataPath, "Logs");
		/// <summary>
		/// Defines the age (in days) of the logs before deletion.
		/// </summary>
		private int logDeletionAge = 30;
		/// <summary>
		/// Defines the size of the log before it's rolled over into a new file.
		/// </summary>
		private int logSize = 20;
		/// <summary>
		/// Defines if we're purging logs from the system.
		/// </summary>
		private bool logDeletion;
		/// <summary>
		/// Holds the build version.
		/// </summary>
		private Version build = new Version(0, 0, 0, 0);
        /// <summary>
        /// Holds the LED Theme for line 1.
        /// </summary>
        private LEDTheme ledLine1;
        /// <summary>
        /// Holds the LCD theme for line 2.
        /// </summary>
        private LEDTheme ledLine2;
        /// <summary>
        /// Holds the serialized hash table for lua.
        /// </summary>
        private SerializableHashtable sh = null;
        /// <summary>
		/// Implements an event when the state has changed to dawn/dusk.
		/// </summary>
        [NonSerialized()]
        private EventHandler DawnDusk = null;
        /// <summary>
        /// Notifies when Dawn/Dusk is turned (off).
        /// </summary>
        [NonSerialized()]
        private EventHandler DawnDuskDisabled = null;
        /// <summary>
        /// Notifies when logging is enabled.
        /// </summary>
        [NonSerialized()]
        private EventHandler EnabledLog = null;
        /// <summary>
        /// Notifies when logging is disabled.
        /// </summary>
        [NonSerialized()]
        private EventHandler DisabledLog = null;
        /// <summary>
        /// Notifies when deletion is enabled.
        /// </summary>
        [NonSerialized()]
        private EventHandler AgeDeleteEnable = null;
        /// <summary>
        /// Notifies when deletion is disabled.
        /// </summary>
        [NonSerialized()]
        private EventHandler AgeDeleteDisable = null;
        /// <summary>
        /// Notifies when the log size has changed.
        /// </summary>
        [NonSerialized()]
        private EventHandler SizeChanged = null;
        /// <summary>
        /// Notifies when the log path has changed.
        /// </summary>
        [NonSerialized()]
        private EventHandler PathChanged = null;
        /// <summary>
        /// Notifies when the log deletion age has changed.
        /// </summary>
        [NonSerialized()]
        private EventHandler LogDeletionAgeChanged = null;
        /// <summary>
        /// Notifies when dawn/dusk has been selected.
        /// </summary>
        public event EventHandler DawnDuskEnable
        {
            // Synchronized locks on this instance, so adding and removing handlers from several
            // threads cannot lose a subscription. Raising the event is not covered by this lock.
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add
            {
                this.DawnDusk += value;
            }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove
            {
                this.DawnDusk -= value;
            }
        }
        /// <summary>
        /// Notifies when Dawn/Dusk has been turned off.
        /// </summary>
        public event EventHandler DawnDuskDisable
        {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add
            {
                this.DawnDuskDisabled += value;
            }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove
            {
                this.DawnDuskDisabled -= value;
            }
        }
        /// <summary>
        /// Notifies when logging has been enabled.
        /// </summary>
        public event EventHandler LoggingEnable
        {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add
            {
                this.EnabledLog += value;
            }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove
            {
                this.EnabledLog -= value;
            }
        }
        /// <summary>
        /// Notifies when logging has been disabled.
        /// </summary>
        public event EventHandler LoggingDisable
        {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add
            {
                this.DisabledLog += value;
            }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove
            {
                this.DisabledLog -= value;
            }
        }
        /// <summary>
        /// Notifies when deletion has been enabled.
        /// </summary>
        public event EventHandler DeleteLogsEnable
        {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add
            {
                this.AgeDeleteEnable += value;
            }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove
            {
                this.AgeDeleteEnable -= value;
            }
        }
        /// <summary>
        /// Notifies when deletion has been disabled.
        /// </summary>
        public event EventHandler DeleteLogsDisable
        {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add
            {
                this.AgeDeleteDisable += value;
            }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove
            {
                this.AgeDeleteDisable -= value;
            }
        }
        /// <summary>
        /// Notifies that the log size has changed.
        /// </summary>
        public event EventHandler LogSizeChange
        {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add
            {
                this.SizeChanged += value;
            }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove
            {
                this.SizeChanged -= value;
            }
        }
        /// <summary>
        /// Notifies that the path has changed.
        /// </summary>
        public event EventHandler LogPathChange
        {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add
            {
                this.PathChanged += value;
            }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove
            {
                this.PathChanged -= value;
            }
        }
        /// <summary>
        /// Notifies when the log deletion age has changed.
        /// </summary>
        public event EventHandler LogDeletionAgeChange
        {
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            add
            {
                this.LogDeletionAgeChanged += value;
            }
            [MethodImplAttribute(MethodImplOptions.Synchronized)]
            remove
            {
                this.LogDeletionAgeChanged -= value;
            }
        }
        /// <summary>
		/// Creates an instance of the settings class.
		/// </summary>
		public Settings()
		{
            // check: does the log directory exist
            if (!Directory.Exists(this.logPath))
            {
                // Failing to create the folder must not stop settings from being built, so the
                // error is routed to the global handler and construction continues. After that,
                // logPath may name a folder that does not exist.
                try
                {
                    // attempt to create the log directory
                    Directory.CreateDirectory(this.logPath);
                }
                catch (Exception e)
                {
                    // Reporting the error through the global handler during construction means
                    // handlers see a Settings instance whose constructor has not finished.
                    GlobalErrorHandler.OnChipmunkException(this, new ExceptionEventArgs(e));
                }
            }
		}

        #region Properties

        /// <summary>
        /// Gets or sets the FilePath.
        /// </summary>
        public string FilePath
        {
            get
            {
                return this.filePath;
            }

            set
            {
                this.filePath = value;
            }
        }
        /// <summary>
        /// Gets or sets the PreviouslyStarted.
        /// </summary>
        public string PreviouslyStarted
        {
            get
            {
                return this.previouslyStarted;
            }

            set
            {
                this.previouslyStarted = value;
            }
        }
        /// <summary>
        /// Gets or sets the PreviouslyStopped.
        /// </summary>
        public string PreviouslyStopped
        {
            get
            {
                return this.previouslyStopped;
            }

            set
            {
                this.previouslyStopped = value;
            }
        }
        /// <summary>
        /// Gets or sets the ExpandOnStartup.
        /// </summary>
        public bool ExpandOnStartup
        {
            get
            {
                return this.expandOnStartup;
            }

            set
            {
                this.expandOnStartup = value;
            }
        }
        /// <summary>
        /// Gets or sets the HideOnStartUp.
        /// </summary>
        public bool HideOnStartUp
        {
            get
            {
                return this.hideOnStartup;
            }

            set
            {
                this.hideOnStartup = value;
            }
        }
        /// <summary>
        /// Gets or sets the ShowSplashScreen.
        /// </summary>
        public bool ShowSplashScreen
        {
            get
            {
                return this.showSplashScreen;
            }

            set
            {
                this.showSplashScreen = value;
            }
        }
        /// <summary>
        /// Gets or sets the AutoStartup.
        /// </summary>
        public bool AutoStartup
        {
            get
            {
                return this.autoStartup;
            }

            set
            {
                // the user's Run key follows the setting whenever it changes
                if (this.autoStartup != value)
                {
                    this.autoStartup = value;
                    if (value)
                    {
                        Chipmunk.AutoStartup.Activate();
                    }
                    else
                    {
                        Chipmunk.AutoStartup.Deactivate();
                    }
                }
            }
        }
        /// <summary>
        /// Gets or sets the DisableToolTip.
        /// </summary>
        public bool DisableToolTip
        {
            get
            {
                return this.disableToolTip;
            }

            set
            {
                this.disableToolTip = value;
            }
        }
        /// <summary>
        /// Gets or sets the EnableVisualStyles.
        /// </summary>
        public bool EnableVisualStyles
        {
            get
            {
                return this.enableVisualStyles;
            }

            set
            {
                this.enableVisualStyles = value;
            }
        }
        /// <summary>
        /// Gets or sets the EnableQuickCommandEditing.
        /// </summary>
        public bool EnableQuickCommandEditing
        {
            get
            {
                return this.enableQuickCommandEditing;
            }

            set
            {
                this.enableQuickCommandEditing = value;
            }
        }
        /// <summary>
        /// Gets or sets the AutoConnect.
        /// </summary>
        public bool AutoConnect
        {
            get
            {
                return this.autoConnect;
            }

            set
            {
                this.autoConnect = value;
            }
        }
        /// <summary>
		/// Gets or sets the EnableDawnDusk.
		/// </summary>
        public bool EnableDawnDusk
        {
            get
            {
                return this.enableDawnDusk;
            }

            set
            {
                // The value is stored before either event is raised, so handlers read the new
                // state. Both events fire on every assignment, even when the value is unchanged,
                // so handlers must tolerate repeats.
                this.enableDawnDusk = value;

                if (value == true)
                {
                    if (this.DawnDusk != null)
                    {
                        // notify: the status has changed
                        this.DawnDusk(this, EventArgs.Empty);
                    }
                }
                else
                {
                    if (this.DawnDuskDisabled != null)
                    {
                        // notify: the status has changed
                        this.DawnDuskDisabled(this, EventArgs.Empty);
                    }
                }
            }
        }
        /// <summary>
        /// Gets or sets the LogCommands.
        /// </summary>
        public bool LogCommands
        {
            get
            {
                return this.logCommands;
            }

            set
            {
                this.logCommands = value;
            }
        }
        /// <summary>
        /// Gets or sets the LogChipmunkEvents.
        /// </summary>
        public bool LogChipmunkEvents
        {
            get
            {
                return this.logChipmunkEvents;
            }

            set
            {
                this.logChipmunkEvents = value;
            }
        }
        /// <summary>
        /// Gets or sets the LogScriptingHost.
        /// </summary>
        public bool LogScriptingHost
        {
            get
            {
                return this.logScriptingHost;
            }

            set
            {
                this.logScriptingHost = value;
            }
        }
        /// <summary>
		/// Gets or sets the LogDeletionAge.
		/// </summary>
        public int LogDeletionAge
        {
            get
            {
                return this.logDeletionAge;
            }

            set
            {
                // The old value is saved before clamping so the event below is compared against
                // the value actually stored. That way it fires only on a real change, unlike
                // LogSize.
                int iVar = this.logDeletionAge;

                // The deletion age is kept in the range 1 to 365 days. For example, 0 or a
                // negative value becomes 1, and 400 becomes 365.
                if (value > 365)
                {
                    // threshold
                    this.logDeletionAge = 365;
                }
                else if (value < 1)
                {
                    // threshold
                    this.logDeletionAge = 1;
                }
                else
                {
                    // save the information
                    this.logDeletionAge = value;
                }

                // check to see that the values are different
                if (iVar != this.logDeletionAge && this.LogDeletionAgeChanged != null)
                {
                    // notify that the log deletion age has change
                    this.LogDeletionAgeChanged(this, EventArgs.Empty);
                }
            }
        }
        /// <summary>
        /// Gets or sets the LogDeletion.
        /// </summary>
        public bool LogDeletion
        {
            get
            {
                return this.logDeletion;
            }

            set
            {
                // The value is stored before notifying, so handlers see the new state. The enable
                // or disable event is raised on every assignment, not only when the value flips.
                this.logDeletion = value;

                if (value == true)
                {
                    if (this.AgeDeleteEnable != null)
                    {
                        // notify: the status has changed
                        this.AgeDeleteEnable(this, EventArgs.Empty);
                    }
                }
                else
                {
                    if (this.AgeDeleteDisable != null)
                    {
                        // notify: the status has changed
                        this.AgeDeleteDisable(this, EventArgs.Empty);
                    }
                }
            }
        }
        /// <summary>
        /// Gets and sets the LogSize.
        /// </summary>
        public int LogSize
        {
            get
            {
                return this.logSize;
            }

            set
            {
                // check: is the size changing?
                if (this.LogSize != value)
                {
                    // The log size is kept in the range 1 to 100. For example, 0 becomes 1, 250
                    // becomes 100, and 42 is kept as 42.
                    if (value > 100)
                    {
                        // threshold
                        this.logSize = 100;
                    }
                    else if (value < 1)
                    {
                        // threshold
                        this.logSize = 1;
                    }
                    else
                    {
                        // save the information
                        this.logSize = value;
                    }

                    if (this.SizeChanged != null)
                    {
                        // notify: the size has changed
                        this.SizeChanged(this, EventArgs.Empty);
                    }
                }
            }
        }
        /// <summary>
		/// Gets or sets the Longitude.
		/// </summary>
        public double Longitude
        {
            get
            {
                return this.longitude;
            }

            set
            {
                this.longitude = value;
            }
        }
        /// <summary>
        /// Gets or sets the Latitude.
        /// </summary>
        public double Latitude
        {
            get
            {
                return this.latitude;
            }

            set
            {
                this.latitude = value;
            }
        }
        /// <summary>
		/// Gets or sets the SunThreshold.
		/// </summary>
        public SunThreshold SunThreshold
        {
            get
            {
                return this.sunThreshold;
            }

            set
            {
                this.sunThreshold = value;
            }
        }
        /// <summary>
        /// Gets or sets the FormSize.
        /// </summary>
        public Size FormSize
        {
            get
            {
                // get: the state of the form
                if (this.FormState == FormWindowState.Normal)
                {
                    return this.formSize;
                }
                else
                {
                    // This size is deliberately smaller than the field default of 585x585. It
                    // matches the value the Location setter uses for centring, not the initial
                    // formSize.
                    return new Size(575, 555);
                }
            }

            set
            {
                this.formSize = value;
            }
        }
        /// <summary>
        /// Gets or sets the FormState.
        /// </summary>
        public FormWindowState FormState
        {
            get
            {
                return this.formState;
            }

            set
            {
                this.formState = value;
            }
        }
        /// <summary>
		/// Gets or sets the Location.
		/// </summary>
        public Point Location
        {
            get
            {
                return this.location;
            }

            set
            {
                // check: if the location is not default
                if (value.Equals(new Point(-32000, -32000)) || value.Equals(new Point(-4, -4)))
                {
                    // obtain: the monitor bounds
                    Rectangle rBounds = Screen.PrimaryScreen.Bounds;

                    // resize the form
                    this.FormSize = new Size(575, 555);

                    // assign the default location
                    this.location = new Point((rBounds.Width - 575) / 2, (rBounds.Height - 555) / 2);
                }
                else
                {
                    // save the information
                    this.location = value;
                }
            }
        }
        /// <summary>
        /// Gets or sets the EditorSize.
        /// </summary>
        public Size EditorSize
        {
            get
            {
                // get: the state of the form
                if (this.EditorState == FormWindowState.Normal)
                {
                    return this.editorSize;
                }
                else
                {
                    return new Size(575, 555);
                }
            }

            set
            {
                this.editorSize = value;
            }
        }
        /// <summary>
        /// Gets or sets the EditorState.
        /// </summary>
        public FormWindowState EditorState
        {
            get
            {
                return this.editorState;
            }

            set
            {
                this.editorState = value;
            }
        }

        /// <summary>
		/// Gets or sets the EditorLocation.
		/// </summary>
        public Point EditorLocation
        {
            get
            {
                return this.editorLocation;
            }

            set
            {
                // check: if the location is not default
                if (value.Equals(new Point(-32000, -32000)) || value.Equals(new Point(-4, -4)))
                {
                    // obtain: the monitor bounds
                    Rectangle rBounds = Screen.PrimaryScreen.Bounds;

                    // resize the form
                    this.EditorSize = new Size(575, 555);

                    // assign the default location
                    this.editorLocation = new Point((rBounds.Width - 575) / 2, (rBounds.Height - 555) / 2);
                }
                else
                {
                    // save the information
                    this.editorLocation = value;
                }
            }
        }
        /// <summary>
        /// Gets or sets the LoggablePlugins.
        /// </summary>
        public int[] LoggablePlugins
        {
            get
            {
                // The live array is returned, not a copy, so changes a caller makes to the
                // elements alter the stored settings directly.
                return this.loggablePlugins;
            }

            set
            {
                // Null is accepted and stored as is; only the initial value is guaranteed to be an
                // empty array.
                this.loggablePlugins = value;
            }
        }
        /// <summary>
        /// Gets or sets the MessagingPlugins.
        /// </summary>
        public int[] MessagingPlugins
        {
            get
            {
                return this.messagingPlugins;
            }

            set
            {
                this.messagingPlugins = value;
            }
        }
        /// <summary>
		/// Gets or sets the EnableLogging.
		/// </summary>
        public bool EnableLogging
        {
            get
            {
                return this.enableLogging;
            }

            set
            {
                // The value is stored before notifying, so handlers see the new state. As with the
                // other toggles, one of the two events fires on every assignment, including
                // repeats.
                this.enableLogging = value;

                if (value == true)
                {
                    if (this.EnabledLog != null)
                    {
                        // notify: the status has changed
                        this.EnabledLog(this, EventArgs.Empty);
                    }
                }
                else
                {
                    if (this.DisabledLog != null)
                    {
                        // notify: the status has changed
                        this.DisabledLog(this, EventArgs.Empty);
                    }
                }
            }
        }
        /// <summary>
		/// Gets or sets the LogPath.
		/// </summary>
        public string LogPath
        {
            get
            {
                return this.logPath;
            } 

            set
            {
                // validate: the log path
                if (value == null || value == string.Empty || !Directory.Exists(value))
                {
                    // set to the default
                    value = Path.Combine(Application.UserAppDataPath, "Logs");

                    // check: the directory exists
                    if (!Directory.Exists(value))
                    {
                        // If this creation fails, the error is only reported and the default path
                        // is still assigned below. LogPath can therefore name a folder that does
                        // not exist.
                        try
                        {
                            // attempt to create the directory
                            Directory.CreateDirectory(value);
                        }
                        catch (Exception e)
                        {
                            // The error is routed to the global handler so the setter still
                            // finishes and assigns the default path.
                            GlobalErrorHandler.OnChipmunkException(this, new ExceptionEventArgs(e));
                        }
                    }
                }

                // PathChanged fires only when the resolved path differs from the current one.
                // Setting an invalid path while already on the default raises no event, and the
                // string comparison is case-sensitive.
                if (value != this.logPath)
                {
                    // save the information
                    this.logPath = value;

                    if (this.PathChanged != null)
                    {
                        // notify: of the change in path
                        this.PathChanged(this, EventArgs.Empty);
                    }
                }
            }
        }
        /// <summary>
		/// Gets or sets the LCDLine1.
		/// </summary>
        public LEDTheme LCDLine1
        {
            get
            {
                // The theme is built on first read, so a deserialized instance with no saved theme
                // still returns Yellow. Reading the property also stores that default, so it is
                // saved next time.
                if (ledLine1 == null)
                {
                    ledLine1 = new LEDTheme(Chipmunk.Common.LEDThemeType.Yellow);
                }
                return this.ledLine1;
            }

            set
            {
                // Assigning null here is allowed, and the next read replaces it with the Yellow
                // default.
                this.ledLine1 = value;
            }
        }
        /// <summary>
		/// Gets or sets the LCDLine2.
		/// </summary>
        public LEDTheme LCDLine2
        {
            get
            {
                if (ledLine2 == null)
                {
                    // Line 2 gets its default on first read just as line 1 does, but with Magenta.
                    ledLine2 = new LEDTheme(Chipmunk.Common.LEDThemeType.Magenta);
                }
                return this.ledLine2;
            }

            set
            {
                this.ledLine2 = value;
            }
        }
        /// <summary>
        /// Gets or sets the FirstTime.
        /// </summary>
        public bool FirstTime
        {
            get
            {
                return this.firstTime;
            }

            set
            {
                this.firstTime = value;
            }
        }
        /// <summary>
		/// Gets or sets the Build.
		/// </summary>
        public string Build
        {
            get
            {
                return this.build.ToString();
            }

            set
            {
                this.build = new Version(value);
            }
        }
        /// <summary>
		/// Gets or sets the LuaPersistableData.
		/// </summary>
        public SerializableHashtable LuaPersistableData
        {
            get 
            {
                // null check
                if (this.sh == null)
                {
                    // create the hash table
                    this.sh = new SerializableHashtable();
                }

                // return the hash table
                return this.sh;
            }

            set 
            { 
                // save the incoming hash table
                this.sh = value; 
            }
        }
        #endregion
    }
}
