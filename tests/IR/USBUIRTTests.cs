/*
 * Tests the USB-UIRT plugin and its learn dialog against a UUIRTDevice whose Transmitted list,
 * Deliver method and Learning flag let the test see what the plugin sent and feed it codes.
 * Transmit and receive are checked directly. The learn dialog runs modally on its own STA thread
 * while the test thread waits for learning to begin and then either completes it with a code or
 * aborts it.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Chipmunk.Plugins;
using Chipmunk.Plugins.Interfaces;
using Chipmunk.Plugins.USBUIRT;
using Chipmunk.Tests.Helpers;
using UUIRTDrv;
using Xunit;
using Program = Chipmunk.Plugins.USBUIRT.Program;

namespace Chipmunk.Tests.IR
{
	/// <summary>
	/// The USB-UIRT plugin and its learn dialog against the stand-in device (needs a display).
	/// </summary>
	public class USBUIRTTests : IDisposable
	{
		/// <summary>
		/// One Pronto string serves as the received event string and as the expected learned code.
		/// </summary>
		private const string Pronto = "0000 006D 0002 0000 0010 0020 0030 0040";
		private readonly TestPluginHost host = new TestPluginHost();
		private readonly Program plugin = new Program();
		private readonly UUIRTDevice device;

		public USBUIRTTests()
		{
			plugin.PluginHost = host;
			device = UUIRTDevice.Open();
		}

		public void Dispose()
		{
			plugin.Dispose();
		}

		[Fact]
		public void TransmitSendsTheCodeInItsFormatWithItsRepeats()
		{
			Payload payload = new Payload(3, string.Empty);
			payload.Variables.Add(new Variable("IRCode", "R1234"));
			payload.Variables.Add(new Variable("Format", "Uuirt"));
			payload.Variables.Add(new Variable("Repeat", "3"));

			plugin.Transmit(payload);

			// The last entry is the transmission that this call added.
			Transmission sent = device.Transmitted[device.Transmitted.Count - 1];
			Assert.Equal("R1234", sent.Code);
			// The text "Uuirt" has to reach the device as the CodeFormat.Uuirt value.
			Assert.Equal((int)CodeFormat.Uuirt, sent.Format);
			Assert.Equal(3, sent.RepeatCount);
		}

		[Fact]
		public void ReceivedCodeIsAnEvent()
		{
			device.Deliver(Pronto);

			IPayload received = host.WaitForEvent(Pronto, 1000);
			Assert.NotNull(received);
			Assert.Equal(3, received.DeviceID);
		}

		/// <summary>
		/// Shows the learn dialog on a thread of its own, runs the action once the learn has begun,
		/// and gives the dialog's result.
		/// </summary>
		private DialogResult RunLearn(Action<Learn> whileLearning, out Learn learn)
		{
			Learn dialog = new Learn(new Controller());
			DialogResult result = DialogResult.None;
			// ShowDialog blocks the new thread until the dialog closes. Result is written there
			// and is read only after Join.
			Thread ui = new Thread(() => result = dialog.ShowDialog());
			ui.SetApartmentState(ApartmentState.STA);
			ui.Start();
			// Waits up to 250 × 20 ms = 5 s for the dialog to start learning.
			for (int i = 0; i < 250 && !device.Learning; i++)
				Thread.Sleep(20);
			Assert.True(device.Learning);
			whileLearning(dialog);
			// whileLearning must lead to the dialog closing within 5 s, or this assert fails.
			Assert.True(ui.Join(5000));
			learn = dialog;
			return result;
		}

		[Fact]
		public void LearnCompletesWithTheCodeAndIsCancelledByAbort()
		{
			Learn learn;
			Assert.Equal(DialogResult.OK, RunLearn(l => device.Deliver(Pronto), out learn));
			Assert.Equal(Pronto, learn.IRCode);
			// Integer division rounds the frequency down to whole hundreds, so for example 38049 /
			// 100 * 100 = 38000.
			Assert.Equal(38000, learn.Frequency / 100 * 100);

			// PerformClick is marshalled onto the dialog's own thread through Invoke.
			Assert.Equal(DialogResult.Cancel, RunLearn(l => l.Invoke(new MethodInvoker(((Button)l.Controls.Find("btnAbort", true)[0]).PerformClick)), out learn));
			Assert.Equal(string.Empty, learn.IRCode);
			// After the abort, the device has up to 1 s to leave learning mode.
			for (int i = 0; i < 50 && device.Learning; i++)
				Thread.Sleep(20);
			Assert.False(device.Learning);
		}
	}
}
