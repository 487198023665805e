/*
 * Edits the serial connectors of a GC100 device in a modal dialog. The port list comes from the
 * live device gc, and the selected connector's values are copied into the controls by
 * BindControls. SaveSettings later writes the control values back, both to that connector and to
 * the connector at the same Address in gcs. Many control handlers also push single edits straight
 * onto the selected live connector as they happen. currentConnector marks which port the controls
 * currently show, and saving runs before each rebind and on close.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Resource = Chipmunk.Plugins.GC100.Resources;
using NorsaVio;

namespace Chipmunk.Plugins.GC100
{
	internal class SerialSettings : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox groupBoxSend;
		private System.Windows.Forms.GroupBox groupBoxReceive;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.TextBox textBoxDescription;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.CheckBox checkBoxDelay;
		private System.Windows.Forms.NumericUpDown numericDelay;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.CheckBox checkBoxHexToBin;
		private System.Windows.Forms.CheckBox checkBoxEnableReceive;
		private System.Windows.Forms.Button buttonScript;
		private System.Windows.Forms.CheckBox checkBoxBinToHex;
		private System.Windows.Forms.CheckBox checkBoxEnableScripting;
		private System.Windows.Forms.ComboBox comboBoxSerial;
		private System.Windows.Forms.LinkLabel linkLabel1;
		private System.Windows.Forms.HelpProvider helpProvider1;
		private System.Windows.Forms.TextBox textBoxTxTerminators;
		private System.Windows.Forms.Label label4;
		/// <summary>
		/// Device whose SerialConnectors list feeds the port combo box, so every selected item is
		/// one of its live connectors.
		/// </summary>
		private NorsaVio.GC100 gc;
		private System.Windows.Forms.NumericUpDown numericUpDownCharLength;
		private System.Windows.Forms.RadioButton radioButtonBreakAfter;
		private System.Windows.Forms.RadioButton radioButtonBreakOnChar;
		private System.Windows.Forms.RadioButton radioButtonUnbuffered;
		/// <summary>
		/// Looked up by Address in SaveSettings and buttonScript_Click; only connectors it holds
		/// receive saved copies.
		/// </summary>
		private NorsaVio.GC100 gcs;
		/// <summary>
		/// Stays null until a BindControls call reaches its end, and SaveSettings does nothing
		/// while it is null.
		/// </summary>
		private NorsaVio.SerialConnector currentConnector;
		private System.Windows.Forms.TextBox textBoxRxTerminators;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.ComboBox comboBoxEncoding;
		private System.Windows.Forms.Button buttonClearBuffer;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		internal SerialSettings(NorsaVio.GC100 gc, NorsaVio.GC100 gcs)
		{
			this.gc = gc;
			this.gcs = gcs;
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.Icon = Resource.GetIcon("App.ico");

			// Replaces the designer's bare file name with a path under the application folder.
			this.helpProvider1.HelpNamespace = System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, @"Help\chipmunk.chm");
			// Load checks Items.Count on this bound list to decide whether the dialog becomes
			// editable at all.
			this.comboBoxSerial.DataSource = gc.SerialConnectors;
			this.comboBoxSerial.ValueMember = "Address";
			this.comboBoxSerial.DisplayMember = "FriendlyName";
			// The handlers cast SelectedIndex straight to NorsaVio.Encoding, so this relies on the
			// enum values starting at 0 with no gaps in the order listed here.
			this.comboBoxEncoding.DataSource = Enum.GetValues(typeof(NorsaVio.Encoding));
			// Each option is enabled only while the checkbox it depends on is checked. The script
			// button follows the scripting checkbox.
			this.numericDelay.DataBindings.Add("Enabled", this.checkBoxDelay, "Checked");
			this.checkBoxEnableScripting.DataBindings.Add("Enabled", this.checkBoxEnableReceive, "Checked");
			this.buttonScript.DataBindings.Add("Enabled", this.checkBoxEnableScripting, "Checked");
			this.checkBoxBinToHex.DataBindings.Add("Enabled", this.checkBoxEnableReceive, "Checked");

			// The terminator box can be edited only in break-on-char mode and the length box only
			// in break-after mode; choosing Unbuffered disables both.
			this.textBoxRxTerminators.DataBindings.Add("Enabled", this.radioButtonBreakOnChar, "Checked");
			this.numericUpDownCharLength.DataBindings.Add("Enabled", this.radioButtonBreakAfter, "Checked");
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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.comboBoxSerial = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBoxSend = new System.Windows.Forms.GroupBox();
			this.textBoxTxTerminators = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.checkBoxHexToBin = new System.Windows.Forms.CheckBox();
			this.label3 = new System.Windows.Forms.Label();
			this.numericDelay = new System.Windows.Forms.NumericUpDown();
			this.checkBoxDelay = new System.Windows.Forms.CheckBox();
			this.groupBoxReceive = new System.Windows.Forms.GroupBox();
			this.textBoxRxTerminators = new System.Windows.Forms.TextBox();
			this.radioButtonUnbuffered = new System.Windows.Forms.RadioButton();
			this.numericUpDownCharLength = new System.Windows.Forms.NumericUpDown();
			this.radioButtonBreakAfter = new System.Windows.Forms.RadioButton();
			this.radioButtonBreakOnChar = new System.Windows.Forms.RadioButton();
			this.checkBoxBinToHex = new System.Windows.Forms.CheckBox();
			this.buttonScript = new System.Windows.Forms.Button();
			this.checkBoxEnableScripting = new System.Windows.Forms.CheckBox();
			this.checkBoxEnableReceive = new System.Windows.Forms.CheckBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.textBoxDescription = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.linkLabel1 = new System.Windows.Forms.LinkLabel();
			this.helpProvider1 = new System.Windows.Forms.HelpProvider();
			this.label5 = new System.Windows.Forms.Label();
			this.comboBoxEncoding = new System.Windows.Forms.ComboBox();
			this.buttonClearBuffer = new System.Windows.Forms.Button();
			this.groupBoxSend.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericDelay)).BeginInit();
			this.groupBoxReceive.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownCharLength)).BeginInit();
			this.SuspendLayout();
			// 
			// comboBoxSerial
			// 
			this.comboBoxSerial.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxSerial.Location = new System.Drawing.Point(8, 24);
			this.comboBoxSerial.Name = "comboBoxSerial";
			this.comboBoxSerial.Size = new System.Drawing.Size(216, 21);
			this.comboBoxSerial.TabIndex = 0;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(72, 16);
			this.label1.TabIndex = 1;
			this.label1.Text = "Serial Port:";
			// 
			// groupBoxSend
			// 
			this.groupBoxSend.Controls.Add(this.textBoxTxTerminators);
			this.groupBoxSend.Controls.Add(this.label4);
			this.groupBoxSend.Controls.Add(this.checkBoxHexToBin);
			this.groupBoxSend.Controls.Add(this.label3);
			this.groupBoxSend.Controls.Add(this.numericDelay);
			this.groupBoxSend.Controls.Add(this.checkBoxDelay);
			this.groupBoxSend.Enabled = false;
			this.groupBoxSend.Location = new System.Drawing.Point(8, 149);
			this.groupBoxSend.Name = "groupBoxSend";
			this.groupBoxSend.Size = new System.Drawing.Size(336, 100);
			this.groupBoxSend.TabIndex = 2;
			this.groupBoxSend.TabStop = false;
			this.groupBoxSend.Text = "Send";
			// 
			// textBoxTxTerminators
			// 
			this.textBoxTxTerminators.Location = new System.Drawing.Point(100, 72);
			this.textBoxTxTerminators.MaxLength = 100;
			this.textBoxTxTerminators.Name = "textBoxTxTerminators";
			this.textBoxTxTerminators.Size = new System.Drawing.Size(58, 20);
			this.textBoxTxTerminators.TabIndex = 16;
			this.textBoxTxTerminators.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnHexCheck);
			this.textBoxTxTerminators.TextChanged += new System.EventHandler(this.textBoxTxTerminators_TextChanged);
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(14, 75);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(82, 13);
			this.label4.TabIndex = 15;
			this.label4.Text = "New Line Chars";
			// 
			// checkBoxHexToBin
			// 
			this.checkBoxHexToBin.Location = new System.Drawing.Point(16, 46);
			this.checkBoxHexToBin.Name = "checkBoxHexToBin";
			this.checkBoxHexToBin.Size = new System.Drawing.Size(151, 18);
			this.checkBoxHexToBin.TabIndex = 3;
			this.checkBoxHexToBin.Text = "Translate Hex to Bin";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(256, 24);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(72, 16);
			this.label3.TabIndex = 2;
			this.label3.Text = "milliseconds";
			// 
			// numericDelay
			// 
			this.numericDelay.Increment = new System.Decimal(new int[] {
																		   10,
																		   0,
																		   0,
																		   0});
			this.numericDelay.Location = new System.Drawing.Point(192, 20);
			this.numericDelay.Maximum = new System.Decimal(new int[] {
																		 1000,
																		 0,
																		 0,
																		 0});
			this.numericDelay.Name = "numericDelay";
			this.numericDelay.Size = new System.Drawing.Size(64, 20);
			this.numericDelay.TabIndex = 1;
			// 
			// checkBoxDelay
			// 
			this.checkBoxDelay.Location = new System.Drawing.Point(16, 21);
			this.checkBoxDelay.Name = "checkBoxDelay";
			this.checkBoxDelay.Size = new System.Drawing.Size(176, 18);
			this.checkBoxDelay.TabIndex = 0;
			this.checkBoxDelay.Text = "Enable Intra-Command Delay";
			this.checkBoxDelay.CheckedChanged += new System.EventHandler(this.checkBoxDelay_CheckedChanged);
			// 
			// groupBoxReceive
			// 
			this.groupBoxReceive.Controls.Add(this.textBoxRxTerminators);
			this.groupBoxReceive.Controls.Add(this.radioButtonUnbuffered);
			this.groupBoxReceive.Controls.Add(this.numericUpDownCharLength);
			this.groupBoxReceive.Controls.Add(this.radioButtonBreakAfter);
			this.groupBoxReceive.Controls.Add(this.radioButtonBreakOnChar);
			this.groupBoxReceive.Controls.Add(this.checkBoxBinToHex);
			this.groupBoxReceive.Controls.Add(this.buttonScript);
			this.groupBoxReceive.Controls.Add(this.checkBoxEnableScripting);
			this.groupBoxReceive.Controls.Add(this.checkBoxEnableReceive);
			this.groupBoxReceive.Enabled = false;
			this.groupBoxReceive.Location = new System.Drawing.Point(8, 255);
			this.groupBoxReceive.Name = "groupBoxReceive";
			this.groupBoxReceive.Size = new System.Drawing.Size(336, 105);
			this.groupBoxReceive.TabIndex = 3;
			this.groupBoxReceive.TabStop = false;
			this.groupBoxReceive.Text = "Receive";
			// 
			// textBoxRxTerminators
			// 
			this.textBoxRxTerminators.Location = new System.Drawing.Point(268, 20);
			this.textBoxRxTerminators.MaxLength = 100;
			this.textBoxRxTerminators.Name = "textBoxRxTerminators";
			this.textBoxRxTerminators.Size = new System.Drawing.Size(58, 20);
			this.textBoxRxTerminators.TabIndex = 22;
			this.textBoxRxTerminators.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnHexCheck);
			this.textBoxRxTerminators.TextChanged += new System.EventHandler(this.textBoxRxTerminators_TextChanged);
			// 
			// radioButtonUnbuffered
			// 
			this.radioButtonUnbuffered.AutoSize = true;
			this.radioButtonUnbuffered.Location = new System.Drawing.Point(164, 75);
			this.radioButtonUnbuffered.Name = "radioButtonUnbuffered";
			this.radioButtonUnbuffered.Size = new System.Drawing.Size(78, 17);
			this.radioButtonUnbuffered.TabIndex = 20;
			this.radioButtonUnbuffered.TabStop = true;
			this.radioButtonUnbuffered.Text = "Unbuffered";
			this.radioButtonUnbuffered.UseVisualStyleBackColor = true;
			this.radioButtonUnbuffered.CheckedChanged += new System.EventHandler(this.radioButtonUnbuffered_CheckedChanged);
			// 
			// numericUpDownCharLength
			// 
			this.numericUpDownCharLength.Location = new System.Drawing.Point(268, 46);
			this.numericUpDownCharLength.Maximum = new decimal(new int[] {
            1024,
            0,
            0,
            0});
			this.numericUpDownCharLength.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.numericUpDownCharLength.Name = "numericUpDownCharLength";
			this.numericUpDownCharLength.Size = new System.Drawing.Size(58, 20);
			this.numericUpDownCharLength.TabIndex = 19;
			this.numericUpDownCharLength.Value = new decimal(new int[] {
            255,
            0,
            0,
            0});
			this.numericUpDownCharLength.ValueChanged += new System.EventHandler(this.numericUpDownCharLength_ValueChanged);
			this.numericUpDownCharLength.KeyUp += new System.Windows.Forms.KeyEventHandler(this.numericUpDownCharLength_KeyUp);
			// 
			// radioButtonBreakAfter
			// 
			this.radioButtonBreakAfter.AutoSize = true;
			this.radioButtonBreakAfter.Location = new System.Drawing.Point(164, 49);
			this.radioButtonBreakAfter.Name = "radioButtonBreakAfter";
			this.radioButtonBreakAfter.Size = new System.Drawing.Size(103, 17);
			this.radioButtonBreakAfter.TabIndex = 18;
			this.radioButtonBreakAfter.Text = "Break Line After:";
			this.radioButtonBreakAfter.UseVisualStyleBackColor = true;
			this.radioButtonBreakAfter.CheckedChanged += new System.EventHandler(this.radioButtonBreakAfter_CheckedChanged);
			// 
			// radioButtonBreakOnChar
			// 
			this.radioButtonBreakOnChar.AutoSize = true;
			this.radioButtonBreakOnChar.Checked = true;
			this.radioButtonBreakOnChar.Location = new System.Drawing.Point(164, 24);
			this.radioButtonBreakOnChar.Name = "radioButtonBreakOnChar";
			this.radioButtonBreakOnChar.Size = new System.Drawing.Size(100, 17);
			this.radioButtonBreakOnChar.TabIndex = 16;
			this.radioButtonBreakOnChar.TabStop = true;
			this.radioButtonBreakOnChar.Text = "New Line Chars";
			this.radioButtonBreakOnChar.UseVisualStyleBackColor = true;
			this.radioButtonBreakOnChar.CheckedChanged += new System.EventHandler(this.radioButtonBreakOnChar_CheckedChanged);
			// 
			// checkBoxBinToHex
			// 
			this.checkBoxBinToHex.Location = new System.Drawing.Point(16, 48);
			this.checkBoxBinToHex.Name = "checkBoxBinToHex";
			this.checkBoxBinToHex.Size = new System.Drawing.Size(142, 16);
			this.checkBoxBinToHex.TabIndex = 3;
			this.checkBoxBinToHex.Text = "Translate Bin to Hex";
			// 
			// buttonScript
			// 
			this.buttonScript.Location = new System.Drawing.Point(72, 70);
			this.buttonScript.Name = "buttonScript";
			this.buttonScript.Size = new System.Drawing.Size(75, 23);
			this.buttonScript.TabIndex = 2;
			this.buttonScript.Text = "Scripting";
			this.buttonScript.Click += new System.EventHandler(this.buttonScript_Click);
			// 
			// checkBoxEnableScripting
			// 
			this.checkBoxEnableScripting.Location = new System.Drawing.Point(16, 73);
			this.checkBoxEnableScripting.Name = "checkBoxEnableScripting";
			this.checkBoxEnableScripting.Size = new System.Drawing.Size(64, 16);
			this.checkBoxEnableScripting.TabIndex = 1;
			this.checkBoxEnableScripting.Text = "Enable";
			// 
			// checkBoxEnableReceive
			// 
			this.checkBoxEnableReceive.Location = new System.Drawing.Point(16, 24);
			this.checkBoxEnableReceive.Name = "checkBoxEnableReceive";
			this.checkBoxEnableReceive.Size = new System.Drawing.Size(104, 16);
			this.checkBoxEnableReceive.TabIndex = 0;
			this.checkBoxEnableReceive.Text = "Enable Receive";
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(140, 370);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 4;
			this.buttonOK.Text = "OK";
			// 
			// textBoxDescription
			// 
			this.textBoxDescription.Location = new System.Drawing.Point(8, 64);
			this.textBoxDescription.Multiline = true;
			this.textBoxDescription.Name = "textBoxDescription";
			this.textBoxDescription.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textBoxDescription.Size = new System.Drawing.Size(336, 48);
			this.textBoxDescription.TabIndex = 5;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 48);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(72, 16);
			this.label2.TabIndex = 6;
			this.label2.Text = "Description:";
			// 
			// linkLabel1
			// 
			this.linkLabel1.AutoSize = true;
			this.linkLabel1.Location = new System.Drawing.Point(300, 27);
			this.linkLabel1.Name = "linkLabel1";
			this.linkLabel1.Size = new System.Drawing.Size(44, 13);
			this.linkLabel1.TabIndex = 7;
			this.linkLabel1.TabStop = true;
			this.linkLabel1.Text = "F1 Help";
			this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
			// 
			// helpProvider1
			// 
			this.helpProvider1.HelpNamespace = "chipmunk.chm";
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(8, 128);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(52, 13);
			this.label5.TabIndex = 8;
			this.label5.Text = "Encoding";
			// 
			// comboBoxEncoding
			// 
			this.comboBoxEncoding.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxEncoding.FormattingEnabled = true;
			this.comboBoxEncoding.Location = new System.Drawing.Point(66, 123);
			this.comboBoxEncoding.Name = "comboBoxEncoding";
			this.comboBoxEncoding.Size = new System.Drawing.Size(121, 21);
			this.comboBoxEncoding.TabIndex = 9;
			// 
			// buttonClearBuffer
			// 
			this.buttonClearBuffer.Location = new System.Drawing.Point(193, 121);
			this.buttonClearBuffer.Name = "buttonClearBuffer";
			this.buttonClearBuffer.Size = new System.Drawing.Size(75, 23);
			this.buttonClearBuffer.TabIndex = 10;
			this.buttonClearBuffer.Text = "Clear Buffer";
			this.buttonClearBuffer.UseVisualStyleBackColor = true;
			this.buttonClearBuffer.Click += new System.EventHandler(this.buttonClearBuffer_Click);
			// 
			// SerialSettings
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(354, 402);
			this.Controls.Add(this.buttonClearBuffer);
			this.Controls.Add(this.comboBoxEncoding);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.linkLabel1);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.textBoxDescription);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.groupBoxReceive);
			this.Controls.Add(this.groupBoxSend);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.comboBoxSerial);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.helpProvider1.SetHelpKeyword(this, "GC100.htm#Settings");
			this.helpProvider1.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.Topic);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SerialSettings";
			this.helpProvider1.SetShowHelp(this, true);
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Serial Settings";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.SerialSettings_Closing);
			this.Load += new System.EventHandler(this.SerialSettings_Load);
			this.groupBoxSend.ResumeLayout(false);
			this.groupBoxSend.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericDelay)).EndInit();
			this.groupBoxReceive.ResumeLayout(false);
			this.groupBoxReceive.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownCharLength)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Both group boxes start disabled, so the dialog stays read-only when the device has no
		/// serial ports. The selection handlers are attached only after the first bind, so the
		/// selection changes raised while the data sources are set up do not run save or bind.
		/// </summary>
		private void SerialSettings_Load(object sender, System.EventArgs e)
		{
			// With no ports, currentConnector stays null, so the save that runs on close returns
			// at once.
			if (this.comboBoxSerial.Items.Count > 0)
			{
				this.groupBoxSend.Enabled = true;
				this.groupBoxReceive.Enabled = true;
				this.BindControls();
				this.comboBoxSerial.SelectedIndexChanged += new System.EventHandler(this.comboBoxSerial_SelectedIndexChanged);
				this.comboBoxEncoding.SelectedIndexChanged += new System.EventHandler(this.comboBoxEncoding_SelectedIndexChanged);
			}
		}

		private void comboBoxSerial_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Save runs first because currentConnector still points to the previously shown port;
			// binding first would drop the edits made to that port.
			if (this.comboBoxSerial.Items.Count > 0)
			{
				this.SaveSettings();
				this.BindControls();
			}
		}

		/// <summary>
		/// Runs on every close, whatever the dialog result, so closing the window also keeps the
		/// edits.
		/// </summary>
		private void SerialSettings_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{			
			this.SaveSettings();			
		}

		private void buttonScript_Click(object sender, System.EventArgs e)
		{
			// Script modified and launch using LaunchLuaScriptEditor
			SerialConnector temp = (SerialConnector) this.comboBoxSerial.SelectedItem;
			if (temp != null)
			{
				string defaultStr = temp.Script;
				// Empty scripts open with a commented template instead of a blank editor.
				if (defaultStr == string.Empty)
					defaultStr = "-- Uncomment to obtain serial data\r\n" +
								 "-- local serialString = Chipmunk.LastPayload.Variables[\"SerialData\"]";

				// SaveSettings never copies Script, so this handler is the only place in the
				// dialog that writes a script to either device.
				temp.Script = Program.pluginHost.LaunchLuaScriptEditor(defaultStr);

				// The edited script goes to the live connector and, when one exists at the same
				// address, to the stored one.
				SerialConnector sc = (SerialConnector)gcs.SerialConnectors[temp.Address];
				if (sc == null) return;
				sc.Script = temp.Script;

			}
		}

		private void linkLabel1_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// Uses the full help path set in the constructor rather than the designer's bare file
			// name.
			Help.ShowHelp(this, helpProvider1.HelpNamespace, "GC100.htm#Settings");
		}

		private void textBoxTxTerminators_TextChanged(object sender, System.EventArgs e)
		{
			// Only even-length text is parsed because each byte takes two hex digits. For example,
			// four digits give two bytes, while a half-typed third digit is ignored until its pair
			// arrives. Empty text also passes.
			if (this.comboBoxSerial.SelectedItem != null && this.textBoxTxTerminators.Text.Length % 2 == 0)
				((SerialConnector) this.comboBoxSerial.SelectedItem).TransmitTerminators = Utility.GetBytesFromHexString(this.textBoxTxTerminators.Text);
		}

		/// <summary>
		/// Same even-length rule as the transmit box; like the other change handlers, it writes
		/// only to the live connector, and the stored copy changes on save.
		/// </summary>
		private void textBoxRxTerminators_TextChanged(object sender, EventArgs e)
		{
			if (this.comboBoxSerial.SelectedItem != null && this.textBoxRxTerminators.Text.Length % 2 == 0)
				((SerialConnector)this.comboBoxSerial.SelectedItem).ReceiveTerminators = Utility.GetBytesFromHexString(this.textBoxRxTerminators.Text);
		}

		/// <summary>
		/// Only the button that becomes checked writes. The sibling that unchecks also fires but is
		/// filtered out, so each switch writes BreakLineOnChar once.
		/// </summary>
		private void radioButtonBreakOnChar_CheckedChanged(object sender, EventArgs e)
		{
			if (this.radioButtonBreakOnChar.Checked && this.comboBoxSerial.SelectedItem != null)
				((SerialConnector)this.comboBoxSerial.SelectedItem).BreakLineOnChar = true;
		}

		private void radioButtonBreakAfter_CheckedChanged(object sender, EventArgs e)
		{
			if (this.radioButtonBreakAfter.Checked && this.comboBoxSerial.SelectedItem != null)
				((SerialConnector)this.comboBoxSerial.SelectedItem).BreakLineOnChar = false;
		}

		/// <summary>
		/// Writes on uncheck as well, so picking either break option sets Binary back to false.
		/// </summary>
		private void radioButtonUnbuffered_CheckedChanged(object sender, EventArgs e)
		{
			if (this.comboBoxSerial.SelectedItem != null)
				((SerialConnector)this.comboBoxSerial.SelectedItem).Binary = this.radioButtonUnbuffered.Checked;
		}

		/// <summary>
		/// The control bounds Value to 1–1024, so the int cast cannot overflow and LineSize stays
		/// in that range.
		/// </summary>
		private void numericUpDownCharLength_ValueChanged(object sender, EventArgs e)
		{
			if (this.comboBoxSerial.SelectedItem != null)
				((SerialConnector)this.comboBoxSerial.SelectedItem).LineSize = (int)this.numericUpDownCharLength.Value;
		}

		/// <summary>
		/// Also writes on each key release while typing; Round drops any fractional part before the
		/// cast.
		/// </summary>
		private void numericUpDownCharLength_KeyUp(object sender, KeyEventArgs e)
		{
			if (this.comboBoxSerial.SelectedItem != null)
				((SerialConnector)this.comboBoxSerial.SelectedItem).LineSize = (int)decimal.Round(this.numericUpDownCharLength.Value);
		}

		private void OnHexCheck(object sender, KeyPressEventArgs e)
		{
			// Lets through hex digits and control keys such as backspace, and drops every other
			// typed character.
			if (!System.Uri.IsHexDigit(e.KeyChar) && !Char.IsControl(e.KeyChar)) //Short circuit test
				e.Handled = true;
		}

		/// <summary>
		/// Clears only the live connector's buffer; nothing is recorded on the stored device.
		/// </summary>
		private void buttonClearBuffer_Click(object sender, System.EventArgs e)
		{
			if (this.comboBoxSerial.SelectedItem != null)
				((SerialConnector)this.comboBoxSerial.SelectedItem).DiscardReadBuffer();
		}

		/// <summary>
		/// Attached only after the first bind, so this runs on user picks and on later rebinds, not
		/// while the list is first filled.
		/// </summary>
		private void comboBoxEncoding_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Set Encoding
			if (this.comboBoxSerial.SelectedItem != null)
			{
				((SerialConnector)this.comboBoxSerial.SelectedItem).Encoding = (NorsaVio.Encoding)this.comboBoxEncoding.SelectedIndex;
			}
		}

		private void checkBoxDelay_CheckedChanged(object sender, System.EventArgs e)
		{
			// A disabled delay is kept as 0.
			if (!checkBoxDelay.Checked) this.numericDelay.Value = 0;
		}

		/// <summary>
		/// Copies the selected connector into the controls. Each assignment raises that control's
		/// change handler, which writes the just-loaded value back to the same selected connector.
		/// </summary>
		private void BindControls()
		{
			
			if ((SerialConnector)this.comboBoxSerial.SelectedItem == null) return;
			// A throw at any step leaves the later controls showing the previous port and leaves
			// currentConnector unchanged.
			try
			{
				SerialConnector c = (SerialConnector)this.comboBoxSerial.SelectedItem;
				this.textBoxDescription.Text = c.Description;
				// The checkbox is set before the value because unchecking it zeroes the delay,
				// which would otherwise wipe the loaded delay.
				this.checkBoxDelay.Checked = c.EnableIntraCommandDelay;
				// A stored delay outside 0–1000 throws here and ends up in the log below.
				this.numericDelay.Value = c.IntraCommandDelay;
				this.checkBoxHexToBin.Checked = c.HexToBin;
				this.checkBoxEnableReceive.Checked = c.EnableReceive;
				this.checkBoxEnableScripting.Checked = c.EnableScripting;
				this.checkBoxBinToHex.Checked = c.BinToHex;

				// Read before the break options are set, because checking one of them unchecks
				// Unbuffered, whose handler writes Binary = false onto c. For example, a stored
				// Binary of true would be lost by the next line without this copy.
				bool binary = c.Binary;
				this.radioButtonBreakOnChar.Checked = c.BreakLineOnChar;
				this.radioButtonBreakAfter.Checked = !c.BreakLineOnChar;
				// Set last, so when Binary is true the group's auto-uncheck clears the break
				// options. Their handlers write only on Checked, so BreakLineOnChar keeps its
				// stored value.
				this.radioButtonUnbuffered.Checked = binary;
				this.textBoxRxTerminators.Text = Utility.ConvertBytesToHexString(c.ReceiveTerminators);
				// A stored LineSize outside 1–1024 throws here, leaving the transmit terminators
				// and encoding unbound.
				this.numericUpDownCharLength.Value = c.LineSize;
				this.textBoxTxTerminators.Text = Utility.ConvertBytesToHexString(c.TransmitTerminators);

				// On rebinds the encoding handler is attached, so this assignment also writes the
				// same value back to c.
				this.comboBoxEncoding.SelectedIndex = (int)c.Encoding;
				// Assigned last, so saving targets this port only once its values are on screen.
				this.currentConnector = c;
			}
			catch (Exception ex)
			{
				// The error goes to the host's log and the dialog stays open, showing whatever was
				// bound before the throw.
				LogEntry le = new LogEntry();
				le.Caption = "Plugin Error";
				le.Description = ex.ToString();
				le.LogEntryTime = DateTime.Now;
				le.LogEntryType = Common.LogEntryType.Error;
				le.PluginID = Program.pluginID;
				le.PluginName = Program.name;
				Program.pluginHost.AddLogEntry(le);
			}			
		}

		// Save settings to the device we are communicating with (gc), 
		//  and do the same for the device we are storing settings in (gcs)
		//  If the two are the same we are setup for editing
		// The reason for the two devices here is that the device we 
		//  send commands to is not always the same device we are storing settings for.
		// e.g. norsavio.device triggers a settings change that needs
		//  stored in another device we may not even want to receive commands from
		private void SaveSettings()
		{
			// Nothing is written until a port has been bound. If the stored device has no
			// connector at this address, neither device is updated.
			if (currentConnector == null) return;
			SerialConnector connectorToStoreIn = (SerialConnector) gcs.SerialConnectors[currentConnector.Address];
			if (connectorToStoreIn == null) return;

			// A throw part way through leaves the live connector partly updated and the stored
			// connector untouched.
			try
			{
				// Every value is written again here, including those the change handlers already
				// pushed, so both connectors end up matching the screen.
				currentConnector.Description = this.textBoxDescription.Text;
				currentConnector.EnableIntraCommandDelay = this.checkBoxDelay.Checked;
				currentConnector.IntraCommandDelay = (int)this.numericDelay.Value;
				currentConnector.HexToBin = this.checkBoxHexToBin.Checked;
				currentConnector.EnableReceive = this.checkBoxEnableReceive.Checked;
				currentConnector.EnableScripting = this.checkBoxEnableScripting.Checked;
				currentConnector.BinToHex = this.checkBoxBinToHex.Checked;
				currentConnector.BreakLineOnChar = this.radioButtonBreakOnChar.Checked;
				// Here the whole text is parsed, unlike the handlers, which skip odd-length text.
				currentConnector.ReceiveTerminators = Utility.GetBytesFromHexString(this.textBoxRxTerminators.Text);
				currentConnector.LineSize = (int)this.numericUpDownCharLength.Value;
				currentConnector.Binary = this.radioButtonUnbuffered.Checked;
				currentConnector.TransmitTerminators = Utility.GetBytesFromHexString(this.textBoxTxTerminators.Text);
				currentConnector.Encoding = (NorsaVio.Encoding)this.comboBoxEncoding.SelectedIndex;
				// The read buffer of the live port is emptied after its settings change.
				currentConnector.DiscardReadBuffer();

				// The stored connector takes the same control values, except the fields copied
				// from the live connector further down.
				connectorToStoreIn.Description = this.textBoxDescription.Text;
				connectorToStoreIn.EnableIntraCommandDelay = this.checkBoxDelay.Checked;
				connectorToStoreIn.IntraCommandDelay = (int)this.numericDelay.Value;
				connectorToStoreIn.HexToBin = this.checkBoxHexToBin.Checked;
				connectorToStoreIn.EnableReceive = this.checkBoxEnableReceive.Checked;
				connectorToStoreIn.EnableScripting = this.checkBoxEnableScripting.Checked;
				connectorToStoreIn.BinToHex = this.checkBoxBinToHex.Checked;
				connectorToStoreIn.BreakLineOnChar = this.radioButtonBreakOnChar.Checked;
				// Terminators and encoding are copied from the live connector, so both devices get
				// the same parsed bytes and enum value.
				connectorToStoreIn.ReceiveTerminators = currentConnector.ReceiveTerminators;
				connectorToStoreIn.LineSize = (int)this.numericUpDownCharLength.Value;
				connectorToStoreIn.Binary = this.radioButtonUnbuffered.Checked;
				connectorToStoreIn.TransmitTerminators = currentConnector.TransmitTerminators;
				connectorToStoreIn.Encoding = currentConnector.Encoding;	
			}
			catch (Exception e)
			{
				// Logged the same way as in BindControls; the close or port switch still goes
				// ahead.
				LogEntry le = new LogEntry();
				le.Caption = "Plugin Error";
				le.Description = e.ToString();
				le.LogEntryTime = DateTime.Now;
				le.LogEntryType = Common.LogEntryType.Error;
				le.PluginID = Program.pluginID;
				le.PluginName = Program.name;
				Program.pluginHost.AddLogEntry(le);
			}	
		}
	}
}
