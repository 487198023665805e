namespace Chipmunk
{
    partial class Feedback
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelFeedback = new System.Windows.Forms.Label();
            this.groupBoxContactInfo = new System.Windows.Forms.GroupBox();
            this.textBoxEmail = new System.Windows.Forms.TextBox();
            this.textBoxName = new System.Windows.Forms.TextBox();
            this.labelEmail = new System.Windows.Forms.Label();
            this.labelName = new System.Windows.Forms.Label();
            this.groupBoxComments = new System.Windows.Forms.GroupBox();
            this.textBoxComment = new System.Windows.Forms.TextBox();
            this.radioButtonGeneral = new System.Windows.Forms.RadioButton();
            this.radioButtonFeature = new System.Windows.Forms.RadioButton();
            this.radioButtonBug = new System.Windows.Forms.RadioButton();
            this.textBoxSubject = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonSend = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.groupBoxContactInfo.SuspendLayout();
            this.groupBoxComments.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelFeedback
            // 
            this.labelFeedback.AutoSize = true;
            this.labelFeedback.Location = new System.Drawing.Point(12, 9);
            this.labelFeedback.Name = "labelFeedback";
            this.labelFeedback.Size = new System.Drawing.Size(406, 13);
            this.labelFeedback.TabIndex = 0;
            this.labelFeedback.Text = "If you are connected to the Internet you can use this form to send us your feedba" +
                "ck. ";
            // 
            // groupBoxContactInfo
            // 
            this.groupBoxContactInfo.Controls.Add(this.textBoxEmail);
            this.groupBoxContactInfo.Controls.Add(this.textBoxName);
            this.groupBoxContactInfo.Controls.Add(this.labelEmail);
            this.groupBoxContactInfo.Controls.Add(this.labelName);
            this.groupBoxContactInfo.Location = new System.Drawing.Point(15, 36);
            this.groupBoxContactInfo.Name = "groupBoxContactInfo";
            this.groupBoxContactInfo.Size = new System.Drawing.Size(482, 84);
            this.groupBoxContactInfo.TabIndex = 1;
            this.groupBoxContactInfo.TabStop = false;
            this.groupBoxContactInfo.Text = "Contact Information";
            // 
            // textBoxEmail
            // 
            this.textBoxEmail.Location = new System.Drawing.Point(94, 49);
            this.textBoxEmail.MaxLength = 50;
            this.textBoxEmail.Name = "textBoxEmail";
            this.textBoxEmail.Size = new System.Drawing.Size(376, 20);
            this.textBoxEmail.TabIndex = 1;
            // 
            // textBoxName
            // 
            this.textBoxName.Location = new System.Drawing.Point(94, 26);
            this.textBoxName.MaxLength = 50;
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.Size = new System.Drawing.Size(376, 20);
            this.textBoxName.TabIndex = 0;
            // 
            // labelEmail
            // 
            this.labelEmail.AutoSize = true;
            this.labelEmail.Location = new System.Drawing.Point(10, 52);
            this.labelEmail.Name = "labelEmail";
            this.labelEmail.Size = new System.Drawing.Size(78, 13);
            this.labelEmail.TabIndex = 1;
            this.labelEmail.Text = "Email (optional)";
            // 
            // labelName
            // 
            this.labelName.AutoSize = true;
            this.labelName.Location = new System.Drawing.Point(9, 26);
            this.labelName.Name = "labelName";
            this.labelName.Size = new System.Drawing.Size(81, 13);
            this.labelName.TabIndex = 0;
            this.labelName.Text = "Name (optional)";
            // 
            // groupBoxComments
            // 
            this.groupBoxComments.Controls.Add(this.textBoxComment);
            this.groupBoxComments.Controls.Add(this.radioButtonGeneral);
            this.groupBoxComments.Controls.Add(this.radioButtonFeature);
            this.groupBoxComments.Controls.Add(this.radioButtonBug);
            this.groupBoxComments.Controls.Add(this.textBoxSubject);
            this.groupBoxComments.Controls.Add(this.label2);
            this.groupBoxComments.Controls.Add(this.label1);
            this.groupBoxComments.Location = new System.Drawing.Point(15, 136);
            this.groupBoxComments.Name = "groupBoxComments";
            this.groupBoxComments.Size = new System.Drawing.Size(482, 258);
            this.groupBoxComments.TabIndex = 2;
            this.groupBoxComments.TabStop = false;
            this.groupBoxComments.Text = "Feedback Description";
            // 
            // textBoxComment
            // 
            this.textBoxComment.Location = new System.Drawing.Point(13, 103);
            this.textBoxComment.MaxLength = 5000;
            this.textBoxComment.Multiline = true;
            this.textBoxComment.Name = "textBoxComment";
            this.textBoxComment.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBoxComment.Size = new System.Drawing.Size(457, 142);
            this.textBoxComment.TabIndex = 4;
            // 
            // radioButtonGeneral
            // 
            this.radioButtonGeneral.AutoSize = true;
            this.radioButtonGeneral.Checked = true;
            this.radioButtonGeneral.Location = new System.Drawing.Point(301, 80);
            this.radioButtonGeneral.Name = "radioButtonGeneral";
            this.radioButtonGeneral.Size = new System.Drawing.Size(109, 17);
            this.radioButtonGeneral.TabIndex = 3;
            this.radioButtonGeneral.TabStop = true;
            this.radioButtonGeneral.Text = "General Comment";
            this.radioButtonGeneral.UseVisualStyleBackColor = true;
            // 
            // radioButtonFeature
            // 
            this.radioButtonFeature.AutoSize = true;
            this.radioButtonFeature.Location = new System.Drawing.Point(187, 80);
            this.radioButtonFeature.Name = "radioButtonFeature";
            this.radioButtonFeature.Size = new System.Drawing.Size(104, 17);
            this.radioButtonFeature.TabIndex = 2;
            this.radioButtonFeature.Text = "Feature Request";
            this.radioButtonFeature.UseVisualStyleBackColor = true;
            // 
            // radioButtonBug
            // 
            this.radioButtonBug.AutoSize = true;
            this.radioButtonBug.Location = new System.Drawing.Point(98, 80);
            this.radioButtonBug.Name = "radioButtonBug";
            this.radioButtonBug.Size = new System.Drawing.Size(79, 17);
            this.radioButtonBug.TabIndex = 1;
            this.radioButtonBug.Text = "Bug Report";
            this.radioButtonBug.UseVisualStyleBackColor = true;
            // 
            // textBoxSubject
            // 
            this.textBoxSubject.Location = new System.Drawing.Point(98, 54);
            this.textBoxSubject.MaxLength = 50;
            this.textBoxSubject.Name = "textBoxSubject";
            this.textBoxSubject.Size = new System.Drawing.Size(372, 20);
            this.textBoxSubject.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 57);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(86, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Subject Heading";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 25);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(411, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Please provide as much detail as possible, including the steps taken to replicat" +
                "e bugs.";
            // 
            // buttonSend
            // 
            this.buttonSend.Location = new System.Drawing.Point(178, 405);
            this.buttonSend.Name = "buttonSend";
            this.buttonSend.Size = new System.Drawing.Size(75, 23);
            this.buttonSend.TabIndex = 0;
            this.buttonSend.Text = "Send";
            this.buttonSend.UseVisualStyleBackColor = true;
            this.buttonSend.Click += new System.EventHandler(this.buttonSend_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(259, 405);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // Feedback
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(512, 440);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonSend);
            this.Controls.Add(this.groupBoxComments);
            this.Controls.Add(this.groupBoxContactInfo);
            this.Controls.Add(this.labelFeedback);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Feedback";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Feedback";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Feedback_FormClosing);
            this.Load += new System.EventHandler(this.Feedback_Load);
            this.groupBoxContactInfo.ResumeLayout(false);
            this.groupBoxContactInfo.PerformLayout();
            this.groupBoxComments.ResumeLayout(false);
            this.groupBoxComments.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label labelFeedback;
        private System.Windows.Forms.GroupBox groupBoxContactInfo;
        private System.Windows.Forms.TextBox textBoxEmail;
        private System.Windows.Forms.TextBox textBoxName;
        private System.Windows.Forms.Label labelEmail;
        private System.Windows.Forms.Label labelName;
        private System.Windows.Forms.GroupBox groupBoxComments;
        private System.Windows.Forms.RadioButton radioButtonGeneral;
        private System.Windows.Forms.RadioButton radioButtonFeature;
        private System.Windows.Forms.RadioButton radioButtonBug;
        private System.Windows.Forms.TextBox textBoxSubject;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBoxComment;
        private System.Windows.Forms.Button buttonSend;
        private System.Windows.Forms.Button buttonOK;
    }
}
