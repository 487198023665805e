/*
 * Shows a fixed-size dialog with one text box, filled with the given event string, where Enter
 * chooses OK and Escape chooses Cancel.
 */
using System;
using System.Windows.Forms;

namespace Chipmunk.Plugins.Remoting.Server
{
	/// <summary>
	/// Learn dialog: the event string a remote's button sends, which becomes a tree event.
	/// </summary>
	public class Event : Form
	{
		private Label label;
		private TextBox textBoxEvent;
		private Button buttonOK;
		private Button buttonCancel;

		/// <summary>
		/// If eventString is null, the text box starts empty.
		/// </summary>
		public Event(string eventString)
		{
			this.label = new Label();
			this.textBoxEvent = new TextBox();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();

			this.label.Text = "Event string";
			this.label.SetBounds(12, 12, 260, 16);
			this.textBoxEvent.Name = "textBoxEvent";
			this.textBoxEvent.Text = eventString;
			this.textBoxEvent.SetBounds(12, 32, 260, 20);
			this.buttonOK.Text = "OK";
			this.buttonOK.DialogResult = DialogResult.OK;
			this.buttonOK.SetBounds(116, 64, 75, 23);
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.SetBounds(197, 64, 75, 23);

			this.Controls.AddRange(new Control[] { this.label, this.textBoxEvent, this.buttonOK, this.buttonCancel });
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(284, 99);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Remote Control Event";
		}

		public string EventString
		{
			// Reads the text box on each call, so it returns the current text whichever button
			// closed the dialog. The text is neither trimmed nor checked for being empty.
			get { return this.textBoxEvent.Text; }
		}
	}
}
