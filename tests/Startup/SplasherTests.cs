extern alias chipmunk;
using System.Threading;
using System.Windows.Forms;
using chipmunk::Chipmunk.Common;
using Xunit;

namespace Chipmunk.Tests.Startup
{
	using chipmunk::Chipmunk;

	/// <summary>
	/// The splash screen at start, on a UI thread of its own as on Chipmunk's main thread (needs a
	/// display).
	/// </summary>
	public class SplasherTests
	{
		[Fact]
		public void LoaderClosesTheSplashScreenWhileAMessageBoxIsOpen()
		{
			Form splash = null;
			Thread ui = new Thread(() =>
			{
				Splasher.Show();
				foreach (Form form in Application.OpenForms)
					splash = form;
				// a bad command tree file's message box is still open when the loader ends
				Form box = new Form();
				box.Shown += delegate
				{
					Thread loader = new Thread(() => Splasher.Close(CloseSplashSource.Loader));
					loader.Start();
					loader.Join();
					System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
					timer.Interval = 300;
					timer.Tick += delegate { timer.Stop(); box.Close(); };
					timer.Start();
				};
				box.ShowDialog();
			});
			ui.SetApartmentState(ApartmentState.STA);
			ui.Start();
			Assert.True(ui.Join(10000));
			Assert.NotNull(splash);
			Assert.True(splash.IsDisposed);
		}
	}
}
