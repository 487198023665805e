/*
 * Shows a small settings dialog that edits the plugin's LED blink flags and signal tolerance,
 * which are held as static fields on Program. Settings_Load copies those fields into the controls.
 * Each control's change handler writes its value straight back, so changes take effect at once and
 * the OK button only closes the dialog.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

namespace Chipmunk.Plugins.RedRat3 {    
    internal class SettingsDialog : Form {
        private CheckBox checkBoxBlinkOnReceive;
		private CheckBox checkBoxBlinkOnTransmit;
		private Button buttonOK;
		private GroupBox groupBoxTolerance;
		private TrackBar trackBar1;
		private GroupBox groupBoxLEDSettings;
        private HelpProvider helpProvider1;
        private LinkLabel linkLabel1;

		private System.ComponentModel.Container components = null;

		internal SettingsDialog()
		{
			InitializeComponent();
			this.Icon = Resources.GetIcon("App.ico");		
            // Replaces the relative path set by the designer with one under the application's
            // startup folder, so F1 and the link find the help file whatever the working directory
            // is.
            helpProvider1.HelpNamespace = Path.Combine(Application.StartupPath, "Help\\chipmunk.chm");
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.checkBoxBlinkOnTransmit = new System.Windows.Forms.CheckBox();
            this.checkBoxBlinkOnReceive = new System.Windows.Forms.CheckBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.groupBoxTolerance = new System.Windows.Forms.GroupBox();
            this.trackBar1 = new System.Windows.Forms.TrackBar();
            this.groupBoxLEDSettings = new System.Windows.Forms.GroupBox();
            this.helpProvider1 = new System.Windows.Forms.HelpProvider();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.groupBoxTolerance.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar1)).BeginInit();
            this.groupBoxLEDSettings.SuspendLayout();
            this.SuspendLayout();
            // 
            // checkBoxBlinkOnTransmit
            // 
            this.checkBoxBlinkOnTransmit.Location = new System.Drawing.Point(16, 48);
            this.checkBoxBlinkOnTransmit.Name = "checkBoxBlinkOnTransmit";
            this.checkBoxBlinkOnTransmit.Size = new System.Drawing.Size(152, 18);
            this.checkBoxBlinkOnTransmit.TabIndex = 1;
            this.checkBoxBlinkOnTransmit.Text = "Blink On Transmit Signal";
            this.checkBoxBlinkOnTransmit.CheckedChanged += new System.EventHandler(this.checkBoxBlinkOnTransmit_CheckedChanged);
            // 
            // checkBoxBlinkOnReceive
            // 
            this.checkBoxBlinkOnReceive.Location = new System.Drawing.Point(16, 24);
            this.checkBoxBlinkOnReceive.Name = "checkBoxBlinkOnReceive";
            this.checkBoxBlinkOnReceive.Size = new System.Drawing.Size(152, 18);
            this.checkBoxBlinkOnReceive.TabIndex = 0;
            this.checkBoxBlinkOnReceive.Text = "Blink On Receive Signal";
            this.checkBoxBlinkOnReceive.CheckedChanged += new System.EventHandler(this.checkBoxBlinkOnReceive_CheckedChanged);
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(68, 184);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "OK";
            // 
            // groupBoxTolerance
            // 
            this.groupBoxTolerance.Controls.Add(this.trackBar1);
            this.groupBoxTolerance.Location = new System.Drawing.Point(8, 96);
            this.groupBoxTolerance.Name = "groupBoxTolerance";
            this.groupBoxTolerance.Size = new System.Drawing.Size(192, 72);
            this.groupBoxTolerance.TabIndex = 2;
            this.groupBoxTolerance.TabStop = false;
            this.groupBoxTolerance.Text = "Signal Recognition Tolerance";
            // 
            // trackBar1
            // 
            this.trackBar1.Location = new System.Drawing.Point(8, 24);
            this.trackBar1.Maximum = 100;
            this.trackBar1.Name = "trackBar1";
            this.trackBar1.Size = new System.Drawing.Size(176, 42);
            this.trackBar1.TabIndex = 0;
            this.trackBar1.TickFrequency = 2;
            this.trackBar1.Value = 20;
            this.trackBar1.ValueChanged += new System.EventHandler(this.trackBar1_ValueChanged);
            // 
            // groupBoxLEDSettings
            // 
            this.groupBoxLEDSettings.Controls.Add(this.checkBoxBlinkOnReceive);
            this.groupBoxLEDSettings.Controls.Add(this.checkBoxBlinkOnTransmit);
            this.groupBoxLEDSettings.Location = new System.Drawing.Point(8, 8);
            this.groupBoxLEDSettings.Name = "groupBoxLEDSettings";
            this.groupBoxLEDSettings.Size = new System.Drawing.Size(192, 80);
            this.groupBoxLEDSettings.TabIndex = 3;
            this.groupBoxLEDSettings.TabStop = false;
            this.groupBoxLEDSettings.Text = "LED Settings";
            // 
            // helpProvider1
            // 
            this.helpProvider1.HelpNamespace = "Help\\Chipmunk.chm";
            // 
            // linkLabel1
            // 
            this.linkLabel1.Location = new System.Drawing.Point(156, 188);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new System.Drawing.Size(48, 16);
            this.linkLabel1.TabIndex = 4;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Text = "F1 Help";
            this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
            // 
            // SettingsDialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(210, 223);
            this.Controls.Add(this.linkLabel1);
            this.Controls.Add(this.groupBoxLEDSettings);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.groupBoxTolerance);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.helpProvider1.SetHelpKeyword(this, "RedRat3.htm#Settings");
            this.helpProvider1.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.Topic);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingsDialog";
            this.helpProvider1.SetShowHelp(this, true);
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "RedRat3 Settings";
            this.Load += new System.EventHandler(this.Settings_Load);
            this.groupBoxTolerance.ResumeLayout(false);
            this.groupBoxTolerance.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar1)).EndInit();
            this.groupBoxLEDSettings.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion
		private void Settings_Load(object sender, EventArgs e)
		{
			checkBoxBlinkOnTransmit.Checked = Program.flashOnTransmit;
			checkBoxBlinkOnReceive.Checked = Program.flashOnReceive;
			// The TrackBar accepts 0 to 100 here, so a stored tolerance outside that range makes
			// this assignment throw.
			trackBar1.Value = Program.signalTolerance;
		}

		private void checkBoxBlinkOnReceive_CheckedChanged(object sender, EventArgs e)
		{
			Program.flashOnReceive = checkBoxBlinkOnReceive.Checked;
		}

		private void checkBoxBlinkOnTransmit_CheckedChanged(object sender, EventArgs e)
		{
			Program.flashOnTransmit = checkBoxBlinkOnTransmit.Checked;
		}

		private void trackBar1_ValueChanged(object sender, EventArgs e)
		{
			Program.signalTolerance = trackBar1.Value;
		}

        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
           Help.ShowHelp(this, helpProvider1.HelpNamespace, "RedRat3.htm#Settings");
        }
		
	}
}
