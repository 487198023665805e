/*
 * Lists the serial ports that exist and lets the user connect or disconnect the X10 controller on
 * one of them. On load, FillPorts probes port names and fills the combo box, and the previously
 * saved port is preselected. The Connect button then creates a controller and a command processor
 * from the chosen name. It stores them, along with the port name and a connected flag, in static
 * fields on Program that the rest of the plugin shares. The button's caption doubles as the
 * dialog's view of the connection state.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Chipmunk.Common;

namespace Chipmunk.Plugins.X10.CM17A
{
	/// <summary>
	/// Dialog for choosing the serial port and connecting the controller.
	/// </summary>
	internal class SettingsDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox comboBoxSerial;
		private System.Windows.Forms.Button buttonConnect;
		private System.Windows.Forms.Button buttonOK;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;


		internal SettingsDialog()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			Icon = Resources.GetIcon("App.ico");
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.comboBoxSerial = new System.Windows.Forms.ComboBox();
			this.buttonConnect = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 13);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(64, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "COM Port:";
			// 
			// comboBoxSerial
			// 
			this.comboBoxSerial.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxSerial.Location = new System.Drawing.Point(64, 8);
			this.comboBoxSerial.Name = "comboBoxSerial";
			this.comboBoxSerial.Size = new System.Drawing.Size(136, 21);
			this.comboBoxSerial.TabIndex = 1;
			// 
			// buttonConnect
			// 
			this.buttonConnect.Enabled = false;
			this.buttonConnect.Location = new System.Drawing.Point(32, 48);
			this.buttonConnect.Name = "buttonConnect";
			this.buttonConnect.TabIndex = 2;
			this.buttonConnect.Text = "Connect";
			this.buttonConnect.Click += new System.EventHandler(this.buttonConnect_Click);
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(120, 48);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.TabIndex = 3;
			this.buttonOK.Text = "OK";
			// 
			// SettingsDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(226, 95);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonConnect);
			this.Controls.Add(this.comboBoxSerial);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SettingsDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "X10 CM17A Plugin Settings";
			this.Load += new System.EventHandler(this.SettingsDialog_Load);
			this.ResumeLayout(false);

		}
		#endregion

		#region Event Handlers

		private void SettingsDialog_Load(object sender, System.EventArgs e)
		{
			FillPorts(this.comboBoxSerial);
			if (comboBoxSerial.Items.Count > 0)
			{
				// FindString does a case-insensitive prefix match; when the saved port is not
				// listed, the first entry is chosen instead.
				int idx = comboBoxSerial.FindString(Program.port);
				if (idx > -1)
					comboBoxSerial.SelectedIndex = idx;
				else
					comboBoxSerial.SelectedIndex = 0;
				// Connect stays disabled when no port was found, so the click handler never sees
				// an empty list.
				buttonConnect.Enabled = true;
			}
			if (Program.connected)
			{
				buttonConnect.Text = "Disconnect";
				comboBoxSerial.Enabled = false;
			}
			else
			{
				buttonConnect.Text = "Connect";
				comboBoxSerial.Enabled = true;
			}
		}

		private void buttonConnect_Click(object sender, System.EventArgs e)
		{
			// The caption reads "Disconnect" only while connected, so it selects which branch
			// runs.
			if (buttonConnect.Text == "Disconnect")
			{
				try
				{
					if (Program.processor != null)
						Program.processor.X10Controller.Shutdown();
					Program.processor.Dispose();
					if (Program.controller != null)
						Program.controller = null;
					buttonConnect.Text = "Connect";
					comboBoxSerial.Enabled = true;
				}
				finally
				{
					// Runs even if shutdown or disposal throws, so the flag is cleared; the
					// exception still propagates.
					Program.connected = false;
				}
			} // end Disconnect
			else if (buttonConnect.Text == "Connect" && comboBoxSerial.SelectedItem != null)
			{
				try
				{
					// Saved before creation is attempted, so a failed connect still changes the
					// remembered port.
					Program.port = comboBoxSerial.Text;
					Program.controller = X10ControllerFactory.GetX10Controller(comboBoxSerial.Text);
					Program.processor = new X10CommandProcessor(Program.controller);
					buttonConnect.Text = "Disconnect";
					comboBoxSerial.Enabled = false;
					// Reached only after both objects are built; on failure the error is logged
					// and shown and the flag stays false.
					Program.connected = true;
				}
				catch (Exception ex)
				{
					Program.SendLogEntry(ex, "X10 Connection Error", LogEntryType.Error);
					MessageBox.Show(ex.Message, "Connection Error");
				}
			}
		} // end Connect/Disconnect Click

		#endregion // Event Handlers

		private void FillPorts(ComboBox cb)
		{
			const int COMPORTMIN = 0;
			const int COMPORTMAX = 99;
			string s;

			// Probes COM0 through COM98. Ports that report access denied are still listed, because
			// only absent ones are skipped.
			for(int i = COMPORTMIN; i < COMPORTMAX; i++)
			{
				s = "COM" + i.ToString();
				if (SerialPort.IsPortAvailable(s) != PortStatus.absent)
				{
					comboBoxSerial.Items.Add(s);
				}
			}
		}

	}
}
