namespace Chipmunk
{
  partial class ConfigureLED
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
      this.groupBoxLine1 = new System.Windows.Forms.GroupBox();
      this.groupBoxLine1Custom = new System.Windows.Forms.GroupBox();
      this.label3 = new System.Windows.Forms.Label();
      this.buttonLine1DarkSegment = new System.Windows.Forms.Button();
      this.buttonLine1Background = new System.Windows.Forms.Button();
      this.label5 = new System.Windows.Forms.Label();
      this.label4 = new System.Windows.Forms.Label();
      this.buttonLine1Foreground = new System.Windows.Forms.Button();
      this.label1 = new System.Windows.Forms.Label();
      this.comboBoxLine1 = new System.Windows.Forms.ComboBox();
      this.buttonRestoreLine1 = new System.Windows.Forms.Button();
      this.ledLine1 = new Chipmunk.Windows.Forms.LedLabel();
      this.groupBoxLine2 = new System.Windows.Forms.GroupBox();
      this.groupBoxLine2Custom = new System.Windows.Forms.GroupBox();
      this.label2 = new System.Windows.Forms.Label();
      this.buttonLine2DarkSegment = new System.Windows.Forms.Button();
      this.buttonLine2Background = new System.Windows.Forms.Button();
      this.label6 = new System.Windows.Forms.Label();
      this.label7 = new System.Windows.Forms.Label();
      this.buttonLine2Foreground = new System.Windows.Forms.Button();
      this.label8 = new System.Windows.Forms.Label();
      this.comboBoxLine2 = new System.Windows.Forms.ComboBox();
      this.buttonRestoreLine2 = new System.Windows.Forms.Button();
      this.ledLine2 = new Chipmunk.Windows.Forms.LedLabel();
      this.buttonOK = new System.Windows.Forms.Button();
      this.colorDialog1 = new System.Windows.Forms.ColorDialog();
      this.buttonCancel = new System.Windows.Forms.Button();
      this.groupBoxLine1.SuspendLayout();
      this.groupBoxLine1Custom.SuspendLayout();
      this.groupBoxLine2.SuspendLayout();
      this.groupBoxLine2Custom.SuspendLayout();
      this.SuspendLayout();
      // 
      // groupBoxLine1
      // 
      this.groupBoxLine1.Controls.Add(this.groupBoxLine1Custom);
      this.groupBoxLine1.Controls.Add(this.label1);
      this.groupBoxLine1.Controls.Add(this.comboBoxLine1);
      this.groupBoxLine1.Controls.Add(this.buttonRestoreLine1);
      this.groupBoxLine1.Controls.Add(this.ledLine1);
      this.groupBoxLine1.Location = new System.Drawing.Point(12, 12);
      this.groupBoxLine1.Name = "groupBoxLine1";
      this.groupBoxLine1.Size = new System.Drawing.Size(351, 179);
      this.groupBoxLine1.TabIndex = 0;
      this.groupBoxLine1.TabStop = false;
      this.groupBoxLine1.Text = "LED Line 1";
      // 
      // groupBoxLine1Custom
      // 
      this.groupBoxLine1Custom.Controls.Add(this.label3);
      this.groupBoxLine1Custom.Controls.Add(this.buttonLine1DarkSegment);
      this.groupBoxLine1Custom.Controls.Add(this.buttonLine1Background);
      this.groupBoxLine1Custom.Controls.Add(this.label5);
      this.groupBoxLine1Custom.Controls.Add(this.label4);
      this.groupBoxLine1Custom.Controls.Add(this.buttonLine1Foreground);
      this.groupBoxLine1Custom.Location = new System.Drawing.Point(164, 19);
      this.groupBoxLine1Custom.Name = "groupBoxLine1Custom";
      this.groupBoxLine1Custom.Size = new System.Drawing.Size(163, 110);
      this.groupBoxLine1Custom.TabIndex = 17;
      this.groupBoxLine1Custom.TabStop = false;
      this.groupBoxLine1Custom.Text = "Custom";
      // 
      // label3
      // 
      this.label3.AutoSize = true;
      this.label3.Location = new System.Drawing.Point(6, 24);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(95, 13);
      this.label3.TabIndex = 11;
      this.label3.Text = "Background Color:";
      // 
      // buttonLine1DarkSegment
      // 
      this.buttonLine1DarkSegment.Image = global::Chipmunk.Properties.Resources.FontColor;
      this.buttonLine1DarkSegment.Location = new System.Drawing.Point(123, 46);
      this.buttonLine1DarkSegment.Name = "buttonLine1DarkSegment";
      this.buttonLine1DarkSegment.Size = new System.Drawing.Size(23, 23);
      this.buttonLine1DarkSegment.TabIndex = 16;
      this.buttonLine1DarkSegment.Text = "...";
      this.buttonLine1DarkSegment.UseVisualStyleBackColor = true;
      this.buttonLine1DarkSegment.Click += new System.EventHandler(this.buttonLine1DarkSegment_Click);
      // 
      // buttonLine1Background
      // 
      this.buttonLine1Background.Image = global::Chipmunk.Properties.Resources.FontColor;
      this.buttonLine1Background.ImageAlign = System.Drawing.ContentAlignment.BottomCenter;
      this.buttonLine1Background.Location = new System.Drawing.Point(123, 17);
      this.buttonLine1Background.Name = "buttonLine1Background";
      this.buttonLine1Background.Size = new System.Drawing.Size(23, 23);
      this.buttonLine1Background.TabIndex = 12;
      this.buttonLine1Background.UseVisualStyleBackColor = true;
      this.buttonLine1Background.Click += new System.EventHandler(this.buttonLine1Background_Click);
      // 
      // label5
      // 
      this.label5.AutoSize = true;
      this.label5.Location = new System.Drawing.Point(6, 51);
      this.label5.Name = "label5";
      this.label5.Size = new System.Drawing.Size(103, 13);
      this.label5.TabIndex = 15;
      this.label5.Text = "Dark segment Color:";
      // 
      // label4
      // 
      this.label4.AutoSize = true;
      this.label4.Location = new System.Drawing.Point(6, 78);
      this.label4.Name = "label4";
      this.label4.Size = new System.Drawing.Size(91, 13);
      this.label4.TabIndex = 13;
      this.label4.Text = "Foreground Color:";
      // 
      // buttonLine1Foreground
      // 
      this.buttonLine1Foreground.Image = global::Chipmunk.Properties.Resources.FontColor;
      this.buttonLine1Foreground.Location = new System.Drawing.Point(123, 73);
      this.buttonLine1Foreground.Name = "buttonLine1Foreground";
      this.buttonLine1Foreground.Size = new System.Drawing.Size(23, 23);
      this.buttonLine1Foreground.TabIndex = 14;
      this.buttonLine1Foreground.Text = "...";
      this.buttonLine1Foreground.UseVisualStyleBackColor = true;
      this.buttonLine1Foreground.Click += new System.EventHandler(this.buttonLine1Foreground_Click);
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(20, 19);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(43, 13);
      this.label1.TabIndex = 10;
      this.label1.Text = "Theme:";
      // 
      // comboBoxLine1
      // 
      this.comboBoxLine1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxLine1.FormattingEnabled = true;
      this.comboBoxLine1.Location = new System.Drawing.Point(23, 36);
      this.comboBoxLine1.Name = "comboBoxLine1";
      this.comboBoxLine1.Size = new System.Drawing.Size(97, 21);
      this.comboBoxLine1.TabIndex = 9;
      // 
      // buttonRestoreLine1
      // 
      this.buttonRestoreLine1.Location = new System.Drawing.Point(23, 66);
      this.buttonRestoreLine1.Name = "buttonRestoreLine1";
      this.buttonRestoreLine1.Size = new System.Drawing.Size(97, 23);
      this.buttonRestoreLine1.TabIndex = 8;
      this.buttonRestoreLine1.Text = "Restore Default";
      this.buttonRestoreLine1.UseVisualStyleBackColor = true;
      this.buttonRestoreLine1.Click += new System.EventHandler(this.buttonRestoreLine1_Click);
      // 
      // ledLine1
      // 
      this.ledLine1.BackColor = System.Drawing.Color.Black;
      this.ledLine1.Columns = 25;
      this.ledLine1.ForeColor = System.Drawing.Color.GreenYellow;
      this.ledLine1.Location = new System.Drawing.Point(23, 143);
      this.ledLine1.Name = "ledLine1";
      this.ledLine1.Segment.Size = 1;
      this.ledLine1.Size = new System.Drawing.Size(304, 21);
      this.ledLine1.TabIndex = 7;
      this.ledLine1.Text = "Sample Text 0123456789 ...";
      // 
      // groupBoxLine2
      // 
      this.groupBoxLine2.Controls.Add(this.groupBoxLine2Custom);
      this.groupBoxLine2.Controls.Add(this.label8);
      this.groupBoxLine2.Controls.Add(this.comboBoxLine2);
      this.groupBoxLine2.Controls.Add(this.buttonRestoreLine2);
      this.groupBoxLine2.Controls.Add(this.ledLine2);
      this.groupBoxLine2.Location = new System.Drawing.Point(12, 197);
      this.groupBoxLine2.Name = "groupBoxLine2";
      this.groupBoxLine2.Size = new System.Drawing.Size(351, 179);
      this.groupBoxLine2.TabIndex = 1;
      this.groupBoxLine2.TabStop = false;
      this.groupBoxLine2.Text = "LED Line 2";
      // 
      // groupBoxLine2Custom
      // 
      this.groupBoxLine2Custom.Controls.Add(this.label2);
      this.groupBoxLine2Custom.Controls.Add(this.buttonLine2DarkSegment);
      this.groupBoxLine2Custom.Controls.Add(this.buttonLine2Background);
      this.groupBoxLine2Custom.Controls.Add(this.label6);
      this.groupBoxLine2Custom.Controls.Add(this.label7);
      this.groupBoxLine2Custom.Controls.Add(this.buttonLine2Foreground);
      this.groupBoxLine2Custom.Location = new System.Drawing.Point(164, 19);
      this.groupBoxLine2Custom.Name = "groupBoxLine2Custom";
      this.groupBoxLine2Custom.Size = new System.Drawing.Size(163, 110);
      this.groupBoxLine2Custom.TabIndex = 17;
      this.groupBoxLine2Custom.TabStop = false;
      this.groupBoxLine2Custom.Text = "Custom";
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(6, 24);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(95, 13);
      this.label2.TabIndex = 11;
      this.label2.Text = "Background Color:";
      // 
      // buttonLine2DarkSegment
      // 
      this.buttonLine2DarkSegment.Image = global::Chipmunk.Properties.Resources.FontColor;
      this.buttonLine2DarkSegment.Location = new System.Drawing.Point(123, 46);
      this.buttonLine2DarkSegment.Name = "buttonLine2DarkSegment";
      this.buttonLine2DarkSegment.Size = new System.Drawing.Size(23, 23);
      this.buttonLine2DarkSegment.TabIndex = 16;
      this.buttonLine2DarkSegment.Text = "...";
      this.buttonLine2DarkSegment.UseVisualStyleBackColor = true;
      this.buttonLine2DarkSegment.Click += new System.EventHandler(this.buttonLine2DarkSegment_Click);
      // 
      // buttonLine2Background
      // 
      this.buttonLine2Background.Image = global::Chipmunk.Properties.Resources.FontColor;
      this.buttonLine2Background.Location = new System.Drawing.Point(123, 17);
      this.buttonLine2Background.Name = "buttonLine2Background";
      this.buttonLine2Background.Size = new System.Drawing.Size(23, 23);
      this.buttonLine2Background.TabIndex = 12;
      this.buttonLine2Background.Text = "...";
      this.buttonLine2Background.UseVisualStyleBackColor = true;
      this.buttonLine2Background.Click += new System.EventHandler(this.buttonLine2Background_Click);
      // 
      // label6
      // 
      this.label6.AutoSize = true;
      this.label6.Location = new System.Drawing.Point(6, 51);
      this.label6.Name = "label6";
      this.label6.Size = new System.Drawing.Size(103, 13);
      this.label6.TabIndex = 15;
      this.label6.Text = "Dark segment Color:";
      // 
      // label7
      // 
      this.label7.AutoSize = true;
      this.label7.Location = new System.Drawing.Point(6, 78);
      this.label7.Name = "label7";
      this.label7.Size = new System.Drawing.Size(91, 13);
      this.label7.TabIndex = 13;
      this.label7.Text = "Foreground Color:";
      // 
      // buttonLine2Foreground
      // 
      this.buttonLine2Foreground.Image = global::Chipmunk.Properties.Resources.FontColor;
      this.buttonLine2Foreground.Location = new System.Drawing.Point(123, 73);
      this.buttonLine2Foreground.Name = "buttonLine2Foreground";
      this.buttonLine2Foreground.Size = new System.Drawing.Size(23, 23);
      this.buttonLine2Foreground.TabIndex = 14;
      this.buttonLine2Foreground.Text = "...";
      this.buttonLine2Foreground.UseVisualStyleBackColor = true;
      this.buttonLine2Foreground.Click += new System.EventHandler(this.buttonLine2Foreground_Click);
      // 
      // label8
      // 
      this.label8.AutoSize = true;
      this.label8.Location = new System.Drawing.Point(20, 19);
      this.label8.Name = "label8";
      this.label8.Size = new System.Drawing.Size(43, 13);
      this.label8.TabIndex = 10;
      this.label8.Text = "Theme:";
      // 
      // comboBoxLine2
      // 
      this.comboBoxLine2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxLine2.FormattingEnabled = true;
      this.comboBoxLine2.Location = new System.Drawing.Point(23, 36);
      this.comboBoxLine2.Name = "comboBoxLine2";
      this.comboBoxLine2.Size = new System.Drawing.Size(97, 21);
      this.comboBoxLine2.TabIndex = 9;
      // 
      // buttonRestoreLine2
      // 
      this.buttonRestoreLine2.Location = new System.Drawing.Point(23, 66);
      this.buttonRestoreLine2.Name = "buttonRestoreLine2";
      this.buttonRestoreLine2.Size = new System.Drawing.Size(97, 23);
      this.buttonRestoreLine2.TabIndex = 8;
      this.buttonRestoreLine2.Text = "Restore Default";
      this.buttonRestoreLine2.UseVisualStyleBackColor = true;
      this.buttonRestoreLine2.Click += new System.EventHandler(this.buttonRestoreLine2_Click);
      // 
      // ledLine2
      // 
      this.ledLine2.BackColor = System.Drawing.Color.Black;
      this.ledLine2.Columns = 25;
      this.ledLine2.ForeColor = System.Drawing.Color.GreenYellow;
      this.ledLine2.Location = new System.Drawing.Point(23, 143);
      this.ledLine2.Name = "ledLine2";
      this.ledLine2.Segment.Size = 1;
      this.ledLine2.Size = new System.Drawing.Size(304, 21);
      this.ledLine2.TabIndex = 7;
      this.ledLine2.Text = "Sample Text 0123456789 ...";
      // 
      // buttonOK
      // 
      this.buttonOK.Location = new System.Drawing.Point(111, 387);
      this.buttonOK.Name = "buttonOK";
      this.buttonOK.Size = new System.Drawing.Size(75, 23);
      this.buttonOK.TabIndex = 2;
      this.buttonOK.Text = "OK";
      this.buttonOK.UseVisualStyleBackColor = true;
      this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
      // 
      // buttonCancel
      // 
      this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.buttonCancel.Location = new System.Drawing.Point(192, 387);
      this.buttonCancel.Name = "buttonCancel";
      this.buttonCancel.Size = new System.Drawing.Size(75, 23);
      this.buttonCancel.TabIndex = 3;
      this.buttonCancel.Text = "Cancel";
      this.buttonCancel.UseVisualStyleBackColor = true;
      // 
      // ConfigureLED
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(379, 422);
      this.Controls.Add(this.buttonCancel);
      this.Controls.Add(this.buttonOK);
      this.Controls.Add(this.groupBoxLine2);
      this.Controls.Add(this.groupBoxLine1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ConfigureLED";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Configure LED Display";
      this.Load += new System.EventHandler(this.ConfigureLCD_Load);
      this.groupBoxLine1.ResumeLayout(false);
      this.groupBoxLine1.PerformLayout();
      this.groupBoxLine1Custom.ResumeLayout(false);
      this.groupBoxLine1Custom.PerformLayout();
      this.groupBoxLine2.ResumeLayout(false);
      this.groupBoxLine2.PerformLayout();
      this.groupBoxLine2Custom.ResumeLayout(false);
      this.groupBoxLine2Custom.PerformLayout();
      this.ResumeLayout(false);

    }

    #endregion

    private System.Windows.Forms.GroupBox groupBoxLine1;
    private Chipmunk.Windows.Forms.LedLabel ledLine1;
    private System.Windows.Forms.Button buttonRestoreLine1;
    private System.Windows.Forms.ComboBox comboBoxLine1;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Button buttonLine1DarkSegment;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.Button buttonLine1Foreground;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.Button buttonLine1Background;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.GroupBox groupBoxLine1Custom;
    private System.Windows.Forms.GroupBox groupBoxLine2;
    private System.Windows.Forms.GroupBox groupBoxLine2Custom;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Button buttonLine2DarkSegment;
    private System.Windows.Forms.Button buttonLine2Background;
    private System.Windows.Forms.Label label6;
    private System.Windows.Forms.Label label7;
    private System.Windows.Forms.Button buttonLine2Foreground;
    private System.Windows.Forms.Label label8;
    private System.Windows.Forms.ComboBox comboBoxLine2;
    private System.Windows.Forms.Button buttonRestoreLine2;
    private Chipmunk.Windows.Forms.LedLabel ledLine2;
    private System.Windows.Forms.Button buttonOK;
    private System.Windows.Forms.ColorDialog colorDialog1;
    private System.Windows.Forms.Button buttonCancel;
  }
}
