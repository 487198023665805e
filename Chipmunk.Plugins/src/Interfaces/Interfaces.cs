/*
 * Defines the contract between the Chipmunk host and its plugins. A plugin exposes its identity,
 * dialogs, settings and Transmit through IPlugin. The host gives it IPluginHost to send events,
 * log, save settings, run scripts and invoke calls through itself. Payloads carry a device ID, an
 * event string and named variables. IProperties stores typed settings by key, and IXmlPersistable
 * lets an object round-trip through XML. IChipmunkPlugin and IAppDomainPlugin add no members.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Chipmunk.Common;

namespace Chipmunk.Plugins.Interfaces
{
	/// <summary>
	/// The members every plugin offers to the host.
	/// </summary>
	public interface IPlugin
	{
		string Name { get; }
		string Description { get; }
		string Author { get; }
		DateTime Date { get; }
		int DeviceID { get; }
		string Section { get; }
		/// <summary>
		/// Settable, so a plugin can be handed its host after it is constructed.
		/// </summary>
		IPluginHost PluginHost { get; set; }
		bool UsesCommandDialog { get; }
		LearnDialog UsesLearnDialog { get; }
		bool UsesSettingsDialog { get; }
		Version Version { get; }
		IPayload LaunchCommandDialog(IPayload payload);
		IPayload LaunchLearnDialog(IPayload payload);
		void LaunchSettingsDialog();
		void LoadSettings(IProperties settings);
		void SaveSettings(IProperties settings);
		/// <summary>
		/// In the Serial plugin, the dialog stores the text as EventString and the port in a "Port"
		/// variable for this to read.
		/// </summary>
		void Transmit(IPayload payload);
	}

	/// <summary>
	/// A plugin loaded into Chipmunk's own application domain.
	/// </summary>
	public interface IChipmunkPlugin : IPlugin
	{
	}

	/// <summary>
	/// A plugin loaded into an application domain of its own.
	/// </summary>
	public interface IAppDomainPlugin : IPlugin
	{
	}

	public delegate void PropertyEventHandler(object sender, IPropertyEventArgs e);

	/// <summary>
	/// The bool result lets a handler answer whether a plugin event payload matches a command tree
	/// payload, and the event args carry both.
	/// </summary>
	public delegate bool ComparePayloadsEventHandler(IPluginHost sender, IComparePayloadEventArgs e);

	/// <summary>
	/// What the host offers its plugins.
	/// </summary>
	public interface IPluginHost
	{
		event EventHandler PluginEventsEnabled;
		event EventHandler PluginEventsDisabled;
		event ComparePayloadsEventHandler ComparePayloads;
		void SendEvent(IPlugin plugin, IPayload payload);
		void AddLogEntry(ILogEntry logEntry);
		IScriptingHost ScriptingHost { get; }
		string LaunchLuaScriptEditor(string script);
		void SaveSettings(IPlugin plugin);
		/// <summary>
		/// Two ways to run code through the host: a delegate with its argument array, or an
		/// ISurrogateInvoker whose parameterless Invoke carries its own state. Both return the
		/// call's result as an object.
		/// </summary>
		object Invoke(Delegate method, object[] args);
		object Invoke(ISurrogateInvoker invoker);
		/// <summary>
		/// A flags value, so bits combine: Activated | Idle is 16 + 32 = 48.
		/// </summary>
		Status Status { get; }
		IWin32Window IWin32Window { get; }
		void LaunchSettingsDialog(int deviceID);
		IPayload LaunchCommandDialog(int deviceID, IPayload payload);
		IPayload LaunchCommandDialog(int deviceID);
	}

	public interface IScriptingHost
	{
		event EventHandler ScriptingEngineReset;
		void DoString(string chunk);
		void DoString(string chunk, out string formattedResult);
		/// <summary>
		/// Later overloads add out parameters, first an exception and output values, then also
		/// payloads.
		/// </summary>
		void DoString(string chunk, out Exception exception, out object[] output);
		void DoString(string chunk, out Exception exception, out object[] output, out IPayload[] payload);
		void RegisterFunction(string path, object target, MethodInfo method);
		void ResetScriptingEngine();
	}

	public interface IPayload
	{
		int DeviceID { get; set; }
		string EventString { get; set; }
		IVariableCollection Variables { get; }
		string ToXml();
	}

	public interface IVariable
	{
		string Name { get; set; }
		string Value { get; set; }
	}

	/// <summary>
	/// Adds lookup by name to an ordinary collection; the Serial dialog reads Variables["Port"] and
	/// checks the result for null.
	/// </summary>
	public interface IVariableCollection : ICollection<IVariable>
	{
		/// <summary>
		/// The variable of that name, or null when there is none.
		/// </summary>
		IVariable this[string name] { get; }
	}

	public interface IXmlPersistable
	{
		IXmlPersistable CreateFromXml(XmlElement xmlElement);
		XmlElement WriteToXml(XmlDocument xmlDocument);
	}

	public interface IProperties
	{
		/// <summary>
		/// Handlers get the key together with the old and new values through IPropertyEventArgs.
		/// </summary>
		event PropertyEventHandler PropertyChanged;
		bool ContainsKey(string key);
		/// <summary>
		/// The overload is picked by the static type of the second argument, so a literal 5 reads
		/// an int, 5L a long and (byte)5 a byte.
		/// </summary>
		IXmlPersistable GetProperty(string key, IXmlPersistable defaultValue);
		byte GetProperty(string key, byte defaultValue);
		short GetProperty(string key, short defaultValue);
		int GetProperty(string key, int defaultValue);
		long GetProperty(string key, long defaultValue);
		bool GetProperty(string key, bool defaultValue);
		string GetProperty(string key, string defaultValue);
		Enum GetProperty(string key, Enum defaultValue);
		void SetProperty(string key, IXmlPersistable defaultValue);
		void SetProperty(string key, byte defaultValue);
		void SetProperty(string key, short defaultValue);
		void SetProperty(string key, int defaultValue);
		void SetProperty(string key, long defaultValue);
		void SetProperty(string key, bool defaultValue);
		void SetProperty(string key, string defaultValue);
		void SetProperty(string key, Enum defaultValue);
	}

	public interface ILogEntry
	{
		string Caption { get; set; }
		string Description { get; set; }
		DateTime LogEntryTime { get; set; }
		/// <summary>
		/// Several names share a value, so Error, ErrorMessage and BugError are all 3 and cannot be
		/// told apart once stored.
		/// </summary>
		LogEntryType LogEntryType { get; set; }
		int PluginID { get; set; }
		string PluginName { get; set; }
	}

	public interface ISurrogateInvoker
	{
		object Invoke();
	}

	public interface IPropertyEventArgs
	{
		IProperties Properties { get; }
		string Key { get; }
		object NewValue { get; }
		object OldValue { get; }
	}

	public interface IComparePayloadEventArgs
	{
		IPayload PluginEventPayload { get; }
		IPayload CommandTreeEventPayload { get; }
	}
}
