/*
 * Edits the controller's two LED blink flags. On load the current values are copied into the check
 * boxes. Each later change to a box is written straight back to the controller, so there is no
 * separate apply step, and the OK button only closes the dialog. With a null controller nothing is
 * read or written.
 */
namespace Chipmunk.Plugins.USBUIRT
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.IO;
	using System.Windows.Forms;
	using Chipmunk.Plugins.Interfaces;
	using Chipmunk.Common;

	public class Settings : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.GroupBox groupBoxLEDSettings;
		private System.Windows.Forms.CheckBox checkBoxBlinkOnReceive;
		private System.Windows.Forms.CheckBox checkBoxBlinkOnTransmit;

		private Controller mc;
		private System.Windows.Forms.HelpProvider helpProvider1;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Settings(Controller mc)
		{
			this.mc = mc;
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			Icon = Resources.GetIcon("App.ico");

			helpProvider1.HelpNamespace = Path.Combine(Application.StartupPath, @"Help\chipmunk.chm");
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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
			this.groupBoxLEDSettings = new System.Windows.Forms.GroupBox();
			this.checkBoxBlinkOnTransmit = new System.Windows.Forms.CheckBox();
			this.checkBoxBlinkOnReceive = new System.Windows.Forms.CheckBox();
			this.button1 = new System.Windows.Forms.Button();
			this.helpProvider1 = new System.Windows.Forms.HelpProvider();
			this.groupBoxLEDSettings.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBoxLEDSettings
			// 
			this.groupBoxLEDSettings.Controls.Add(this.checkBoxBlinkOnTransmit);
			this.groupBoxLEDSettings.Controls.Add(this.checkBoxBlinkOnReceive);
			this.groupBoxLEDSettings.Location = new System.Drawing.Point(8, 8);
			this.groupBoxLEDSettings.Name = "groupBoxLEDSettings";
			this.groupBoxLEDSettings.Size = new System.Drawing.Size(152, 80);
			this.groupBoxLEDSettings.TabIndex = 0;
			this.groupBoxLEDSettings.TabStop = false;
			this.groupBoxLEDSettings.Text = "LED Settings";
			// 
			// checkBoxBlinkOnTransmit
			// 
			this.checkBoxBlinkOnTransmit.Location = new System.Drawing.Point(16, 48);
			this.checkBoxBlinkOnTransmit.Name = "checkBoxBlinkOnTransmit";
			this.checkBoxBlinkOnTransmit.Size = new System.Drawing.Size(120, 16);
			this.checkBoxBlinkOnTransmit.TabIndex = 1;
			this.checkBoxBlinkOnTransmit.Text = "Blink On Transmit";
			this.checkBoxBlinkOnTransmit.CheckedChanged += new System.EventHandler(this.checkBoxBlinkOnTransmit_CheckedChanged);
			// 
			// checkBoxBlinkOnReceive
			// 
			this.checkBoxBlinkOnReceive.Location = new System.Drawing.Point(16, 24);
			this.checkBoxBlinkOnReceive.Name = "checkBoxBlinkOnReceive";
			this.checkBoxBlinkOnReceive.Size = new System.Drawing.Size(120, 16);
			this.checkBoxBlinkOnReceive.TabIndex = 0;
			this.checkBoxBlinkOnReceive.Text = "Blink On Receive";
			this.checkBoxBlinkOnReceive.CheckedChanged += new System.EventHandler(this.checkBoxBlinkOnReceive_CheckedChanged);
			// 
			// button1
			// 
			this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.button1.Location = new System.Drawing.Point(48, 104);
			this.button1.Name = "button1";
			this.button1.TabIndex = 1;
			this.button1.Text = "OK";
			// 
			// helpProvider1
			// 
			this.helpProvider1.HelpNamespace = @"Help\chipmunk.chm";
			// 
			// Settings
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(170, 143);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.groupBoxLEDSettings);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.helpProvider1.SetHelpKeyword(this, "USBUIRTPlugin.htm#Settings");
			this.helpProvider1.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.Topic);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Settings";
			this.helpProvider1.SetShowHelp(this, true);
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "USBUIRT Settings";
			this.Load += new System.EventHandler(this.Settings_Load);
			this.groupBoxLEDSettings.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		#region Event Handlers

		private void Settings_Load(object sender, System.EventArgs e)
		{
			if (mc != null)
			{
				// Setting Checked here raises CheckedChanged when the value differs, which writes
				// the same value back to the controller.
				checkBoxBlinkOnReceive.Checked = mc.BlinkOnReceive;
				checkBoxBlinkOnTransmit.Checked = mc.BlinkOnTransmit;
			}
		}

		private void checkBoxBlinkOnReceive_CheckedChanged(object sender, System.EventArgs e)
		{
			if (mc != null)
			{
				// Takes effect at once and is not reverted when the dialog closes, whatever button
				// closed it.
				mc.BlinkOnReceive = checkBoxBlinkOnReceive.Checked;
			}
		}

		private void checkBoxBlinkOnTransmit_CheckedChanged(object sender, System.EventArgs e)
		{
			if (mc != null)
			{
				mc.BlinkOnTransmit = checkBoxBlinkOnTransmit.Checked;
			}
		}
		#endregion
	}
}
