/*
 * Shows an exception's message and full text in a fixed dialog and lets the user submit that text
 * through a web service proxy. The unhandled flag only changes the wording of the top message.
 */
namespace Chipmunk
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    using Chipmunk.Common;
    using Chipmunk.Properties;

    /// <summary>
    /// Reports an exception to the user, who may send the report to the web service.
    /// </summary>
    internal class ErrorDialog : Form
    {
        private Exception exception;
        private Button buttonReport = new Button();

        internal ErrorDialog(Exception exception, bool unhandled)
        {
            this.exception = exception;
            Text = "Error";
            Icon = Resources.AppIcon;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = MaximizeBox = false;
            ClientSize = new Size(520, 320);

            Label message = new Label();
            message.Text = (unhandled ? "An unhandled error occurred. " + Application.ProductName + " may be unstable." : "An error occurred.")
                + Environment.NewLine + exception.Message;
            message.SetBounds(12, 12, 496, 44);
            TextBox details = new TextBox();
            details.Multiline = true;
            details.ReadOnly = true;
            details.ScrollBars = ScrollBars.Both;
            details.WordWrap = false;
            // Exception.ToString gives the type, message, stack trace and inner exceptions, and
            // this same text is what the report sends.
            details.Text = exception.ToString();
            details.SetBounds(12, 60, 496, 210);

            buttonReport.Text = "&Send Report";
            buttonReport.SetBounds(282, 282, 110, 26);
            buttonReport.Click += new EventHandler(this.buttonReport_Click);
            Button buttonClose = new Button();
            buttonClose.Text = "&Close";
            buttonClose.DialogResult = DialogResult.OK;
            buttonClose.SetBounds(398, 282, 110, 26);

            Controls.AddRange(new Control[] { message, details, buttonReport, buttonClose });
            AcceptButton = buttonClose;
            CancelButton = buttonClose;

            // the splash screen would otherwise cover the dialog
            Splasher.Close(CloseSplashSource.ErrorDialog);
        }

        private void buttonReport_Click(object sender, EventArgs e)
        {
            // Disabled before the call so the report cannot be sent twice while it runs; after any
            // reply, accepted or not, it stays disabled.
            buttonReport.Enabled = false;
            try
            {
                // The call is synchronous, so the dialog does not respond until the service
                // answers or fails; the using block disposes the proxy either way.
                using (com.quarotra.www.Chipmunk service = new com.quarotra.www.Chipmunk())
                {
                    bool accepted = service.SubmitError(this.exception.ToString());
                    MessageBox.Show(this, accepted ? "The error report was sent. Thank you." : "The error report was not accepted.", Text);
                }
            }
            catch (Exception ex)
            {
                // Only a failed call enables the button again, so the user can retry.
                buttonReport.Enabled = true;
                MessageBox.Show(this, "The error report could not be sent." + Environment.NewLine + ex.Message, Text);
            }
        }
    }
}
