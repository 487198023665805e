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
				plugin.LoadSettings(new Properties { { "DisplayDuration", 1 } });
				plugin.Transmit(new Payload(4, "Hello from Chipmunk"));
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

		/// <summary>
		/// Stored settings: each key's value, or the default where there is none.
		/// </summary>
		private class Properties : Dictionary<string, object>, IProperties
		{
			public event PropertyEventHandler PropertyChanged;
			private T Get<T>(string key, T defaultValue) { object value; return TryGetValue(key, out value) ? (T)value : defaultValue; }
			public bool ContainsKey(string key) { return base.ContainsKey(key); }
			public IXmlPersistable GetProperty(string key, IXmlPersistable defaultValue) { return Get(key, defaultValue); }
			public byte GetProperty(string key, byte defaultValue) { return Get(key, defaultValue); }
			public short GetProperty(string key, short defaultValue) { return Get(key, defaultValue); }
			public int GetProperty(string key, int defaultValue) { return Get(key, defaultValue); }
			public long GetProperty(string key, long defaultValue) { return Get(key, defaultValue); }
			public bool GetProperty(string key, bool defaultValue) { return Get(key, defaultValue); }
			public string GetProperty(string key, string defaultValue) { return Get(key, defaultValue); }
			public Enum GetProperty(string key, Enum defaultValue) { return Get(key, defaultValue); }
			public void SetProperty(string key, IXmlPersistable value) { this[key] = value; }
			public void SetProperty(string key, byte value) { this[key] = value; }
			public void SetProperty(string key, short value) { this[key] = value; }
			public void SetProperty(string key, int value) { this[key] = value; }
			public void SetProperty(string key, long value) { this[key] = value; }
			public void SetProperty(string key, bool value) { this[key] = value; }
			public void SetProperty(string key, string value) { this[key] = value; }
			public void SetProperty(string key, Enum value) { this[key] = value; }
		}
	}
}
