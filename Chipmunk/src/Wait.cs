/*
 * Shows a fixed-size modal dialog that edits the duration of a Wait command in milliseconds. The
 * constructor builds the label, the number box and the OK and Cancel buttons, and the caller reads
 * Duration after the dialog closes. OK and Cancel close it through their DialogResult values, and
 * they also answer Enter and Escape.
 */
namespace Chipmunk
{
    using System.Drawing;
    using System.Windows.Forms;

    using Chipmunk.Properties;

    /// <summary>
    /// Edits the duration of the Wait command in milliseconds.
    /// </summary>
    internal class Wait : Form
    {
        private NumericUpDown numericDuration = new NumericUpDown();

        internal Wait(int duration)
        {
            Text = "Wait";
            Icon = Resources.AppIcon;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ClientSize = new Size(260, 84);

            Label label = new Label();
            label.Text = "Duration (ms):";
            label.SetBounds(12, 14, 90, 20);
            // The upper limit is raised to int.MaxValue so that any stored duration can be shown,
            // and the cast in Duration cannot overflow.
            numericDuration.Maximum = int.MaxValue;
            numericDuration.Increment = 100;
            // NumericUpDown throws if Value is set below Minimum, which defaults to 0, so a
            // negative duration such as -5 is shown as 0.
            numericDuration.Value = duration < 0 ? 0 : duration;
            numericDuration.SetBounds(105, 12, 143, 20);
            Button buttonOK = new Button();
            buttonOK.Text = "OK";
            buttonOK.DialogResult = DialogResult.OK;
            buttonOK.SetBounds(92, 48, 75, 26);
            Button buttonCancel = new Button();
            buttonCancel.Text = "Cancel";
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.SetBounds(173, 48, 75, 26);
            Controls.AddRange(new Control[] { label, numericDuration, buttonOK, buttonCancel });
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
        }

        /// <summary>
        /// The duration in milliseconds.
        /// </summary>
        internal int Duration
        {
            get { return (int)numericDuration.Value; }
        }
    }
}
