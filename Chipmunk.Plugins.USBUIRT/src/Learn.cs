/*
 * Runs an asynchronous IR learn through a Controller and shows its progress. On load the dialog
 * starts learning in the selected format. Controller progress events update the bars and the
 * frequency label, and the completion event closes the dialog with a result. Controller events are
 * funnelled through SetControlValues and SetDialogResult, which marshal onto the UI thread with
 * Invoke when needed. Picking another format cancels the running learn, pauses, then restarts.
 * After the dialog closes, the caller reads IRCode and Frequency on OK, or Exception on Abort.
 */
namespace Chipmunk.Plugins.USBUIRT
{
	using System;
	using System.IO;
	using System.Threading;
	using System.Windows.Forms;
	using Chipmunk.Plugins.Interfaces;
	using Chipmunk.Common;

	public class Learn : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblSignalQuality;
		private System.Windows.Forms.Label lblLearnProgress;
		private System.Windows.Forms.Button btnAccept;
		private System.Windows.Forms.RadioButton rbPronto;
		private System.Windows.Forms.ProgressBar pbSignal;
		private System.Windows.Forms.ProgressBar pbProgress;
		private System.Windows.Forms.Label lblFrequency;
		private System.Windows.Forms.RadioButton rbUIRTRaw;
		private System.Windows.Forms.RadioButton rbUIRTStruct;
		private System.Windows.Forms.Button btnAbort;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;

