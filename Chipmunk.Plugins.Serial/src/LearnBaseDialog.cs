using System;
using System.Windows.Forms;
using Chipmunk.Plugins.Interfaces;

namespace Chipmunk.Plugins.Serial
{
	/// <summary>
	/// The command dialog: picks a configured port and the text to send there. LearnEventDialog
	/// builds on it for received text. The payload's event string is the text and its "Port"
	/// variable the port name, as Transmit reads them.
	/// </summary>
	internal class LearnBaseDialog : Form
	{
		#region Fields
		private IPayload payload;
		private SerializablePort currentPort;
		protected internal GroupBox groupBox1;
		protected internal Label label1;
		protected internal Label label2;
		protected internal Label label3;
		protected internal ComboBox comboBoxDevices;
		protected internal TextBox textBoxSerial;
		protected internal Button buttonApply;
		protected internal Button buttonCancel;
		#endregion
		#region Constructors
		internal LearnBaseDialog()
		{
			InitializeComponent();
			// A subclass wires Load and Apply in its own designer code.
			if (GetType() == typeof(LearnBaseDialog))
			{
				this.Load += new EventHandler(this.OnLoad);
				this.buttonApply.Click += new EventHandler(this.ApplyClick);
			}
		}
		#endregion
		#region Properties
		internal IPayload Payload
		{
			get { return payload; }
			set { payload = value; }
		}
		/// <summary>
		/// The port chosen in the list, or null when no port is configured.
		/// </summary>
		internal SerializablePort CurrentPort
		{
			get { return currentPort; }
		}
		/// <summary>
		/// Whether the text is hex digits: a command is, when the port converts hex to binary.
		/// </summary>
		protected virtual bool Hexadecimal
		{
			get { return CurrentPort.Settings.HexToBin; }
		}
		#endregion
		#region Event Handlers
		/// <summary>
		/// Lists the configured ports and shows the payload being edited; a new one is made when
		/// there is none.
		/// </summary>
		protected internal virtual void OnLoad(object sender, EventArgs e)
		{
			if (Payload == null)
				Payload = new Payload(Program.PluginID, string.Empty);
			foreach (SerializablePort port in Program.Ports)
				comboBoxDevices.Items.Add(string.Format("{0} {1}", port.Settings.PortName, port.Settings.DeviceName).Trim());
			IVariable portName = Payload.Variables["Port"];
			int index = 0;
			if (portName != null && Program.Ports.Contains(portName.Value))
				index = Program.Ports.IndexOf(Program.Ports[portName.Value]);
			if (comboBoxDevices.Items.Count > 0)
				comboBoxDevices.SelectedIndex = index;
			else
			{
				// Nothing to choose: the ports are added in the settings dialog.
				groupBox1.Enabled = false;
				buttonApply.Enabled = false;
				label3.Text = "No port configured";
			}
			textBoxSerial.Text = Payload.EventString;
		}
		protected internal virtual void comboBoxDevices_SelectedIndexChanged(object sender, EventArgs e)
		{
			currentPort = Program.Ports[comboBoxDevices.SelectedIndex];
			label3.Text = Hexadecimal ? "Hexadecimal, e.g. 0D 0A" : "Text";
		}
		/// <summary>
		/// Makes the payload from the text and port; hex text is written as plain digit pairs, the
		/// form received data takes.
		/// </summary>
		protected internal virtual void ApplyClick(object sender, EventArgs e)
		{
			string text = textBoxSerial.Text;
			if (Hexadecimal)
				text = Utility.ConvertBytesToHexString(Utility.GetBytesFromHexString(text));
			Payload = new Payload(Program.PluginID, text);
			Payload.Variables.Add(new Variable("Port", CurrentPort.Settings.PortName));
		}
		#endregion
		#region Designer
		private void InitializeComponent()
		{
			this.groupBox1 = new GroupBox();
			this.label1 = new Label();
			this.label2 = new Label();
			this.label3 = new Label();
			this.comboBoxDevices = new ComboBox();
			this.textBoxSerial = new TextBox();
			this.buttonApply = new Button();
			this.buttonCancel = new Button();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.comboBoxDevices);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.textBoxSerial);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Location = new System.Drawing.Point(12, 12);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(269, 140);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Send Serial Data";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(6, 19);
			this.label1.Name = "label1";
			this.label1.Text = "Port";
			// 
			// comboBoxDevices
			// 
			this.comboBoxDevices.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxDevices.Location = new System.Drawing.Point(103, 16);
			this.comboBoxDevices.Name = "comboBoxDevices";
			this.comboBoxDevices.Size = new System.Drawing.Size(156, 21);
			this.comboBoxDevices.TabIndex = 1;
			this.comboBoxDevices.SelectedIndexChanged += new EventHandler(this.comboBoxDevices_SelectedIndexChanged);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(6, 70);
			this.label2.Name = "label2";
			this.label2.Text = "Send Text";
			// 
			// textBoxSerial
			// 
			this.textBoxSerial.Location = new System.Drawing.Point(103, 67);
			this.textBoxSerial.Name = "textBoxSerial";
			this.textBoxSerial.Size = new System.Drawing.Size(156, 20);
			this.textBoxSerial.TabIndex = 5;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(103, 93);
			this.label3.Name = "label3";
			this.label3.Text = "Text";
			// 
			// buttonApply
			// 
			this.buttonApply.DialogResult = DialogResult.OK;
			this.buttonApply.Location = new System.Drawing.Point(125, 162);
			this.buttonApply.Name = "buttonApply";
			this.buttonApply.Size = new System.Drawing.Size(75, 23);
			this.buttonApply.TabIndex = 6;
			this.buttonApply.Text = "Apply";
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(206, 162);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 7;
			this.buttonCancel.Text = "Cancel";
			// 
			// LearnBaseDialog
			// 
			this.AcceptButton = this.buttonApply;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(293, 197);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.buttonApply);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LearnBaseDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Serial Command";
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
