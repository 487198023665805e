/*
 * Edits one IR transmit command and tests it on the device. On load it either shows the
 * constructor's error text or subscribes to the controller's Received event. It then fills the
 * code box, format, repeat count and pause from the payload's variables. Learn replaces or clears
 * the code, format and frequency with the Learn dialog's result, while Test sends the box text
 * straight away. Apply copies the box text into the stored code. The caller reads Code, Format,
 * Repeat and Pause after the dialog closes, and closing unsubscribes from Received.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Chipmunk.Plugins.Interfaces;
using Chipmunk.Plugins;

namespace Chipmunk.Plugins.USBUIRT {
  public class Configure : System.Windows.Forms.Form {
    private TextBox txtCode;
    private Label lblRepeat;
    private Label lblFrequency;
    private NumericUpDown nmRepeat;
    private Button btnTransmit;
    private Button btnLearn;
    private Button btnCancel;
    private Button btnApply;
    /// <summary>
    /// May be null; every device call and DeviceInfo check it together with error before touching
    /// the controller.
    /// </summary>
    private Controller mc;
    private IPayload payload;
    private Label lblReceive;
    private Label lblReceiveCode;
    private Label lblPluginInfo;
    private string errorMessage = string.Empty;
    /// <summary>
    /// When true, Test and Learn do nothing, Received is never subscribed and DeviceInfo is empty.
    /// </summary>
    private bool error;
    private GroupBox groupBoxLearnCommand;
    private Label label1;
    private Label labelFrequency;
    private Label labelStatus;
    private HelpProvider helpProvider1;
    private LinkLabel linkLabel1;
    private Label labelPause;
    private NumericUpDown nmPause;
    /// <summary>
    /// Starts as Pronto and is replaced by a parsable payload "Format" value or by any Learn
    /// result.
    /// </summary>
    private CodeFormat codeFormat = CodeFormat.Pronto;
    /// <summary>
    /// Kept apart from txtCode.Text: typed edits reach it only through Apply, while loading and
    /// Learn set it directly.
    /// </summary>
    private string code = string.Empty;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

    /// <summary>
    /// Constructor
    /// </summary>
    public Configure(Controller mc, IPayload payload, bool error, string errorMessage) {
      InitializeComponent();
      Icon = Resources.GetIcon("App.ico");
      this.Text = Program.name + " Transmit Code";
      // Replaces the relative HelpNamespace set in InitializeComponent with a path under the
      // application's startup directory, so the help file is found whatever the current directory
      // is.
      helpProvider1.HelpNamespace = Path.Combine(Application.StartupPath, @"Help\chipmunk.chm");
      this.mc = mc;
      this.payload = payload;
      this.error = error;
      this.errorMessage = errorMessage;
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing) {
        if (components != null) {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      this.txtCode = new TextBox();
      this.lblRepeat = new Label();
      this.lblFrequency = new Label();
      this.btnTransmit = new Button();
      this.btnLearn = new Button();
      this.btnCancel = new Button();
      this.btnApply = new Button();
      this.lblReceive = new Label();
      this.lblReceiveCode = new Label();
      this.lblPluginInfo = new Label();
      this.nmRepeat = new NumericUpDown();
      this.groupBoxLearnCommand = new System.Windows.Forms.GroupBox();
      this.nmPause = new System.Windows.Forms.NumericUpDown();
      this.labelPause = new System.Windows.Forms.Label();
      this.linkLabel1 = new System.Windows.Forms.LinkLabel();
      this.labelStatus = new System.Windows.Forms.Label();
      this.labelFrequency = new System.Windows.Forms.Label();
      this.label1 = new System.Windows.Forms.Label();
      this.helpProvider1 = new System.Windows.Forms.HelpProvider();
      ((System.ComponentModel.ISupportInitialize)(this.nmRepeat)).BeginInit();
      this.groupBoxLearnCommand.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.nmPause)).BeginInit();
      this.SuspendLayout();
      // 
      // txtCode
      // 
      this.txtCode.Cursor = System.Windows.Forms.Cursors.Default;
      this.txtCode.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.txtCode.Location = new System.Drawing.Point(16, 72);
      this.txtCode.Multiline = true;
      this.txtCode.Name = "txtCode";
      this.txtCode.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
      this.txtCode.Size = new System.Drawing.Size(352, 128);
      this.txtCode.TabIndex = 0;
      this.txtCode.Text = "";
      // 
      // lblRepeat
      // 
      this.lblRepeat.Location = new System.Drawing.Point(16, 208);
      this.lblRepeat.Name = "lblRepeat";
      this.lblRepeat.Size = new System.Drawing.Size(48, 16);
      this.lblRepeat.TabIndex = 2;
      this.lblRepeat.Text = "Repeat";
      // 
      // lblFrequency
      // 
      this.lblFrequency.Location = new System.Drawing.Point(104, 208);
      this.lblFrequency.Name = "lblFrequency";
      this.lblFrequency.Size = new System.Drawing.Size(64, 16);
      this.lblFrequency.TabIndex = 4;
      this.lblFrequency.Text = "Frequency";
      // 
      // btnTransmit
      // 
      this.btnTransmit.Location = new System.Drawing.Point(48, 336);
      this.btnTransmit.Name = "btnTransmit";
      this.btnTransmit.TabIndex = 0;
      this.btnTransmit.Text = "Test";
      this.btnTransmit.Click += new System.EventHandler(this.btnTransmit_Click);
      // 
      // btnLearn
      // 
      this.btnLearn.Location = new System.Drawing.Point(128, 336);
      this.btnLearn.Name = "btnLearn";
      this.btnLearn.TabIndex = 1;
      this.btnLearn.Text = "Learn";
      this.btnLearn.Click += new System.EventHandler(this.btnLearn_Click);
      // 
      // btnCancel
      // 
      this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btnCancel.Location = new System.Drawing.Point(208, 336);
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.TabIndex = 2;
      this.btnCancel.Text = "Cancel";
      // 
      // btnApply
      // 
      this.btnApply.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.btnApply.Location = new System.Drawing.Point(284, 336);
      this.btnApply.Name = "btnApply";
      this.btnApply.TabIndex = 3;
      this.btnApply.Text = "Apply";
      this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
      // 
      // lblReceive
      // 
      this.lblReceive.Location = new System.Drawing.Point(232, 208);
      this.lblReceive.Name = "lblReceive";
      this.lblReceive.Size = new System.Drawing.Size(48, 16);
      this.lblReceive.TabIndex = 10;
      this.lblReceive.Text = "Receive";
      // 
      // lblReceiveCode
      // 
      this.lblReceiveCode.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.lblReceiveCode.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.lblReceiveCode.ForeColor = System.Drawing.SystemColors.Highlight;
      this.lblReceiveCode.Location = new System.Drawing.Point(232, 224);
      this.lblReceiveCode.Name = "lblReceiveCode";
      this.lblReceiveCode.Size = new System.Drawing.Size(136, 20);
      this.lblReceiveCode.TabIndex = 11;
      this.lblReceiveCode.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // lblPluginInfo
      // 
      this.lblPluginInfo.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.lblPluginInfo.ForeColor = System.Drawing.Color.Red;
      this.lblPluginInfo.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
      this.lblPluginInfo.Location = new System.Drawing.Point(16, 264);
      this.lblPluginInfo.Name = "lblPluginInfo";
      this.lblPluginInfo.Size = new System.Drawing.Size(352, 40);
      this.lblPluginInfo.TabIndex = 12;
      // 
      // nmRepeat
      // 
      this.nmRepeat.Location = new System.Drawing.Point(16, 224);
      this.nmRepeat.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.nmRepeat.Name = "nmRepeat";
      this.nmRepeat.ReadOnly = true;
      this.nmRepeat.Size = new System.Drawing.Size(56, 20);
      this.nmRepeat.TabIndex = 1;
      this.nmRepeat.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
      // 
      // groupBoxLearnCommand
      // 
      this.groupBoxLearnCommand.Controls.Add(this.nmPause);
      this.groupBoxLearnCommand.Controls.Add(this.labelPause);
      this.groupBoxLearnCommand.Controls.Add(this.linkLabel1);
      this.groupBoxLearnCommand.Controls.Add(this.labelStatus);
      this.groupBoxLearnCommand.Controls.Add(this.labelFrequency);
      this.groupBoxLearnCommand.Controls.Add(this.label1);
      this.groupBoxLearnCommand.Controls.Add(this.lblPluginInfo);
      this.groupBoxLearnCommand.Controls.Add(this.lblReceive);
      this.groupBoxLearnCommand.Controls.Add(this.lblReceiveCode);
      this.groupBoxLearnCommand.Controls.Add(this.txtCode);
      this.groupBoxLearnCommand.Controls.Add(this.lblRepeat);
      this.groupBoxLearnCommand.Controls.Add(this.lblFrequency);
      this.groupBoxLearnCommand.Controls.Add(this.nmRepeat);
      this.groupBoxLearnCommand.Location = new System.Drawing.Point(8, 8);
      this.groupBoxLearnCommand.Name = "groupBoxLearnCommand";
      this.groupBoxLearnCommand.Size = new System.Drawing.Size(384, 320);
      this.groupBoxLearnCommand.TabIndex = 14;
      this.groupBoxLearnCommand.TabStop = false;
      this.groupBoxLearnCommand.Text = "Learn IR Command";
      // 
      // nmPause
      // 
      this.nmPause.Increment = new decimal(new int[] {
            50,
            0,
            0,
            0});
      this.nmPause.Location = new System.Drawing.Point(16, 24);
      this.nmPause.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
      this.nmPause.Name = "nmPause";
      this.nmPause.ReadOnly = true;
      this.nmPause.Size = new System.Drawing.Size(56, 20);
      this.nmPause.TabIndex = 18;
      // 
      // labelPause
      // 
      this.labelPause.Location = new System.Drawing.Point(72, 28);
      this.labelPause.Name = "labelPause";
      this.labelPause.Size = new System.Drawing.Size(192, 16);
      this.labelPause.TabIndex = 17;
      this.labelPause.Text = "milliseconds pause before sending";
      this.labelPause.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
      // 
      // linkLabel1
      // 
      this.linkLabel1.Location = new System.Drawing.Point(320, 32);
      this.linkLabel1.Name = "linkLabel1";
      this.linkLabel1.Size = new System.Drawing.Size(48, 16);
      this.linkLabel1.TabIndex = 16;
      this.linkLabel1.TabStop = true;
      this.linkLabel1.Text = "F1 Help";
      this.linkLabel1.TextAlign = System.Drawing.ContentAlignment.TopRight;
      this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
      // 
      // labelStatus
      // 
      this.labelStatus.Location = new System.Drawing.Point(16, 248);
      this.labelStatus.Name = "labelStatus";
      this.labelStatus.Size = new System.Drawing.Size(64, 16);
      this.labelStatus.TabIndex = 15;
      this.labelStatus.Text = "Status";
      // 
      // labelFrequency
      // 
      this.labelFrequency.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.labelFrequency.ForeColor = System.Drawing.Color.Green;
      this.labelFrequency.Location = new System.Drawing.Point(104, 224);
      this.labelFrequency.Name = "labelFrequency";
      this.labelFrequency.Size = new System.Drawing.Size(100, 20);
      this.labelFrequency.TabIndex = 14;
      this.labelFrequency.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // label1
      // 
      this.label1.Location = new System.Drawing.Point(16, 56);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(320, 16);
      this.label1.TabIndex = 13;
      this.label1.Text = "Paste your Pronto code into this box, or click on \"Learn\"";
      // 
      // helpProvider1
      // 
      this.helpProvider1.HelpNamespace = "Help\\chipmunk.chm";
      // 
      // Configure
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(402, 367);
      this.Controls.Add(this.groupBoxLearnCommand);
      this.Controls.Add(this.btnApply);
      this.Controls.Add(this.btnCancel);
      this.Controls.Add(this.btnLearn);
      this.Controls.Add(this.btnTransmit);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.helpProvider1.SetHelpKeyword(this, "USBUIRTPlugin.htm#Commands");
      this.helpProvider1.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.Topic);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "Configure";
      this.helpProvider1.SetShowHelp(this, true);
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Closing += new System.ComponentModel.CancelEventHandler(this.Configure_Closing);
      this.Load += new System.EventHandler(this.Form1_Load);
      ((System.ComponentModel.ISupportInitialize)(this.nmRepeat)).EndInit();
      this.groupBoxLearnCommand.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.nmPause)).EndInit();
      this.ResumeLayout(false);

    }
    #endregion
    /// <summary>
    /// Get the current code string
    /// </summary>
    public string Code {
      get {
        return code;
      }
    }
    /// <summary>
    /// Get the current repeat count
    /// </summary>
    public int Repeat {
      get {
        // Minimum is 1, so this is at least 1; decimal.Round uses banker's rounding, so a loaded
        // 2.5 gives 2 and 3.5 gives 4.
        return (int)decimal.Round(this.nmRepeat.Value, 0);
      }
    }
    /// <summary>
    /// Get the code format type
    /// </summary>
    public string Format {
      get {
        return codeFormat.ToString();
      }
    }
    /// <summary>
    /// Get the current pause value
    /// </summary>
    public int Pause {
      get {
        // The control allows 0 to 1000 in steps of 50.
        return (int)decimal.Round(this.nmPause.Value, 0);
      }
    }

    #region Event Handlers
    /// <summary>
    /// Handle Form Load to setup form controls
    /// </summary>
    private void Form1_Load(object sender, System.EventArgs e) {
      // Runs before the payload is read, so the status label and event subscription are set up
      // even when there is no payload.
      this.RunPlugin();
      if (payload != null) {
        lblReceiveCode.Text = payload.EventString;
        foreach (Variable variable in payload.Variables) {
          // Unrecognised names are ignored, and a repeated name overwrites the earlier value
          // because the loop applies the variables in order.
          switch (variable.Name) {
            case "IRCode":
              txtCode.Text = variable.Value;
              code = variable.Value;
              break;
            case "Format":
              try {
                // An unparsable name throws, is logged as a warning, and leaves the previous
                // format in place.
                codeFormat = (CodeFormat)Enum.Parse(typeof(CodeFormat), variable.Value);
              } catch (Exception ex) {
                Program.SendLogEntry(ex, "Plugin Warning", Chipmunk.Common.LogEntryType.Warning);
              }
              break;
            case "Repeat":
              try {
                // A value below 1 or above the control's Maximum throws
                // ArgumentOutOfRangeException, which is logged, and the control keeps its old
                // value.
                nmRepeat.Value = Convert.ToDecimal(variable.Value);
              } catch (Exception ex) {
                Program.SendLogEntry(ex, "Plugin Warning", Chipmunk.Common.LogEntryType.Warning);
              }
              break;
            case "Pause":
              try {
                nmPause.Value = Convert.ToDecimal(variable.Value);
              } catch (Exception ex) {
                Program.SendLogEntry(ex, "Plugin Warning", Chipmunk.Common.LogEntryType.Warning);
              }
              break;
          }
        }
      }
      btnTransmit.Focus();
    }
    /// <summary>
    /// Handle Device Received event 
    /// </summary>
    private void mc_Received(object sender, ReceivedEventArgs e) {
      // Received can be raised off the UI thread, so the call is re-posted through Invoke before
      // the label is touched.
      if (this.InvokeRequired) {
        this.Invoke(new Controller.ReceivedEventHandler(this.mc_Received), new object[] { sender, e });
        return;
      }
      lblReceiveCode.Text = e.IRCode;
    }

    /// <summary>
    /// Handle Learn button 
    /// </summary>
    private void btnLearn_Click(object sender, System.EventArgs e) {
      this.DisplayLearnDialog();
    }
    /// <summary>
    /// handle Apply button 
    /// </summary>
    private void btnApply_Click(object sender, EventArgs e) {
      this.code = txtCode.Text;
      this.DialogResult = DialogResult.OK;
    }
    /// <summary>
    /// Handle unwiring Device Event on closing
    /// </summary>
    private void Configure_Closing(object sender, CancelEventArgs e) {
      if (mc != null) {
        // A new delegate with the same target and method compares equal, so this removes the
        // handler added in RunPlugin and the controller stops calling into the closed form.
        mc.Received -= new Controller.ReceivedEventHandler(mc_Received);
      }
    }
    /// <summary>
    /// Handle transmit button
    /// </summary>
    private void btnTransmit_Click(object sender, EventArgs e) {
      if ((mc != null) && (!error)) {
        try {
          // Sends the current box text rather than the stored code, so edits can be tried before
          // Apply; the pause value is not used here.
          mc.Transmit(txtCode.Text, codeFormat, int.Parse(nmRepeat.Value.ToString()), TimeSpan.Zero);
        } catch (Exception ex) {
          Program.SendLogEntry(ex, "IR Send Failure", Chipmunk.Common.LogEntryType.Error);
          MessageBox.Show("There was an error transmitting " + ex.Message, "IR Trasmit Error");
        }
      }
    }
    /// <summary>
    /// Handle F1 help link
    /// </summary>
    private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
      //Load help to selected topic
      Help.ShowHelp(this, this.helpProvider1.HelpNamespace, "USBUIRTPlugin.htm#Commands");
    }
    #endregion
    #region Private Methods
    /// <summary>
    /// Hook up to the USBUIRT device events
    /// </summary>
    private void RunPlugin() {
      // The error message is shown instead of device info, and no handler is attached.
      if (this.error) {
        lblPluginInfo.Text = errorMessage;
        return;
      }
      // Setup Event
      if (mc != null) {
        mc.Received += new Controller.ReceivedEventHandler(mc_Received);
        lblPluginInfo.Text = this.DeviceInfo;
      }
    }
    /// <summary>
    /// Setup and display Learn dialog
    /// </summary>
    private void DisplayLearnDialog() {
      if ((mc != null) && !error) {
        using (Learn learn = new Learn(mc)) {
          DialogResult result = learn.ShowDialog();
          switch (result) {
            case DialogResult.OK:
              txtCode.Text = learn.IRCode;
              code = learn.IRCode;
              // The comma before the decimal point divides by 1000: 38000 gives "38 KHz" and 36700
              // gives "36.7 KHz".
              labelFrequency.Text = string.Format("{0:00,.## KHz}", learn.Frequency);
              codeFormat = learn.CodeFormat;
              lblPluginInfo.Text = this.DeviceInfo + @"Learn completed...";
              break;
            // Cancel and Abort both clear the code and frequency; Abort changes the status text
            // only when the Learn dialog recorded an exception.
            case DialogResult.Cancel:
              txtCode.Text = string.Empty;
              code = string.Empty;
              labelFrequency.Text = string.Empty;
              codeFormat = learn.CodeFormat;
              lblPluginInfo.Text = this.DeviceInfo + @"Learn aborted by user...";
              break;
            case DialogResult.Abort:
              txtCode.Text = string.Empty;
              code = string.Empty;
              labelFrequency.Text = string.Empty;
              codeFormat = learn.CodeFormat;
              if (learn.Exception != null) {
                lblPluginInfo.Text =this.DeviceInfo + @"Error: " + learn.Exception.Message;
              }
              break;
          }
        }
      }
    }
    #endregion

    #region Protected Properties
    /// <summary>
    /// Get Device informaion
    /// </summary>
    protected string DeviceInfo {
      get {
        // Returning empty here means the concatenations in DisplayLearnDialog show only their
        // suffix text.
        if ((mc == null) || error) {
          return string.Empty;
        }
        return string.Format(
            "{0}{1}Protocol v.{2}, Firmware v.{3}, Date: {4}{5}",
            "This device is working properly...",
            Environment.NewLine,
            mc.ProtocolVersion,
            mc.FirmwareVersion,
            mc.FirmwareDate.ToShortDateString(),
            Environment.NewLine
            );
      }
    }
    #endregion            
  }
}
