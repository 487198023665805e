/*
 * Shows a borderless, always-on-top popup for a payload, either as plain label text or in an
 * embedded web browser that loads a URL or HTML, and hides it again after a set time. SetOSD
 * applies the shared Program.osdsettings, and ShowOSD sizes, places and fills the form for each
 * payload. timer1 ends the display and reports back through program.OnTimeout, while timerFade
 * raises the opacity in steps when fading is on. Both internal entry points re-invoke themselves
 * on the UI thread when called from another thread.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Chipmunk.Plugins;
using Chipmunk.Plugins.Interfaces;
using Chipmunk.Common;

namespace Chipmunk.Plugins.OSD
{
    public partial class OnScreenDisplay : Form
    {
        /// <summary>
        /// Window style bit that CreateParams clears, so the window is created without the standard
        /// border.
        /// </summary>
        private const int WS_BORDER = 0x800000;

        private delegate void ShowOSDInvoker(IPayload payload);

        /// <summary>
        /// Opacity at which the fade-in stops; SetOSD sets it to 0.7 when transparent and 0.96
        /// otherwise.
        /// </summary>
        private double upperLimit = 0.96f;

        private Program program;

        public OnScreenDisplay(Program program)
        {
            InitializeComponent();
            this.program = program;
            // Forces the window handle to exist now, so Invoke from other threads has a window to
            // marshal to before the form is ever shown.
            this.CreateHandle();
            SetOSD();
        }

        internal void SetOSD()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(SetOSD));
            }
            else
            {
                // DisplayDuration is in seconds; for example 5 gives a 5000 ms timeout.
                timer1.Interval = Program.osdsettings.DisplayDuration * 1000;
                label1.ForeColor = Color.FromArgb(Program.osdsettings.ForegroundColor);
                label1.Font = Program.osdsettings.Font;
                label1.TextAlign = Program.osdsettings.TextAlign;
                Size = Program.osdsettings.OSDSize;
                label1.BackColor = Color.FromArgb(Program.osdsettings.BackgroundColor);
                // The label sits 2 pixels inside the form, so the form's back colour shows as a
                // frame; using the foreground colour there draws a visible border.
                BackColor = Program.osdsettings.ShowBorder ? Color.FromArgb(Program.osdsettings.ForegroundColor) : Color.FromArgb(Program.osdsettings.BackgroundColor);
                SetLocation();
                upperLimit = Program.osdsettings.Transparent ? 0.7f : 0.96f;
                // With fading the form starts fully transparent; otherwise it uses upperLimit plus
                // one fade step, i.e. 1.0 or 0.74.
                Opacity = Program.osdsettings.Fade ? 0.0 : upperLimit + 0.04f;
            }
        }

        internal void ShowOSD(IPayload payload)
        {
            if (this.InvokeRequired)
            {
                ShowOSDInvoker osdinv = new ShowOSDInvoker(ShowOSD);
                Invoke(osdinv, new object[] { payload });
                return;
            }

            Hide();
            if (payload != null)
            {
                IVariable sizevar = payload.Variables["Size"];
                if (sizevar != null)
                {
                    // Expects "width,height", e.g. "300,200" gives a 300x200 form. Any other
                    // number of parts leaves the size as it was, and a parse failure is logged
                    // instead of thrown.
                    string[] vars = sizevar.Value.Split(',');
                    if (vars.Length == 2)
                    {
                        try
                        {
                            Size size = new Size(int.Parse(vars[0]), int.Parse(vars[1]));
                            if (size != this.Size)
                            {
                                Size = size;
                            }
                        }
                        catch (Exception error)
                        {
                            LogEntry logentry = new LogEntry();
                            logentry.Caption = "Plugin Error";
                            logentry.Description = error.ToString();
                            logentry.LogEntryTime = DateTime.Now;
                            logentry.LogEntryType = LogEntryType.Error;
                            logentry.PluginID = 4;
                            logentry.PluginName = "On Screen Display";
                            Program.pluginHost.AddLogEntry(logentry);
                        }
                    }
                }
                else
                {
                    Size = Program.osdsettings.OSDSize;
                }
                // Runs after sizing because centring uses the current Width and Height.
                SetLocation();

                IVariable displayvar = payload.Variables["Display"];
                // A missing Display variable or "PLAIN" uses the label. Any other value shows the
                // browser, but only "URL" and "HTML" load new content into it.
                if (displayvar != null && displayvar.Value != "PLAIN")
                {
                    IVariable scrollbarvar = payload.Variables["ScrollBarsEnabled"];
                    if (scrollbarvar != null)
                    {
                        // Only the exact string "True" turns scroll bars on; any other value turns
                        // them off.
                        webBrowser1.ScrollBarsEnabled = scrollbarvar.Value == "True" ? true : false;
                    }
                    webBrowser1.Visible = true;
                    label1.Visible = false;
                    if (displayvar.Value == "URL")
                    {
                        IVariable addressvar = payload.Variables["Address"];
                        if (addressvar != null)
                        {
                            webBrowser1.Navigate(addressvar.Value);
                        }
                    }
                    else if (displayvar.Value == "HTML")
                    {
                        webBrowser1.DocumentText = payload.EventString;
                    }
                }
                else
                {
                    webBrowser1.Visible = false;
                    label1.Visible = true;
                    label1.Text = payload.EventString;
                }
            }
            else
            {
                Size = Program.osdsettings.OSDSize;
                SetLocation();
            }
            if (Program.osdsettings.Fade)
            {
                timerFade.Start();
            }
            // Stopping before starting restarts the countdown, so a new payload gets the full
            // display time.
            timer1.Stop();
            timer1.Start();
            TopMost = true;
            Show();
        }

        private void SetLocation()
        {
            if (!Program.osdsettings.Centred)
            {
                Location = Program.osdsettings.Location;
            }
            else
            {
                Rectangle screen = Screen.PrimaryScreen.Bounds;

                // On a 1920x1080 primary screen a 432x341 form lands at (744, 369).
                Location = new System.Drawing.Point((screen.Width - Width) / 2, (screen.Height - Height) / 2);
            }
        }

        #region Event Handlers
        private void timer1_Tick(object sender, EventArgs e)
        {
            // Stopping makes the timeout fire once per display; resetting opacity lets the next
            // fade start from zero.
            Hide();
            timer1.Stop();
            if (Program.osdsettings.Fade)
            {
                Opacity = 0.0;
            }
            program.OnTimeout();
        }

        private void timerFade_Tick(object sender, EventArgs e)
        {
            // Adds 0.04 every 25 ms until upperLimit is reached, so a fade to 0.96 takes roughly
            // 24 ticks, about 0.6 seconds.
            timerFade.Stop();
            Opacity += 0.04f;
            if (Opacity < upperLimit)
            {
                Invalidate();
                timerFade.Start();
            }
        }
        #endregion

        #region Override Methods
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams param = base.CreateParams;
                param.Style = param.Style & ~WS_BORDER ;
                return param;
            }
        }
        #endregion
    }
}
