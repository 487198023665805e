/*
 * Holds process-wide application state in static members: an ID counter, the lock-guarded Status
 * with its ChangeState notification, flags, license and file-type values, lazily created event,
 * command and event-filter collections, and the cached assembly version. Settings are read from
 * and written to one config file under Application.UserAppDataPath through the PropertyService
 * singleton. Reading then calls PropertyManager.LoadProperties once the file has been loaded. Only
 * Status is guarded by a lock; the other members are plain fields read and written without
 * synchronization.
 */
namespace Chipmunk.Common
{
	using System;
	using System.IO;
	using System.Reflection;
	using System.Threading;
	using System.Security.Permissions;
	using System.Windows.Forms;
	using Chipmunk.Data;
	using Chipmunk.Factory;
	using Chipmunk.Interfaces;
	using Chipmunk.Plugins.Framework;
	using Chipmunk.Plugins.Interfaces;

	internal class StateService
	{
		/// <summary>
		/// Strong-name public key used by StrongNameIdentityPermission demands, here on the static
		/// constructor and also by other classes such as DawnDusk; being const, it can appear in
		/// attribute arguments.
		/// </summary>
		internal const string ChipmunkPublicKey = "0024000004800000940000000602000000240000525341310004000001000100e1ef22c2988814adfd071e27b9332207c1426530881f3abc6a3bd4244ae70fd1c69f4790dd0e30555a49841073ed3f820c4877249a9a0e3b587df6485b7dab6e24d2d5a0eec8c8ef512edf6475b50af1b74ef8225b77615b3abb38c2902ab86c1933b34f68ea0649345c897ed0ffdac49af04e3e4c7a3f33df0df894a4aa7bc0";
		/// <summary>
		/// Highest ID handed out so far: GetNextID increments it, the MaxID setter can only raise
		/// it, and ResetID is the only member that lowers it, back to 0.
		/// </summary>
		private static int maxID = 0;
		private static bool commandTreeChanged = false;
		private static bool pluginPropertiesLoaded = false;
		private static Common.FileType fileType = FileType.None; 
		private static Status status = Status.Initializing;
		private static LicenseMode licenseMode = LicenseMode.None;
		private static string licensedUser = string.Empty;
		private static string serialNumber = string.Empty;
		private static string licenseKey = string.Empty;
		/// <summary>
		/// Captured once when the type is initialized, formatted with the current culture, and
		/// exposed read-only through LastStarted.
		/// </summary>
		private static string lastStarted = DateTime.Now.ToString();
		private static Version assemblyVersion;
		private static int daysInUse = 0;
		/// <summary>
		/// Fixed values exposed read-only through TrialPeriod and TrialItemLimit; nothing in this
		/// class changes them.
		/// </summary>
		private static readonly int trialPeriod = 30;
		private static readonly int trialItemLimit = 101;
		private static MainForm mainForm;


		private static IDataProvider commandTreeProvider = new CommandTreeProvider();

		/// <summary>
		/// These stay null until first read; each getter creates an empty collection on demand, so
		/// assigning null through a setter makes the next read return a new empty collection.
		/// </summary>
		private static EventCollection chipmunkEvents = null;
		private static CommandCollection chipmunkCommands = null;
		private static EventFilterCollection chipmunkEventFilters = null;

		/// <summary>
		/// Guards only status; every other field is accessed without locking.
		/// </summary>
		private static readonly object syncLock = new object();

		internal static event ChangeStateHandler ChangeState;
	
		/// <summary>
		/// Static constructor.
		/// </summary>
		[StrongNameIdentityPermission(SecurityAction.Demand, PublicKey = ChipmunkPublicKey)]
		static StateService()
		{
			new StateService();
			commandTreeProvider = new CommandTreeProvider();
		}

		// Resets the Max ID
		internal static void ResetID()
		{
			StateService.maxID = 0;
		}

		/// <summary>
		/// Session maxinum ID value.
		/// </summary>
		internal static int MaxID
		{
			get { return StateService.maxID; }
			// Only ever raises the maximum: with maxID at 5, assigning 3 leaves 5 and assigning 9
			// gives 9, after which GetNextID returns 10.
			set	{ StateService.maxID = value > StateService.maxID ? value: StateService.maxID; }
		}

