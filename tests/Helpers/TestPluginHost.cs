/*
 * Implements both the plugin-host and the scripting-host interfaces so that a plugin can be driven
 * without the program. Whatever the plugin sends as events, log entries or Lua chunks is appended
 * to public lists. Dialog and scripting calls hand back their input or empty results, and the
 * status always reads Idle. Tests inspect these lists, using WaitForEvent when a plugin sends from
 * its own threads. ComparePayloads is raised only through RaiseComparePayloads, which lets a test
 * run a plugin's own matching logic.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Chipmunk.Common;
using Chipmunk.Plugins.Interfaces;

namespace Chipmunk.Tests.Helpers
{
	/// <summary>
	/// A host for tests that drive a plugin on its own: it records what the plugin sends and runs
	/// no script.
	/// </summary>
	public class TestPluginHost : MarshalByRefObject, IPluginHost, IScriptingHost
	{
		/// <summary>
		/// Events and LogEntries are guarded by their own locks on every add and read here, since
		/// plugins may send from worker threads; Chunks is added to without a lock.
		/// </summary>
		public readonly List<IPayload> Events = new List<IPayload>();
		public readonly List<ILogEntry> LogEntries = new List<ILogEntry>();
		public readonly List<string> Chunks = new List<string>();

		public event EventHandler PluginEventsEnabled;
		public event EventHandler PluginEventsDisabled;
		public event ComparePayloadsEventHandler ComparePayloads;
		public event EventHandler ScriptingEngineReset;

		/// <summary>
		/// Waits until an event with that event string has arrived.
		/// </summary>
		public IPayload WaitForEvent(string eventString, int milliseconds = 5000)
		{
			// Polls every 20 ms until the deadline and returns the first payload in arrival order
			// whose event string matches, or null on timeout. Events that arrived before the call
			// count too, so callers clear Events when an earlier match must not be found.
			DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
			while (DateTime.Now < end)
			{
				lock (Events)
				{
					IPayload found = Events.Find(p => p.EventString == eventString);
					if (found != null)
					{
						return found;
					}
				}
				Thread.Sleep(20);
			}
			return null;
		}

		public bool RaiseComparePayloads(IPayload commandTreePayload, IPayload pluginPayload)
		{
			// A plugin must have subscribed first, because the event is invoked without a null
			// check. The return value is the subscribed handler's answer.
			return ComparePayloads(this, new Chipmunk.Plugins.PayloadEventArgs(commandTreePayload, pluginPayload));
		}

		public void SendEvent(IPlugin plugin, IPayload payload) { lock (Events) { Events.Add(payload); } }
		public void AddLogEntry(ILogEntry logEntry) { lock (LogEntries) { LogEntries.Add(logEntry); } }
		public IScriptingHost ScriptingHost { get { return this; } }
		public string LaunchLuaScriptEditor(string script) { return script; }
		public void SaveSettings(IPlugin plugin) { }
		/// <summary>
		/// The delegate runs on the calling thread; no switch to a UI thread takes place.
		/// </summary>
		public object Invoke(Delegate method, object[] args) { return method.DynamicInvoke(args); }
		public object Invoke(ISurrogateInvoker invoker) { return invoker.Invoke(); }
		public Status Status { get { return Status.Idle; } }
		public IWin32Window IWin32Window { get { return null; } }
		public void LaunchSettingsDialog(int deviceID) { }
		public IPayload LaunchCommandDialog(int deviceID, IPayload payload) { return payload; }
		public IPayload LaunchCommandDialog(int deviceID) { return null; }

		public void DoString(string chunk) { Chunks.Add(chunk); }
		public void DoString(string chunk, out string formattedResult) { Chunks.Add(chunk); formattedResult = string.Empty; }
		public void DoString(string chunk, out Exception exception, out object[] output) { Chunks.Add(chunk); exception = null; output = new object[0]; }
		public void DoString(string chunk, out Exception exception, out object[] output, out IPayload[] payload) { Chunks.Add(chunk); exception = null; output = new object[0]; payload = new IPayload[0]; }
		public void RegisterFunction(string path, object target, MethodInfo method) { }
		/// <summary>
		/// A reset only raises ScriptingEngineReset, which gives subscribed plugins the signal to
		/// register their Lua bindings again.
		/// </summary>
		public void ResetScriptingEngine() { if (ScriptingEngineReset != null) ScriptingEngineReset(this, EventArgs.Empty); }
	}
}
