/*
 * Tests the Lua scripting host inside the running program: scripts fired by macros, scripts
 * calling back into the controller, functions registered from .NET, plugin bindings after an
 * engine reset, persistable data, error results, print and non-ASCII text. Most calls go through
 * the IScriptingHost that the program's PluginHost hands out, the same way a plugin reaches it.
 * Run fails the test on any Lua error and returns the chunk's values. The class shares the program
 * collection because it installs trees and changes the same engine as the event tests.
 */
extern alias chipmunk;
using System;
using System.IO;
using Chipmunk.Plugins.Interfaces;
using chipmunk::Chipmunk.CommandTree;
using chipmunk::Chipmunk.Common;
using Chipmunk.Tests.Core;
using Xunit;

namespace Chipmunk.Tests.Lua
{
	using chipmunk::Chipmunk;

	[Collection("Chipmunk program")]
	public class ScriptingTests
	{
		private static IScriptingHost Host
		{
			get { return ((IPluginHost)PluginHost.GetInstance()).ScriptingHost; }
		}

		private static object[] Run(string chunk)
		{
			Exception error;
			object[] output;
			// Any reported error fails the test at once. output holds the chunk's return values in
			// order, the first one at index 0.
			Host.DoString(chunk, out error, out output);
			Assert.Null(error);
			return output;
		}

		[Fact]
		public void ScriptCommandFiredByAnEventSeesTheTriggeringPayload()
		{
			Macro macro = ChipmunkProgram.MacroOn(EventType.OnChipmunkDusk,
				ChipmunkProgram.CommandOf(CommandType.Script, "Chipmunk.Seen = Chipmunk.LastPayload.EventString"));
			Root root = new Root();
			root.Add(macro);
			ChipmunkProgram.Use(root);
			// Clearing Seen first keeps a value left by an earlier run from satisfying the wait.
			Run("Chipmunk.Seen = nil");

			ChipmunkProgram.SendEvent(EventType.OnChipmunkDusk);

			ChipmunkProgram.WaitUntil(() => "OnChipmunkDusk".Equals(Run("return Chipmunk.Seen")[0]));
		}

		[Fact]
		public void ScriptRunsAMacroByItsIdAndSendsACommandPayload()
		{
			Command counter = ChipmunkProgram.Counter();
			Macro macro = ChipmunkProgram.MacroOn(EventType.OnChipmunkOpen, counter);
			Command target = ChipmunkProgram.Counter();
			target.Enabled = false;
			Root root = new Root();
			root.Add(macro);
			root.Add(target);
			ChipmunkProgram.Use(root);

			// ExecuteByID runs the macro, and its counter then moves from 1 to 2.
			Run("Chipmunk.Controller:ExecuteByID(" + macro.ID + ")");
			// a Chipmunk command built in Lua, as Command.ToLuaScript writes it
			Run(ChipmunkProgram.CommandOf(CommandType.Enable, target.ID.ToString()).ToLuaScript());

			ChipmunkProgram.WaitUntil(() => counter.ToggleCurrent == 2);
			Assert.True(target.Enabled);
		}

		/// <summary>
		/// Public so that GetMethod finds it by name when it is registered as a Lua function below.
		/// </summary>
		public int Add(int a, int b)
		{
			return a + b;
		}

		[Fact]
		public void PluginScriptSeesItsPayloadAndCallsARegisteredFunction()
		{
			// The table has to exist before a function can be registered under a path inside it.
			Host.DoString("Chipmunk.Plugins.Test = {}");
			Host.RegisterFunction("Chipmunk.Plugins.Test.Add", this, GetType().GetMethod("Add"));
			Chipmunk.Plugins.Payload payload = new Chipmunk.Plugins.Payload(5, "IR [1]");

			// as the GC-100 and serial plugins run their scripts: the payload's Lua table first
			string formatted;
			// The payload's chunk sets the global LastPayload before the return runs. The
			// formatted result lists each returned value on its own line after a header: 5 from
			// Add(2, 3), then the event string.
			Host.DoString(payload.ToLuaString() + " return Chipmunk.Plugins.Test.Add(2, 3), LastPayload.EventString", out formatted);

			Assert.Equal("Returned Values:" + Environment.NewLine + "5" + Environment.NewLine + "IR [1]" + Environment.NewLine, formatted);
		}

		[Fact]
		public void TcpClientPluginBindsItsClassesAgainAfterAnEngineReset()
		{
			Chipmunk.Plugins.TCPClient.Program plugin = new Chipmunk.Plugins.TCPClient.Program();
			plugin.PluginHost = PluginHost.GetInstance();
			plugin.LoadSettings(null);
			Assert.Equal(true, Run("return Chipmunk.Plugins.TCPClient.Client ~= nil")[0]);

			// The reset drops the engine's globals, so the check below passes only if the plugin
			// has bound its classes again.
			Host.ResetScriptingEngine();

			Assert.Equal(true, Run("return Chipmunk.Plugins.TCPClient.Client ~= nil and Chipmunk.Payload() ~= nil")[0]);
		}

		[Fact]
		public void PersistableLuaDataIsWrittenAfreshAtEachSave()
		{
			// the settings file is written by XmlSerializer, as IsolatedStorage.SaveSettings does
			System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(Settings));
			Run("Chipmunk.LuaPersistableData.first = 1");
			ScriptingHost.GetInstance().SaveLuaPersistableData();
			// The settings are serialized between the two saves as a settings save would do it.
			// The final XML must still hold the first key next to the second value.
			serializer.Serialize(new StringWriter(), IsolatedStorage.Settings);

			Run("Chipmunk.LuaPersistableData.second = 'two'");
			ScriptingHost.GetInstance().SaveLuaPersistableData();
			StringWriter xml = new StringWriter();
			serializer.Serialize(xml, IsolatedStorage.Settings);

			Assert.Contains(">first<", xml.ToString());
			Assert.Contains(">two<", xml.ToString());
		}

		[Fact]
		public void ScriptErrorComesBackAsAnErrorResult()
		{
			// Errors come back as a result object rather than an exception. Its text starts with
			// "Lua Error:" and contains the script's message.
			ScriptingHostEventArgs result = ScriptingHost.GetInstance().DoString("error('broken')", null);

			Assert.Equal(ScriptingHostResult.Error, result.ScriptingHostResult);
			Assert.StartsWith("Lua Error:", result.ToString());
			Assert.Contains("broken", result.ToString());
		}

		[Fact]
		public void PrintHandsAllItsArgumentsToThePrintListeners()
		{
			object[] printed = null;
			// The handler keeps the ReturnValues of the last print call it received.
			ScriptingHostEventHandler listener = (sender, e) => printed = e.ReturnValues;
			ScriptingHost.GetInstance().LuaPrint += listener;
			try
			{
				Run("Chipmunk.Controller:Print('a', 2)");
			}
			finally
			{
				// The scripting host is shared, so the handler is removed even when Run fails, so
				// that later tests do not write into this test's variable.
				ScriptingHost.GetInstance().LuaPrint -= listener;
			}

			Assert.Equal(2, printed.Length);
			Assert.Equal("a", printed[0]);
		}

		[Fact]
		public void TextBeyondAsciiPassesThroughLuaUnchanged()
		{
			// Characters outside ASCII must come back as the same .NET string after a round trip
			// through the engine.
			Assert.Equal("Gr\u00fc\u00dfe \u00a9", Run("return 'Gr\u00fc\u00dfe \u00a9'")[0]);
		}
	}
}
