using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Chipmunk.Plugins;
using Chipmunk.Plugins.Interfaces;
using Chipmunk.Plugins.Serial;
using Chipmunk.Tests.Helpers;
using Xunit;

namespace Chipmunk.Tests.PluginsIO
{
	using Program = Chipmunk.Plugins.Serial.Program;

	/// <summary>
	/// The serial device is a pseudo-terminal made by socat: the port name (COMnnnnn) is a link to it
	/// in the current folder, where Mono's SerialPort opens it, and the test plays the device through
	/// socat's standard input and output. Mono opens a pty only with the modem-lines stand-in
	/// (stubs/PtyLines) preloaded.
	/// </summary>
	public class SerialTests
	{
		[Fact]
		public void CommandIsWrittenToThePortAndReceivedTextRaisesItsEvents()
		{
			Assert.True(File.ReadAllText("/proc/self/maps").Contains("libptylines.so"),
				"Run the tests with LD_PRELOAD set to stubs/PtyLines/obj/native/libptylines.so.");
			string portName = "COM" + (Process.GetCurrentProcess().Id % 100000).ToString("00000");
			ProcessStartInfo start = new ProcessStartInfo("socat", string.Format("pty,raw,echo=0,link={0} -", Path.GetFullPath(portName)));
			start.UseShellExecute = false;
			start.RedirectStandardInput = true;
			start.RedirectStandardOutput = true;
			Process socat = Process.Start(start);
			Program plugin = null;
			try
			{
				for (int i = 0; i < 100 && !File.Exists(portName); i++)
					Thread.Sleep(20);

				SerializablePort saved = new SerializablePort();
				saved.Settings.PortName = portName;
				saved.Settings.DeviceName = "Projector";
				saved.Settings.Connected = true;
				saved.Settings.EnableEvents = true;
				saved.Settings.TransmitTerminators = new byte[] { 13, 10 };
				SerializablePortCollection ports = new SerializablePortCollection();
				ports.Add(saved);
				TestProperties settings = new TestProperties();
				settings.SetProperty("Settings", ports);

				TestPluginHost host = new TestPluginHost();
				plugin = new Program();
				plugin.PluginHost = host;
				plugin.LoadSettings(settings);
				ILogEntry failure = host.LogEntries.Find(e => e.Caption.EndsWith("Open Failure"));
				Assert.True(failure == null, failure == null ? null : failure.Description);

				{
					Stream fromPort = socat.StandardOutput.BaseStream;
					Stream toPort = socat.StandardInput.BaseStream;
					Payload command = new Payload(2, "PWR ON");
					command.Variables.Add(new Variable("Port", portName));
					plugin.Transmit(command);
					byte[] written = new byte[8];
					int read = 0;
					while (read < written.Length)
						read += fromPort.Read(written, read, written.Length - read);
					Assert.Equal("PWR ON\r\n", System.Text.Encoding.ASCII.GetString(written));

					// the device's reply reaches the plugin as it arrives
					byte[] reply = System.Text.Encoding.ASCII.GetBytes("OK\n");
					toPort.Write(reply, 0, reply.Length);
					toPort.Flush();

					IPayload any = host.WaitForEvent("Projector");
					Assert.NotNull(any);
					Assert.Equal("OK", any.Variables["SerialString"].Value);
					IPayload exact = host.WaitForEvent("OK");
					Assert.NotNull(exact);
					Assert.Equal(portName, exact.Variables["Port"].Value);

					// a run of noise as long as the read buffer, with no terminator, does not stop
					// the lines after it
					byte[] noise = System.Text.Encoding.ASCII.GetBytes(new string('x', saved.Settings.ReadBufferSize) + "DONE\n");
					toPort.Write(noise, 0, noise.Length);
					toPort.Flush();
					Assert.NotNull(host.WaitForEvent("DONE"));
				}
			}
			finally
			{
				if (plugin != null)
					plugin.Dispose();
				// At the end of its input socat ends and removes the link.
				socat.StandardInput.Close();
				if (!socat.WaitForExit(5000))
					socat.Kill();
			}
		}
	}
}
