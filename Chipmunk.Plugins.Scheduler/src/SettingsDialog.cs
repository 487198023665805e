/*
 * Lets the user create, edit and delete the Scheduler's live schedules in a modal form. The
 * constructor subscribes to the static Scheduler.OnSchedulerEvent and the Closing handler
 * unsubscribes, so the list is rebuilt whenever a schedule is added, removed or run, including
 * runs raised on the timer's thread. CreateSchedule checks the fields and builds the concrete
 * schedule type, wiring its OnTrigger to the plugin's ScheduleCallback. Add, Update and Delete
 * then go through Scheduler.AddSchedule and Scheduler.RemoveSchedule rather than the collection
 * itself, so every change raises the event that refreshes the list.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Chipmunk.Plugins.Scheduler
{
	/// <summary>
	/// Creates, edits and deletes the Scheduler's schedules.
	/// </summary>
	internal class SettingsDialog : System.Windows.Forms.Form
	{
		#region Member variables
		private ListView schedulesView = new ListView();
		private TextBox textBoxName = new TextBox();
		private ComboBox comboBoxType = new ComboBox();
		private DateTimePicker pickerStart = new DateTimePicker();
		private NumericUpDown numericInterval = new NumericUpDown();
		private DateTimePicker pickerFrom = new DateTimePicker();
		private DateTimePicker pickerTo = new DateTimePicker();
		private CheckBox[] checkBoxDays = new CheckBox[7];
		private CheckBox checkBoxActive = new CheckBox();
		private Button buttonAdd = new Button();
		private Button buttonUpdate = new Button();
		private Button buttonDelete = new Button();
		private Button buttonClose = new Button();
		#endregion

		#region Construction
		internal SettingsDialog()
		{
			this.InitializeComponent();
			this.Icon = Resources.GetIcon("App.ico");
			string[] splits = Program.version.ToString().Split('.');
			this.Text = String.Format("{0} {1}.{2} - Schedules", Program.name, splits[0], splits[1]);
			// The event is static, so this handler stays attached until SettingsDialog_Closing
			// removes it; both must stay paired.
			Scheduler.OnSchedulerEvent += new SchedulerEventDelegate(this.OnSchedulerEvent);
			this.FillList();
		}

		private void InitializeComponent()
		{
			this.schedulesView.Columns.Add("Name", 140);
			this.schedulesView.Columns.Add("Type", 80);
			this.schedulesView.Columns.Add("Next Run Time", 150);
			this.schedulesView.FullRowSelect = true;
			this.schedulesView.GridLines = true;
			this.schedulesView.HideSelection = false;
			this.schedulesView.MultiSelect = false;
			this.schedulesView.View = View.Details;
			this.schedulesView.Location = new Point(8, 8);
			this.schedulesView.Size = new Size(392, 200);
			this.schedulesView.SelectedIndexChanged += new EventHandler(this.SchedulesView_SelectedIndexChanged);

			this.AddLabel("Name", 216);
			this.textBoxName.Location = new Point(104, 216);
			this.textBoxName.Size = new Size(200, 20);
			this.AddLabel("Type", 244);
			this.comboBoxType.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxType.Items.AddRange(new object[] { ScheduleType.ONETIME, ScheduleType.INTERVAL, ScheduleType.DAILY, ScheduleType.WEEKLY, ScheduleType.MONTHLY });
			this.comboBoxType.Location = new Point(104, 244);
			this.comboBoxType.SelectedIndexChanged += new EventHandler(this.ComboBoxType_SelectedIndexChanged);
			this.AddLabel("Start", 272);
			this.pickerStart.Format = DateTimePickerFormat.Custom;
			this.pickerStart.CustomFormat = "yyyy-MM-dd HH:mm:ss";
			this.pickerStart.Location = new Point(104, 272);
			this.pickerStart.Size = new Size(160, 20);
			this.AddLabel("Interval (s)", 300);
			this.numericInterval.Minimum = 30;
			this.numericInterval.Maximum = 604800;
			this.numericInterval.Value = 60;
			this.numericInterval.Location = new Point(104, 300);
			this.AddLabel("From / To", 328);
			this.pickerFrom.Format = DateTimePickerFormat.Time;
			this.pickerFrom.ShowUpDown = true;
			this.pickerFrom.Location = new Point(104, 328);
			this.pickerFrom.Size = new Size(90, 20);
			this.pickerTo.Format = DateTimePickerFormat.Time;
			this.pickerTo.ShowUpDown = true;
			this.pickerTo.Location = new Point(204, 328);
			this.pickerTo.Size = new Size(90, 20);
			for (int i = 0; i < 7; i++)
			{
				this.checkBoxDays[i] = new CheckBox();
				this.checkBoxDays[i].Text = ((DayOfWeek)i).ToString().Substring(0, 3);
				this.checkBoxDays[i].Location = new Point(8 + i * 56, 356);
				this.checkBoxDays[i].Size = new Size(54, 20);
				this.Controls.Add(this.checkBoxDays[i]);
			}
			this.checkBoxActive.Text = "Active";
			this.checkBoxActive.Location = new Point(8, 384);

			this.buttonAdd.Text = "Add";
			this.buttonAdd.Location = new Point(8, 416);
			this.buttonAdd.Click += new EventHandler(this.ButtonAdd_Click);
			this.buttonUpdate.Text = "Update";
			this.buttonUpdate.Location = new Point(92, 416);
			this.buttonUpdate.Click += new EventHandler(this.ButtonUpdate_Click);
			this.buttonDelete.Text = "Delete";
			this.buttonDelete.Location = new Point(176, 416);
			this.buttonDelete.Click += new EventHandler(this.ButtonDelete_Click);
			this.buttonClose.Text = "Close";
			this.buttonClose.DialogResult = DialogResult.Cancel;
			this.buttonClose.Location = new Point(325, 416);

			this.Controls.AddRange(new Control[] { this.schedulesView, this.textBoxName, this.comboBoxType, this.pickerStart, this.numericInterval,
				this.pickerFrom, this.pickerTo, this.checkBoxActive, this.buttonAdd, this.buttonUpdate, this.buttonDelete, this.buttonClose });
			this.CancelButton = this.buttonClose;
			this.ClientSize = new Size(410, 450);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.SettingsDialog_Closing);
			this.ClearFields();
		}

		private void AddLabel(string text, int top)
		{
			Label label = new Label();
			label.Text = text;
			label.Location = new Point(8, top + 3);
			label.Size = new Size(90, 16);
			this.Controls.Add(label);
		}
		#endregion

		#region Implementation
		/// <summary>
		/// Rebuilds the list on any scheduler event, on the dialog's own thread.
		/// </summary>
		private void OnSchedulerEvent(SchedulerEventType type, string scheduleName)
		{
			if (this.InvokeRequired)
			{
				// BeginInvoke queues the refresh on the dialog's thread without making the timer
				// thread wait for it.
				this.BeginInvoke(new MethodInvoker(this.FillList));
				return;
			}
			this.FillList();
		}

		private void FillList()
		{
			this.schedulesView.Items.Clear();
			// Iterates a copy of the collection, so the items are built from a fixed set of
			// schedules.
			foreach (Schedule schedule in new System.Collections.Generic.List<Schedule>(Scheduler.Schedules))
			{
				ListViewItem item = new ListViewItem(schedule.Name);
				item.SubItems.Add(schedule.Type.ToString());
				item.SubItems.Add(schedule.NextInvokeTime.ToString());
				this.schedulesView.Items.Add(item);
			}
		}

		private void ClearFields()
		{
			this.textBoxName.Text = String.Empty;
			// Setting the type raises ComboBoxType_SelectedIndexChanged, which enables or disables
			// the interval, window and day fields to match.
			this.comboBoxType.SelectedItem = ScheduleType.ONETIME;
			// Defaults the start to one minute ahead of now.
			this.pickerStart.Value = DateTime.Now.AddMinutes(1);
			this.pickerFrom.Value = DateTime.Today;
			this.pickerTo.Value = DateTime.Today.Add(new TimeSpan(23, 59, 59));
			for (int i = 0; i < 7; i++)
				this.checkBoxDays[i].Checked = true;
			this.checkBoxActive.Checked = true;
		}

		/// <summary>
		/// Shows the selected schedule in the fields.
		/// </summary>
		private void SchedulesView_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.schedulesView.SelectedItems.Count == 0)
				return;
			// Looks up the schedule by the name shown in the item's first column.
			Schedule schedule = Scheduler.Schedules[this.schedulesView.SelectedItems[0].Text];
			if (schedule == null)
				return;
			this.textBoxName.Text = schedule.Name;
			this.comboBoxType.SelectedItem = schedule.Type;
			this.pickerStart.Value = schedule.StartTime;
			// Only interval schedules overwrite the interval and window fields; other types leave
			// whatever was shown before.
			if (schedule.Type == ScheduleType.INTERVAL)
			{
				// NumericUpDown.Value throws outside Minimum..Maximum, so the stored interval is
				// clamped first: 10 becomes 30, and 700000 becomes 604800.
				this.numericInterval.Value = Math.Max(this.numericInterval.Minimum, Math.Min(this.numericInterval.Maximum, schedule.Interval));
				this.pickerFrom.Value = DateTime.Today.Add(System.Xml.XmlConvert.ToTimeSpan(schedule.FromTime));
				this.pickerTo.Value = DateTime.Today.Add(System.Xml.XmlConvert.ToTimeSpan(schedule.ToTime));
			}
			for (int i = 0; i < 7; i++)
				this.checkBoxDays[i].Checked = schedule.EnabledDays[i];
			this.checkBoxActive.Checked = schedule.Active;
		}

		/// <summary>
		/// The interval and its window belong to interval schedules; weekdays to interval and daily
		/// ones.
		/// </summary>
		private void ComboBoxType_SelectedIndexChanged(object sender, EventArgs e)
		{
			// SelectedItem is a boxed enum, so Equals compares by value; with no selection it
			// yields false.
			bool interval = ScheduleType.INTERVAL.Equals(this.comboBoxType.SelectedItem);
			this.numericInterval.Enabled = interval;
			this.pickerFrom.Enabled = interval;
			this.pickerTo.Enabled = interval;
			bool days = interval || ScheduleType.DAILY.Equals(this.comboBoxType.SelectedItem);
			for (int i = 0; i < 7; i++)
				this.checkBoxDays[i].Enabled = days;
		}

		/// <summary>
		/// Builds a schedule from the fields, or tells the user what is missing and gives null.
		/// </summary>
		private Schedule CreateSchedule()
		{
			string name = this.textBoxName.Text.Trim();
			ScheduleType type = (ScheduleType)this.comboBoxType.SelectedItem;
			bool[] days = new bool[7];
			bool anyDay = false;
			for (int i = 0; i < 7; i++)
			{
				days[i] = this.checkBoxDays[i].Checked;
				anyDay |= days[i];
			}
			string error = null;
			if (name.Length == 0)
				error = "A schedule must have a name.";
			else if ((type == ScheduleType.INTERVAL || type == ScheduleType.DAILY) && !anyDay)
				error = "Choose at least one day.";
			else if (type == ScheduleType.INTERVAL && this.pickerFrom.Value.TimeOfDay > this.pickerTo.Value.TimeOfDay)
				error = "The From time must not be after the To time.";
			if (error != null)
			{
				MessageBox.Show(this, error, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return null;
			}

			DateTime start = this.pickerStart.Value;
			Schedule schedule;
			switch (type)
			{
				case ScheduleType.INTERVAL:
					// The interval's range of 30..604800 fits an int, so the decimal cast cannot
					// overflow.
					schedule = new IntervalSchedule(name, start, (int)this.numericInterval.Value, this.pickerFrom.Value.TimeOfDay, this.pickerTo.Value.TimeOfDay);
					break;
				case ScheduleType.DAILY:
					schedule = new DailySchedule(name, start);
					break;
				case ScheduleType.WEEKLY:
					schedule = new WeeklySchedule(name, start);
					break;
				case ScheduleType.MONTHLY:
					schedule = new MonthlySchedule(name, start);
					break;
				default:
					schedule = new OneTimeSchedule(name, start);
					break;
			}
			// The day flags are stored for every type, including those whose day boxes are
			// disabled.
			schedule.EnabledDays = days;
			schedule.Active = this.checkBoxActive.Checked;
			// Uses the same callback that RestoreSchedules attaches, so schedules made here send
			// events like restored ones; Scheduler.Program must already be set by LoadSettings.
			schedule.OnTrigger += new Invoke(Scheduler.Program.ScheduleCallback);
			return schedule;
		}

		/// <summary>
		/// Adds the schedule; false (after telling the user) when the name is taken.
		/// </summary>
		private bool AddSchedule(Schedule schedule)
		{
			try
			{
				Scheduler.AddSchedule(schedule);
				return true;
			}
			catch (SchedulerException ex)
			{
				MessageBox.Show(this, ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
		}

		private void ButtonAdd_Click(object sender, EventArgs e)
		{
			Schedule schedule = this.CreateSchedule();
			if (schedule != null && this.AddSchedule(schedule))
				this.ClearFields();
		}

		/// <summary>
		/// Replaces the selected schedule by the one in the fields; the old one stays when the new
		/// one cannot be added.
		/// </summary>
		private void ButtonUpdate_Click(object sender, EventArgs e)
		{
			if (this.schedulesView.SelectedItems.Count == 0)
				return;
			Schedule old = Scheduler.Schedules[this.schedulesView.SelectedItems[0].Text];
			Schedule schedule = this.CreateSchedule();
			if (old == null || schedule == null)
				return;
			// The old schedule goes first because the new one may keep its name, which AddSchedule
			// would reject as a duplicate. If the add fails, the old schedule is put back with its
			// OnTrigger handler still attached.
			Scheduler.RemoveSchedule(old.Name);
			if (!this.AddSchedule(schedule))
				Scheduler.AddSchedule(old);
		}

		private void ButtonDelete_Click(object sender, EventArgs e)
		{
			if (this.schedulesView.SelectedItems.Count == 0)
				return;
			// Removes by the displayed name; the list is then rebuilt through the DELETED event.
			Scheduler.RemoveSchedule(this.schedulesView.SelectedItems[0].Text);
			this.ClearFields();
		}

		private void SettingsDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// A new delegate for the same target and method compares equal, so this removes the
			// handler added in the constructor.
			Scheduler.OnSchedulerEvent -= new SchedulerEventDelegate(this.OnSchedulerEvent);
		}
		#endregion
	}
}
