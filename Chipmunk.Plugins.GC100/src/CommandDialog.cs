/*
 * Edits one payload that tells a GC-100 box to send serial text, set a relay or send an IR code.
 * The constructor stores the incoming payload through Payload. On Load, the box list is bound to
 * Program.gc100Collection and PopulateFromPayload selects the stored box and refills the controls.
 * Only after that are the selection and relay-check handlers attached. Each successful send action
 * writes a readable line to the summary box and calls GeneratePayload, which replaces Payload and
 * enables Apply, while choosing another box rebinds the connector lists and clears Payload.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Chipmunk.Common;
using Chipmunk.Plugins;
using Chipmunk.Plugins.Interfaces;

namespace Chipmunk.Plugins.GC100
{
	using NorsaVio;

	internal class CommandDialog : System.Windows.Forms.Form
	{
		private Label label1;
		private ComboBox comboBoxGC100;
		private GroupBox groupBoxSerial;
		private ComboBox comboBoxSerial;
		private TextBox textBoxSerial;
		private Button buttonSendSerial;
		private GroupBox groupBoxRelay;
		private CheckedListBox checkedListBoxRelay;
		private GroupBox groupBoxIR;
		private TextBox textBoxPronto;
		private Button buttonSendIR;
		/// <summary>
		/// Backing field for Payload. PopulateFromPayload reads it directly, while every write goes
		/// through the property so the Apply button stays in step.
		/// </summary>
		private IPayload payload;
		private Program program;
		private System.Windows.Forms.ComboBox comboBoxIR;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.NumericUpDown numericRepeat;
		private System.Windows.Forms.GroupBox groupBoxSummary;
		private System.Windows.Forms.Button buttonApply;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.TextBox textBoxSummary;
		private System.Windows.Forms.HelpProvider helpProvider1;
		private System.ComponentModel.Container components;
		private System.Windows.Forms.LinkLabel linkLabel1;
		private System.Windows.Forms.LinkLabel linkLabel2;

		/// <summary>
		/// Payload is assigned after InitializeComponent because its setter enables or disables
		/// buttonApply, which must already exist.
		/// </summary>
		internal CommandDialog(Program program, IPayload payload)
		{
			InitializeComponent();
			this.program = program;
			this.Payload = payload;
			this.Icon = Resources.GetIcon("App.ico");
			// This replaces the designer's relative help file name with a path under the
			// application folder.
			helpProvider1.HelpNamespace = System.IO.Path.Combine(Application.StartupPath, "Help\\chipmunk.chm");
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// All three group boxes, both send buttons and Apply start disabled. Load enables the
		/// groups from the selected box's connector counts, the TextChanged handlers enable the
		/// send buttons once their text boxes hold text, and the Payload setter enables Apply.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.comboBoxGC100 = new System.Windows.Forms.ComboBox();
			this.groupBoxSerial = new System.Windows.Forms.GroupBox();
			this.buttonSendSerial = new System.Windows.Forms.Button();
			this.textBoxSerial = new System.Windows.Forms.TextBox();
			this.comboBoxSerial = new System.Windows.Forms.ComboBox();
			this.groupBoxRelay = new System.Windows.Forms.GroupBox();
			this.checkedListBoxRelay = new System.Windows.Forms.CheckedListBox();
			this.groupBoxIR = new System.Windows.Forms.GroupBox();
			this.linkLabel2 = new System.Windows.Forms.LinkLabel();
			this.numericRepeat = new System.Windows.Forms.NumericUpDown();
			this.label2 = new System.Windows.Forms.Label();
			this.comboBoxIR = new System.Windows.Forms.ComboBox();
			this.buttonSendIR = new System.Windows.Forms.Button();
			this.textBoxPronto = new System.Windows.Forms.TextBox();
			this.groupBoxSummary = new System.Windows.Forms.GroupBox();
			this.textBoxSummary = new System.Windows.Forms.TextBox();
			this.buttonApply = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.helpProvider1 = new System.Windows.Forms.HelpProvider();
			this.linkLabel1 = new System.Windows.Forms.LinkLabel();
			this.groupBoxSerial.SuspendLayout();
			this.groupBoxRelay.SuspendLayout();
			this.groupBoxIR.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericRepeat)).BeginInit();
			this.groupBoxSummary.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 13);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(88, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "Select GC-100";
			// 
			// comboBoxGC100
			// 
			this.comboBoxGC100.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxGC100.Location = new System.Drawing.Point(88, 8);
			this.comboBoxGC100.Name = "comboBoxGC100";
			this.comboBoxGC100.Size = new System.Drawing.Size(240, 21);
			this.comboBoxGC100.TabIndex = 1;
			// 
			// groupBoxSerial
			// 
			this.groupBoxSerial.Controls.Add(this.buttonSendSerial);
			this.groupBoxSerial.Controls.Add(this.textBoxSerial);
			this.groupBoxSerial.Controls.Add(this.comboBoxSerial);
			this.groupBoxSerial.Enabled = false;
			this.groupBoxSerial.Location = new System.Drawing.Point(8, 40);
			this.groupBoxSerial.Name = "groupBoxSerial";
			this.groupBoxSerial.Size = new System.Drawing.Size(424, 96);
			this.groupBoxSerial.TabIndex = 2;
			this.groupBoxSerial.TabStop = false;
			this.groupBoxSerial.Text = "Send Serial";
			// 
			// buttonSendSerial
			// 
			this.buttonSendSerial.Enabled = false;
			this.buttonSendSerial.Location = new System.Drawing.Point(336, 56);
			this.buttonSendSerial.Name = "buttonSendSerial";
			this.buttonSendSerial.Size = new System.Drawing.Size(75, 23);
			this.buttonSendSerial.TabIndex = 2;
			this.buttonSendSerial.Text = "Learn";
			this.buttonSendSerial.Click += new System.EventHandler(this.buttonSendSerial_Click);
			// 
			// textBoxSerial
			// 
			this.textBoxSerial.AcceptsReturn = true;
			this.textBoxSerial.Location = new System.Drawing.Point(16, 56);
			this.textBoxSerial.Name = "textBoxSerial";
			this.textBoxSerial.Size = new System.Drawing.Size(312, 20);
			this.textBoxSerial.TabIndex = 1;
			this.textBoxSerial.TextChanged += new System.EventHandler(this.textBoxSerial_TextChanged);
			// 
			// comboBoxSerial
			// 
			this.comboBoxSerial.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxSerial.Location = new System.Drawing.Point(16, 24);
			this.comboBoxSerial.Name = "comboBoxSerial";
			this.comboBoxSerial.Size = new System.Drawing.Size(168, 21);
			this.comboBoxSerial.TabIndex = 0;
			// 
			// groupBoxRelay
			// 
			this.groupBoxRelay.Controls.Add(this.checkedListBoxRelay);
			this.groupBoxRelay.Enabled = false;
			this.groupBoxRelay.Location = new System.Drawing.Point(8, 144);
			this.groupBoxRelay.Name = "groupBoxRelay";
			this.groupBoxRelay.Size = new System.Drawing.Size(424, 104);
			this.groupBoxRelay.TabIndex = 3;
			this.groupBoxRelay.TabStop = false;
			this.groupBoxRelay.Text = "Set Relay";
			// 
			// checkedListBoxRelay
			// 
			this.checkedListBoxRelay.CheckOnClick = true;
			this.checkedListBoxRelay.ColumnWidth = 150;
			this.checkedListBoxRelay.Location = new System.Drawing.Point(16, 24);
			this.checkedListBoxRelay.MultiColumn = true;
			this.checkedListBoxRelay.Name = "checkedListBoxRelay";
			this.checkedListBoxRelay.Size = new System.Drawing.Size(392, 64);
			this.checkedListBoxRelay.TabIndex = 0;
			// 
			// groupBoxIR
			// 
			this.groupBoxIR.Controls.Add(this.linkLabel2);
			this.groupBoxIR.Controls.Add(this.numericRepeat);
			this.groupBoxIR.Controls.Add(this.label2);
			this.groupBoxIR.Controls.Add(this.comboBoxIR);
			this.groupBoxIR.Controls.Add(this.buttonSendIR);
			this.groupBoxIR.Controls.Add(this.textBoxPronto);
			this.groupBoxIR.Enabled = false;
			this.groupBoxIR.Location = new System.Drawing.Point(8, 256);
			this.groupBoxIR.Name = "groupBoxIR";
			this.groupBoxIR.Size = new System.Drawing.Size(424, 138);
			this.groupBoxIR.TabIndex = 4;
			this.groupBoxIR.TabStop = false;
			this.groupBoxIR.Text = "Send IR";
			// 
			// linkLabel2
			// 
			this.linkLabel2.AutoSize = true;
			this.linkLabel2.Enabled = false;
			this.linkLabel2.LinkArea = new System.Windows.Forms.LinkArea(56, 6);
			this.linkLabel2.Location = new System.Drawing.Point(13, 24);
			this.linkLabel2.Name = "linkLabel2";
			this.linkLabel2.Size = new System.Drawing.Size(364, 17);
			this.linkLabel2.TabIndex = 6;
			this.linkLabel2.TabStop = true;
			this.linkLabel2.Text = "Paste your Pronto code here, or learn using a connected GC-IRL device";
			this.linkLabel2.UseCompatibleTextRendering = true;
			this.linkLabel2.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel2_LinkClicked);
			// 
			// numericRepeat
			// 
			this.numericRepeat.Location = new System.Drawing.Point(240, 106);
			this.numericRepeat.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.numericRepeat.Name = "numericRepeat";
			this.numericRepeat.Size = new System.Drawing.Size(80, 20);
			this.numericRepeat.TabIndex = 4;
			this.numericRepeat.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(192, 113);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(48, 16);
			this.label2.TabIndex = 3;
			this.label2.Text = "Repeat";
			// 
			// comboBoxIR
			// 
			this.comboBoxIR.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxIR.Location = new System.Drawing.Point(16, 105);
			this.comboBoxIR.Name = "comboBoxIR";
			this.comboBoxIR.Size = new System.Drawing.Size(168, 21);
			this.comboBoxIR.TabIndex = 2;
			// 
			// buttonSendIR
			// 
			this.buttonSendIR.Enabled = false;
			this.buttonSendIR.Location = new System.Drawing.Point(336, 105);
			this.buttonSendIR.Name = "buttonSendIR";
			this.buttonSendIR.Size = new System.Drawing.Size(75, 23);
			this.buttonSendIR.TabIndex = 1;
			this.buttonSendIR.Text = "Learn";
			this.buttonSendIR.Click += new System.EventHandler(this.buttonSendIR_Click);
			// 
			// textBoxPronto
			// 
			this.textBoxPronto.Location = new System.Drawing.Point(16, 41);
			this.textBoxPronto.Multiline = true;
			this.textBoxPronto.Name = "textBoxPronto";
			this.textBoxPronto.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textBoxPronto.Size = new System.Drawing.Size(392, 56);
			this.textBoxPronto.TabIndex = 0;
			this.textBoxPronto.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxPronto_KeyPress);
			this.textBoxPronto.TextChanged += new System.EventHandler(this.textBoxPronto_TextChanged);
			// 
			// groupBoxSummary
			// 
			this.groupBoxSummary.Controls.Add(this.textBoxSummary);
			this.groupBoxSummary.Location = new System.Drawing.Point(8, 402);
			this.groupBoxSummary.Name = "groupBoxSummary";
			this.groupBoxSummary.Size = new System.Drawing.Size(424, 80);
			this.groupBoxSummary.TabIndex = 5;
			this.groupBoxSummary.TabStop = false;
			this.groupBoxSummary.Text = "Command Summary";
			// 
			// textBoxSummary
			// 
			this.textBoxSummary.Location = new System.Drawing.Point(16, 24);
			this.textBoxSummary.Multiline = true;
			this.textBoxSummary.Name = "textBoxSummary";
			this.textBoxSummary.ReadOnly = true;
			this.textBoxSummary.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textBoxSummary.Size = new System.Drawing.Size(392, 40);
			this.textBoxSummary.TabIndex = 0;
			// 
			// buttonApply
			// 
			this.buttonApply.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonApply.Enabled = false;
			this.buttonApply.Location = new System.Drawing.Point(144, 490);
			this.buttonApply.Name = "buttonApply";
			this.buttonApply.Size = new System.Drawing.Size(75, 23);
			this.buttonApply.TabIndex = 6;
			this.buttonApply.Text = "Apply";
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(224, 490);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 7;
			this.buttonCancel.Text = "Cancel";
			// 
			// helpProvider1
			// 
			this.helpProvider1.HelpNamespace = "chipmunk.chm";
			// 
			// linkLabel1
			// 
			this.linkLabel1.Location = new System.Drawing.Point(376, 10);
			this.linkLabel1.Name = "linkLabel1";
			this.linkLabel1.Size = new System.Drawing.Size(56, 16);
			this.linkLabel1.TabIndex = 8;
			this.linkLabel1.TabStop = true;
			this.linkLabel1.Text = "F1 Help";
			this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
			// 
			// CommandDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(442, 523);
			this.Controls.Add(this.linkLabel1);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonApply);
			this.Controls.Add(this.groupBoxSummary);
			this.Controls.Add(this.groupBoxIR);
			this.Controls.Add(this.groupBoxRelay);
			this.Controls.Add(this.groupBoxSerial);
			this.Controls.Add(this.comboBoxGC100);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.helpProvider1.SetHelpKeyword(this, "GC100.htm#Commands");
			this.helpProvider1.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.Topic);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CommandDialog";
			this.helpProvider1.SetShowHelp(this, true);
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Learn GC-100 Command";
			this.Load += new System.EventHandler(this.CommandDialog_Load);
			this.groupBoxSerial.ResumeLayout(false);
			this.groupBoxSerial.PerformLayout();
			this.groupBoxRelay.ResumeLayout(false);
			this.groupBoxIR.ResumeLayout(false);
			this.groupBoxIR.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericRepeat)).EndInit();
			this.groupBoxSummary.ResumeLayout(false);
			this.groupBoxSummary.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// Holds the command built so far. Program.LaunchCommandDialog returns it when the dialog
		/// closes with OK and returns null otherwise.
		/// </summary>
		internal IPayload Payload
		{
			get { return payload; }
			set
			{
				payload = value;
				if (value != null)
				{
					// Apply is enabled only when there is a payload and at least one box to send
					// it to.
					if (Program.gc100Collection.Count > 0)
					{
						this.buttonApply.Enabled = true;
					}
				}
				else
				{
					buttonApply.Enabled = false;
				}
			}
		}

		private void CommandDialog_Load(object sender, System.EventArgs e)
		{
			this.comboBoxGC100.DataSource = Program.gc100Collection;
			this.comboBoxGC100.ValueMember = "IPAddress";
			this.comboBoxGC100.DisplayMember = "FriendlyName";

			// With an empty collection nothing is bound or restored, so every group, the learn
			// link and Apply stay disabled.
			if (Program.gc100Collection.Count > 0)
			{
				// With a non-empty collection, binding the DataSource selects the first box, so
				// SelectedItem is not null here.
				PopulateFromPayload();
				// The connector counts are read from whichever box is selected after
				// PopulateFromPayload, which may be the stored box rather than the first one.
				if (((GC100)this.comboBoxGC100.SelectedItem).SerialConnectors.Count > 0)
				{
					this.groupBoxSerial.Enabled = true;
				}
				if (((GC100)this.comboBoxGC100.SelectedItem).RelayConnectors.Count > 0)
				{
					this.groupBoxRelay.Enabled = true;
				}
				if (((GC100)this.comboBoxGC100.SelectedItem).IRConnectors.Count > 0)
				{
					this.groupBoxIR.Enabled = true;
				}
				// Learning needs a selected box, so the link is enabled only when one exists.
				this.linkLabel2.Enabled = true;
			}
			// These handlers are attached only after the initial binding and restore. Otherwise
			// setting DataSource or selecting the stored box would clear Payload, and
			// SetItemChecked would rebuild the relay payload.
			this.comboBoxGC100.SelectedIndexChanged += new System.EventHandler(this.comboBoxGC100_SelectedIndexChanged);
			this.checkedListBoxRelay.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.checkedListBoxRelay_ItemCheck);
		}

		private void buttonSendSerial_Click(object sender, System.EventArgs e)
		{
			string cmd = textBoxSerial.Text;
			// The summary reads textBoxSerial.Text and the selected port, the same values this
			// payload is built from.
			GenerateSerialSummary();
			GeneratePayload(ModuleType.SerialPort, cmd);
		}

		private void checkedListBoxRelay_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
		{
			bool state = (e.NewValue == CheckState.Checked);
			// ItemCheck fires before the checked state changes, so the new state comes from
			// e.NewValue and not from the list.
			this.checkedListBoxRelay.SelectedIndex = e.Index;
			// The connector builds the command for the new state. That string becomes the
			// payload's event string, which PopulateFromPayload later splits on commas, expecting
			// three fields with the relay address second and "1" for on.
			string cmd = ((RelayConnector)this.checkedListBoxRelay.Items[e.Index]).GetSetStateComand(state);
			GenerateRelaySummary(state);
			GeneratePayload(ModuleType.Relay, cmd);
		}

		private void buttonSendIR_Click(object sender, System.EventArgs e)
		{
			// Pasted codes may span lines. Surrounding whitespace and "\r\n" breaks are removed
			// before validation.
			textBoxPronto.Text = textBoxPronto.Text.Trim().Replace(Environment.NewLine, string.Empty);
			if (Utility.CCFValid(textBoxPronto.Text))
			{
				// A GetSendIRCommand failure raises the same warning as a failed CCFValid check,
				// and Payload is left unchanged in both cases.
				try
				{
					// The third argument is the repeat count times 1000. For example, a repeat of
					// 3 gives 3000.
					string cmd = ((IRConnector)this.comboBoxIR.SelectedItem).GetSendIRCommand(textBoxPronto.Text, (int)this.numericRepeat.Value, (int)this.numericRepeat.Value * 1000);
					GenerateIRSummary();
					GeneratePayload(ModuleType.IRRelay, cmd);
				}
				catch (Exception)
				{
					MessageBox.Show("Invalid Pronto code", "Learn Pronto code", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}

			}
			else
			{
				MessageBox.Show("Invalid Pronto code", "Learn Pronto code", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		private void comboBoxGC100_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.groupBoxSerial.Enabled = ((GC100)this.comboBoxGC100.SelectedItem).SerialConnectors.Count > 0;
			this.groupBoxRelay.Enabled = ((GC100)this.comboBoxGC100.SelectedItem).RelayConnectors.Count > 0;
			this.groupBoxIR.Enabled = ((GC100)this.comboBoxGC100.SelectedItem).IRConnectors.Count > 0;
			// BindControls reads the newly selected box, so the group states above and the
			// connector lists come from the same box.
			this.BindControls();
			this.textBoxSummary.Clear();
			// A command built for the previous box no longer matches, so Payload is cleared, which
			// also disables Apply.
			this.Payload = null;
		}

		private void linkLabel1_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// Opens the same topic F1 shows, using the full help path set in the constructor.
			Help.ShowHelp(this, this.helpProvider1.HelpNamespace, "GC100.htm#Commands");
		}

		private void linkLabel2_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			GC100 gc100 = this.comboBoxGC100.SelectedItem as GC100;
			if (gc100 == null)
			{
				return;
			}
			textBoxPronto.Text = "Learning...";
			// The learn form subscribes to this box's receive event while it exists. The using
			// block disposes it, which removes that subscription.
			using (GCIRL dlgGCIRL = new GCIRL(gc100))
			{
				if (dlgGCIRL.ShowDialog() == DialogResult.OK)
				{
					// If the learned code fails CCFValid, "Learning..." stays in the box.
					if (Utility.CCFValid(dlgGCIRL.ProntoCode))
					{
						textBoxPronto.Text = dlgGCIRL.ProntoCode;
					}
				}
				else
				{
					textBoxPronto.Text = "Learn cancelled...";
				}
			}
		}

		private void textBoxPronto_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Swallowing Enter keeps typed line breaks out of the code. Pasted breaks are stripped
			// when Learn is clicked.
			e.Handled = (e.KeyChar == '\r');
		}

		private void textBoxSerial_TextChanged(object sender, System.EventArgs e)
		{
			// Any non-empty text enables sending, including a single space.
			this.buttonSendSerial.Enabled = (this.textBoxSerial.Text != string.Empty);
		}

		private void textBoxPronto_TextChanged(object sender, System.EventArgs e)
		{
			this.buttonSendIR.Enabled = (this.textBoxPronto.Text != string.Empty);
		}

		private void BindControls()
		{
			// The serial combo is data-bound, so a non-empty connector list selects its first
			// port. Relays and IR connectors are added by hand instead.
			this.comboBoxSerial.DataSource = (((GC100)this.comboBoxGC100.SelectedItem).SerialConnectors);
			this.comboBoxSerial.ValueMember = "Address";
			this.comboBoxSerial.DisplayMember = "FriendlyName";

			this.checkedListBoxRelay.Items.Clear();
			this.checkedListBoxRelay.ValueMember = "Address";
			this.checkedListBoxRelay.DisplayMember = "FriendlyName";
			foreach (RelayConnector relay in ((GC100)this.comboBoxGC100.SelectedItem).RelayConnectors)
			{
				// Each relay is added with its live State as the checked value, so the list
				// mirrors the box's current relay states.
				this.checkedListBoxRelay.Items.Add(relay, relay.State);
			}

			// Clearing first keeps IR connectors of a previously selected box out of the list.
			this.comboBoxIR.Items.Clear();
			this.comboBoxIR.ValueMember = "Address";
			this.comboBoxIR.DisplayMember = "FriendlyName";
			foreach (IRConnector ir in ((GC100)this.comboBoxGC100.SelectedItem).IRConnectors)
			{
				// Only connectors of type IR are offered for sending.
				if (ir.ConnectorType == ConnectorType.IR)
				{
					this.comboBoxIR.Items.Add(ir);
				}
			}
			// The first IR connector is preselected so that sending has a non-null SelectedItem.
			if(this.comboBoxIR.Items.Count > 0)
			{
				this.comboBoxIR.SelectedItem = this.comboBoxIR.Items[0];
			}
		}

		private void PopulateFromPayload()
		{
			// Without a payload the controls are bound for the box the DataSource binding
			// selected, which is the first one.
			if (this.Payload != null)
			{
				// The variable names read here (ModuleType, IPAddress, Address, Repeat) must match
				// those written in GeneratePayload.
				IVariable v = payload.Variables["ModuleType"];
				if (v != null)
				{
					try
					{
						// The name stored by GeneratePayload, e.g. "Relay", is parsed back. An
						// unknown name throws and lands in the catch below, as does a failure in
						// any later step.
						ModuleType moduleType = (ModuleType)Enum.Parse(typeof(ModuleType), v.Value);
						string ipAddress = (string)payload.Variables["IPAddress"].Value;

						// If the stored box is no longer known, controls are bound for the default
						// box and nothing is restored.
						if (Program.gc100Collection[ipAddress] != null)
						{
							comboBoxGC100.SelectedItem = Program.gc100Collection[ipAddress];
							// BindControls must run after the stored box is selected because it
							// reads SelectedItem to build the connector lists.
							BindControls();

							switch (moduleType)
							{
								case ModuleType.SerialPort:
									//select the serial port in the combobox
									Address serialAddress = Address.GetAddress((string)payload.Variables["Address"].Value);

									if (((GC100)this.comboBoxGC100.SelectedItem).SerialConnectors.Count > 0)
									{
										SerialConnector s = ((GC100)this.comboBoxGC100.SelectedItem).SerialConnectors[serialAddress];
										this.comboBoxSerial.SelectedItem = s;
										// For serial payloads the event string is the raw text
										// that was sent, so it goes back into the text box
										// unchanged.
										this.textBoxSerial.Text = payload.EventString;

										this.GenerateSerialSummary();
									}

									break;
								case ModuleType.Relay:
									//select and check the relay in the list
									string[] serialData = payload.EventString.Replace("\r", "").Split(new char[] { ',' });

									// A relay event string must split into exactly three fields
									// once "\r" is removed. For example, "x,A,1" gives address "A"
									// and state on, and any other field count restores nothing.
									if (serialData.Length != 3)
									{
										break;
									}

									Address relayAddress = Address.GetAddress(serialData[1]);

									if (((GC100)this.comboBoxGC100.SelectedItem).RelayConnectors.Count > 0)
									{
										RelayConnector r = ((GC100)this.comboBoxGC100.SelectedItem).RelayConnectors[relayAddress];
										int index = this.checkedListBoxRelay.Items.IndexOf(r);
										// Only the exact field "1" means checked. "0" or any other
										// text unchecks the relay.
										bool state = (serialData[2] == "1");
										this.checkedListBoxRelay.SelectedIndex = index;
										this.checkedListBoxRelay.SetItemChecked(index, state);

										this.GenerateRelaySummary(state);
									}

									break;
								case ModuleType.IRRelay:
									//select the ir relay in the combobox
									int repeat = int.Parse((string)payload.Variables["Repeat"].Value);
									// The stored value must lie between the control's minimum of 1
									// and its default maximum of 100. For example, a stored "0"
									// makes this assignment throw, and the catch logs it.
									this.numericRepeat.Value = repeat;

									string[] irData = payload.EventString.Split(new char[] { ',' });
									// The second comma-separated field of the IR command is the
									// connector address.
									Address irAddress = Address.GetAddress(irData[1]);

									if (((GC100)this.comboBoxGC100.SelectedItem).IRConnectors.Count > 0)
									{
										IRConnector ir = ((GC100)this.comboBoxGC100.SelectedItem).IRConnectors[irAddress];
										this.comboBoxIR.SelectedItem = ir;
										// The payload keeps the device's own IR command rather
										// than the pasted Pronto text, so it is converted back for
										// display and for sending again.
										string prontoCode = ir.ConvertGCToPronto(payload.EventString);
										this.textBoxPronto.Text = prontoCode;

										this.GenerateIRSummary();
									}

									break;
								default:
									//do nothing
									break;
							}
						}
						else
						{
							BindControls();
						}
					}
					catch (Exception ex)
					{
						// Any failure while restoring is logged to the host rather than shown. The
						// controls keep whatever was set before the failure.
						LogEntry logEntry = new LogEntry();
						logEntry.Caption = "Plugin Error";
						logEntry.Description = ex.ToString();
						logEntry.LogEntryTime = DateTime.Now;
						logEntry.LogEntryType = LogEntryType.Exclamation;
						logEntry.PluginID = Program.pluginID;
						logEntry.PluginName = Program.name;
						Program.pluginHost.AddLogEntry(logEntry);
					}
				}
			}
			else
			{
				BindControls();
			}
		}

		/// <summary>
		/// Each summary reads the current selections, so callers set them first. For example, text
		/// "PING" on box "Den" and port "Serial 1" gives: Send serial data "PING" from Den: Serial
		/// 1.
		/// </summary>
		private void GenerateSerialSummary()
		{
			this.textBoxSummary.Text = string.Format("Send serial data \"{0}\" from {1}: {2}.", this.textBoxSerial.Text, ((GC100)this.comboBoxGC100.SelectedItem).FriendlyName, ((SerialConnector)this.comboBoxSerial.SelectedItem).FriendlyName);
		}

		private void GenerateRelaySummary(bool state)
		{
			// For example, box "Den", relay "Relay 2" and state true give "Set Den: Relay 2 to
			// On".
			this.textBoxSummary.Text = string.Format("Set {0}: {1} to {2}", ((GC100)this.comboBoxGC100.SelectedItem).FriendlyName, ((RelayConnector)this.checkedListBoxRelay.SelectedItem).FriendlyName, state ? "On" : "Off");
		}

		private void GenerateIRSummary()
		{
			// For example, box "Den", connector "IR 1" and repeat 3 give "Send IR from Den: IR 1.
			// Repeat: 3."
			this.textBoxSummary.Text = string.Format("Send IR from {0}: {1}. Repeat: {2}.", ((GC100)this.comboBoxGC100.SelectedItem).FriendlyName, ((IRConnector)this.comboBoxIR.SelectedItem).FriendlyName, (int)this.numericRepeat.Value);
		}

		private void GeneratePayload(ModuleType moduleType, string command)
		{
			// Each call builds a fresh payload. Assigning it through the property enables Apply.
			Payload payload = new Payload(Program.pluginID, command);
			// The box's address is stored as text, the key that both PopulateFromPayload and
			// Program.Transmit use to look the box up in gc100Collection.
			IVariable v = new Variable("IPAddress", ((GC100)comboBoxGC100.SelectedItem).IPAddress.ToString());
			payload.Variables.Add(v);
			v = new Variable("ModuleType", moduleType.ToString());
			payload.Variables.Add(v);

			// Relay payloads get no Address variable. The relay address and state are read back
			// from the command string instead.
			switch (moduleType)
			{
				case ModuleType.SerialPort:
					v = new Variable("Address", ((SerialConnector)comboBoxSerial.SelectedItem).Address.ToString());
					payload.Variables.Add(v);
					break;
				case ModuleType.IRRelay:
					// The repeat is stored as the control's text, e.g. 3 becomes "3".
					// PopulateFromPayload and Program.Transmit parse it back as an integer.
					v = new Variable("Repeat", this.numericRepeat.Value.ToString());
					payload.Variables.Add(v);
					break;
			}
			this.Payload = payload;
		}
	}
}