		internal static Status Status
		{
			get 
			{ 
				lock(syncLock)
				{
					return status;
				}
			}

			set
			{
				lock(syncLock)
				{
					Status before = status;
					status = value;

					if(ChangeState != null)
					{
						// The event is raised while syncLock is still held, so handlers run under
						// the lock; a handler on the same thread can read Status again because
						// Monitor locks are re-entrant, but other threads block until the handlers
						// return. It fires even when the value is unchanged, with a null sender
						// and the old and new values.
						ChangeState(null, new ChangeStateEventArgs(before, status));
					}
				}
			}
		}
		
		/// <summary>
		/// Loads the application settings from file
		/// </summary>
		internal static void ReadApplicationSettings()
		{
			// read the application settings
			PropertyService.GetInstance()
				.ReadFromFile(Path.Combine(Application.UserAppDataPath, "Chipmunk.Plugins.Properties.config"));

			// plugin properties for processing those in PluginCollection.LoadPlugins()
			StateService.PropertyPageManager.LoadProperties();
		}

		/// <summary>
		/// Writes the application settings to file
		/// </summary>
		internal static void WriteApplicationSettings()
		{
			// write application settings
			PropertyService.GetInstance()
						.WriteToFile(Path.Combine(Application.UserAppDataPath, "Chipmunk.Plugins.Properties.config"));
		} 

		/// <summary>
		/// Returns a unique id for an item: Thread-Safe
		/// </summary>
		/// <returns></returns>
		internal static int GetNextID()
		{
			// After ResetID the first call returns 1, the next 2, and so on.
			Interlocked.Increment(ref StateService.maxID);
			return StateService.maxID;
		}	

		internal static bool CommandTreeChanged
		{
			get { return commandTreeChanged; }
			set { commandTreeChanged = value; }
		}

		internal static bool PluginPropertiesLoaded
		{
			get { return pluginPropertiesLoaded; }
			set { pluginPropertiesLoaded = value; }
		}

		internal static FileType FileType
		{
			get { return fileType; }
			set { fileType = value; }
		}

		internal static IDataProvider CommandTreeProvider
		{
			get{ return StateService.commandTreeProvider; }
			set{ StateService.commandTreeProvider = value; }
		}

		internal static MainForm MainWindow
		{
			get { return mainForm; }
			set { mainForm = value; }
		}
		internal static LicenseMode LicenseMode
		{
			get { return StateService.licenseMode; }
			set { StateService.licenseMode = value; }
		}
		internal static string LicensedUser
		{
			get { return StateService.licensedUser; }
			set { StateService.licensedUser = value; }
		}
		internal static string SerialNumber
		{
			get { return StateService.serialNumber; }
			set { StateService.serialNumber = value; }
		}
		internal static string LicenseKey
		{
			get { return StateService.licenseKey; }
			set { StateService.licenseKey = value; }
		}
		internal static string LastStarted
		{
			get { return StateService.lastStarted; }
		}
		internal static int DaysInUse
		{
			get { return StateService.daysInUse; }
			set { StateService.daysInUse = value; }
		}
		internal static int TrialPeriod	
		{
			get { return StateService.trialPeriod; }
		}
		internal static int TrialItemLimit
		{
			get { return StateService.trialItemLimit; }
		}

		internal static IProperties Properties
		{
			// Same PropertyService instance that ReadApplicationSettings fills and
			// WriteApplicationSettings saves.
			get { return PropertyService.GetInstance() ; }
		}

		internal static Chipmunk.PropertyManager PropertyPageManager
		{
			get	{ return Chipmunk.PropertyManager.GetInstance() ; }
		}

		internal static System.Version AssemblyVersion
		{
			get
			{
				// Looked up by reflection on first read and cached; later reads return the stored
				// Version.
				if(Common.StateService.assemblyVersion == null)
				{
					Common.StateService.assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version;
				}

				return Common.StateService.assemblyVersion;
			}
		}

		internal static EventCollection ChipmunkEvents
		{
			get
			{
				if(chipmunkEvents == null)
				{
					chipmunkEvents = new EventCollection();
				}

				return StateService.chipmunkEvents;
			}

			set	{ StateService.chipmunkEvents = value; }
		}

		internal static CommandCollection ChipmunkCommands
		{
			get
			{
				if(chipmunkCommands == null)
				{
					chipmunkCommands = new CommandCollection();
				}

				return StateService.chipmunkCommands;
			}

			set	{ StateService.chipmunkCommands = value; }
		}

		internal static EventFilterCollection ChipmunkEventFilters
		{
			get
			{
				if(chipmunkEventFilters == null)
				{
					chipmunkEventFilters = new EventFilterCollection();
				}

				return StateService.chipmunkEventFilters;
			}

			set	{ StateService.chipmunkEventFilters = value; }
		}
	}
}
