/*
 * Shows and changes the shared Program.IPAddress and Program.Port, and starts or stops
 * Program.Server. The address and port fields are locked while the server listens, so they can
 * change only while it is stopped.
 */
using System;
using System.Windows.Forms;

namespace Chipmunk.Plugins.TCPServer
{
    /// <summary>
    /// Sets the address and port the server listens on, and starts or stops it.
    /// </summary>
    internal class SettingsDialog : Form
    {
        private Label labelAddress;
        private TextBox textBoxAddress;
        private Label labelPort;
        private NumericUpDown numericPort;
        private Label labelStatus;
        private Button buttonStart;
        private Button buttonStop;
        private Button buttonClose;

        internal SettingsDialog()
        {
            InitializeComponent();
            textBoxAddress.Text = Program.IPAddress;
            // NumericUpDown throws if a saved port lies outside the 1 to 65535 range set in
            // InitializeComponent.
            numericPort.Value = Program.Port;
            ShowStatus();
        }

        private void ShowStatus()
        {
            bool listening = Program.Server.Listening;
            labelStatus.Text = listening ? Program.Server.ToString() : "Stopped";
            buttonStart.Enabled = !listening;
            buttonStop.Enabled = listening;
            textBoxAddress.Enabled = !listening;
            numericPort.Enabled = !listening;
        }

        /// <summary>
        /// Takes the address and port, then starts; a failure to start is logged by the plugin.
        /// </summary>
        private void buttonStart_Click(object sender, EventArgs e)
        {
            System.Net.IPAddress address;
            if (!System.Net.IPAddress.TryParse(textBoxAddress.Text.Trim(), out address))
            {
                MessageBox.Show(this, "Enter an IP address such as 127.0.0.1 (0.0.0.0 listens on every address).", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // The address and port are stored in Program's shared settings, which SaveSettings
            // writes out.
            Program.IPAddress = address.ToString();
            Program.Port = (int)numericPort.Value;
            Program.Server.Start();
            ShowStatus();
            // Start returns nothing here, so Listening is read afterwards to detect a failed
            // start.
            if (!Program.Server.Listening)
            {
                labelStatus.Text = "Could not start: see the log";
            }
        }

        private void buttonStop_Click(object sender, EventArgs e)
        {
            // ShowStatus then unlocks the fields so a new address or port can be entered.
            Program.Server.Stop();
            ShowStatus();
        }

        private void InitializeComponent()
        {
            this.labelAddress = new Label();
            this.textBoxAddress = new TextBox();
            this.labelPort = new Label();
            this.numericPort = new NumericUpDown();
            this.labelStatus = new Label();
            this.buttonStart = new Button();
            this.buttonStop = new Button();
            this.buttonClose = new Button();
            this.SuspendLayout();
            // 
            // labelAddress
            // 
            this.labelAddress.Location = new System.Drawing.Point(12, 15);
            this.labelAddress.Size = new System.Drawing.Size(70, 16);
            this.labelAddress.Text = "IP Address";
            // 
            // textBoxAddress
            // 
            this.textBoxAddress.Location = new System.Drawing.Point(90, 12);
            this.textBoxAddress.Size = new System.Drawing.Size(150, 20);
            // 
            // labelPort
            // 
            this.labelPort.Location = new System.Drawing.Point(12, 43);
            this.labelPort.Size = new System.Drawing.Size(70, 16);
            this.labelPort.Text = "Port";
            // 
            // numericPort
            // 
            this.numericPort.Location = new System.Drawing.Point(90, 40);
            this.numericPort.Minimum = 1;
            this.numericPort.Maximum = 65535;
            this.numericPort.Size = new System.Drawing.Size(80, 20);
            // 
            // labelStatus
            // 
            this.labelStatus.Location = new System.Drawing.Point(12, 72);
            this.labelStatus.Size = new System.Drawing.Size(300, 16);
            // 
            // buttonStart
            // 
            this.buttonStart.Location = new System.Drawing.Point(12, 100);
            this.buttonStart.Text = "Start";
            this.buttonStart.Click += new EventHandler(this.buttonStart_Click);
            // 
            // buttonStop
            // 
            this.buttonStop.Location = new System.Drawing.Point(93, 100);
            this.buttonStop.Text = "Stop";
            this.buttonStop.Click += new EventHandler(this.buttonStop_Click);
            // 
            // buttonClose
            // 
            this.buttonClose.DialogResult = DialogResult.OK;
            this.buttonClose.Location = new System.Drawing.Point(237, 100);
            this.buttonClose.Text = "Close";
            // 
            // SettingsDialog
            // 
            this.CancelButton = this.buttonClose;
            this.ClientSize = new System.Drawing.Size(324, 135);
            this.Controls.AddRange(new Control[] { this.labelAddress, this.textBoxAddress, this.labelPort, this.numericPort,
                this.labelStatus, this.buttonStart, this.buttonStop, this.buttonClose });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "TCP Event Server";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
