/*
 * Modal dialog that captures one infrared signal from the shared RedRat3 device and sets how many
 * times, and after what pause, it is sent. The constructor preloads the packet, Repeat and Pause
 * from an existing payload. While the form is open it listens to the device's detector, moves each
 * modulated signal onto its own thread with BeginInvoke and replaces the stored packet. After the
 * dialog closes, the caller reads IRPacket, Repeat and Pause.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Chipmunk.Plugins.Interfaces;
using RedRat;
using RedRat.IR;

namespace Chipmunk.Plugins.RedRat3 {
	/// <summary>
	/// Captures a signal from the RedRat3 and sets how often and after what pause it is sent.
	/// </summary>
	internal class CommandDialog : Form {
		private delegate void SignalInvoker(ModulatedSignal signal);

		private Label labelPrompt;
		private Label labelSignal;
		private Label labelRepeat;
		private Label labelPause;
		private NumericUpDown numericRepeat;
		private NumericUpDown numericPause;
		private Button buttonOK;
		private Button buttonCancel;

		private IRPacket irPacket;

		internal CommandDialog(IPayload payload)
		{
			InitializeComponent();
			this.Icon = Resources.GetIcon("App.ico");
			if (payload != null)
			{
				foreach (IVariable var in payload.Variables)
				{
					// Each variable is parsed on its own. Bad packet text, or a Repeat outside 1
					// to 100, logs a warning and leaves only that field at its default.
					try
					{
						switch (var.Name)
						{
							case "IRPacket":
								irPacket = Program.DeserializeIRPacket(var.Value);
								break;
							case "Repeat":
								numericRepeat.Value = Convert.ToDecimal(var.Value);
								break;
							case "Pause":
								numericPause.Value = Convert.ToDecimal(var.Value);
								break;
						}
					}
					catch (Exception ex)
					{
						Program.SendLogEntry(ex, "Plugin Warning", Chipmunk.Common.LogEntryType.Warning);
					}
				}
			}
			ShowSignal();
		}

		internal IRPacket IRPacket
		{
			get { return irPacket; }
		}

		internal int Repeat
		{
			get { return (int)numericRepeat.Value; }
		}

		internal int Pause
		{
			get { return (int)numericPause.Value; }
		}

		private void InitializeComponent()
		{
			this.labelPrompt = new System.Windows.Forms.Label();
			this.labelSignal = new System.Windows.Forms.Label();
			this.labelRepeat = new System.Windows.Forms.Label();
			this.labelPause = new System.Windows.Forms.Label();
			this.numericRepeat = new System.Windows.Forms.NumericUpDown();
			this.numericPause = new System.Windows.Forms.NumericUpDown();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.numericRepeat)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericPause)).BeginInit();
			this.SuspendLayout();
			// 
			// labelPrompt
			// 
			this.labelPrompt.Location = new System.Drawing.Point(8, 8);
			this.labelPrompt.Name = "labelPrompt";
			this.labelPrompt.Size = new System.Drawing.Size(264, 32);
			this.labelPrompt.Text = "Point the remote control at the RedRat3 and press the button to capture.";
			// 
			// labelSignal
			// 
			this.labelSignal.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelSignal.Location = new System.Drawing.Point(8, 44);
			this.labelSignal.Name = "labelSignal";
			this.labelSignal.Size = new System.Drawing.Size(264, 20);
			// 
			// labelRepeat
			// 
			this.labelRepeat.Location = new System.Drawing.Point(8, 76);
			this.labelRepeat.Name = "labelRepeat";
			this.labelRepeat.Size = new System.Drawing.Size(60, 18);
			this.labelRepeat.Text = "Repeat";
			// 
			// numericRepeat
			// 
			this.numericRepeat.Location = new System.Drawing.Point(72, 74);
			this.numericRepeat.Maximum = new decimal(new int[] {100, 0, 0, 0});
			this.numericRepeat.Minimum = new decimal(new int[] {1, 0, 0, 0});
			this.numericRepeat.Name = "numericRepeat";
			this.numericRepeat.Size = new System.Drawing.Size(60, 20);
			this.numericRepeat.TabIndex = 0;
			this.numericRepeat.Value = new decimal(new int[] {1, 0, 0, 0});
			// 
			// labelPause
			// 
			this.labelPause.Location = new System.Drawing.Point(140, 76);
			this.labelPause.Name = "labelPause";
			this.labelPause.Size = new System.Drawing.Size(64, 18);
			this.labelPause.Text = "Pause (ms)";
			// 
			// numericPause
			// 
			this.numericPause.Location = new System.Drawing.Point(208, 74);
			this.numericPause.Maximum = new decimal(new int[] {10000, 0, 0, 0});
			this.numericPause.Name = "numericPause";
			this.numericPause.Size = new System.Drawing.Size(64, 20);
			this.numericPause.TabIndex = 1;
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(116, 108);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 2;
			this.buttonOK.Text = "OK";
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(197, 108);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 3;
			this.buttonCancel.Text = "Cancel";
			// 
			// CommandDialog
			// 
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(280, 140);
			this.Controls.Add(this.labelPrompt);
			this.Controls.Add(this.labelSignal);
			this.Controls.Add(this.labelRepeat);
			this.Controls.Add(this.numericRepeat);
			this.Controls.Add(this.labelPause);
			this.Controls.Add(this.numericPause);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CommandDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "RedRat3 IR Signal";
			this.Load += new System.EventHandler(this.CommandDialog_Load);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.CommandDialog_FormClosed);
			((System.ComponentModel.ISupportInitialize)(this.numericRepeat)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericPause)).EndInit();
			this.ResumeLayout(false);
		}

		private void CommandDialog_Load(object sender, EventArgs e)
		{
			// Attached on Load and removed on FormClosed; the removal with a new delegate works
			// because delegates to the same method and target compare equal.
			if (Program.redRat3 != null) Program.redRat3.RCDetectorSignalIn += new EventHandler(SignalIn);
		}

		private void CommandDialog_FormClosed(object sender, FormClosedEventArgs e)
		{
			if (Program.redRat3 != null) Program.redRat3.RCDetectorSignalIn -= new EventHandler(SignalIn);
		}

		/// <summary>
		/// Comes from the device's thread; the captured signal is kept on the dialog's thread.
		/// </summary>
		private void SignalIn(object sender, EventArgs e)
		{
			SignalEventArgs args = e as SignalEventArgs;
			// BeginInvoke needs a window handle, so signals that arrive before the handle exists
			// are dropped.
			if (args != null && args.Action == SignalEventAction.MODULATED_SIGNAL && IsHandleCreated)
			{
				BeginInvoke(new SignalInvoker(Capture), new object[] { args.ModulatedSignal });
			}
		}

		private void Capture(ModulatedSignal signal)
		{
			irPacket = signal;
			ShowSignal();
		}

		private void ShowSignal()
		{
			ModulatedSignal signal = irPacket as ModulatedSignal;
			// A modulated signal shows its edge count and its frequency in kHz; any other packet
			// type shows only its kind.
			if (signal != null)
				labelSignal.Text = String.Format("Signal captured: {0} edges, {1:0.0} kHz", signal.SigData.Length, signal.ModulationFreq / 1000);
			else
				labelSignal.Text = irPacket != null ? "IrDA packet" : "No signal captured";
		}
	}
}
