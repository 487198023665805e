/*
 * Owns the single, process-wide NLua state and runs script chunks against it. GetInstance builds
 * the one ScriptingHost. Building it registers the Chipmunk tables, the Controller and persisted
 * data, then subscribes to plugin events. Each incoming plugin payload becomes
 * Chipmunk.LastPayload and is relayed through the Controller. Every access to the Lua state is
 * serialized on the static syncRoot, and ResetScriptingEngine swaps in a fresh state under that
 * lock. The four-output DoString collects whatever payloads the script sends while it runs.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

using NLua;
using Chipmunk.Plugins.Interfaces;
using Chipmunk.Common;

namespace Chipmunk
{
	[Serializable()]
	internal sealed partial class ScriptingHost : MarshalByRefObject, IScriptingHost
	{
		#region Events

		delegate ScriptingHostEventArgs DoStringHandler(string chunck, IPayload payload);

		[field: NonSerialized]
		internal event PluginHostEventHandler CommandSent;

		[field: NonSerialized]
		internal event PluginHostEventHandler EventSent;

		[field: NonSerialized]
		internal event ScriptingHostEventHandler LuaPrint;
		
		public event EventHandler ScriptingEngineReset;
		
		#endregion

		#region Constructors

		/// <summary>
		/// Returning null gives this remoting object an unlimited lease, so it is not discarded
		/// while other application domains still reference it.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			return null;
		}
		
		private ScriptingHost()
		{
			Splasher.Status = "Initializing Lua 5.1.1 Scripting...";

			pluginHost = PluginHost.GetInstance();
			ScriptingHost.lua = new Lua();
			this.controller = new Controller(this);
			
			try
			{
				// A failure to create the script folder is ignored, and the host still starts.
				string folder = Path.Combine(Application.UserAppDataPath, @"Plugins\Lua");
				
				if (! Directory.Exists(folder))
				{
					Directory.CreateDirectory(folder);
				}
			}
			catch
			{
			}

			// Registration comes before the subscription, so no plugin payload reaches a Lua state
			// that lacks the Chipmunk tables.
			Register();
			pluginHost.PluginEvent += new PluginHostEventHandler(OnPluginEvent);
		}

		#endregion
		#region Event Handlers

		void OnPluginEvent(System.Object sender, PluginHostEventArgs e)
		{
			if (e.Payload != null)
			{
				DoStringInternal(e.Payload);
			}
		}

		#endregion
		#region Methods

		/// <summary>
		/// Created by the static constructor before any instance exists. Every method that touches
		/// lua locks on it.
		/// </summary>
		[NonSerialized()]
		private static readonly object syncRoot;
		
		[NonSerialized()]
		private static IPayload lastPayload = null;
		
		/// <summary>
		/// Filled by OnPayloadSent only while the four-output DoString is running, and emptied at
		/// its end.
		/// </summary>
		[NonSerialized()]
		private static List<IPayload> plds = new List<IPayload>();
		

		#region Static

		static ScriptingHost()
		{
			ScriptingHost.syncRoot = new object();
		}
		
		/// <summary>
		/// Double-checked locking: the inner null test stops two threads that both passed the outer
		/// test from building two hosts.
		/// </summary>
		internal static ScriptingHost GetInstance()
		{
			if (ScriptingHost.scriptingHost == null)
			{
				lock(syncRoot)
				{
					if (ScriptingHost.scriptingHost == null)
					{
						ScriptingHost.scriptingHost = new ScriptingHost();
					}
				}
			}
			return ScriptingHost.scriptingHost;
		}

		#endregion

		internal Lua Lua
		{
			get
			{
				return lua;
			}
		}

		internal object SyncRoot
		{
			get
			{
				return syncRoot;
			}
		}

		/// <summary>
		/// The global table of the Lua state, which holds the script variables.
		/// </summary>
		internal LuaTable GetVariables()
		{
			lock (syncRoot)
			{
				// _G is Lua's global environment, so this table holds every global a script has
				// set.
				return lua.GetTable("_G");
			}
		}

		internal ScriptingHostEventArgs DoStringInternal(string chunk)
		{
			return DoStringInternal(chunk, null);
		}

		internal ScriptingHostEventArgs DoString(string chunk, IPayload payload)
		{
			return DoStringInternal(chunk, payload);
		}

		/// <summary>
		/// Storage is cleared first and then refilled with plain entries only. Keys must be string,
		/// double or long, and values string, double, long or bool. For example, {count=3,
		/// name="x", f=function} keeps count and name. Nested tables, functions and userdata are
		/// dropped. On an exception, storage keeps whatever had been copied when it was thrown.
		/// </summary>
		internal void SaveLuaPersistableData()
		{
			IsolatedStorage.Settings.LuaPersistableData.Clear();
			
		 	try
			{
				LuaTable table;
				lock (syncRoot)
				{
					// NLua's indexer follows the dotted path, so this reads the LuaPersistableData
					// field of the Chipmunk table.
					table = lua["Chipmunk.LuaPersistableData"] as LuaTable;
					
					if (table != null)
					{
						foreach (DictionaryEntry item in (IDictionary)lua.GetTableDict(table))
						{
							if (item.Key is string || item.Key is double || item.Key is long)
							{
								if (item.Value is string || item.Value is double || item.Value is long || item.Value is bool)
								{
									IsolatedStorage.Settings.LuaPersistableData.Add(item);
								}
							}
						}
					}
				}
			}
			catch (Exception exception)
			{
				LoggingService.AddLogEntry ("Lua State Service",
				                            "PersistableData could not be saved. " + exception.ToString (),
				                            LogEntryType.Error);
			}
		}

		/// <summary>
		/// NewTable replaces any existing table with an empty one before the stored entries are
		/// copied in. For that reason it needs the Chipmunk table to exist already, which Register
		/// provides.
		/// </summary>
		internal void ReadLuaPersistableData()
		{
			try
			{
				LuaTable table;
				lock (syncRoot)
				{
					lua.NewTable("Chipmunk.LuaPersistableData");
					table = lua["Chipmunk.LuaPersistableData"] as LuaTable;
					
					if (table != null)
					{
						foreach (DictionaryEntry item in IsolatedStorage.Settings.LuaPersistableData)
						{
							table[item.Key] = item.Value;
						}
					}
				}
			}
			catch(Exception exception)
			{
				LoggingService.AddLogEntry ("Lua State Service",
				                            "PersistableData could not be read. " + exception.ToString (),
				                            LogEntryType.Error);
			}
		}

		/// <summary>
		/// The old state is disposed and the new one fully registered before listeners hear of the
		/// reset. Those listeners are the ScriptingEngineReset handlers and plugins, through an
		/// OnScriptingEngineReset payload.
		/// </summary>
		private void ReInitializeLua()
		{
			lock (syncRoot)
			{
				lua.Dispose();
				lua = new Lua();
				Register();
			}
			
			if (ScriptingEngineReset != null)
			{
				ScriptingEngineReset(null, System.EventArgs.Empty);
			}

			if (Common.StateService.ChipmunkEvents != null && this.pluginHost != null)
			{
				var payload = Common.StateService.ChipmunkEvents[EventType.OnScriptingEngineReset].GetPayload().ToPluginPayload();
				pluginHost.SendInternalEvent(payload);
			}
		}

		private void DoStringInternal(IPayload p)
		{
			DoStringInternal(null, p);
		}

		/// <summary>
		/// The payload is published before the chunk runs, so the script can read it as
		/// Chipmunk.LastPayload. Script errors come back inside the result rather than being
		/// thrown. A null chunk only records the payload and returns Empty.
		/// </summary>
		private ScriptingHostEventArgs DoStringInternal(string chunk, IPayload p)
		{
			lock (syncRoot)
			{
				if (p != null)
				{
					SetLastPayload(p);
				}
				
				if (chunk != null)
				{
					try
					{
						object[] returnValues = lua.DoString(chunk);
						return new ScriptingHostEventArgs(returnValues);
					}
					catch (Exception exc)
					{
						return new ScriptingHostEventArgs(exc);
					}
				}
			}
			
			return ScriptingHostEventArgs.Empty;
		}

		/// <summary>
		/// The order matters: Chipmunk must exist before its subtables are created, and the
		/// controller and persisted data must be in place before the Chipmunk module is required.
		/// The first exception is logged as Fatal and the remaining steps are skipped.
		/// </summary>
		private void Register()
		{
			try
			{
				// NLua hands strings over as ASCII unless told otherwise; payloads and scripts carry any text.
				lua.State.Encoding = System.Text.Encoding.UTF8;
				lua.NewTable("Chipmunk");
				lua.NewTable("Chipmunk.LastPayload");
				lua.NewTable("Chipmunk.Plugins");

				lua["Chipmunk.Controller"] = controller;
				ReadLuaPersistableData();
				// require looks for the Chipmunk module in the Plugins\Lua folder first.
				string folder = Path.Combine(Path.Combine(Application.UserAppDataPath, "Plugins"), "Lua");
				// For example, a folder X gives "X\?.lua;" followed by the previous search path,
				// so scripts in X win.
				lua["package.path"] = Path.Combine(folder, "?.lua") + ";" + lua["package.path"];
				lua.DoString("require \"Chipmunk\"");
			}
			catch(Exception exception)
			{
				LoggingService.AddLogEntry("Scripting Host", exception.ToString(), LogEntryType.Fatal);
			}
		}

		/// <summary>
		/// The static field also serves Controller.GetLastPayload, and the controller then raises
		/// its own PluginEvent. The caller holds syncRoot.
		/// </summary>
		private void SetLastPayload(IPayload payload)
		{
			lastPayload = payload;
			// Scripts read the triggering payload as Chipmunk.LastPayload.
			lua["Chipmunk.LastPayload"] = payload;
			this.controller.OnPluginEvent(payload);
		}

		void OnPayloadSent(object sender, PluginHostEventArgs e)
		{
			plds.Add(e.Payload);
		}

		#endregion

		#region Data Members

		[NonSerialized()]
		static Lua lua;

		[NonSerialized()]
		static ScriptingHost scriptingHost;

		[NonSerialized()]
		PluginHost pluginHost;

		[NonSerialized()]
		Controller controller;
		
		#endregion
		#region IScriptingService Members

		public void ResetScriptingEngine()
		{
			ReInitializeLua();
		}

		public void RegisterFunction(string path, object target, System.Reflection.MethodInfo method)
		{
			lock(syncRoot)
			{
				try
				{
					lua.RegisterFunction(path, target, method);
				}
				catch(Exception exception)
				{
					LoggingService.AddLogEntry("Scripting Host", exception.ToString(), LogEntryType.Fatal);
				}
			}
		}

		#endregion

		#region Internal IScriptingHost Members

		void IScriptingHost.DoString(string chunk)
		{
			DoStringInternal(chunk);
		}

		void IScriptingHost.DoString(string chunk, out string formattedResult)
		{
			formattedResult = DoStringInternal(chunk).ToString();
		}

		void IScriptingHost.DoString(string chunk, out System.Exception exception, out object[] output)
		{
			ScriptingHostEventArgs scriptingHostEventArgs = DoStringInternal(chunk);
			exception = scriptingHostEventArgs.Error;
			output = scriptingHostEventArgs.ReturnValues;
		}

		/// <summary>
		/// OnPayloadSent is attached only for this run, so just the payloads that the chunk sends
		/// through SendCommand or SendEvent are captured. Removing a new but equal delegate works
		/// because delegates with the same target and method compare equal.
		/// </summary>
		void IScriptingHost.DoString(string chunk, out System.Exception exception, out object[] output, out IPayload[] payload)
		{
			this.CommandSent += new PluginHostEventHandler(OnPayloadSent);
			this.EventSent += new PluginHostEventHandler(OnPayloadSent);

			ScriptingHostEventArgs scriptingHostEventArgs = DoStringInternal(chunk);

			this.CommandSent -= new PluginHostEventHandler(OnPayloadSent);
			this.EventSent -= new PluginHostEventHandler(OnPayloadSent);

			exception = scriptingHostEventArgs.Error;
			output = scriptingHostEventArgs.ReturnValues;
			payload = plds.ToArray();
			plds.Clear();
		}
		
		#endregion
	}
}
