/*
 * Dialog that posts user feedback to a web service asynchronously and reports the outcome. The
 * constructor creates the service proxy and subscribes to its completion event. Send checks that a
 * comment was typed and hands SendFeedback to Utilities.BeginInvoke. SendFeedback, back on the UI
 * thread, reads the form, configures the proxy and starts SubmitFeedbackAsync. The completion
 * handler restores the form and sends each outcome through ProcessResult, which logs it and shows
 * a message box, and a close by the user cancels a pending call.
 */
namespace Chipmunk
{
    using System;
    using System.Windows.Forms;
    using System.Net;

    using Chipmunk.Common;
    using Chipmunk.com.quarotra.www;

    internal partial class Feedback : Form
    {
        #region Private Members
        global::Chipmunk.com.quarotra.www.Chipmunk service;
        #endregion

        #region Constructor(s)
        internal Feedback()
        {
            InitializeComponent();

            this.Icon = global::Chipmunk.Properties.Resources.AppIcon;

            this.service = new global::Chipmunk.com.quarotra.www.Chipmunk();

            this.service.SubmitFeedbackCompleted += new SubmitFeedbackCompletedEventHandler(this.service_SubmitFeedbackCompleted);
        }
        #endregion

        #region Control Event Handlers
        private void Feedback_Load(object sender, EventArgs e)
        {
            // Only an activated license supplies a user name; otherwise the name box keeps
            // whatever the designer gave it.
            if (StateService.LicenseMode == LicenseMode.Activated)
            {
                this.textBoxName.Text = StateService.LicensedUser;
            }
        }
        #endregion 

        #region Button Event Handlers
        private void buttonSend_Click(object sender, EventArgs e)
        {
            // Because of the trim, a comment of only spaces or line breaks is refused like an
            // empty one; the name, email and subject may all stay blank.
            if (this.textBoxComment.Text.Trim().Length == 0)
            {
                MessageBox.Show("Please enter a summary", "Submit Feedback");
            }
            else
            {
                Utilities.BeginInvoke(new MethodInvoker(this.SendFeedback), null);
            }
        }
        #endregion

        #region Form Event Handlers
        private void Feedback_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a close started by the user cancels. CancelAsync takes the user state a call
            // was started with, and the submission was started without one, so null is passed.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                this.service.CancelAsync( null );
            }
        }
        #endregion

        #region Private Methods
        private void SendFeedback()
        {
            // SendFeedback may arrive off the UI thread, so it re-enters itself through Invoke and
            // reads the controls only on the thread that owns them.
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(this.SendFeedback));
                return;
            }

            // The default covers the case where no radio button is checked; the designer checks
            // General at start.
            FeedbackType feedbackType = FeedbackType.GeneralFeedback;
            if (this.radioButtonBug.Checked)
            {
                feedbackType = FeedbackType.Bug;
            }
            else if (this.radioButtonFeature.Checked)
            {
                feedbackType = FeedbackType.FeatureRequest;
            }
            else if (this.radioButtonGeneral.Checked)
            {
                feedbackType = FeedbackType.GeneralFeedback;
            }

            // Timeout is in milliseconds, so the call gets 15 seconds.
            this.service.Timeout = 15000;

            // Set the header BEFORE sending the request
            QuaroTraHeaders header = new QuaroTraHeaders();
            // set the Guid
            header.guid = new System.Guid("00000000-0000-0000-0000-000000000000");
            this.service.QuaroTraHeadersValue = header;
            // set the web proxy
            IWebProxy webProxy = WebRequest.GetSystemWebProxy();
            // The system proxy authenticates with the current user's credentials.
            webProxy.Credentials = CredentialCache.DefaultCredentials;
            this.service.Proxy = webProxy;

            // Both are undone in service_SubmitFeedbackCompleted, so Send stays disabled until the
            // pending call finishes, whether it succeeds, fails or is cancelled.
            this.buttonSend.Enabled = false;
            this.Cursor = Cursors.WaitCursor;

            this.service.SubmitFeedbackAsync(
                this.textBoxName.Text.Trim(), 
                this.textBoxEmail.Text.Trim(),
                this.textBoxSubject.Text.Trim(),
                this.textBoxComment.Text.Trim(),
                feedbackType
                );
        }
        #endregion

        #region Web Service Event Handlers
        private void service_SubmitFeedbackCompleted( object sender, SubmitFeedbackCompletedEventArgs e )
        {
            this.Cursor = Cursors.Default;
            this.buttonSend.Enabled = true;

            try
            {

                // Cancelled and Error are tested before Result because reading Result on a
                // cancelled or failed call throws.
                if ( e.Cancelled )
                {
                    this.ProcessResult( "Feedback cancelled by user.", LogEntryType.Error );
                }
                else if ( e.Error != null )
                {
                    this.ProcessResult( "There was a problem sending your feedback." + Environment.NewLine + e.Error.ToString(), LogEntryType.Error );
                }
                else if ( e.Result )
                {
                    this.ProcessResult( "Thank you. Your feedback has been sent.", LogEntryType.Success );
                }
                else
                {
                    this.ProcessResult( "Your feedback could not be sent.", LogEntryType.Error );                 
                }
                
            }
            catch ( Exception ex )
            {    

                // Reached when the checks above throw; the inner exception's message, when there
                // is one, is appended on a new line.
                string message = "Your feedback could not be sent.";
                if ( ex.InnerException != null )
                {
                    message += Environment.NewLine + ex.InnerException.Message;
                }

                this.ProcessResult( message, LogEntryType.Error );

            }   
            
        }
        #endregion

        #region Invoke Helpers
        private void ProcessResult( string text, LogEntryType logEntryType )
        {
            LoggingService.AddLogEntry( "Feedback", text, logEntryType );

            // The message box is raised on the form's thread: off that thread, MessageBox.Show is
            // wrapped in a MessageBoxInvoker and run through Invoke with the text and the caption
            // Feedback.
            if ( this.InvokeRequired )
            {
                MessageBoxInvoker messageBox = new MessageBoxInvoker(MessageBox.Show);
                this.Invoke(new MessageBoxInvoker(messageBox), new object[] { text, "Feedback" });
            }
            else
            {
                MessageBox.Show( text, "Feedback" );
            }
        }
        #endregion
    }
}
