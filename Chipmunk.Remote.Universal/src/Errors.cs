/*
 * A resizable window whose only content is a multiline, vertically scrolling text box that fills
 * it. The caller writes the text into textBoxErrors before showing the form.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Chipmunk.Remote.Universal {
	public class Errors : System.Windows.Forms.Form {
		internal System.Windows.Forms.TextBox textBoxErrors;
		private System.ComponentModel.IContainer components;

        public Errors() {
			InitializeComponent();
            if (System.Environment.OSVersion.Platform != PlatformID.WinCE) {
                this.Icon = Properties.Resources.AppIcon;
            }
        }

        protected override void Dispose(bool disposing) {
			if (disposing) {
				if (this.components != null) {
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
            this.textBoxErrors = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // textBoxErrors
            // 
            this.textBoxErrors.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBoxErrors.Location = new System.Drawing.Point(0, 0);
            this.textBoxErrors.Multiline = true;
            this.textBoxErrors.Name = "textBoxErrors";
            this.textBoxErrors.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBoxErrors.Size = new System.Drawing.Size(240, 294);
            this.textBoxErrors.TabIndex = 1;
            // 
            // Errors
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.Controls.Add(this.textBoxErrors);
            this.Name = "Errors";
            this.Text = "Messages/Warnings";
            this.ResumeLayout(false);

		}

	}
}
