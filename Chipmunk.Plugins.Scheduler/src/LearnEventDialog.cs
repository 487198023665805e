using System;
using System.Drawing;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;

namespace Chipmunk.Plugins.Scheduler
{
	/// <summary>
	/// Dialog to choose the schedule which will be used for learning.
	/// </summary>
	partial class LearnEventDialog : System.Windows.Forms.Form
	{
		#region Member variables
		private System.Windows.Forms.ListView SchedulesView;
		private System.Windows.Forms.ColumnHeader colName;
		private System.Windows.Forms.ColumnHeader colType;
		private System.Windows.Forms.Button buttonClose;
		private System.Windows.Forms.ColumnHeader colNextTime;
		private System.Windows.Forms.Button buttonLearn;

		/// <summary>
		/// Name of the Schedule selected by the user.
		/// </summary>
		private string scheduleName = String.Empty;
		private System.Windows.Forms.HelpProvider helpProvider1;
		private System.Windows.Forms.LinkLabel linkLabel1;
		private ListViewColumnSorter lvwColumnSorter;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		#endregion

		#region Construction
		internal LearnEventDialog()
		{
			// Required for Windows Form Designer support
			this.InitializeComponent();
			this.Icon = Resources.GetIcon("App.ico");
			this.SetHelpProvider();

			// Create an instance of a ListView column sorter and assign it 
			// to the ListView control.
			lvwColumnSorter = new ListViewColumnSorter();
			this.SchedulesView.ListViewItemSorter = lvwColumnSorter;
			string[] splits = Program.version.ToString().Split('.');
			this.Text = String.Format("{0} {1}.{2} - Learn Schedule", Program.name, splits[0], splits[1]);

			// Hook into scheduler's event so that Schedules are updated as the active schedules region
			// change.
			Scheduler.OnSchedulerEvent += new SchedulerEventDelegate(this.OnSchedulerEvent);

			// Initially add all the schedules to the SchedulesView
			this.SchedulesView.Items.Clear();

			// Reuses the CREATED handler so the initial rows are built and sorted the same way as
			// rows added later.
			for (int i = 0; i < Scheduler.Schedules.Count; i++)
				this.OnSchedulerEvent(SchedulerEventType.CREATED, Scheduler.Schedules[i].Name);
		}
		#endregion