		/// <summary>
		/// May be null; every handler checks it, so without a controller the dialog shows but never
		/// learns.
		/// </summary>
		private Controller mc;
		private string irCode = string.Empty;
		private CodeFormat transmitFormat = CodeFormat.Pronto;
		/// <summary>
		/// Not assigned until a format button is clicked, so the first learn uses the enum's
		/// default value.
		/// </summary>
		private LearnCodeModifier learnCodeModifier;
		private int frequency;
		private System.Windows.Forms.Label labelFrequency;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.HelpProvider helpProvider1;
		private System.Windows.Forms.LinkLabel linkLabel1;
		private Exception exception;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Learn(Controller mc)
		{
			this.mc = mc;
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			Icon = Resources.GetIcon("App.ico");
			Text = Program.name + " - Learn IR Code";

			helpProvider1.HelpNamespace = Path.Combine(Application.StartupPath, @"Help\chipmunk.chm");

			if (mc != null)
			{
				// These subscriptions are removed again in Learn_Closing; otherwise the controller
				// would keep calling into a closed form.
				mc.Learning += new Controller.LearningEventHandler (this.mc_Learning);
				mc.LearnCompleted += new Controller.LearnCompletedEventHandler (this.mc_LearnCompleted);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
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
			this.lblSignalQuality = new System.Windows.Forms.Label();
			this.pbSignal = new System.Windows.Forms.ProgressBar();
			this.lblLearnProgress = new System.Windows.Forms.Label();
			this.pbProgress = new System.Windows.Forms.ProgressBar();
			this.btnAccept = new System.Windows.Forms.Button();
			this.btnAbort = new System.Windows.Forms.Button();
			this.rbPronto = new System.Windows.Forms.RadioButton();
			this.rbUIRTRaw = new System.Windows.Forms.RadioButton();
			this.rbUIRTStruct = new System.Windows.Forms.RadioButton();
			this.lblFrequency = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.labelFrequency = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.helpProvider1 = new System.Windows.Forms.HelpProvider();
			this.linkLabel1 = new System.Windows.Forms.LinkLabel();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblSignalQuality
			// 
			this.lblSignalQuality.Location = new System.Drawing.Point(16, 16);
			this.lblSignalQuality.Name = "lblSignalQuality";
			this.lblSignalQuality.Size = new System.Drawing.Size(80, 16);
			this.lblSignalQuality.TabIndex = 1;
			this.lblSignalQuality.Text = "Signal Quality:";
			// 
			// pbSignal
			// 
			this.pbSignal.Location = new System.Drawing.Point(16, 32);
			this.pbSignal.Name = "pbSignal";
			this.pbSignal.Size = new System.Drawing.Size(304, 23);
			this.pbSignal.TabIndex = 2;
			// 
			// lblLearnProgress
			// 
			this.lblLearnProgress.Location = new System.Drawing.Point(16, 64);
			this.lblLearnProgress.Name = "lblLearnProgress";
			this.lblLearnProgress.Size = new System.Drawing.Size(100, 16);
			this.lblLearnProgress.TabIndex = 3;
			this.lblLearnProgress.Text = "Learn Progress:";
			// 
			// pbProgress
			// 
			this.pbProgress.Location = new System.Drawing.Point(16, 80);
			this.pbProgress.Name = "pbProgress";
			this.pbProgress.Size = new System.Drawing.Size(304, 23);
			this.pbProgress.TabIndex = 4;
			// 
			// btnAccept
			// 
			this.btnAccept.Location = new System.Drawing.Point(88, 304);
			this.btnAccept.Name = "btnAccept";
			this.btnAccept.Size = new System.Drawing.Size(80, 23);
			this.btnAccept.TabIndex = 5;
			this.btnAccept.Text = "Accept Burst";
			this.btnAccept.Click += new System.EventHandler(this.btnAccept_Click);
			// 
			// btnAbort
			// 
			this.btnAbort.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnAbort.Location = new System.Drawing.Point(176, 304);
			this.btnAbort.Name = "btnAbort";
			this.btnAbort.TabIndex = 6;
			this.btnAbort.Text = "Abort";
			this.btnAbort.Click += new System.EventHandler(this.btnAbort_Click);
			// 
			// rbPronto
			// 
			this.rbPronto.Checked = true;
			this.rbPronto.Location = new System.Drawing.Point(16, 16);
			this.rbPronto.Name = "rbPronto";
			this.rbPronto.TabIndex = 8;
			this.rbPronto.TabStop = true;
            this.rbPronto.Text = "Pronto Format";
			this.rbPronto.Click += new System.EventHandler(this.rbPronto_Click);
			// 
			// rbUIRTRaw
			// 
			this.rbUIRTRaw.Location = new System.Drawing.Point(128, 16);
			this.rbUIRTRaw.Name = "rbUIRTRaw";
			this.rbUIRTRaw.Size = new System.Drawing.Size(88, 24);
			this.rbUIRTRaw.TabIndex = 9;
			this.rbUIRTRaw.Text = "UIRT-Raw";
			this.rbUIRTRaw.Click += new System.EventHandler(this.rbUIRTRaw_Click);
			// 
			// rbUIRTStruct
			// 
			this.rbUIRTStruct.Location = new System.Drawing.Point(224, 16);
			this.rbUIRTStruct.Name = "rbUIRTStruct";
			this.rbUIRTStruct.Size = new System.Drawing.Size(96, 24);
			this.rbUIRTStruct.TabIndex = 10;
			this.rbUIRTStruct.Text = "UIRT-Struct";
			this.rbUIRTStruct.Click += new System.EventHandler(this.rbUIRTStruct_Click);
			// 
			// lblFrequency
			// 
			this.lblFrequency.Location = new System.Drawing.Point(16, 112);
			this.lblFrequency.Name = "lblFrequency";
			this.lblFrequency.Size = new System.Drawing.Size(64, 16);
			this.lblFrequency.TabIndex = 11;
			this.lblFrequency.Text = "Frequency";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.rbPronto);
			this.groupBox1.Controls.Add(this.rbUIRTStruct);
			this.groupBox1.Controls.Add(this.rbUIRTRaw);
			this.groupBox1.Location = new System.Drawing.Point(8, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(336, 48);
			this.groupBox1.TabIndex = 13;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Code Format";
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.pbProgress);
			this.groupBox2.Controls.Add(this.lblLearnProgress);
			this.groupBox2.Controls.Add(this.pbSignal);
			this.groupBox2.Controls.Add(this.lblSignalQuality);
			this.groupBox2.Controls.Add(this.lblFrequency);
			this.groupBox2.Controls.Add(this.labelFrequency);
			this.groupBox2.Location = new System.Drawing.Point(8, 64);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(336, 168);
			this.groupBox2.TabIndex = 14;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Feedback";
			// 
			// labelFrequency
			// 
			this.labelFrequency.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelFrequency.ForeColor = System.Drawing.Color.Green;
			this.labelFrequency.Location = new System.Drawing.Point(16, 128);
			this.labelFrequency.Name = "labelFrequency";
			this.labelFrequency.Size = new System.Drawing.Size(176, 23);
			this.labelFrequency.TabIndex = 15;
			this.labelFrequency.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 248);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(336, 48);
			this.label1.TabIndex = 15;
			this.label1.Text = "Aim remote directly at USBUIRT approximately 12cm from USBUIRT face. Press and ho" +
				"ld the desired button on your remote until Learning is complete.";
			// 
			// helpProvider1
			// 
			this.helpProvider1.HelpNamespace = @"Help\chipmunk.chm";
			// 
			// linkLabel1
			// 
			this.linkLabel1.Location = new System.Drawing.Point(280, 304);
			this.linkLabel1.Name = "linkLabel1";
			this.linkLabel1.Size = new System.Drawing.Size(56, 23);
			this.linkLabel1.TabIndex = 16;
			this.linkLabel1.TabStop = true;
			this.linkLabel1.Text = "F1 Help";
			this.linkLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
			// 
			// Learn
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(354, 343);
			this.Controls.Add(this.linkLabel1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.btnAbort);
			this.Controls.Add(this.btnAccept);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.helpProvider1.SetHelpKeyword(this, "USBUIRTPlugin.htm");
			this.helpProvider1.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.Topic);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Learn";
			this.helpProvider1.SetShowHelp(this, true);
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Learn IR Code";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.Learn_Closing);
			this.Load += new System.EventHandler(this.Learn_Load);
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Public Properties
		public string IRCode
		{
			get
			{
				return irCode;
			}
		}

		public CodeFormat CodeFormat
		{
			get
			{
				return transmitFormat;
			}
		}

		public LearnCodeModifier LearnCodeModifier
		{
			get
			{
				return learnCodeModifier;
			}
		}

		public int Frequency
		{
			get
			{
				return frequency;
			}
		}

		public Exception Exception
		{
			get
			{
				return exception;
			}
		}
		#endregion

		#region Event Handlers
		private void Learn_Load(object sender, System.EventArgs e)
		{
			// Stays disabled until SetControlValues sees a progress event with Progress above
			// zero.
			btnAccept.Enabled = false;
			BeginLearn(transmitFormat, learnCodeModifier);
		}

		private void btnAccept_Click(object sender, System.EventArgs e)
		{
			if (mc != null)
			{
				try
				{
					// Ends the learn with the burst captured so far; the code itself arrives later
					// through mc_LearnCompleted.
					mc.LearnAsyncAcceptBurst ();
				}
				catch (Exception ex)
				{
					Program.SendLogEntry(ex, "USBUIRT Plugin", LogEntryType.ErrorMessage );
				}
			}
		}

		private void btnAbort_Click(object sender, System.EventArgs e)
		{
			if (mc != null)
			{
				try
				{
					mc.LearnAsyncCancel ();
				}
				catch (Exception ex)
				{
					Program.SendLogEntry(ex, "USBUIRT Plugin", LogEntryType.ErrorMessage );
				}
			}
		}

		private void rbPronto_Click(object sender, System.EventArgs e)
		{
			if (mc != null)
			{
				try
				{
					mc.LearnAsyncCancel ();
				}
				catch (Exception ex)
				{
					Program.SendLogEntry(ex, "USBUIRT Plugin", LogEntryType.ErrorMessage );
				}

				// Blocks the UI thread for 500 ms between cancelling and starting the new learn.
				Thread.Sleep (500);

				transmitFormat = CodeFormat.Pronto;
				learnCodeModifier = LearnCodeModifier.None;
				BeginLearn(transmitFormat, learnCodeModifier);
			}
		}

		private void rbUIRTRaw_Click(object sender, System.EventArgs e)
		{
			if (mc != null)
			{
				try
				{
					mc.LearnAsyncCancel ();
				}
				catch (Exception ex)
				{
					Program.SendLogEntry(ex, "USBUIRT Plugin", LogEntryType.ErrorMessage );
				}

				Thread.Sleep (500);

				transmitFormat = CodeFormat.Uuirt;
				learnCodeModifier = LearnCodeModifier.None;
				BeginLearn(transmitFormat, learnCodeModifier);
			}
		}

		private void rbUIRTStruct_Click(object sender, System.EventArgs e)
		{
			if (mc != null)
			{
				try
				{
					mc.LearnAsyncCancel ();
				}
				catch (Exception ex)
				{
					Program.SendLogEntry(ex, "USBUIRT Plugin", LogEntryType.ErrorMessage );
				}

				Thread.Sleep (500);

				transmitFormat = CodeFormat.Uuirt;
				// Uses the same format as UIRT-Raw; only the ForceStruct modifier tells the two
				// choices apart.
				learnCodeModifier = LearnCodeModifier.ForceStruct;
				BeginLearn(transmitFormat, learnCodeModifier);
			}
		}

		private void Learn_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (mc != null)
			{
				try
				{
					mc.LearnAsyncCancel ();
				}
				catch (Exception ex)
				{
					Program.SendLogEntry(ex, "USBUIRT Plugin", LogEntryType.ErrorMessage );
				}

				// A new delegate instance still removes the earlier one, because delegates compare
				// equal by target and method.
				mc.Learning -= new Controller.LearningEventHandler (this.mc_Learning);
				mc.LearnCompleted -= new Controller.LearnCompletedEventHandler (this.mc_LearnCompleted);
			}
		}

		private void linkLabel1_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			Help.ShowHelp (this, helpProvider1.HelpNamespace, "USBUIRTPlugin.htm" );
		}
		#endregion

		#region Controller Event Handlers
		private void mc_Learning( object sender, LearningEventArgs e )
		{
			SetControlValues (e);
		}

		private void mc_LearnCompleted( object sender, LearnCompletedEventArgs e )
		{
			if (e != null)
			{
				// A cancelled learn, as after a format switch, sets no result, so the dialog stays
				// open; Abort closes it through its DialogResult.Cancel.
				if (e.Cancelled)
					return;

				if (e.Error != null)
				{
					// Kept for the caller, who sees DialogResult.Abort and can read it through the
					// Exception property.
					exception = e.Error;
					SetDialogResult (DialogResult.Abort);
					return;
				}

				irCode = e.Code;
				SetDialogResult (DialogResult.OK);
			}
		}

		#endregion

		#region Event Helpers
		// real work
		private void BeginLearn (CodeFormat cf, LearnCodeModifier lcm)
		{
			if (mc != null)
			{
				try
				{
					mc.LearnAsync (cf, lcm, null);
				}
				catch ( Exception e )
				{
					Program.SendLogEntry( e, "IR Learn Failure", LogEntryType.ErrorMessage );
				}
			}
		}

		
		// thread safe functions
		private void SetControlValues (LearningEventArgs e )
		{
			try
			{
				// Controller events can still arrive while or after the form closes, so updates
				// are skipped then.
				if (!(IsDisposed || Disposing))
				{
					if (InvokeRequired)
					{
						LearningEventHandler h = new LearningEventHandler(SetControlValues);
						// Re-enters this method on the UI thread; Invoke blocks the calling thread
						// until the update finishes.
						Invoke( h, new object[]{ e });
					}
					else
					{
						// ProgressBar.Value throws outside Minimum..Maximum (0..100 by default);
						// the empty catch then skips the rest of this update.
						pbProgress.Value = e.Progress;
						pbSignal.Value = e.SignalQuality;
						frequency = e.CarrierFrequency;
						// The comma just before the decimal point divides by 1000 and the letters
						// are copied literally: 38000 gives "38 KHz", 36700 gives "36.7 KHz".
						labelFrequency.Text = String.Format("{0:00,.## KHz}", frequency);

						btnAccept.Enabled = e.Progress > 0 ? true : false;
					}
				}
			}
			catch
			{
				// kill all errors (form maybe closed)
			}	
		}

		private void SetDialogResult ( DialogResult result )
		{
			try
			{
				if (InvokeRequired)
				{
					SetDialogResultHandler h = new SetDialogResultHandler(SetDialogResult);
					Invoke( h, new object[]{ result });
				}
				else
				{
					// Setting DialogResult on a modal form closes it, which runs Learn_Closing.
					DialogResult = result;
				}
			}
			catch
			{
				// kill all errors on shutdown
			}	
		}
		#endregion
	}
}
