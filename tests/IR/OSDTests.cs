/*
 * Runs the on-screen display plugin on a dedicated STA thread that also runs a message loop, as
 * Windows Forms needs. The test thread then checks that the transmitted text appears in a topmost
 * window that hides itself again. A ManualResetEvent hands the found form back before
 * Application.Run blocks. The finally block ends the loop on the form's own thread and joins it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Chipmunk.Plugins;
using Chipmunk.Plugins.Interfaces;
using Chipmunk.Plugins.OSD;
using Chipmunk.Tests.Helpers;
using Xunit;
using Program = Chipmunk.Plugins.OSD.Program;

namespace Chipmunk.Tests.IR
{
	/// <summary>
	/// The on-screen display plugin on a UI thread of its own, as on the host's (needs a display).
	/// </summary>
	public class OSDTests
	{
		[Fact]
		public void TransmitShowsThePayloadTextAndHidesItAfterTheDuration()
		{
			TestPluginHost host = new TestPluginHost();
			Program plugin = new Program();
			OnScreenDisplay osd = null;
			ManualResetEvent shown = new ManualResetEvent(false);
			Thread ui = new Thread(() =>
			{
				plugin.PluginHost = host;
				TestProperties settings = new TestProperties();
				// With DisplayDuration 1, the test allows up to 150 × 20 ms = 3 s for the window
				// to hide.
				settings.SetProperty("DisplayDuration", 1);
				plugin.LoadSettings(settings);
				plugin.Transmit(new Payload(4, "Hello from Chipmunk"));
				// Scans the forms opened on this thread and keeps the last OnScreenDisplay among
				// them.
				foreach (Form form in Application.OpenForms)
					osd = form as OnScreenDisplay ?? osd;
				shown.Set();
				Application.Run();
			});
			ui.SetApartmentState(ApartmentState.STA);
			ui.Start();
			try
			{
				Assert.True(shown.WaitOne(10000));
				Assert.NotNull(osd);
				Assert.True(osd.Visible);
				Assert.True(osd.TopMost);
				Assert.Equal("Hello from Chipmunk", osd.Controls.Find("label1", false)[0].Text);
				// Polls until the form hides or about 3 s have passed; the assert below then
				// checks which of the two happened.
				for (int i = 0; i < 150 && osd.Visible; i++)
					Thread.Sleep(20);
				Assert.False(osd.Visible);
			}
			finally
			{
				if (osd != null)
					osd.Invoke(new MethodInvoker(Application.ExitThread));
				ui.Join(5000);
			}
		}
	}
}
