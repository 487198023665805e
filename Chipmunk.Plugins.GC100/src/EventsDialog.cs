/*
 * Lets the user choose a device from Program.gc100Collection and build an event payload of one of
 * three kinds: serial text, a sensor input state change, or a general device event. On load the
 * dialog fills the connector lists for the selected device and then rebuilds its controls from any
 * payload it was given. Each Apply handler builds a new Payload with an event string and an
 * "EventType" variable, stores it in the payload field and sets DialogResult to OK. The change
 * handlers keep textBoxSummary describing the current choice. PopulateFromPayload parses event
 * strings in exactly the formats the Apply handlers write.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using Chipmunk.Common;
using Chipmunk.Plugins;
using Chipmunk.Plugins.Interfaces;

namespace Chipmunk.Plugins.GC100
{
  using NorsaVio;

  /// <summary>
  /// Summary description for EventsDialog.
  /// </summary>
  internal class EventsDialog : Form
  {
    /// <summary>
    /// Holds the payload passed to the constructor until an Apply handler replaces it. It is
    /// exposed through Payload, so the new payload can be read after the dialog returns OK.
    /// </summary>
    private IPayload payload;
    #region Class UI Components
    private GroupBox groupBoxSerial;
    private GroupBox groupBoxInput;
    private GroupBox groupBoxGeneral;
    private Button buttonCancel;
    private ComboBox comboBoxGC100;
    private Label label1;
    private ComboBox comboBoxSerial;
    private RadioButton radioButtonAny;
    private RadioButton radioButtonExact;
    private TextBox textBoxSerial;
    private Button buttonSerialApply;
    private Button buttonInputApply;
    private RadioButton radioButtonInputOff;
    private RadioButton radioButtonInputOn;
    private ComboBox comboBoxGeneral;
    private ComboBox comboBoxInput;
    private Button buttonGeneralApply;
    private Label label2;
    private TextBox textBoxSummary;
    private HelpProvider helpProvider1;
    private LinkLabel linkLabel1;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components;
    #endregion
    #region Constructor
    internal EventsDialog(IPayload payload)
    {
      //
      // Required for Windows Form Designer support.
      //
      this.payload = payload;
      InitializeComponent();

      this.Icon = Resources.GetIcon("App.ico");
      // ValueMember and DisplayMember are property names looked up on the GC100 items, so they
      // must match those properties exactly.
      this.comboBoxGC100.DataSource = Program.gc100Collection;
      this.comboBoxGC100.ValueMember = "IPAddress";
      this.comboBoxGC100.DisplayMember = "FriendlyName";
      // The serial text box is editable only in Exact mode. In Any mode the handlers fill it with
      // a generated "ip:address" string.
      this.textBoxSerial.DataBindings.Add("Enabled", this.radioButtonExact, "Checked");
      // Replaces the bare file name set by the designer with a full path under the application's
      // Help folder. linkLabel1_LinkClicked opens help through this value.
      helpProvider1.HelpNamespace = System.IO.Path.Combine(Application.StartupPath, "Help\\chipmunk.chm");
    }
    #endregion
    #region Class Overrides
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
    base.Dispose(disposing);
    }
    #endregion
    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.groupBoxSerial = new System.Windows.Forms.GroupBox();
      this.label2 = new System.Windows.Forms.Label();
      this.buttonSerialApply = new System.Windows.Forms.Button();
      this.textBoxSerial = new System.Windows.Forms.TextBox();
      this.radioButtonExact = new System.Windows.Forms.RadioButton();
      this.radioButtonAny = new System.Windows.Forms.RadioButton();
      this.comboBoxSerial = new System.Windows.Forms.ComboBox();
      this.groupBoxInput = new System.Windows.Forms.GroupBox();
      this.buttonInputApply = new System.Windows.Forms.Button();
      this.radioButtonInputOff = new System.Windows.Forms.RadioButton();
      this.radioButtonInputOn = new System.Windows.Forms.RadioButton();
      this.comboBoxInput = new System.Windows.Forms.ComboBox();
      this.groupBoxGeneral = new System.Windows.Forms.GroupBox();
      this.buttonGeneralApply = new System.Windows.Forms.Button();
      this.comboBoxGeneral = new System.Windows.Forms.ComboBox();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.comboBoxGC100 = new System.Windows.Forms.ComboBox();
      this.label1 = new System.Windows.Forms.Label();
      this.textBoxSummary = new System.Windows.Forms.TextBox();
      this.helpProvider1 = new System.Windows.Forms.HelpProvider();
      this.linkLabel1 = new System.Windows.Forms.LinkLabel();
      this.groupBoxSerial.SuspendLayout();
      this.groupBoxInput.SuspendLayout();
      this.groupBoxGeneral.SuspendLayout();
      this.SuspendLayout();
      // 
      // groupBoxSerial
      // 
      this.groupBoxSerial.Controls.Add(this.label2);
      this.groupBoxSerial.Controls.Add(this.buttonSerialApply);
      this.groupBoxSerial.Controls.Add(this.textBoxSerial);
      this.groupBoxSerial.Controls.Add(this.radioButtonExact);
      this.groupBoxSerial.Controls.Add(this.radioButtonAny);
      this.groupBoxSerial.Controls.Add(this.comboBoxSerial);
      this.groupBoxSerial.Enabled = false;
      this.groupBoxSerial.Location = new System.Drawing.Point(8, 40);
      this.groupBoxSerial.Name = "groupBoxSerial";
      this.groupBoxSerial.Size = new System.Drawing.Size(384, 112);
      this.groupBoxSerial.TabIndex = 0;
      this.groupBoxSerial.TabStop = false;
      this.groupBoxSerial.Text = "Serial";
      // 
      // label2
      // 
      this.label2.Location = new System.Drawing.Point(14, 59);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(100, 16);
      this.label2.TabIndex = 5;
      this.label2.Text = "Select Serial Port";
      // 
      // buttonSerialApply
      // 
      this.buttonSerialApply.Enabled = false;
      this.buttonSerialApply.Location = new System.Drawing.Point(293, 74);
      this.buttonSerialApply.Name = "buttonSerialApply";
      this.buttonSerialApply.Size = new System.Drawing.Size(75, 23);
      this.buttonSerialApply.TabIndex = 4;
      this.buttonSerialApply.Text = "Apply";
      this.buttonSerialApply.Click += new System.EventHandler(this.buttonSerialApply_Click);
      // 
      // textBoxSerial
      // 
      this.textBoxSerial.Location = new System.Drawing.Point(16, 35);
      this.textBoxSerial.Name = "textBoxSerial";
      this.textBoxSerial.Size = new System.Drawing.Size(352, 20);
      this.textBoxSerial.TabIndex = 2;
      this.textBoxSerial.TextChanged += new System.EventHandler(this.textBoxSerial_TextChanged);
      // 
      // radioButtonExact
      // 
      this.radioButtonExact.Checked = true;
      this.radioButtonExact.Location = new System.Drawing.Point(16, 17);
      this.radioButtonExact.Name = "radioButtonExact";
      this.radioButtonExact.Size = new System.Drawing.Size(80, 18);
      this.radioButtonExact.TabIndex = 0;
      this.radioButtonExact.TabStop = true;
      this.radioButtonExact.Text = "Exact Text";
      // 
      // radioButtonAny
      // 
      this.radioButtonAny.Location = new System.Drawing.Point(96, 17);
      this.radioButtonAny.Name = "radioButtonAny";
      this.radioButtonAny.Size = new System.Drawing.Size(72, 18);
      this.radioButtonAny.TabIndex = 1;
      this.radioButtonAny.Text = "Any Text";
      this.radioButtonAny.CheckedChanged += new System.EventHandler(this.radioButtonAny_CheckedChanged);
      // 
      // comboBoxSerial
      // 
      this.comboBoxSerial.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxSerial.Location = new System.Drawing.Point(16, 75);
      this.comboBoxSerial.Name = "comboBoxSerial";
      this.comboBoxSerial.Size = new System.Drawing.Size(272, 21);
      this.comboBoxSerial.TabIndex = 3;
      this.comboBoxSerial.SelectedIndexChanged += new System.EventHandler(this.comboBoxSerial_SelectedIndexChanged);
      // 
      // groupBoxInput
      // 
      this.groupBoxInput.Controls.Add(this.buttonInputApply);
      this.groupBoxInput.Controls.Add(this.radioButtonInputOff);
      this.groupBoxInput.Controls.Add(this.radioButtonInputOn);
      this.groupBoxInput.Controls.Add(this.comboBoxInput);
      this.groupBoxInput.Enabled = false;
      this.groupBoxInput.Location = new System.Drawing.Point(8, 160);
      this.groupBoxInput.Name = "groupBoxInput";
      this.groupBoxInput.Size = new System.Drawing.Size(384, 72);
      this.groupBoxInput.TabIndex = 1;
      this.groupBoxInput.TabStop = false;
      this.groupBoxInput.Text = "Sensor Input";
      // 
      // buttonInputApply
      // 
      this.buttonInputApply.Location = new System.Drawing.Point(293, 35);
      this.buttonInputApply.Name = "buttonInputApply";
      this.buttonInputApply.Size = new System.Drawing.Size(75, 23);
      this.buttonInputApply.TabIndex = 3;
      this.buttonInputApply.Text = "Apply";
      this.buttonInputApply.Click += new System.EventHandler(this.buttonInputApply_Click);
      // 
      // radioButtonInputOff
      // 
      this.radioButtonInputOff.Location = new System.Drawing.Point(88, 18);
      this.radioButtonInputOff.Name = "radioButtonInputOff";
      this.radioButtonInputOff.Size = new System.Drawing.Size(72, 18);
      this.radioButtonInputOff.TabIndex = 1;
      this.radioButtonInputOff.Text = "Input Off";
      this.radioButtonInputOff.CheckedChanged += new System.EventHandler(this.radioButtonInputOff_CheckedChanged);
      // 
      // radioButtonInputOn
      // 
      this.radioButtonInputOn.Checked = true;
      this.radioButtonInputOn.Location = new System.Drawing.Point(16, 18);
      this.radioButtonInputOn.Name = "radioButtonInputOn";
      this.radioButtonInputOn.Size = new System.Drawing.Size(72, 18);
      this.radioButtonInputOn.TabIndex = 0;
      this.radioButtonInputOn.TabStop = true;
      this.radioButtonInputOn.Text = "Input On";
      this.radioButtonInputOn.CheckedChanged += new System.EventHandler(this.radioButtonInputOn_CheckedChanged);
      // 
      // comboBoxInput
      // 
      this.comboBoxInput.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxInput.Location = new System.Drawing.Point(16, 36);
      this.comboBoxInput.Name = "comboBoxInput";
      this.comboBoxInput.Size = new System.Drawing.Size(272, 21);
      this.comboBoxInput.TabIndex = 2;
      this.comboBoxInput.SelectedIndexChanged += new System.EventHandler(this.comboBoxInput_SelectedIndexChanged);
      // 
      // groupBoxGeneral
      // 
      this.groupBoxGeneral.Controls.Add(this.buttonGeneralApply);
      this.groupBoxGeneral.Controls.Add(this.comboBoxGeneral);
      this.groupBoxGeneral.Enabled = false;
      this.groupBoxGeneral.Location = new System.Drawing.Point(8, 240);
      this.groupBoxGeneral.Name = "groupBoxGeneral";
      this.groupBoxGeneral.Size = new System.Drawing.Size(384, 64);
      this.groupBoxGeneral.TabIndex = 2;
      this.groupBoxGeneral.TabStop = false;
      this.groupBoxGeneral.Text = "General";
      // 
      // buttonGeneralApply
      // 
      this.buttonGeneralApply.Location = new System.Drawing.Point(293, 23);
      this.buttonGeneralApply.Name = "buttonGeneralApply";
      this.buttonGeneralApply.Size = new System.Drawing.Size(75, 23);
      this.buttonGeneralApply.TabIndex = 1;
      this.buttonGeneralApply.Text = "Apply";
      this.buttonGeneralApply.Click += new System.EventHandler(this.buttonGeneralApply_Click);
      // 
      // comboBoxGeneral
      // 
      this.comboBoxGeneral.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxGeneral.Items.AddRange(new object[] {
                                                         "OnLoad",
                                                         "OnDisconnect",
                                                         "UnknownCommand",
                                                         "ConnectionFailed"});
      this.comboBoxGeneral.Location = new System.Drawing.Point(16, 24);
      this.comboBoxGeneral.Name = "comboBoxGeneral";
      this.comboBoxGeneral.Size = new System.Drawing.Size(272, 21);
      this.comboBoxGeneral.TabIndex = 0;
      this.comboBoxGeneral.SelectedIndexChanged += new System.EventHandler(this.comboBoxGeneral_SelectedIndexChanged);
      // 
      // buttonCancel
      // 
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonCancel.Location = new System.Drawing.Point(164, 368);
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.Size = new System.Drawing.Size(75, 23);
      this.buttonCancel.TabIndex = 1;
      this.buttonCancel.Text = "Cancel";
      // 
      // comboBoxGC100
      // 
      this.comboBoxGC100.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxGC100.Location = new System.Drawing.Point(96, 8);
      this.comboBoxGC100.Name = "comboBoxGC100";
      this.comboBoxGC100.Size = new System.Drawing.Size(248, 21);
      this.comboBoxGC100.TabIndex = 0;
      // 
      // label1
      // 
      this.label1.Location = new System.Drawing.Point(8, 13);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(80, 16);
      this.label1.TabIndex = 0;
      this.label1.Text = "Select GC-100";
      // 
      // textBoxSummary
      // 
      this.textBoxSummary.Location = new System.Drawing.Point(8, 320);
      this.textBoxSummary.Multiline = true;
      this.textBoxSummary.Name = "textBoxSummary";
      this.textBoxSummary.ReadOnly = true;
      this.textBoxSummary.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
      this.textBoxSummary.Size = new System.Drawing.Size(384, 40);
      this.textBoxSummary.TabIndex = 3;
      // 
      // helpProvider1
      // 
      this.helpProvider1.HelpNamespace = "chipmunk.chm";
      // 
      // linkLabel1
      // 
      this.linkLabel1.Location = new System.Drawing.Point(344, 371);
      this.linkLabel1.Name = "linkLabel1";
      this.linkLabel1.Size = new System.Drawing.Size(48, 16);
      this.linkLabel1.TabIndex = 4;
      this.linkLabel1.TabStop = true;
      this.linkLabel1.Text = "F1 Help";
      this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
      // 
      // EventsDialog
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(402, 399);
      this.Controls.Add(this.linkLabel1);
      this.Controls.Add(this.textBoxSummary);
      this.Controls.Add(this.comboBoxGC100);
      this.Controls.Add(this.buttonCancel);
      this.Controls.Add(this.groupBoxGeneral);
      this.Controls.Add(this.groupBoxInput);
      this.Controls.Add(this.groupBoxSerial);
      this.Controls.Add(this.label1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.helpProvider1.SetHelpKeyword(this, "GC100.htm#Events");
      this.helpProvider1.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.Topic);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "EventsDialog";
      this.helpProvider1.SetShowHelp(this, true);
      this.ShowInTaskbar = false;
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Learn GC-100 Event";
      this.Load += new System.EventHandler(this.EventsDialog_Load);
      this.groupBoxSerial.ResumeLayout(false);
      this.groupBoxSerial.PerformLayout();
      this.groupBoxInput.ResumeLayout(false);
      this.groupBoxGeneral.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion
    #region Public Properties
    internal IPayload Payload
    {
      get { return this.payload; }
    }
    #endregion
    #region Class UI Event Handlers
    private void EventsDialog_Load(object sender, EventArgs e)
    {
      // With no devices, the three groups keep the Enabled = false set by the designer.
      // BindControls is skipped because it casts comboBoxGC100.SelectedItem, which would be null.
      if (Program.gc100Collection.Count > 0)
      {
        this.BindControls();
        this.PopulateFromPayload();

        if (this.comboBoxSerial.Items.Count > 0)
          this.groupBoxSerial.Enabled = true;

        if (this.comboBoxInput.Items.Count > 0)
          this.groupBoxInput.Enabled = true;

        this.groupBoxGeneral.Enabled = true;

        // The handler is attached only after PopulateFromPayload. Otherwise the SelectedItem
        // changes made there would trigger a rebind and clear the summary they just wrote.
        this.comboBoxGC100.SelectedIndexChanged+=new EventHandler(this.comboBoxGC100_SelectedIndexChanged);
      }

    }

    /// <summary>
    /// Rebinds the connector lists for the new device and enables each group only when it has
    /// connectors. The general group stays enabled and the summary is cleared.
    /// </summary>
    private void comboBoxGC100_SelectedIndexChanged(object sender, EventArgs e)
    {
      this.BindControls();
      this.groupBoxSerial.Enabled = this.comboBoxSerial.Items.Count > 0;
      this.groupBoxInput.Enabled = this.comboBoxInput.Items.Count > 0;
      this.textBoxSummary.Clear();
    }

    /// <summary>
    /// The event string is the serial text as typed or generated. Only Exact mode adds the
    /// IPAddress and Address variables. PopulateFromPayload treats a missing IPAddress as Any mode
    /// and parses the device and connector from the event string instead.
    /// </summary>
    private void buttonSerialApply_Click(object sender, EventArgs e)
    {
      if (comboBoxSerial.SelectedItem != null)
      {
        SerialConnector serialConnector = (SerialConnector)comboBoxSerial.SelectedItem;

        Payload payload = new Payload(Program.pluginID, this.textBoxSerial.Text);

        //Add IP Address of GC100 only if we want an exact match
        Variable variable;
        if (this.radioButtonExact.Checked)
        {
          variable = new Variable("IPAddress", ((GC100)this.comboBoxGC100.SelectedItem).IPAddress.ToString());
          payload.Variables.Add(variable);

          variable = new Variable("Address", serialConnector.Address.ToString());
          payload.Variables.Add(variable);
        }

        variable = new Variable("EventType", "Serial");
        payload.Variables.Add(variable);

        // Setting DialogResult to a value other than None closes a modal form, so the caller reads
        // the new payload through Payload.
        this.payload = payload;

        this.DialogResult = DialogResult.OK;
      }
    }
    /// <summary>
    /// Builds "&lt;ip&gt;:statechange,&lt;address&gt;,&lt;state&gt;", where state is 1 for Input On
    /// and 0 for Input Off. The Sensor case of PopulateFromPayload splits this once on ':' and then
    /// on ',' into exactly three parts.
    /// </summary>
    private void buttonInputApply_Click(object sender, EventArgs e)
    {
      if (comboBoxGC100.SelectedItem != null && comboBoxInput.SelectedItem != null)
      {
        int state = radioButtonInputOn.Checked ? 1 : 0;
        string ipAddress = ((GC100)this.comboBoxGC100.SelectedItem).IPAddress;
        Address address = ((IRConnector)this.comboBoxInput.SelectedItem).Address;
        string eventString =  string.Format("{0}:statechange,{1},{2}", ipAddress, address, state);

        Payload payload = new Payload(Program.pluginID, eventString);

        Variable variable = new Variable("EventType", "Sensor");
        payload.Variables.Add(variable);

        this.payload = payload;

        this.DialogResult = DialogResult.OK;
      }
    }

    /// <summary>
    /// Builds "&lt;ip&gt;:&lt;eventName&gt;", for example "&lt;ip&gt;:OnLoad". BindControls always
    /// selects the first general event, so eventName has a value once a device is bound.
    /// </summary>
    private void buttonGeneralApply_Click(object sender, EventArgs e)
    {
      if (comboBoxGC100.SelectedItem != null)
      {
        string ipAddress = ((GC100)this.comboBoxGC100.SelectedItem).IPAddress;
        string eventName = comboBoxGeneral.SelectedItem as string;
        string eventString = string.Format("{0}:{1}", ipAddress, eventName);
        Payload payload = new Payload(Program.pluginID, eventString);

        Variable variable = new Variable("EventType", "General");
        payload.Variables.Add(variable);

        this.payload = payload;

        this.DialogResult = DialogResult.OK;
      }
    }
    /// <summary>
    /// CheckedChanged fires on both check and uncheck. Checking Any generates the "ip:address"
    /// string. Unchecking it, when Exact becomes checked, clears the text box so the user types a
    /// string. The summary then shows an empty quoted string because the text box is cleared first.
    /// </summary>
    private void radioButtonAny_CheckedChanged(object sender, EventArgs e)
    {
      if (this.radioButtonAny.Checked && this.comboBoxGC100.SelectedItem != null && this.comboBoxSerial.SelectedItem != null)
      {
        string serialString = string.Format("{0}:{1}", ((GC100)this.comboBoxGC100.SelectedItem).IPAddress, ((SerialConnector)this.comboBoxSerial.SelectedItem).Address);
        this.textBoxSerial.Text = serialString;
        this.textBoxSummary.Text = string.Format("Respond to any serial input from {0}: {1}", ((GC100)this.comboBoxGC100.SelectedItem).FriendlyName, ((SerialConnector)this.comboBoxSerial.SelectedItem).FriendlyName);
      }
      else if (this.radioButtonExact.Checked && this.comboBoxGC100.SelectedItem != null && this.comboBoxSerial.SelectedItem != null)
      {
        this.textBoxSerial.Clear();
        this.textBoxSummary.Text = string.Format("Respond to the serial string \"{0}\" from {1}: {2}", this.textBoxSerial.Text, ((GC100)this.comboBoxGC100.SelectedItem).FriendlyName, ((SerialConnector)comboBoxSerial.SelectedItem).FriendlyName);
      }
    }

    /// <summary>
    /// In Any mode the generated string depends on the serial connector, so it is rebuilt whenever
    /// the selection changes.
    /// </summary>
    private void comboBoxSerial_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (this.radioButtonAny.Checked && this.comboBoxGC100.SelectedItem != null && comboBoxSerial.SelectedItem != null)
      {
        string serialString = string.Format("{0}:{1}", ((GC100)this.comboBoxGC100.SelectedItem).IPAddress, ((SerialConnector)this.comboBoxSerial.SelectedItem).Address);
        this.textBoxSerial.Text = serialString;
        this.textBoxSummary.Text = string.Format("Respond to any serial input from {0}: {1}", ((GC100)this.comboBoxGC100.SelectedItem).FriendlyName, ((SerialConnector)this.comboBoxSerial.SelectedItem).FriendlyName);
      }
      else if (this.radioButtonExact.Checked && this.comboBoxGC100.SelectedItem != null && this.comboBoxSerial.SelectedItem != null)
      {
        this.textBoxSummary.Text = string.Format("Respond to the serial string \"{0}\" from {1}: {2}", this.textBoxSerial.Text, ((GC100)this.comboBoxGC100.SelectedItem).FriendlyName, ((SerialConnector)this.comboBoxSerial.SelectedItem).FriendlyName);
      }
    }

    /// <summary>
    /// Apply stays disabled while the text is blank or whitespace. Any mode fills the text, which
    /// enables Apply without typing. Clearing the text on a switch back to Exact disables it again.
    /// </summary>
    private void textBoxSerial_TextChanged(object sender, EventArgs e)
    {
      if (Program.gc100Collection.Count > 0 && this.textBoxSerial.Text.Trim().Length > 0)
        buttonSerialApply.Enabled = true;
      else
        buttonSerialApply.Enabled = false;

      if (this.radioButtonAny.Checked && this.comboBoxGC100.SelectedItem != null && this.comboBoxSerial.SelectedItem != null)
      {
        this.textBoxSummary.Text = string.Format("Respond to any serial input from {0}: {1}", ((GC100)this.comboBoxGC100.SelectedItem).FriendlyName, ((SerialConnector)this.comboBoxSerial.SelectedItem).FriendlyName);
      }
      else if (this.radioButtonExact.Checked && this.comboBoxGC100.SelectedItem != null && this.comboBoxSerial.SelectedItem != null)
      {
        this.textBoxSummary.Text = string.Format("Respond to the serial string \"{0}\" from {1}: {2}", this.textBoxSerial.Text, ((GC100)this.comboBoxGC100.SelectedItem).FriendlyName, ((SerialConnector)this.comboBoxSerial.SelectedItem).FriendlyName);
      }
    }

    /// <summary>
    /// Both radio buttons raise CheckedChanged on each toggle. Each handler writes the summary only
    /// when its own button becomes checked, so the unchecked one does not overwrite it.
    /// </summary>
    private void radioButtonInputOn_CheckedChanged(object sender, EventArgs e)
    {
      if (this.radioButtonInputOn.Checked && this.comboBoxGC100.SelectedItem != null && this.comboBoxInput.SelectedItem != null)
        this.textBoxSummary.Text = string.Format("Respond to {0}: {1} when its state changes to On", ((GC100)this.comboBoxGC100.SelectedItem).FriendlyName, ((IRConnector)this.comboBoxInput.SelectedItem).FriendlyName);

    }

    private void radioButtonInputOff_CheckedChanged(object sender, EventArgs e)
    {
      if (this.radioButtonInputOff.Checked && this.comboBoxGC100.SelectedItem != null && this.comboBoxInput.SelectedItem != null)
        this.textBoxSummary.Text = string.Format("Respond to {0}: {1} when its state changes to Off", ((GC100)this.comboBoxGC100.SelectedItem).FriendlyName, ((IRConnector)this.comboBoxInput.SelectedItem).FriendlyName);
    }

    /// <summary>
    /// state stays empty if neither radio button is checked. The summary sentence then ends without
    /// a state.
    /// </summary>
    private void comboBoxInput_SelectedIndexChanged(object sender, EventArgs e)
    {
      string state = string.Empty;

      if (this.radioButtonInputOff.Checked)
        state = "Off";
      else if (this.radioButtonInputOn.Checked)
        state = "On";

      if (this.comboBoxGC100.SelectedItem != null && this.comboBoxInput.SelectedItem != null)
        this.textBoxSummary.Text = string.Format("Respond to {0}: {1} when its state changes to {2}", ((GC100)this.comboBoxGC100.SelectedItem).FriendlyName, ((IRConnector)this.comboBoxInput.SelectedItem).FriendlyName, state);
    }

    /// <summary>
    /// Fires when BindControls first selects index 0. The combo holds four fixed event names.
    /// </summary>
    private void comboBoxGeneral_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (this.comboBoxGC100.SelectedItem != null)
        this.textBoxSummary.Text = string.Format("Respond to {0}'s {1} event", ((GC100)this.comboBoxGC100.SelectedItem).FriendlyName, this.comboBoxGeneral.SelectedItem.ToString());
    }

    /// <summary>
    /// Uses the full help path set in the constructor and the same topic keyword given to the form
    /// for F1.
    /// </summary>
    private void linkLabel1_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
    {
      Help.ShowHelp(this, helpProvider1.HelpNamespace, "GC100.htm#Events");
    }
    #endregion
    #region Class Private Methods
    /// <summary>
    /// Requires a selected device, because the casts would throw on null. Callers call it only
    /// after checking that the collection is not empty. The serial list is data-bound, while the
    /// input list is refilled by hand so it can hold only sensor connectors.
    /// </summary>
    private void BindControls()
    {
      comboBoxSerial.DataSource = ((GC100)this.comboBoxGC100.SelectedItem).SerialConnectors;
      comboBoxSerial.ValueMember = "Address";
      comboBoxSerial.DisplayMember = "FriendlyName";

      this.comboBoxInput.Items.Clear();
      comboBoxInput.ValueMember = "Address";
      comboBoxInput.DisplayMember = "FriendlyName";
      foreach (IRConnector connector in ((GC100)this.comboBoxGC100.SelectedItem).IRConnectors)
      {
        // IR connectors of other types are left out, so an empty result disables the Sensor Input
        // group.
        if (connector.ConnectorType == ConnectorType.Sensor)
          this.comboBoxInput.Items.Add(connector);
      }

      // Selecting the first input raises comboBoxInput_SelectedIndexChanged, which writes a
      // summary for it.
      if (this.comboBoxInput.Items.Count > 0)
        this.comboBoxInput.SelectedIndex = 0;

      // Index 0 is always valid here because the designer adds four items to comboBoxGeneral.
      this.comboBoxGeneral.SelectedIndex = 0;

    }
    /// <summary>
    /// Reverses what the Apply handlers wrote, switching on the "EventType" variable. A missing or
    /// malformed part returns early and leaves the defaults from BindControls. Exceptions, such as
    /// a null connector reached through FriendlyName, are written to the plugin host's log rather
    /// than shown.
    /// </summary>
    private void PopulateFromPayload()
    {
      if (this.Payload != null)
      {
        IVariable eventTypeVariable = this.payload.Variables["EventType"];

        if (eventTypeVariable != null)
        {
          try
          {
            IVariable ipAddressVariable;
            string[] values;
            Address address;
            GC100 gc100;
            SerialConnector serialConnector;
            GC100 gc100SerialAny;
            IVariable addressVariable;
            Address connectorAddress;
            SerialConnector connectorSerial;
            string[] commaValues;
            string state;
            GC100 gc100Input;
            Address inputAddress;
            bool switchState;
            IRConnector inputConnector;
            string[] semicolonValues;
            string eventTypeString;
            GC100 gc100General;
            int index;

            switch (eventTypeVariable.Value)
            {
                #region Serial
                case "Serial":
                  // Checks the connectors of the device selected before the payload's device is
                  // applied, which is the first device in the collection.
                  if (((GC100)this.comboBoxGC100.SelectedItem).SerialConnectors.Count == 0)
                    return;

                  ipAddressVariable = this.payload.Variables["IPAddress"];
                  // No IPAddress variable means the payload was saved in Any mode. The event
                  // string "<ip>:<address>" is split into at most two parts, so any further colons
                  // stay in the address part.
                  if (ipAddressVariable == null)
                  {
                    // Checking Any fires radioButtonAny_CheckedChanged, which fills the text box
                    // from the current selection. Selecting the connector below fires
                    // comboBoxSerial_SelectedIndexChanged, which rebuilds that text for the
                    // payload's device and connector.
                    this.radioButtonAny.Checked = true;
                    values = this.Payload.EventString.Split(new char[] { ':' }, 2);
                    if (values.Length != 2)
                      return;

                    address = Address.GetAddress(values[1]);

                    // The collection is indexed by IP string. A null result means that device is
                    // no longer configured, so population stops.
                    gc100SerialAny = Program.gc100Collection[values[0]];
                    if (gc100SerialAny == null)
                      return;

                    this.comboBoxGC100.SelectedItem = gc100SerialAny;
                    this.BindControls();
                    serialConnector = ((GC100)this.comboBoxGC100.SelectedItem).SerialConnectors[address];
                    this.comboBoxSerial.SelectedItem = serialConnector;

                    this.textBoxSummary.Text = string.Format("Respond to any serial input from {0}: {1}", gc100SerialAny.FriendlyName, serialConnector.FriendlyName);
                  }
                  else
                  {
                    // In Exact mode the saved string is shown as-is. The device and connector come
                    // from the IPAddress and Address variables, not from the string.
                    this.radioButtonExact.Checked = true;
                    // Setting the text raises textBoxSerial_TextChanged, which enables Apply when
                    // the string is not blank.
                    this.textBoxSerial.Text = this.Payload.EventString;

                    gc100 = Program.gc100Collection[ipAddressVariable.Value];
                    if (gc100 == null)
                      return;

                    this.comboBoxGC100.SelectedItem = gc100;
                    this.BindControls();

                    addressVariable = this.payload.Variables["Address"];
                    if (addressVariable == null)
                      return;

                    connectorAddress = Address.GetAddress(addressVariable.Value);
                    connectorSerial = ((GC100)this.comboBoxGC100.SelectedItem).SerialConnectors[connectorAddress];
                    this.comboBoxSerial.SelectedItem = connectorSerial;
                    this.textBoxSummary.Text = string.Format("Respond to the serial string \"{0}\" from {1}: {2}", this.Payload.EventString, gc100.FriendlyName, connectorSerial.FriendlyName);
                  }
                  break;
                #endregion
                #region Sensor
                case "Sensor":
                  if (((GC100)this.comboBoxGC100.SelectedItem).IRConnectors.Count == 0)
                    return;

                  // For "<ip>:statechange,<address>,1" the first split gives ["<ip>",
                  // "statechange,<address>,1"]. The comma split below gives ["statechange",
                  // "<address>", "1"].
                  commaValues = this.Payload.EventString.Split(new char[] { ':' }, 2);
                  if (commaValues.Length != 2)
                    return;

                  state = commaValues[1];
                  gc100Input = Program.gc100Collection[commaValues[0]];
                  if (gc100Input == null)
                    return;

                  this.comboBoxGC100.SelectedItem = gc100Input;
                  this.BindControls();
                  commaValues = state.Split(new char[] { ',' });
                  if (commaValues.Length != 3)
                    return;

                  inputAddress = Address.GetAddress(commaValues[1]);
                  // Any value other than "1" is read as Off, matching the 0 that
                  // buttonInputApply_Click writes for Off.
                  switchState = commaValues[2] == "1" ? true : false;

                  inputConnector = ((GC100)this.comboBoxGC100.SelectedItem).IRConnectors[inputAddress];
                  this.comboBoxInput.SelectedItem = inputConnector;

                  if (switchState)
                    this.radioButtonInputOn.Checked = true;
                  else
                    this.radioButtonInputOff.Checked = true;

                  this.textBoxSummary.Text = string.Format("Respond to {0}: {1} when its state changes to {2}", gc100Input.FriendlyName, inputConnector.FriendlyName, switchState ? "On" : "Off");
                  break;
                #endregion
                #region General
                case "General":
                  // This split has no count limit, so the string must contain exactly one colon.
                  // "<ip>:OnLoad" gives two parts, while an extra colon makes three and the method
                  // returns.
                  if (this.Payload.EventString.Split(new char[] { ':' }).Length != 2)
                    return;

                  semicolonValues = this.Payload.EventString.Split(new char[] { ':' });
                  eventTypeString = semicolonValues[1];
                  gc100General = Program.gc100Collection[semicolonValues[0]];
                  if (gc100General == null)
                    return;

                  this.comboBoxGC100.SelectedItem = gc100General;
                  this.BindControls();
                  // FindStringExact returns -1 for a name not in the list, and setting
                  // SelectedIndex to -1 clears the selection.
                  index = comboBoxGeneral.FindStringExact(eventTypeString);
                  comboBoxGeneral.SelectedIndex = index;

                  this.textBoxSummary.Text = string.Format("Respond to {0}'s {1} event", gc100General.FriendlyName, eventTypeString);
                  break;
                #endregion
            }
          }
          catch (Exception exception)
          {
            // The full exception text goes into an error entry tagged with this plugin's ID and
            // name, and the dialog keeps whatever was populated before the failure.
            LogEntry logEntry = new LogEntry();
            logEntry.Caption = "Plugin Error";
            logEntry.Description = exception.ToString();
            logEntry.LogEntryTime = DateTime.Now;
            logEntry.LogEntryType = LogEntryType.Error;
            logEntry.PluginID = Program.pluginID;
            logEntry.PluginName = Program.name;
            Program.pluginHost.AddLogEntry(logEntry);
          }
        }
      }
    }
    #endregion
  }
}
