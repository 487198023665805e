/*
 * Adds an "Any Text" or "Exact Text" choice to the base serial learn dialog and keeps it in the
 * payload as a variable named AnyText holding "True" or "False". OnLoad reads that variable back
 * and ApplyClick appends it after the base class has filled the payload. While Any Text is
 * checked, the text box shows the current port's device name instead of typed text.
 */
using System;
using System.Windows.Forms;
using Chipmunk.Plugins.Interfaces;

namespace Chipmunk.Plugins.Serial
{
	internal partial class LearnEventDialog : LearnBaseDialog
	{
		#region Constructors
		internal LearnEventDialog()
		{
			InitializeComponent();

			// Binds the text box's Enabled state to the Exact Text radio button, so unchecking it
			// disables text entry even without the handlers below.
			textBoxSerial.DataBindings.Add("Enabled", this.radioButtonExactText, "Checked");
		}
		#endregion
		#region Event Handlers
		private void TextTypeChanged(object sender, EventArgs e)
		{
			if(this.radioButtonAnyText.Checked)
			{
				textBoxSerial.Enabled = false;
				textBoxSerial.Text = CurrentPort.Settings.DeviceName;
			}
			else if(this.radioButtonExactText.Checked)
			{
				textBoxSerial.Enabled = true;
				textBoxSerial.Clear();
			}
		}
		#endregion
		#region Override Methods
		protected internal override void OnLoad(object sender, EventArgs e)
		{
			// The handlers are attached before the AnyText variable is restored, so checking Any
			// Text during load fires TextTypeChanged and fills the text box with the device name.
			radioButtonAnyText.CheckedChanged += new EventHandler(TextTypeChanged);
			radioButtonExactText.CheckedChanged += new EventHandler(TextTypeChanged);
			base.OnLoad (sender, e);
			// Only the first AnyText variable counts; with none, Exact Text stays checked as set
			// in the designer.
			foreach (Variable variable in this.Payload.Variables)
			{
				if (variable.Name == "AnyText")
				{
					this.radioButtonAnyText.Checked = variable.Value == "True";
					break;
				}
			}
		}
		protected internal override void comboBoxDevices_SelectedIndexChanged(object sender, EventArgs e)
		{
			base.comboBoxDevices_SelectedIndexChanged (sender, e);
			if(this.radioButtonAnyText.Checked)
				textBoxSerial.Text = CurrentPort.Settings.DeviceName;
		}
		protected internal override void ApplyClick(object sender, EventArgs e)
		{
			base.ApplyClick (sender, e);
			// Runs after the base ApplyClick so the flag is added to the payload that the base
			// class has just built.
			Payload.Variables.Add(new Variable("AnyText", radioButtonAnyText.Checked ? "True" : "False"));
		}
		protected override bool Hexadecimal
		{
			get { return CurrentPort.Settings.BinToHex; }
		}
		#endregion
	}
}
