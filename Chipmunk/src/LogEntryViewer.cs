/*
 * Shows one log entry in read-only boxes and moves between entries through a delegate supplied by
 * the caller. Each navigation button passes its Navigation value to that delegate and shows
 * whatever entry comes back, so the viewer keeps no list of entries itself.
 */
namespace Chipmunk
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    using Chipmunk.Common;
    using Chipmunk.Plugins.Interfaces;
    using Chipmunk.Properties;

    /// <summary>
    /// Shows one log entry; the navigation buttons ask the Logging Manager for the entry to show
    /// next.
    /// </summary>
    internal class LogEntryViewer : Form
    {
        private LogEntryHandler moveToLogEntry;
        private TextBox textBoxTime = new TextBox();
        private TextBox textBoxType = new TextBox();
        private TextBox textBoxPlugin = new TextBox();
        private TextBox textBoxCaption = new TextBox();
        private TextBox textBoxDescription = new TextBox();

        internal LogEntryViewer(ILogEntry logEntry, LogEntryHandler moveToLogEntry)
        {
            this.moveToLogEntry = moveToLogEntry;
            Text = "Log Entry";
            Icon = Resources.AppIcon;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ClientSize = new Size(500, 340);

            string[] labels = { "Time:", "Type:", "Plugin:", "Caption:" };
            TextBox[] boxes = { textBoxTime, textBoxType, textBoxPlugin, textBoxCaption };
            // Each row sits 28 pixels below the one before: the text boxes at y 12, 40, 68 and 96,
            // each label 2 pixels lower so its text lines up with its box.
            for (int i = 0; i < boxes.Length; i++)
            {
                Label label = new Label();
                label.Text = labels[i];
                label.SetBounds(12, 14 + i * 28, 70, 20);
                boxes[i].ReadOnly = true;
                boxes[i].SetBounds(85, 12 + i * 28, 403, 20);
                Controls.Add(label);
                Controls.Add(boxes[i]);
            }
            textBoxDescription.Multiline = true;
            textBoxDescription.ReadOnly = true;
            textBoxDescription.ScrollBars = ScrollBars.Both;
            textBoxDescription.SetBounds(12, 126, 476, 168);
            Controls.Add(textBoxDescription);

            // The buttons are 80 pixels apart, a 75-pixel button plus a 5-pixel gap.
            AddButton("&First", Navigation.First, 12);
            AddButton("&Previous", Navigation.Previous, 92);
            AddButton("&Next", Navigation.Next, 172);
            AddButton("&Last", Navigation.Last, 252);
            Button buttonClose = new Button();
            buttonClose.Text = "&Close";
            buttonClose.DialogResult = DialogResult.OK;
            buttonClose.SetBounds(413, 304, 75, 26);
            Controls.Add(buttonClose);
            // Close is the cancel button, so Esc closes the viewer; there is no accept button.
            CancelButton = buttonClose;

            ShowLogEntry(logEntry);
        }

        private void AddButton(string text, Navigation navigation, int x)
        {
            Button button = new Button();
            button.Text = text;
            button.SetBounds(x, 304, 75, 26);
            // The anonymous method captures this call's navigation value, so each button keeps its
            // own direction.
            button.Click += delegate
            {
                ILogEntry logEntry = moveToLogEntry(navigation);
                // A null answer leaves the current entry on screen.
                if (logEntry != null)
                {
                    ShowLogEntry(logEntry);
                }
            };
            Controls.Add(button);
        }

        private void ShowLogEntry(ILogEntry logEntry)
        {
            textBoxTime.Text = logEntry.LogEntryTime.ToString();
            textBoxType.Text = logEntry.LogEntryType.ToString();
            textBoxPlugin.Text = logEntry.PluginName;
            textBoxCaption.Text = logEntry.Caption;
            // A null description shows as empty. Line breaks are made uniform for the multiline
            // box: "\r\n" first becomes "\n", then every "\n" becomes Environment.NewLine. In the
            // other order, on Windows each "\r\n" would turn into "\r\r\n".
            textBoxDescription.Text = (logEntry.Description ?? string.Empty).Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
        }
    }
}
