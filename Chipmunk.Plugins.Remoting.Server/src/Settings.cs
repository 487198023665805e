/*
 * Shows a fixed-size dialog with two port fields and an enable check box, where Enter chooses OK
 * and Escape chooses Cancel. It neither loads nor stores any values. The up-downs and the check
 * box are internal so that other code in the assembly can set them before ShowDialog and read them
 * after it returns OK.
 */
using System;
using System.Windows.Forms;

namespace Chipmunk.Plugins.Remoting.Server
{
	/// <summary>
	/// Settings dialog: the UDP ports of the conversation and whether the plugin hosts it.
	/// </summary>
	public class Settings : Form
	{
		private Label labelClient;
		private Label labelServer;
		/// <summary>
		/// Both up-downs start at 0 until a caller sets Value.
		/// </summary>
		internal NumericUpDown numericUpDownClient;
		internal NumericUpDown numericUpDownServer;
		/// <summary>
		/// Starts unchecked, so a caller must copy in the stored setting before showing the dialog,
		/// or the setting reads as off.
		/// </summary>
		internal CheckBox checkBoxEnable;
		private Button buttonOK;
		private Button buttonCancel;

		public Settings()
		{
			this.labelClient = new Label();
			this.labelServer = new Label();
			this.numericUpDownClient = new NumericUpDown();
			this.numericUpDownServer = new NumericUpDown();
			this.checkBoxEnable = new CheckBox();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();

			this.labelClient.Text = "Client port";
			this.labelClient.SetBounds(12, 14, 100, 16);
			this.numericUpDownClient.Name = "numericUpDownClient";
			// With the default minimum of zero, the field accepts 0 to 65535, the full range of a
			// UDP port number. Typed values outside that range are clamped to it.
			this.numericUpDownClient.Maximum = 65535;
			this.numericUpDownClient.SetBounds(120, 12, 100, 20);
			this.labelServer.Text = "Server port";
			this.labelServer.SetBounds(12, 42, 100, 16);
			this.numericUpDownServer.Name = "numericUpDownServer";
			this.numericUpDownServer.Maximum = 65535;
			this.numericUpDownServer.SetBounds(120, 40, 100, 20);
			this.checkBoxEnable.Name = "checkBoxEnable";
			this.checkBoxEnable.Text = "Enable remote control";
			this.checkBoxEnable.SetBounds(12, 68, 208, 20);
			this.buttonOK.Text = "OK";
			this.buttonOK.DialogResult = DialogResult.OK;
			this.buttonOK.SetBounds(64, 100, 75, 23);
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.SetBounds(145, 100, 75, 23);

			this.Controls.AddRange(new Control[] { this.labelClient, this.numericUpDownClient, this.labelServer,
				this.numericUpDownServer, this.checkBoxEnable, this.buttonOK, this.buttonCancel });
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(232, 135);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Remote Control Settings";
		}
	}
}
