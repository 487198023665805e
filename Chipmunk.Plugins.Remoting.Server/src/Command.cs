/*
 * Shows a fixed-size dialog whose multiline text box lists variables as Name=Value lines, and
 * turns the edited text back into a payload. The constructor's payload argument only fills the
 * text box. The payload field stays null until Payload is first read; the lines are then parsed
 * into a new payload and cached.
 */
using System;
using System.Windows.Forms;

using Chipmunk.Plugins.Interfaces;

namespace Chipmunk.Plugins.Remoting.Server
{
	/// <summary>
	/// Command dialog: the variables sent to every joined remote, one "Name=Value" a line. A remote
	/// shows each value in its control of that name ("Form1" is its caption).
	/// </summary>
	public class Command : Form
	{
		private Label label;
		private TextBox textBoxVariables;
		private Button buttonOK;
		private Button buttonCancel;
		private IPayload payload;

		public Command(IPayload payload)
		{
			this.label = new Label();
			this.textBoxVariables = new TextBox();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();

			this.label.Text = "Variables (Name=Value, one a line)";
			this.label.SetBounds(12, 12, 260, 16);
			this.textBoxVariables.Name = "textBoxVariables";
			this.textBoxVariables.Multiline = true;
			this.textBoxVariables.ScrollBars = ScrollBars.Vertical;
			this.textBoxVariables.SetBounds(12, 32, 260, 100);
			if (payload != null)
			{
				foreach (IVariable variable in payload.Variables)
				{
					// Each line ends in "\r\n", so the text ends in an empty line, which the
					// parser below skips.
					this.textBoxVariables.AppendText(variable.Name + "=" + variable.Value + "\r\n");
				}
			}
			this.buttonOK.Text = "OK";
			this.buttonOK.DialogResult = DialogResult.OK;
			this.buttonOK.SetBounds(116, 144, 75, 23);
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.SetBounds(197, 144, 75, 23);

			this.Controls.AddRange(new Control[] { this.label, this.textBoxVariables, this.buttonOK, this.buttonCancel });
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(284, 179);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Remote Control Command";
		}

		/// <summary>
		/// The command: this plugin's ID and a variable for each "Name=Value" line.
		/// </summary>
		public IPayload Payload
		{
			get
			{
				// The payload is built once, on the first read, so later edits to the text box do
				// not change the cached result.
				if (this.payload == null)
				{
					this.payload = new Payload(Program.Payload.DeviceID, Program.Payload.EventString);
					foreach (string line in this.textBoxVariables.Lines)
					{
						int split = line.IndexOf('=');
						// Lines with no '=', or that start with it, are skipped. Only the name is
						// trimmed: "Volume = 5" gives name "Volume" and value " 5". "a=b=c" splits
						// at the first '=' into "a" and "b=c".
						if (split > 0)
						{
							this.payload.Variables.Add(new Variable(line.Substring(0, split).Trim(), line.Substring(split + 1)));
						}
					}
				}
				return this.payload;
			}
		}
	}
}
