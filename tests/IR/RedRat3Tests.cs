/*
 * Tests the RedRat3 plugin against a device object that is fed signals through Deliver and that
 * records transmissions in Sent. xUnit builds a new instance for each test, so every test gets a
 * fresh host and plugin, and Dispose releases the plugin. Signals are received as host events and
 * then matched through the plugin's own ComparePayloads handler, or transmitted and read back from
 * Sent.
 */
using System;
using System.Diagnostics;
using Chipmunk.Plugins;
using Chipmunk.Plugins.Interfaces;
using Chipmunk.Tests.Helpers;
using RedRat.IR;
using RedRat.RedRat3.USB;
using Xunit;
using Program = Chipmunk.Plugins.RedRat3.Program;

namespace Chipmunk.Tests.IR
{
	/// <summary>
	/// The RedRat3 plugin against the stand-in device, started as the host starts it.
	/// </summary>
	public class RedRat3Tests : IDisposable
	{
		private readonly TestPluginHost host = new TestPluginHost();
		private readonly Program plugin = new Program();
		private readonly RedRat3USBImpl device;

		public RedRat3Tests()
		{
			plugin.PluginHost = host;
			// Uses the first device that FindRedRat3s reports; indexing fails if none is found.
			device = (RedRat3USBImpl)RedRat3USBImpl.GetInstance(RedRat3USBImpl.FindRedRat3s()[0]);
		}

		public void Dispose()
		{
			plugin.Dispose();
		}

		/// <summary>
		/// The scale multiplies all three lengths while SigData stays the same. At 1.1 they become
		/// 0.66, 1.87 and 9.9, which still match; at 1.6 they become 0.96, 2.72 and 14.4, which do
		/// not.
		/// </summary>
		private static ModulatedSignal Signal(double scale)
		{
			ModulatedSignal signal = new ModulatedSignal();
			signal.ModulationFreq = 38000;
			signal.Lengths = new double[] { 0.6 * scale, 1.7 * scale, 9.0 * scale };
			signal.SigData = new byte[] { 2, 0, 1, 0, 0, 0, 1, 0 };
			return signal;
		}

		/// <summary>
		/// The device receives the signal and the plugin raises it as its event.
		/// </summary>
		private IPayload Receive(ModulatedSignal signal)
		{
			// Clearing first keeps WaitForEvent from returning an earlier signal's event with the
			// same event string.
			host.Events.Clear();
			device.Deliver(signal);
			IPayload payload = host.WaitForEvent("RedRat IR Signal", 1000);
			Assert.NotNull(payload);
			Assert.Equal(7, payload.DeviceID);
			return payload;
		}

		[Fact]
		public void ReceivedSignalIsAnEventMatchedWithinTheTolerance()
		{
			IPayload learned = Receive(Signal(1.0));

			Assert.True(host.RaiseComparePayloads(learned, Receive(Signal(1.1))));
			Assert.False(host.RaiseComparePayloads(learned, Receive(Signal(1.6))));
			// A payload carrying only the event string and no signal data must not match a learned
			// signal.
			Assert.False(host.RaiseComparePayloads(new Payload(7, "RedRat IR Signal"), learned));
		}

		[Fact]
		public void TransmitSendsThePacketRepeatTimesAfterThePause()
		{
			IPayload payload = Receive(Signal(1.0));
			payload.Variables.Add(new Variable("Repeat", "3"));
			payload.Variables.Add(new Variable("Pause", "100"));

			Stopwatch watch = Stopwatch.StartNew();
			plugin.Transmit(payload);

			// Transmit returns only after the pause has passed, so at least 100 ms have elapsed.
			Assert.True(watch.ElapsedMilliseconds >= 100);
			Assert.Equal(3, device.Sent.Count);
			foreach (IRPacket sent in device.Sent)
			{
				// A tolerance of 0 requires each sent packet to equal the original unscaled signal
				// exactly.
				Assert.True(ModulatedSignal.CompareSignal(Signal(1.0), (ModulatedSignal)sent, 0));
			}
		}
	}
}
