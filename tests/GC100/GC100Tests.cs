/*
 * Drives the GC100 plugin and the NorsaVio library against a GC100Stub.Unit listening on loopback,
 * with a TestPluginHost collecting the events and log entries the plugin reports. xUnit builds a
 * fresh instance, and so a fresh plugin and host, for each test. Connect starts the unit, stores
 * the settings in TestProperties and calls LoadSettings, then reads the plugin's private static
 * unit collection to get the live NorsaVio.GC100. Commands go in through Transmit as payloads and
 * the unit records what it receives. Serial data and state changes the unit pushes come back as
 * host events named after the unit's address.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Xml;
using Chipmunk.Plugins;
using Chipmunk.Plugins.GC100;
using Chipmunk.Plugins.Interfaces;
using Chipmunk.Tests.Helpers;
using GC100Stub;
using NorsaVio;
using Xunit;

namespace Chipmunk.Tests.GC100
{
	using Program = Chipmunk.Plugins.GC100.Program;

	/// <summary>
	/// The plugin and NorsaVio against the stand-in unit on 127.0.0.1 at the fixed port 4998 (its
	/// serial module on 4999). One class, so the tests never share the port at the same time.
	/// </summary>
	public class GC100Tests : IDisposable
	{
		/// <summary>
		/// The timing words 0010 0020 0030 0040 are hex; the sendir assertion below expects them as
		/// 16, 32, 48 and 64.
		/// </summary>
		private const string Pronto = "0000 006D 0002 0000 0010 0020 0030 0040";
		private readonly TestPluginHost host = new TestPluginHost();
		private readonly Program plugin = new Program();
		private readonly TestProperties properties = new TestProperties();
		/// <summary>
		/// Stays null in tests that never call Connect, which is why Dispose checks it.
		/// </summary>
		private Unit unit;

		public GC100Tests()
		{
			plugin.PluginHost = host;
		}

		public void Dispose()
		{
			plugin.Dispose();
			if (unit != null)
				unit.Dispose();
		}

		/// <summary>
		/// Starts the unit (serial module 1, relay module 2, IR module 3 whose connector 3 is a
		/// sensor) and starts the plugin with the saved settings, as the program does.
		/// </summary>
		private NorsaVio.GC100 Connect(GC100Settings settings)
		{
			// With these modules the unit has serial connector 1:1, three relay connectors on
			// module 2 and IR connectors on module 3, where 3:3 is the sensor.
			unit = new Unit(IPAddress.Loopback, 4998, new string[] { "1 SERIAL", "3 RELAY", "3 IR" }, new string[] { "3:3" });
			unit.Start();
			properties.SetProperty("GC100Settings", settings);
			plugin.LoadSettings(properties);
			// Plugin events carry the unit's address as a prefix; OnLoad shows the plugin took the
			// settings.
			Assert.NotNull(host.WaitForEvent("127.0.0.1:OnLoad"));
			// The unit collection is a private static field, so it is read by reflection and
			// polled for up to 250 × 20 ms = 5 s until the connection adds the unit.
			GC100Collection units = (GC100Collection)typeof(Program).GetField("gc100Collection", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			for (int i = 0; i < 250 && units.Count == 0; i++)
				Thread.Sleep(20);
			return units["127.0.0.1"];
		}

		private static GC100Settings SavedUnit()
		{
			GC100Settings settings = new GC100Settings();
			NorsaVio.GC100 saved = new NorsaVio.GC100(IPAddress.Loopback);
			saved.FriendlyName = "Den";
			settings.GC100Collection.Add(saved);
			return settings;
		}

		private static Payload Command(string command, string moduleType, string name, string value)
		{
			// The payload carries the variables the plugin reads to pick the unit and module: its
			// address, its module type and an optional extra such as the serial address or the
			// repeat count.
			Payload payload = new Payload(9, command);
			payload.Variables.Add(new Variable("IPAddress", "127.0.0.1"));
			payload.Variables.Add(new Variable("ModuleType", moduleType));
			if (name != null)
				payload.Variables.Add(new Variable(name, value));
			return payload;
		}

		[Fact]
		public void StartConnectsTheSavedUnitAndReadsItsInventory()
		{
			NorsaVio.GC100 gc = Connect(SavedUnit());

			Assert.NotNull(gc);
			Assert.Equal("Den", gc.FriendlyName);
			Assert.Equal(4999, gc.SerialConnectors[new Address(1, 1)].Port);
			Assert.Equal(3, gc.RelayConnectors.Count);
			Assert.Equal(ConnectorType.IR, gc.IRConnectors[new Address(3, 1)].ConnectorType);
			Assert.Equal(ConnectorType.Sensor, gc.IRConnectors[new Address(3, 3)].ConnectorType);
			Assert.Equal("3.0-12", gc.Modules.GetByModuleAddress(3).Version);
			// A clean start writes nothing to the host's log.
			Assert.Empty(host.LogEntries);
		}

		[Fact]
		public void CommandsBuiltAsTheCommandDialogDoesReachTheUnit()
		{
			NorsaVio.GC100 gc = Connect(SavedUnit());
			IRConnector ir = gc.IRConnectors[new Address(3, 1)];

			// Serial text isn't sent on the command port; the unit's serial module 1 receives it,
			// which SerialReceived(1) checks below.
			plugin.Transmit(Command("PWR ON", "SerialPort", "Address", "1:1"));
			// GetSetStateComand(true) for relay 2:2 produces the setstate,2:2,1 line the unit
			// waits for below.
			plugin.Transmit(Command(gc.RelayConnectors[new Address(2, 2)].GetSetStateComand(true), "Relay", null, null));
			// With repeat 2, the sendir line ends in 38000,2,1 followed by the four timings, as
			// asserted below.
			plugin.Transmit(Command(ir.GetSendIRCommand(Pronto, 2, 2000), "IRRelay", "Repeat", "2"));
			plugin.Transmit(Command("stopir,3:1\r", "IRFile", "Repeat", "1"));

			Assert.NotNull(unit.WaitForCommand("setstate,2:2,1", 2000));
			Assert.EndsWith(",38000,2,1,16,32,48,64", unit.WaitForCommand("sendir,3:1,", 2000));
			Assert.NotNull(unit.WaitForCommand("stopir,3:1", 2000));
			// Serial data arrives on another connection, so the test polls for up to 100 × 20 ms =
			// 2 s before comparing.
			for (int i = 0; i < 100 && unit.SerialReceived(1) == string.Empty; i++)
				Thread.Sleep(20);
			Assert.Equal("PWR ON", unit.SerialReceived(1));
			Assert.Empty(host.LogEntries);
		}

		[Fact]
		public void ACodeLearnedFromAGcIrlIsSentWithAllItsTimings()
		{
			NorsaVio.GC100 gc = Connect(SavedUnit());
			string learned = null;
			gc.GCIRLReceive += delegate(object sender, GCIRLEventArgs e) { learned = e.ProntoCode; };

			// The unit pushes a GC-IRL learning line on serial port 1, which NorsaVio turns into a
			// Pronto code raised through GCIRLReceive.
			unit.PushSerial(1, "GC-IRL,40000,96,24,48,24,24,24\r");
			for (int i = 0; i < 100 && learned == null; i++)
				Thread.Sleep(20);

			// The pairs 96/24, 48/24 and 24/24 appear in hex as 0060 0018, 0030 0018 and 0018
			// 0018, which gives a pair count of 0003.
			Assert.Equal("0000 0067 0003 0000 0060 0018 0030 0018 0018 0018", learned);
			// Sending the learned code back gives 40000 again, with a repeat of 1 and an offset of
			// 1, and the same six timings.
			Assert.EndsWith(",40000,1,1,96,24,48,24,24,24\r", gc.IRConnectors[new Address(3, 2)].GetSendIRCommand(learned));

			// compressed: the letter A after the first pair repeats that pair
			learned = null;
			unit.PushSerial(1, "GC-IRL,40000,96,24A,48,24,24,24\r");
			for (int i = 0; i < 100 && learned == null; i++)
				Thread.Sleep(20);
			// The A repeats the pair 96/24, so there are four pairs and the count word becomes
			// 0004.
			Assert.Equal("0000 0067 0004 0000 0060 0018 0060 0018 0030 0018 0018 0018", learned);
		}

		[Fact]
		public void WhatTheUnitSendsReachesTheHostAsEvents()
		{
			Connect(SavedUnit());

			unit.PushStateChange("3:3", 1);
			unit.PushSerial(1, "VOL 12\r");
			// An unknown command makes the unit answer with an error, which reaches the host as an
			// UnknownCommand event.
			plugin.Transmit(Command("bogus\r", "Relay", null, null));

			Assert.NotNull(host.WaitForEvent("127.0.0.1:statechange,3:3,1"));
			// One line of serial data raises two events: one named after the unit and connector
			// that carries SerialData, and one named after the data itself that carries the
			// Address.
			Assert.Equal("VOL 12", host.WaitForEvent("127.0.0.1:1:1").Variables["SerialData"].Value);
			Assert.Equal("1:1", host.WaitForEvent("VOL 12").Variables["Address"].Value);
			Assert.Equal("14", host.WaitForEvent("127.0.0.1:UnknownCommand").Variables["ErrorCode"].Value);

			unit.Dispose();
			Assert.NotNull(host.WaitForEvent("127.0.0.1:OnDisconnect"));
		}

		[Fact]
		public void AUnitThatDoesNotAnswerAtStartRaisesConnectionFailed()
		{
			// No unit is started here, so the plugin's connection attempt gets no answer and
			// ConnectionFailed follows.
			properties.SetProperty("GC100Settings", SavedUnit());
			plugin.LoadSettings(properties);

			Assert.NotNull(host.WaitForEvent("127.0.0.1:ConnectionFailed"));
		}

		[Fact]
		public void SavedSettingsComeBackWithTheLiveRelayStates()
		{
			GC100Settings settings = SavedUnit();
			NorsaVio.GC100 saved = settings.GC100Collection[0];
			SerialConnector serial = new SerialConnector();
			serial.Address = new Address(1, 1);
			serial.HexToBin = true;
			serial.TransmitTerminators = new byte[] { 13, 10 };
			serial.Encoding = NorsaVio.Encoding.UTF8;
			serial.Script = "x = 1";
			saved.SerialConnectors.Add(serial);
			RelayConnector relay = new RelayConnector();
			relay.Address = new Address(2, 3);
			saved.RelayConnectors.Add(relay);
			settings.Timeout = 5000;
			NorsaVio.GC100 gc = Connect(settings);
			// The relay is switched on the live unit after loading, so the saved value below can
			// only come from live state, not from the loaded settings.
			gc.RelayConnectors[new Address(2, 3)].State = true;

			// SaveSettings writes into the same TestProperties that GetProperty reads back from.
			plugin.SaveSettings(properties);
			GC100Settings back = (GC100Settings)properties.GetProperty("GC100Settings", new GC100Settings());

			Assert.Equal(5000, back.Timeout);
			NorsaVio.GC100 unitBack = back.GC100Collection["127.0.0.1"];
			Assert.Equal("Den", unitBack.FriendlyName);
			Assert.True(unitBack.RelayConnectors[new Address(2, 3)].State);
			SerialConnector serialBack = unitBack.SerialConnectors[new Address(1, 1)];
			Assert.True(serialBack.HexToBin);
			Assert.Equal(new byte[] { 13, 10 }, serialBack.TransmitTerminators);
			Assert.Equal(NorsaVio.Encoding.UTF8, serialBack.Encoding);
			Assert.Equal("x = 1", serialBack.Script);
			// The live serial connector also carries the saved HexToBin, so the loaded settings
			// reached the connected unit.
			Assert.True(gc.SerialConnectors[new Address(1, 1)].HexToBin);
		}

		[Fact]
		public void AStoredIrCommandConvertsBackToTheSameTimings()
		{
			IRConnector ir = new IRConnector();

			// A GC sendir line with repeat 1 and offset 1 converts to Pronto with its two pairs
			// counted in the fourth word rather than the third.
			string pronto = ir.ConvertGCToPronto("sendir,3:1,7,38000,1,1,16,32,48,64\r");

			Assert.Equal("0000 006D 0000 0002 0010 0020 0030 0040", pronto);
			Assert.True(Utility.CCFValid(pronto));
			// This code has a zero frequency word and only one pair after declaring two, and is
			// rejected.
			Assert.False(Utility.CCFValid("0000 0000 0002 0000 0010 0020"));
		}
	}
}
