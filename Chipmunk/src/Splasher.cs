namespace Chipmunk
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    using Chipmunk.Common;
    using Chipmunk.Properties;

    /// <summary>
    /// The splash screen shown while Chipmunk starts. It belongs to the thread that shows it (the
    /// main thread), so the loader can report its progress through Status from any thread. Status
    /// and Close do nothing when the splash screen is not shown.
    /// </summary>
    internal static class Splasher
    {
        private static SplashForm splash;
        private static string status = string.Empty;
        private static readonly object syncRoot = new object();

        internal static void Show()
        {
            lock (syncRoot)
            {
                if (splash != null)
                {
                    return;
                }
                splash = new SplashForm();
            }
            splash.Show();
            // draws the splash screen now; the main thread pumps no messages until startup ends
            Application.DoEvents();
        }

        internal static string Status
        {
            get { return status; }
            set
            {
                status = value;
                Run(delegate(SplashForm form) { form.ShowStatus(); });
            }
        }

        /// <summary>
        /// Closes the splash screen, whether the loader finished, an error dialog is about to show
        /// or the user clicked it.
        /// </summary>
        internal static void Close(CloseSplashSource source)
        {
            // Mono ignores Close while a modal dialog (the bad command tree file's message box)
            // has disabled the splash screen, which then stayed open for good
            Run(delegate(SplashForm form) { form.Close(); if (!form.IsDisposed) { form.Dispose(); } });
            lock (syncRoot)
            {
                splash = null;
            }
        }

        private delegate void SplashAction(SplashForm form);

        /// <summary>
        /// Runs an action on the splash screen's thread; from other threads it is queued.
        /// </summary>
        private static void Run(SplashAction action)
        {
            SplashForm form = splash;
            if (form == null || form.IsDisposed || !form.IsHandleCreated)
            {
                return;
            }
            try
            {
                if (form.InvokeRequired)
                {
                    form.BeginInvoke(action, new object[] { form });
                }
                else
                {
                    action(form);
                    form.Refresh();
                }
            }
            catch (InvalidOperationException)
            {
                // the splash screen closed meanwhile
            }
        }

        private class SplashForm : Form
        {
            private Label labelStatus = new Label();

            internal SplashForm()
            {
                FormBorderStyle = FormBorderStyle.None;
                StartPosition = FormStartPosition.CenterScreen;
                ShowInTaskbar = false;
                TopMost = true;
                BackColor = Color.White;
                ClientSize = new Size(420, 180);

                Label title = new Label();
                title.Text = Application.ProductName + " " + Application.ProductVersion;
                title.Font = new Font(Font.FontFamily, 16f, FontStyle.Bold);
                title.SetBounds(16, 30, 388, 40);
                PictureBox logo = new PictureBox();
                logo.Image = Resources.SplashLoading;
                logo.SizeMode = PictureBoxSizeMode.CenterImage;
                logo.SetBounds(16, 80, 388, 40);
                labelStatus.SetBounds(16, 140, 388, 24);
                Controls.Add(title);
                Controls.Add(logo);
                Controls.Add(labelStatus);
                ShowStatus();
                Click += delegate { Splasher.Close(CloseSplashSource.Splash); };
            }

            internal void ShowStatus()
            {
                if (!IsDisposed)
                {
                    labelStatus.Text = Splasher.status;
                }
            }
        }
    }
}
