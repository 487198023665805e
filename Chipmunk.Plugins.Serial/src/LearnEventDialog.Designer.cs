namespace Chipmunk.Plugins.Serial
{
	internal partial class LearnEventDialog
	{
		private System.ComponentModel.IContainer components;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.radioButtonAnyText = new System.Windows.Forms.RadioButton();
			this.radioButtonExactText = new System.Windows.Forms.RadioButton();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.radioButtonExactText);
			this.groupBox1.Controls.Add(this.radioButtonAnyText);
			this.groupBox1.Text = "Receive Serial Data";
			this.groupBox1.Controls.SetChildIndex(this.radioButtonAnyText, 0);
			this.groupBox1.Controls.SetChildIndex(this.label2, 0);
			this.groupBox1.Controls.SetChildIndex(this.textBoxSerial, 0);
			this.groupBox1.Controls.SetChildIndex(this.label3, 0);
			this.groupBox1.Controls.SetChildIndex(this.comboBoxDevices, 0);
			this.groupBox1.Controls.SetChildIndex(this.label1, 0);
			this.groupBox1.Controls.SetChildIndex(this.radioButtonExactText, 0);
			// 
			// label2
			// 
			this.label2.Size = new System.Drawing.Size(71, 13);
			this.label2.Text = "Receive Text";
			// 
			// buttonApply
			// 
			this.buttonApply.Click += new System.EventHandler(this.ApplyClick);
			// 
			// radioButtonAnyText
			// 
			this.radioButtonAnyText.AutoSize = true;
			this.radioButtonAnyText.Location = new System.Drawing.Point(103, 41);
			this.radioButtonAnyText.Name = "radioButtonAnyText";
			this.radioButtonAnyText.Size = new System.Drawing.Size(67, 17);
			this.radioButtonAnyText.TabIndex = 3;
			this.radioButtonAnyText.Text = "Any Text";
			this.radioButtonAnyText.UseVisualStyleBackColor = true;
			// 
			// radioButtonExactText
			// 
			this.radioButtonExactText.AutoSize = true;
			this.radioButtonExactText.Checked = true;
			this.radioButtonExactText.Location = new System.Drawing.Point(176, 41);
			this.radioButtonExactText.Name = "radioButtonExactText";
			this.radioButtonExactText.Size = new System.Drawing.Size(76, 17);
			this.radioButtonExactText.TabIndex = 4;
			this.radioButtonExactText.TabStop = true;
			this.radioButtonExactText.Text = "Exact Text";
			this.radioButtonExactText.UseVisualStyleBackColor = true;
			// 
			// LearnEventDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.ClientSize = new System.Drawing.Size(293, 197);
			this.Name = "LearnEventDialog";
			this.Text = "Learn Serial Event";
			this.Load += new System.EventHandler(this.OnLoad);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion

		private System.Windows.Forms.RadioButton radioButtonAnyText;
		private System.Windows.Forms.RadioButton radioButtonExactText;
	}
}
