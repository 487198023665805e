/*
 * A modal dialog for editing the client and server port numbers as text. The caller fills the two
 * internal text boxes, calls ShowDialog and reads them back afterwards. Cancel closes the dialog
 * through the button's DialogResult property. OK runs validation checks in a fixed order and
 * closes the dialog only when both ports pass. On the first failure it shows a message and selects
 * the text box at fault.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Chipmunk.Remote.Universal {
    public class Configure : System.Windows.Forms.Form {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        internal System.Windows.Forms.TextBox txtServerPort;
        internal System.Windows.Forms.TextBox txtClientPort;

        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (this.components != null) {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.txtServerPort = new System.Windows.Forms.TextBox();
            this.txtClientPort = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(97, 137);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(72, 20);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = "Cancel";
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(17, 137);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(72, 20);
            this.btnOK.TabIndex = 7;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(17, 73);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(100, 16);
            this.label2.Text = "Server Port";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(17, 17);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(100, 16);
            this.label1.Text = "Client Port";
            // 
            // txtServerPort
            // 
            this.txtServerPort.Location = new System.Drawing.Point(17, 89);
            this.txtServerPort.Name = "txtServerPort";
            this.txtServerPort.Size = new System.Drawing.Size(100, 21);
            this.txtServerPort.TabIndex = 10;
            // 
            // txtClientPort
            // 
            this.txtClientPort.Location = new System.Drawing.Point(17, 33);
            this.txtClientPort.Name = "txtClientPort";
            this.txtClientPort.Size = new System.Drawing.Size(100, 21);
            this.txtClientPort.TabIndex = 11;
            // 
            // Configure
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 294);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtServerPort);
            this.Controls.Add(this.txtClientPort);
            this.MinimizeBox = false;
            this.Name = "Configure";
            this.Text = "Configure Settings";
            this.ResumeLayout(false);

        }

        public Configure() {
            InitializeComponent();
            // The form icon is assigned only when not running on Windows CE.
            if (System.Environment.OSVersion.Platform != PlatformID.WinCE) {
                    this.Icon = Properties.Resources.AppIcon;
            }
        }

        private void btnOK_Click(object sender, System.EventArgs e) {
            // Stays null when every check passes. The else-if chain stops at the first failure, so
            // one click shows at most one message.
            TextBox offendingControl = null;
            if (this.txtClientPort.Text.Trim() == string.Empty) {
                MessageBox.Show("Must enter non-blank client port");
                offendingControl = this.txtClientPort;
            }
            else if (!this.IsValidPort(this.txtClientPort.Text)) {
                MessageBox.Show("Client Port must be a valid decimal port value");
                offendingControl = this.txtClientPort;
            }
            else if (this.txtServerPort.Text.Trim() == string.Empty) {
                MessageBox.Show("Must enter non-blank server port");
                offendingControl = this.txtServerPort;
            }
            else if (!this.IsValidPort(this.txtServerPort.Text)) {
                MessageBox.Show("Server Port must be a valid decimal port value");
                offendingControl = this.txtServerPort;
            }
            if (offendingControl == null) {
                // Setting DialogResult on a modal form closes it and returns OK to the caller of
                // ShowDialog.
                this.DialogResult = DialogResult.OK;
            }
            else {
                offendingControl.Focus();
                offendingControl.SelectAll();
            }
        }

        /// <summary>
        /// Returns true for an empty string, because the loop finds no bad character and TryParse
        /// then fails. Blank input is caught by the caller before this is reached.
        /// </summary>
        private bool IsValidPort(string portAsString) {
            bool result = true;
            // Every character must pass char.IsNumber, so text like "-1", "8 0" or "80 " is
            // rejected before any parsing.
            foreach (char nextChar in portAsString) {
                if (!char.IsNumber(nextChar)) {
                    result = false;
                    break;
                }

            }
            if (result) {
                int port;
                // TryParse also rejects digit strings too large for int. The range is 0 to 65535
                // inclusive, so "65535" passes and "70000" fails.
                result = int.TryParse(portAsString, out port) && (port >= 0) && !(port > 65535);
            }

            return result;
        }
    }
}