		#region Dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SchedulesView = new System.Windows.Forms.ListView();
			this.colName = new System.Windows.Forms.ColumnHeader();
			this.colType = new System.Windows.Forms.ColumnHeader();
			this.colNextTime = new System.Windows.Forms.ColumnHeader();
			this.buttonClose = new System.Windows.Forms.Button();
			this.buttonLearn = new System.Windows.Forms.Button();
			this.helpProvider1 = new System.Windows.Forms.HelpProvider();
			this.linkLabel1 = new System.Windows.Forms.LinkLabel();
			this.SuspendLayout();
			// 
			// SchedulesView
			// 
			this.SchedulesView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							 this.colName,
																							 this.colType,
																							 this.colNextTime});
			this.SchedulesView.FullRowSelect = true;
			this.SchedulesView.GridLines = true;
			this.SchedulesView.HideSelection = false;
			this.SchedulesView.Location = new System.Drawing.Point(8, 8);
			this.SchedulesView.MultiSelect = false;
			this.SchedulesView.Name = "SchedulesView";
			this.SchedulesView.Size = new System.Drawing.Size(392, 312);
			this.SchedulesView.TabIndex = 0;
			this.SchedulesView.View = System.Windows.Forms.View.Details;
			this.SchedulesView.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.SchedulesView_ColumnClick);
			this.SchedulesView.SelectedIndexChanged += new System.EventHandler(this.SchedulesView_SelectedIndexChanged);
			// 
			// colName
			// 
			this.colName.Text = "Name";
			this.colName.Width = 146;
			// 
			// colType
			// 
			this.colType.Text = "Type";
			this.colType.Width = 73;
			// 
			// colNextTime
			// 
			this.colNextTime.Text = "Next Run Time";
			this.colNextTime.Width = 141;
			// 
			// buttonClose
			// 
			this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonClose.Location = new System.Drawing.Point(212, 336);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.TabIndex = 21;
			this.buttonClose.Text = "Cancel";
			// 
			// buttonLearn
			// 
			this.buttonLearn.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonLearn.Enabled = false;
			this.buttonLearn.Location = new System.Drawing.Point(124, 336);
			this.buttonLearn.Name = "buttonLearn";
			this.buttonLearn.TabIndex = 22;
			this.buttonLearn.Text = "Learn";
			// 
			// linkLabel1
			// 
			this.linkLabel1.Location = new System.Drawing.Point(344, 344);
			this.linkLabel1.Name = "linkLabel1";
			this.linkLabel1.Size = new System.Drawing.Size(56, 16);
			this.linkLabel1.TabIndex = 23;
			this.linkLabel1.TabStop = true;
			this.linkLabel1.Text = "F1 Help";
			this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
			// 
			// LearnEventDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(410, 375);
			this.Controls.Add(this.linkLabel1);
			this.Controls.Add(this.buttonLearn);
			this.Controls.Add(this.SchedulesView);
			this.Controls.Add(this.buttonClose);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.helpProvider1.SetHelpKeyword(this, "timescheduler.htm#Learn");
			this.helpProvider1.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.Topic);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LearnEventDialog";
			this.helpProvider1.SetShowHelp(this, true);
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.LearnEventDialog_Closing);
			this.Load += new System.EventHandler(this.LearnEventDialog_Load);
			this.ResumeLayout(false);
		}
		#endregion

		#region Implementation
		/// <summary>
		/// Called by the scheduler upon schedule events to update the schedules.
		/// </summary>
		/// <param name="type">Type of the event.</param>
		/// <param name="scheduleName">Name of the Schedule on which event was called.</param>
		internal void OnSchedulerEvent(SchedulerEventType type, String scheduleName)
		{
			// If not called from  a UI thread.
			if (this.InvokeRequired)
			{
				// Marshals the call onto the UI thread and waits for it to finish. The return
				// stops the body from also running on the calling thread.
				this.Invoke(new SchedulerEventDelegate(this.OnSchedulerEvent), new object[] { type, scheduleName });
				return;
			}

			switch (type)
			{
				case SchedulerEventType.CREATED:
					// Schedules are looked up by name, and the row text holds that name.
					Schedule schedule = Scheduler.Schedules[scheduleName];
					ListViewItem item = new ListViewItem(scheduleName);
					// Without this, the list draws every sub-item in the row's style and the
					// per-type colour is ignored.
					item.UseItemStyleForSubItems = false;
					// The type text is drawn in its type colour on a white background.
					item.SubItems.Add(schedule.Type.ToString(), GetScheduleTypeColor(schedule), System.Drawing.Color.White, this.Font);
					item.SubItems.Add(schedule.NextInvokeTime.ToString());
					SchedulesView.Items.Add(item);
					break;
				case SchedulerEventType.DELETED:
					for (int i = 0; i < SchedulesView.Items.Count; i++)
					{
						if (SchedulesView.Items[i].Text == scheduleName)
							SchedulesView.Items.RemoveAt(i);
					}
					break;
				case SchedulerEventType.INVOKED:
					for (int i = 0; i < SchedulesView.Items.Count; i++)
					{
						if (SchedulesView.Items[i].Text == scheduleName)
						{
							Schedule scd = Scheduler.Schedules[scheduleName];
							// Sub-item 2 is the Next Run Time column.
							SchedulesView.Items[i].SubItems[2].Text = scd.NextInvokeTime.ToString();
						}
					}
					break;
				default:
					break;
			}

			// Every scheduler event resets the sort to next run time ascending, replacing any
			// column the user chose.
			this.lvwColumnSorter.SortColumn = 2;
			this.lvwColumnSorter.Order = SortOrder.Ascending;
			SchedulesView.Sort();
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets/sets the Name of the Schedule which will be used for learning.
		/// </summary>
		internal string ScheduleName
		{
			get { return this.scheduleName; }
			set { this.scheduleName = value; }
		}
		#endregion

		/// <summary>
		/// The Schedule chosen from the ListView is used for learning.
		/// </summary>
		private void SchedulesView_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (SchedulesView.SelectedItems.Count == 0)
			{
				buttonLearn.Enabled = false;
				return;
			}
			// Sub-item 0 is the row text, i.e. the schedule name. If no schedule matches, the
			// Learn button keeps its current state.
			Schedule schedule = Scheduler.Schedules[SchedulesView.SelectedItems[0].SubItems[0].Text];
			if (schedule == null)
				return;

			// Set before Learn is enabled, so closing with OK always leaves a name here.
			ScheduleName = schedule.Name;
			buttonLearn.Enabled = true;
		}

		/// <summary>
		/// Highlight the schedule set through ScheduleName.
		/// </summary>
		private void LearnEventDialog_Load(object sender, System.EventArgs e)
		{
			// Highlight and show the selected item for the first time.
			if (ScheduleName != String.Empty)
			{
				// Preselects the row for a name set before the dialog is shown. The selection
				// event then enables Learn.
				for (int i = 0; i < SchedulesView.Items.Count; i++)
				{
					if (SchedulesView.Items[i].Text == ScheduleName)
					{
						SchedulesView.Items[i].Selected = true;
					}
				}
			}
		}

		/// <summary>
		/// Unhook from the scheduler event.
		/// </summary>
		private void LearnEventDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// A new delegate with the same target and method removes the original subscription.
			// Without this, the static event keeps calling into the closed form.
			Scheduler.OnSchedulerEvent -= new SchedulerEventDelegate(this.OnSchedulerEvent);
		}

		#region Utility functions
		/// <summary>
		/// Gets the corresponding color for the schedule type.
		/// </summary>
		/// <param name="schedule">schedule</param>
		/// <returns>Correspnding color.</returns>
		private Color GetScheduleTypeColor(Schedule schedule)
		{
			// Any type not listed falls back to black.
			switch (schedule.Type)
			{
				case ScheduleType.DAILY:
					return System.Drawing.Color.Magenta;
				case ScheduleType.INTERVAL:
					return System.Drawing.Color.Red;
				case ScheduleType.MONTHLY:
					return System.Drawing.Color.Green;
				case ScheduleType.ONETIME:
					return System.Drawing.Color.Blue;
				case ScheduleType.WEEKLY:
					return System.Drawing.Color.DarkOrange;
				default:
					return System.Drawing.Color.Black;
			}
		}

		/// <summary>
		/// A method to sort the schedules based on the column clicked.
		/// </summary>
		private void SchedulesView_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			// Set the sort column to the new column.
			// Determine if the clicked column is already the column that is 
			// being sorted.
			if (e.Column == lvwColumnSorter.SortColumn)
			{
				// Reverse the current sort direction for this column.
				if (lvwColumnSorter.Order == SortOrder.Ascending)
				{
					lvwColumnSorter.Order = SortOrder.Descending;
				}
				else
				{
					lvwColumnSorter.Order = SortOrder.Ascending;
				}
			}
			else
			{

				// A newly clicked column always starts ascending. Clicking the same column again
				// toggles the order.
				this.lvwColumnSorter.SortColumn = e.Column;
				this.lvwColumnSorter.Order = SortOrder.Ascending;
			}

			// Perform the sort with these new sort options.
			this.SchedulesView.Sort();
		}

		/// <summary>
		/// Sets the help provider to be used for this UI.
		/// </summary>
		private void SetHelpProvider()
		{
			// The help file is resolved from the executable's folder, not from the working
			// directory.
			this.helpProvider1.HelpNamespace = Path.Combine(Application.StartupPath, "Help\\chipmunk.chm");
		}
		#endregion

		private void linkLabel1_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			Help.ShowHelp(this, this.helpProvider1.HelpNamespace, "timescheduler.htm#Learn");
		}
	}
}
