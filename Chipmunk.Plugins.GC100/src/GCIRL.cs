/*
 * Waits in a modal form for a learned IR code from the given GC-100. The constructor subscribes to
 * the box's GCIRLReceive event and Dispose removes that handler. When a code arrives it is stored
 * and DialogResult is set to OK, which closes the form, while Cancel closes it without a code.
 */
using System;
using System.Windows.Forms;

namespace Chipmunk.Plugins.GC100
{
	using NorsaVio;

	/// <summary>
	/// Learn form: waits until a GC-IRL on one of the unit's serial ports sends a learned code and
	/// gives it as a Pronto code.
	/// </summary>
	internal class GCIRL : System.Windows.Forms.Form
	{
		private GC100 gc100;
		/// <summary>
		/// Stays empty unless a code arrives, so after Cancel ProntoCode reads as an empty string.
		/// </summary>
		private string prontoCode = string.Empty;
		private System.Windows.Forms.Label labelLearn;
		private System.Windows.Forms.Button buttonCancel;

		internal GCIRL(GC100 gc100)
		{
			InitializeComponent();
			this.gc100 = gc100;
			this.Icon = Resources.GetIcon("App.ico");
			gc100.GCIRLReceive += new GCIRLHandler(this.OnGCIRLReceive);
		}

		internal string ProntoCode
		{
			get { return prontoCode; }
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				gc100.GCIRLReceive -= new GCIRLHandler(this.OnGCIRLReceive);
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.labelLearn = new System.Windows.Forms.Label();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelLearn
			// 
			this.labelLearn.Location = new System.Drawing.Point(16, 16);
			this.labelLearn.Name = "labelLearn";
			this.labelLearn.Size = new System.Drawing.Size(264, 32);
			this.labelLearn.TabIndex = 0;
			this.labelLearn.Text = "Point the remote at the GC-IRL and press the button to learn.";
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(110, 56);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 1;
			this.buttonCancel.Text = "Cancel";
			// 
			// GCIRL
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(296, 90);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.labelLearn);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "GCIRL";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Learn from GC-IRL";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Raised on this form's thread (GC100 marshals to it); the learned code closes the form.
		/// </summary>
		private void OnGCIRLReceive(object sender, GCIRLEventArgs e)
		{
			prontoCode = e.ProntoCode;
			this.DialogResult = DialogResult.OK;
		}
	}
}
