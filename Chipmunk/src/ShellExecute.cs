/*
 * Shows and edits the settings of the Execute command in a fixed-size dialog that is built in
 * code. Each setting lives only in its control, and each property reads or writes that control
 * directly, so there is no separate copy to keep in step. The values match the parameters of
 * Shell.Run, which starts the program. The OK and Cancel buttons close the dialog with their
 * DialogResult.
 */
namespace Chipmunk
{
    using System;
    using System.Diagnostics;
    using System.Drawing;
    using System.Windows.Forms;

    using Chipmunk.Properties;

    /// <summary>
    /// Edits the settings of the Execute command: the program, its arguments and how it runs.
    /// </summary>
    internal class ShellExecute : Form
    {
        /// <summary>
        /// These controls are created with the form and are the only store of the settings; the
        /// properties below wrap them one to one.
        /// </summary>
        private TextBox textBoxExecutable = new TextBox();
        private TextBox textBoxArgs = new TextBox();
        private CheckBox checkBoxWindowless = new CheckBox();
        private ComboBox comboBoxWindowStyle = new ComboBox();
        private CheckBox checkBoxWait = new CheckBox();
        private NumericUpDown numericTimeout = new NumericUpDown();
        private CheckBox checkBoxSuppressErrors = new CheckBox();

        internal ShellExecute()
        {
            Text = "Execute";
            Icon = Resources.AppIcon;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ClientSize = new Size(440, 250);

            AddLabel("Executable:", 14);
            textBoxExecutable.SetBounds(110, 12, 282, 20);
            Button buttonBrowse = new Button();
            buttonBrowse.Text = "...";
            buttonBrowse.SetBounds(398, 10, 30, 24);
            buttonBrowse.Click += new EventHandler(this.buttonBrowse_Click);
            AddLabel("Arguments:", 42);
            textBoxArgs.SetBounds(110, 40, 318, 20);
            AddLabel("Window style:", 70);
            comboBoxWindowStyle.DropDownStyle = ComboBoxStyle.DropDownList;
            // The items are the enum's own values, so the WindowStyle getter can cast SelectedItem
            // straight back to ProcessWindowStyle.
            comboBoxWindowStyle.DataSource = Enum.GetValues(typeof(ProcessWindowStyle));
            comboBoxWindowStyle.SetBounds(110, 68, 150, 21);
            checkBoxWindowless.Text = "Run without a window";
            checkBoxWindowless.SetBounds(110, 96, 250, 20);
            checkBoxWait.Text = "Wait for the program to end";
            checkBoxWait.SetBounds(110, 120, 250, 20);
            AddLabel("Timeout (ms):", 148);
            // NumericUpDown keeps its default Minimum of 0. With the Maximum at int.MaxValue, the
            // (int) cast in the Timeout getter can never overflow.
            numericTimeout.Maximum = int.MaxValue;
            numericTimeout.SetBounds(110, 146, 100, 20);
            checkBoxSuppressErrors.Text = "Suppress errors";
            checkBoxSuppressErrors.SetBounds(110, 174, 250, 20);

            Button buttonOK = new Button();
            buttonOK.Text = "OK";
            buttonOK.DialogResult = DialogResult.OK;
            buttonOK.SetBounds(272, 214, 75, 26);
            Button buttonCancel = new Button();
            buttonCancel.Text = "Cancel";
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.SetBounds(353, 214, 75, 26);
            Controls.AddRange(new Control[] { textBoxExecutable, buttonBrowse, textBoxArgs, comboBoxWindowStyle,
                checkBoxWindowless, checkBoxWait, numericTimeout, checkBoxSuppressErrors, buttonOK, buttonCancel });
            // Enter and Escape press these buttons, which close the dialog with OK or Cancel.
            AcceptButton = buttonOK;
            CancelButton = buttonCancel;
            // the combo box takes its items from DataSource only once it has a handle
            CreateControl();
            // This sets the default selection. It must come after CreateControl, because before
            // that the combo box has no items to select.
            WindowStyle = ProcessWindowStyle.Normal;
        }

        internal string Executable
        {
            get { return textBoxExecutable.Text; }
            set { textBoxExecutable.Text = value; }
        }

        internal string Args
        {
            get { return textBoxArgs.Text; }
            set { textBoxArgs.Text = value; }
        }

        internal bool Windowless
        {
            get { return checkBoxWindowless.Checked; }
            set { checkBoxWindowless.Checked = value; }
        }

        internal ProcessWindowStyle WindowStyle
        {
            get { return (ProcessWindowStyle)comboBoxWindowStyle.SelectedItem; }
            set { comboBoxWindowStyle.SelectedItem = value; }
        }

        internal bool Wait
        {
            get { return checkBoxWait.Checked; }
            set { checkBoxWait.Checked = value; }
        }

        internal int Timeout
        {
            get { return (int)numericTimeout.Value; }
            // Setting a Value below Minimum would throw, so negatives are clamped; for example, -5
            // becomes 0. Shell.Run treats 0 as waiting with no limit.
            set { numericTimeout.Value = Math.Max(0, value); }
        }

        internal bool SuppressErrors
        {
            get { return checkBoxSuppressErrors.Checked; }
            set { checkBoxSuppressErrors.Checked = value; }
        }

        /// <summary>
        /// Labels sit in a column at x 12 that is 95 wide. The edit controls start at x 110, and
        /// each label is placed about 2 pixels below its control's top.
        /// </summary>
        private void AddLabel(string text, int y)
        {
            Label label = new Label();
            label.Text = text;
            label.SetBounds(12, y, 95, 20);
            Controls.Add(label);
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                // The dialog opens on the current value. Executable changes only when the user
                // picks a file and presses OK.
                dialog.FileName = Executable;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    Executable = dialog.FileName;
                }
            }
        }
    }
}
