/*
 * Edits a Lua script in a dialog and lets it be run against a given scripting host before the
 * caller accepts it. The constructor loads the script into the editor control and lays out the
 * editor above a 40-pixel strip of buttons. Run attaches a print handler to the host only while
 * the script runs, then shows what was printed followed by the result. The Script property gives
 * the caller the edited text with LF line ends. The window's size, state and place are read from
 * the settings on load and written back on closing.
 */
namespace Chipmunk
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    using Chipmunk.Properties;

    /// <summary>
    /// Edits a Lua script; Run tries it in the scripting host and shows the outcome.
    /// </summary>
    internal class LuaScriptEditor : Form
    {
        private ScriptingHost scriptingHost;
        private AxChipmunk.Brainchild.AxBrainchild editor = new AxChipmunk.Brainchild.AxBrainchild();

        internal LuaScriptEditor(ScriptingHost scriptingHost, string script)
        {
            this.scriptingHost = scriptingHost;
            Text = "Lua Script Editor";
            Icon = Resources.AppIcon;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(600, 400);

            editor.SetText(true, script);
            // Height 360 leaves a strip at the bottom for the buttons at y=368; bottom anchors
            // keep them in that strip when the window is resized.
            editor.SetBounds(0, 0, 600, 360);
            editor.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            Button buttonRun = new Button();
            buttonRun.Text = "&Run";
            buttonRun.SetBounds(8, 368, 75, 26);
            buttonRun.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            buttonRun.Click += new EventHandler(this.buttonRun_Click);
            Button buttonOK = new Button();
            buttonOK.Text = "OK";
            // In a modal dialog, OK and Cancel close it through their DialogResult; the caller
            // then reads Script.
            buttonOK.DialogResult = DialogResult.OK;
            buttonOK.SetBounds(436, 368, 75, 26);
            buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            Button buttonCancel = new Button();
            buttonCancel.Text = "Cancel";
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.SetBounds(517, 368, 75, 26);
            buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            Controls.AddRange(new Control[] { editor, buttonRun, buttonOK, buttonCancel });
            CancelButton = buttonCancel;
        }

        /// <summary>
        /// Takes the editor's size, state and place from the settings; an editor never placed is
        /// centred on its parent.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            Size = IsolatedStorage.Settings.EditorSize;
            WindowState = IsolatedStorage.Settings.EditorState;
            if (IsolatedStorage.Settings.EditorLocation != Point.Empty)
            {
                Location = IsolatedStorage.Settings.EditorLocation;
            }
            base.OnLoad(e);
        }

        /// <summary>
        /// Puts the editor's size, state and place back into the settings.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            IsolatedStorage.Settings.EditorState = WindowState;
            IsolatedStorage.Settings.EditorSize = Size;
            IsolatedStorage.Settings.EditorLocation = Location;
            base.OnFormClosing(e);
        }

        /// <summary>
        /// The edited script.
        /// </summary>
        internal string Script
        {
            // Windows line ends become LF, so "a\r\nb" gives "a\nb"; a lone CR is left as it is.
            get { return editor.Text.Replace("\r\n", "\n"); }
        }

        /// <summary>
        /// Runs the script; what it prints through Chipmunk.Controller:Print is shown above its
        /// result.
        /// </summary>
        private void buttonRun_Click(object sender, EventArgs e)
        {
            System.Text.StringBuilder printed = new System.Text.StringBuilder();
            ScriptingHostEventHandler print = delegate(object s, ScriptingHostEventArgs p) { printed.AppendLine(p.Print()); };
            scriptingHost.LuaPrint += print;
            ScriptingHostEventArgs result;
            try
            {
                result = scriptingHost.DoStringInternal(Script);
            }
            finally
            {
                // The handler is removed even when the run throws, so later prints do not reach
                // this run's builder; an exception still propagates and no message is shown.
                scriptingHost.LuaPrint -= print;
            }
            // Each printed line already ends with a newline, so the result starts on its own line.
            MessageBox.Show(this, printed.ToString() + result.ToString(), Text);
        }
    }
}
