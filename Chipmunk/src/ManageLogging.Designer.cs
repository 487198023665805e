namespace Chipmunk
{
   partial class ManageLogging
   {
      private System.ComponentModel.IContainer components = null;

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
         this.components = new System.ComponentModel.Container();
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ManageLogging));
         this.tabControl1 = new System.Windows.Forms.TabControl();
         this.tabPageSettings = new System.Windows.Forms.TabPage();
         this.groupBoxEnable = new System.Windows.Forms.GroupBox();
         this.label1 = new System.Windows.Forms.Label();
         this.labelMB = new System.Windows.Forms.Label();
         this.numericUpDownLogSize = new System.Windows.Forms.NumericUpDown();
         this.radioButtonDeleteAfter = new System.Windows.Forms.RadioButton();
         this.radioButtonNoDelete = new System.Windows.Forms.RadioButton();
         this.labelDays = new System.Windows.Forms.Label();
         this.numericUpDownDeleteAfter = new System.Windows.Forms.NumericUpDown();
         this.checkBoxChipmunkCommands = new System.Windows.Forms.CheckBox();
         this.checkBoxChipmunkEvents = new System.Windows.Forms.CheckBox();
         this.checkBoxScriptingHost = new System.Windows.Forms.CheckBox();
         this.checkBoxAllPluginMessages = new System.Windows.Forms.CheckBox();
         this.checkBoxAllPluginEvents = new System.Windows.Forms.CheckBox();
         this.checkedListBoxMessagingPlugins = new System.Windows.Forms.CheckedListBox();
         this.buttonBrowse = new System.Windows.Forms.Button();
         this.textBoxLogDirectory = new System.Windows.Forms.TextBox();
         this.labelLogDirectory = new System.Windows.Forms.Label();
         this.checkedListBoxPlugins = new System.Windows.Forms.CheckedListBox();
         this.checkBoxEnable = new System.Windows.Forms.CheckBox();
         this.tabPageViewer = new System.Windows.Forms.TabPage();
         this.buttonRefresh = new System.Windows.Forms.Button();
         this.labelCount = new System.Windows.Forms.Label();
         this.listView1 = new System.Windows.Forms.ListView();
         this.columnHeaderType = new System.Windows.Forms.ColumnHeader();
         this.columnHeaderDateTime = new System.Windows.Forms.ColumnHeader();
         this.columnHeaderSource = new System.Windows.Forms.ColumnHeader();
         this.columnHeaderTitle = new System.Windows.Forms.ColumnHeader();
         this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
         this.propertiesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
         this.imageList1 = new System.Windows.Forms.ImageList(this.components);
         this.buttonSelectLog = new System.Windows.Forms.Button();
         this.textBoxLogFile = new System.Windows.Forms.TextBox();
         this.labelSelectLogFile = new System.Windows.Forms.Label();
         this.buttonOK = new System.Windows.Forms.Button();
         this.buttonCancel = new System.Windows.Forms.Button();
         this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
         this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
         this.buttonApply = new System.Windows.Forms.Button();
         this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
         this.tabControl1.SuspendLayout();
         this.tabPageSettings.SuspendLayout();
         this.groupBoxEnable.SuspendLayout();
         ((System.ComponentModel.ISupportInitialize)(this.numericUpDownLogSize)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDeleteAfter)).BeginInit();
         this.tabPageViewer.SuspendLayout();
         this.contextMenuStrip1.SuspendLayout();
         this.SuspendLayout();
         // 
         // tabControl1
         // 
         this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                     | System.Windows.Forms.AnchorStyles.Left)
                     | System.Windows.Forms.AnchorStyles.Right)));
         this.tabControl1.Controls.Add(this.tabPageSettings);
         this.tabControl1.Controls.Add(this.tabPageViewer);
         this.tabControl1.ImageList = this.imageList1;
         this.tabControl1.Location = new System.Drawing.Point(2, 2);
         this.tabControl1.Name = "tabControl1";
         this.tabControl1.SelectedIndex = 0;
         this.tabControl1.Size = new System.Drawing.Size(574, 518);
         this.tabControl1.TabIndex = 0;
         // 
         // tabPageSettings
         // 
         this.tabPageSettings.Controls.Add(this.groupBoxEnable);
         this.tabPageSettings.Controls.Add(this.checkBoxAllPluginMessages);
         this.tabPageSettings.Controls.Add(this.checkBoxAllPluginEvents);
         this.tabPageSettings.Controls.Add(this.checkedListBoxMessagingPlugins);
         this.tabPageSettings.Controls.Add(this.buttonBrowse);
         this.tabPageSettings.Controls.Add(this.textBoxLogDirectory);
         this.tabPageSettings.Controls.Add(this.labelLogDirectory);
         this.tabPageSettings.Controls.Add(this.checkedListBoxPlugins);
         this.tabPageSettings.Controls.Add(this.checkBoxEnable);
         this.tabPageSettings.ImageIndex = 5;
         this.tabPageSettings.Location = new System.Drawing.Point(4, 23);
         this.tabPageSettings.Name = "tabPageSettings";
         this.tabPageSettings.Padding = new System.Windows.Forms.Padding(3);
         this.tabPageSettings.Size = new System.Drawing.Size(566, 491);
         this.tabPageSettings.TabIndex = 0;
         this.tabPageSettings.Text = "Settings";
         this.tabPageSettings.UseVisualStyleBackColor = true;
         // 
         // groupBoxEnable
         // 
         this.groupBoxEnable.Controls.Add(this.label1);
         this.groupBoxEnable.Controls.Add(this.labelMB);
         this.groupBoxEnable.Controls.Add(this.numericUpDownLogSize);
         this.groupBoxEnable.Controls.Add(this.radioButtonDeleteAfter);
         this.groupBoxEnable.Controls.Add(this.radioButtonNoDelete);
         this.groupBoxEnable.Controls.Add(this.labelDays);
         this.groupBoxEnable.Controls.Add(this.numericUpDownDeleteAfter);
         this.groupBoxEnable.Controls.Add(this.checkBoxChipmunkCommands);
         this.groupBoxEnable.Controls.Add(this.checkBoxChipmunkEvents);
         this.groupBoxEnable.Controls.Add(this.checkBoxScriptingHost);
         this.groupBoxEnable.Location = new System.Drawing.Point(20, 24);
         this.groupBoxEnable.Name = "groupBoxEnable";
         this.groupBoxEnable.Size = new System.Drawing.Size(527, 83);
         this.groupBoxEnable.TabIndex = 13;
         this.groupBoxEnable.TabStop = false;
         // 
         // label1
         // 
         this.label1.AutoSize = true;
         this.label1.Location = new System.Drawing.Point(271, 58);
         this.label1.Name = "label1";
         this.label1.Size = new System.Drawing.Size(118, 13);
         this.label1.TabIndex = 21;
         this.label1.Text = "Limit daily log file size to";
         // 
         // labelMB
         // 
         this.labelMB.Location = new System.Drawing.Point(468, 56);
         this.labelMB.Name = "labelMB";
         this.labelMB.Size = new System.Drawing.Size(48, 17);
         this.labelMB.TabIndex = 20;
         this.labelMB.Text = "MB";
         this.labelMB.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
         // 
         // numericUpDownLogSize
         // 
         this.numericUpDownLogSize.Location = new System.Drawing.Point(406, 56);
         this.numericUpDownLogSize.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
         this.numericUpDownLogSize.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
         this.numericUpDownLogSize.Name = "numericUpDownLogSize";
         this.numericUpDownLogSize.Size = new System.Drawing.Size(61, 20);
         this.numericUpDownLogSize.TabIndex = 19;
         this.numericUpDownLogSize.Value = new decimal(new int[] {
            20,
            0,
            0,
            0});
         this.numericUpDownLogSize.ValueChanged += new System.EventHandler(this.SettingsChanged);
         this.numericUpDownLogSize.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.numericUpDownKeyPress);
         // 
         // radioButtonDeleteAfter
         // 
         this.radioButtonDeleteAfter.AutoSize = true;
         this.radioButtonDeleteAfter.Checked = true;
         this.radioButtonDeleteAfter.Location = new System.Drawing.Point(274, 34);
         this.radioButtonDeleteAfter.Name = "radioButtonDeleteAfter";
         this.radioButtonDeleteAfter.Size = new System.Drawing.Size(128, 17);
         this.radioButtonDeleteAfter.TabIndex = 17;
         this.radioButtonDeleteAfter.TabStop = true;
         this.radioButtonDeleteAfter.Text = "Delete logs older than";
         this.radioButtonDeleteAfter.UseVisualStyleBackColor = true;
         this.radioButtonDeleteAfter.CheckedChanged += new System.EventHandler(this.SettingsChanged);
         // 
         // radioButtonNoDelete
         // 
         this.radioButtonNoDelete.AutoSize = true;
         this.radioButtonNoDelete.Location = new System.Drawing.Point(274, 12);
         this.radioButtonNoDelete.Name = "radioButtonNoDelete";
         this.radioButtonNoDelete.Size = new System.Drawing.Size(124, 17);
         this.radioButtonNoDelete.TabIndex = 16;
         this.radioButtonNoDelete.Text = "Save logs indefinitely";
         this.radioButtonNoDelete.UseVisualStyleBackColor = true;
         this.radioButtonNoDelete.CheckedChanged += new System.EventHandler(this.SettingsChanged);
         // 
         // labelDays
         // 
         this.labelDays.Location = new System.Drawing.Point(468, 33);
         this.labelDays.Name = "labelDays";
         this.labelDays.Size = new System.Drawing.Size(48, 17);
         this.labelDays.TabIndex = 15;
         this.labelDays.Text = "day/s";
         this.labelDays.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
         // 
         // numericUpDownDeleteAfter
         // 
         this.numericUpDownDeleteAfter.Location = new System.Drawing.Point(406, 32);
         this.numericUpDownDeleteAfter.Maximum = new decimal(new int[] {
            365,
            0,
            0,
            0});
         this.numericUpDownDeleteAfter.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
         this.numericUpDownDeleteAfter.Name = "numericUpDownDeleteAfter";
         this.numericUpDownDeleteAfter.Size = new System.Drawing.Size(61, 20);
         this.numericUpDownDeleteAfter.TabIndex = 14;
         this.numericUpDownDeleteAfter.Value = new decimal(new int[] {
            30,
            0,
            0,
            0});
         this.numericUpDownDeleteAfter.ValueChanged += new System.EventHandler(this.SettingsChanged);
         this.numericUpDownDeleteAfter.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.numericUpDownKeyPress);
         // 
         // checkBoxChipmunkCommands
         // 
         this.checkBoxChipmunkCommands.AutoSize = true;
         this.checkBoxChipmunkCommands.Checked = true;
         this.checkBoxChipmunkCommands.CheckState = System.Windows.Forms.CheckState.Checked;
         this.checkBoxChipmunkCommands.Location = new System.Drawing.Point(20, 12);
         this.checkBoxChipmunkCommands.Name = "checkBoxChipmunkCommands";
         this.checkBoxChipmunkCommands.Size = new System.Drawing.Size(149, 17);
         this.checkBoxChipmunkCommands.TabIndex = 10;
         this.checkBoxChipmunkCommands.Text = "Log Chipmunk Commands";
         this.checkBoxChipmunkCommands.UseVisualStyleBackColor = true;
         this.checkBoxChipmunkCommands.CheckedChanged += new System.EventHandler(this.SettingsChanged);
         // 
         // checkBoxChipmunkEvents
         // 
         this.checkBoxChipmunkEvents.AutoSize = true;
         this.checkBoxChipmunkEvents.Checked = true;
         this.checkBoxChipmunkEvents.CheckState = System.Windows.Forms.CheckState.Checked;
         this.checkBoxChipmunkEvents.Location = new System.Drawing.Point(20, 34);
         this.checkBoxChipmunkEvents.Name = "checkBoxChipmunkEvents";
         this.checkBoxChipmunkEvents.Size = new System.Drawing.Size(130, 17);
         this.checkBoxChipmunkEvents.TabIndex = 12;
         this.checkBoxChipmunkEvents.Text = "Log Chipmunk Events";
         this.checkBoxChipmunkEvents.UseVisualStyleBackColor = true;
         this.checkBoxChipmunkEvents.CheckedChanged += new System.EventHandler(this.SettingsChanged);
         // 
         // checkBoxScriptingHost
         // 
         this.checkBoxScriptingHost.AutoSize = true;
         this.checkBoxScriptingHost.Checked = true;
         this.checkBoxScriptingHost.CheckState = System.Windows.Forms.CheckState.Checked;
         this.checkBoxScriptingHost.Location = new System.Drawing.Point(20, 56);
         this.checkBoxScriptingHost.Name = "checkBoxScriptingHost";
         this.checkBoxScriptingHost.Size = new System.Drawing.Size(113, 17);
         this.checkBoxScriptingHost.TabIndex = 11;
         this.checkBoxScriptingHost.Text = "Log Scripting Host";
         this.checkBoxScriptingHost.UseVisualStyleBackColor = true;
         this.checkBoxScriptingHost.CheckedChanged += new System.EventHandler(this.SettingsChanged);
         // 
         // checkBoxAllPluginMessages
         // 
         this.checkBoxAllPluginMessages.AutoSize = true;
         this.checkBoxAllPluginMessages.Location = new System.Drawing.Point(294, 178);
         this.checkBoxAllPluginMessages.Name = "checkBoxAllPluginMessages";
         this.checkBoxAllPluginMessages.Size = new System.Drawing.Size(248, 17);
         this.checkBoxAllPluginMessages.TabIndex = 9;
         this.checkBoxAllPluginMessages.Text = "Log errors from all plugins, or select individually:";
         this.toolTip1.SetToolTip(this.checkBoxAllPluginMessages, "Use this checkbox to select/deselect ALL plugins.");
         this.checkBoxAllPluginMessages.UseVisualStyleBackColor = true;
         this.checkBoxAllPluginMessages.CheckedChanged += new System.EventHandler(this.checkBoxAllPluginMessages_CheckedChanged);
         // 
         // checkBoxAllPluginEvents
         // 
         this.checkBoxAllPluginEvents.AutoSize = true;
         this.checkBoxAllPluginEvents.Location = new System.Drawing.Point(23, 178);
         this.checkBoxAllPluginEvents.Name = "checkBoxAllPluginEvents";
         this.checkBoxAllPluginEvents.Size = new System.Drawing.Size(254, 17);
         this.checkBoxAllPluginEvents.TabIndex = 8;
         this.checkBoxAllPluginEvents.Text = "Log events from all plugins, or select individually:";
         this.toolTip1.SetToolTip(this.checkBoxAllPluginEvents, "Use this checkbox to select/deselect ALL plugins");
         this.checkBoxAllPluginEvents.UseVisualStyleBackColor = true;
         this.checkBoxAllPluginEvents.CheckedChanged += new System.EventHandler(this.checkBoxAllPluginEvents_CheckedChanged);
         // 
         // checkedListBoxMessagingPlugins
         // 
         this.checkedListBoxMessagingPlugins.CheckOnClick = true;
         this.checkedListBoxMessagingPlugins.FormattingEnabled = true;
         this.checkedListBoxMessagingPlugins.Location = new System.Drawing.Point(291, 198);
         this.checkedListBoxMessagingPlugins.Name = "checkedListBoxMessagingPlugins";
         this.checkedListBoxMessagingPlugins.ScrollAlwaysVisible = true;
         this.checkedListBoxMessagingPlugins.Size = new System.Drawing.Size(256, 274);
         this.checkedListBoxMessagingPlugins.TabIndex = 6;
         this.checkedListBoxMessagingPlugins.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.checkedListBoxMessagingPlugins_ItemCheck);
         // 
         // buttonBrowse
         // 
         this.buttonBrowse.Image = global::Chipmunk.Properties.Resources.Open;
         this.buttonBrowse.ImageAlign = System.Drawing.ContentAlignment.BottomCenter;
         this.buttonBrowse.Location = new System.Drawing.Point(524, 129);
         this.buttonBrowse.Name = "buttonBrowse";
         this.buttonBrowse.Size = new System.Drawing.Size(23, 23);
         this.buttonBrowse.TabIndex = 5;
         this.toolTip1.SetToolTip(this.buttonBrowse, "Specify a location for log files.");
         this.buttonBrowse.UseVisualStyleBackColor = true;
         this.buttonBrowse.Click += new System.EventHandler(this.buttonBrowse_Click);
         // 
         // textBoxLogDirectory
         // 
         this.textBoxLogDirectory.Location = new System.Drawing.Point(20, 129);
         this.textBoxLogDirectory.Multiline = true;
         this.textBoxLogDirectory.Name = "textBoxLogDirectory";
         this.textBoxLogDirectory.ReadOnly = true;
         this.textBoxLogDirectory.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
         this.textBoxLogDirectory.Size = new System.Drawing.Size(498, 40);
         this.textBoxLogDirectory.TabIndex = 4;
         // 
         // labelLogDirectory
         // 
         this.labelLogDirectory.AutoSize = true;
         this.labelLogDirectory.Location = new System.Drawing.Point(17, 113);
         this.labelLogDirectory.Name = "labelLogDirectory";
         this.labelLogDirectory.Size = new System.Drawing.Size(120, 13);
         this.labelLogDirectory.TabIndex = 3;
         this.labelLogDirectory.Text = "Select logging directory:";
         // 
         // checkedListBoxPlugins
         // 
         this.checkedListBoxPlugins.CheckOnClick = true;
         this.checkedListBoxPlugins.FormattingEnabled = true;
         this.checkedListBoxPlugins.Location = new System.Drawing.Point(20, 198);
         this.checkedListBoxPlugins.Name = "checkedListBoxPlugins";
         this.checkedListBoxPlugins.ScrollAlwaysVisible = true;
         this.checkedListBoxPlugins.Size = new System.Drawing.Size(254, 274);
         this.checkedListBoxPlugins.TabIndex = 2;
         this.checkedListBoxPlugins.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.checkedListBoxPlugins_ItemCheck);
         // 
         // checkBoxEnable
         // 
         this.checkBoxEnable.AutoSize = true;
         this.checkBoxEnable.Location = new System.Drawing.Point(20, 9);
         this.checkBoxEnable.Name = "checkBoxEnable";
         this.checkBoxEnable.Size = new System.Drawing.Size(96, 17);
         this.checkBoxEnable.TabIndex = 0;
         this.checkBoxEnable.Text = "Enable logging";
         this.toolTip1.SetToolTip(this.checkBoxEnable, resources.GetString("checkBoxEnable.ToolTip"));
         this.checkBoxEnable.UseVisualStyleBackColor = true;
         this.checkBoxEnable.CheckedChanged += new System.EventHandler(this.checkBoxEnable_CheckedChanged);
         // 
         // tabPageViewer
         // 
         this.tabPageViewer.Controls.Add(this.buttonRefresh);
         this.tabPageViewer.Controls.Add(this.labelCount);
         this.tabPageViewer.Controls.Add(this.listView1);
         this.tabPageViewer.Controls.Add(this.buttonSelectLog);
         this.tabPageViewer.Controls.Add(this.textBoxLogFile);
         this.tabPageViewer.Controls.Add(this.labelSelectLogFile);
         this.tabPageViewer.ImageIndex = 6;
         this.tabPageViewer.Location = new System.Drawing.Point(4, 23);
         this.tabPageViewer.Name = "tabPageViewer";
         this.tabPageViewer.Padding = new System.Windows.Forms.Padding(3);
         this.tabPageViewer.Size = new System.Drawing.Size(566, 491);
         this.tabPageViewer.TabIndex = 1;
         this.tabPageViewer.Text = "Viewer";
         this.tabPageViewer.UseVisualStyleBackColor = true;
         // 
         // buttonRefresh
         // 
         this.buttonRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
         this.buttonRefresh.Image = global::Chipmunk.Properties.Resources.Refresh;
         this.buttonRefresh.ImageAlign = System.Drawing.ContentAlignment.BottomCenter;
         this.buttonRefresh.Location = new System.Drawing.Point(524, 52);
         this.buttonRefresh.Name = "buttonRefresh";
         this.buttonRefresh.Size = new System.Drawing.Size(23, 23);
         this.buttonRefresh.TabIndex = 6;
         this.toolTip1.SetToolTip(this.buttonRefresh, "Refresh the list to show new entries.");
         this.buttonRefresh.UseVisualStyleBackColor = false;
         this.buttonRefresh.Click += new System.EventHandler(this.buttonRefresh_Click);
         // 
         // labelCount
         // 
         this.labelCount.AutoSize = true;
         this.labelCount.Location = new System.Drawing.Point(17, 86);
         this.labelCount.Name = "labelCount";
         this.labelCount.Size = new System.Drawing.Size(145, 13);
         this.labelCount.TabIndex = 5;
         this.labelCount.Text = "QuaroTra Controller Log: ";
         // 
         // listView1
         // 
         this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderType,
            this.columnHeaderDateTime,
            this.columnHeaderSource,
            this.columnHeaderTitle});
         this.listView1.ContextMenuStrip = this.contextMenuStrip1;
         this.listView1.FullRowSelect = true;
         this.listView1.GridLines = true;
         this.listView1.HideSelection = false;
         this.listView1.Location = new System.Drawing.Point(20, 103);
         this.listView1.MultiSelect = false;
         this.listView1.Name = "listView1";
         this.listView1.Size = new System.Drawing.Size(527, 366);
         this.listView1.SmallImageList = this.imageList1;
         this.listView1.TabIndex = 3;
         this.listView1.UseCompatibleStateImageBehavior = false;
         this.listView1.View = System.Windows.Forms.View.Details;
         this.listView1.VirtualMode = true;
         this.listView1.DoubleClick += new System.EventHandler(this.ShowProperties);
         this.listView1.RetrieveVirtualItem += new System.Windows.Forms.RetrieveVirtualItemEventHandler(this.listView1_RetrieveVirtualItem);
         // 
         // columnHeaderType
         // 
         this.columnHeaderType.Text = "Type";
         this.columnHeaderType.Width = 85;
         // 
         // columnHeaderDateTime
         // 
         this.columnHeaderDateTime.Text = "Date Time";
         this.columnHeaderDateTime.Width = 125;
         // 
         // columnHeaderSource
         // 
         this.columnHeaderSource.Text = "Source";
         this.columnHeaderSource.Width = 139;
         // 
         // columnHeaderTitle
         // 
         this.columnHeaderTitle.Text = "Title";
         this.columnHeaderTitle.Width = 143;
         // 
         // contextMenuStrip1
         // 
         this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.propertiesToolStripMenuItem});
         this.contextMenuStrip1.Name = "contextMenuStrip1";
         this.contextMenuStrip1.Size = new System.Drawing.Size(135, 26);
         // 
         // propertiesToolStripMenuItem
         // 
         this.propertiesToolStripMenuItem.Image = global::Chipmunk.Properties.Resources.Properties;
         this.propertiesToolStripMenuItem.Name = "propertiesToolStripMenuItem";
         this.propertiesToolStripMenuItem.Size = new System.Drawing.Size(134, 22);
         this.propertiesToolStripMenuItem.Text = "Properties";
         this.propertiesToolStripMenuItem.Click += new System.EventHandler(this.ShowProperties);
         // 
         // imageList1
         // 
         // The five log entry images are kept as single bitmaps in ManageLogging.resx.
         foreach (string image in new string[] { "Warning", "Information", "SuccessComplete", "Serious", "Critical" })
            this.imageList1.Images.Add((System.Drawing.Image)resources.GetObject("imageList1." + image));
         this.imageList1.TransparentColor = System.Drawing.Color.Magenta;
         this.imageList1.Images.SetKeyName(0, "Warning.bmp");
         this.imageList1.Images.SetKeyName(1, "Information.bmp");
         this.imageList1.Images.SetKeyName(2, "SuccessComplete.bmp");
         this.imageList1.Images.SetKeyName(3, "Serious.bmp");
         this.imageList1.Images.SetKeyName(4, "Critical.bmp");
         // 
         // buttonSelectLog
         // 
         this.buttonSelectLog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
         this.buttonSelectLog.Image = global::Chipmunk.Properties.Resources.Open;
         this.buttonSelectLog.ImageAlign = System.Drawing.ContentAlignment.BottomCenter;
         this.buttonSelectLog.Location = new System.Drawing.Point(524, 28);
         this.buttonSelectLog.Name = "buttonSelectLog";
         this.buttonSelectLog.Size = new System.Drawing.Size(23, 23);
         this.buttonSelectLog.TabIndex = 2;
         this.toolTip1.SetToolTip(this.buttonSelectLog, "Select a log file to open.");
         this.buttonSelectLog.UseVisualStyleBackColor = false;
         this.buttonSelectLog.Click += new System.EventHandler(this.buttonSelectLog_Click);
         // 
         // textBoxLogFile
         // 
         this.textBoxLogFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                     | System.Windows.Forms.AnchorStyles.Right)));
         this.textBoxLogFile.Location = new System.Drawing.Point(20, 28);
         this.textBoxLogFile.Multiline = true;
         this.textBoxLogFile.Name = "textBoxLogFile";
         this.textBoxLogFile.ReadOnly = true;
         this.textBoxLogFile.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
         this.textBoxLogFile.Size = new System.Drawing.Size(498, 47);
         this.textBoxLogFile.TabIndex = 1;
         // 
         // labelSelectLogFile
         // 
         this.labelSelectLogFile.AutoSize = true;
         this.labelSelectLogFile.Location = new System.Drawing.Point(17, 11);
         this.labelSelectLogFile.Name = "labelSelectLogFile";
         this.labelSelectLogFile.Size = new System.Drawing.Size(44, 13);
         this.labelSelectLogFile.TabIndex = 0;
         this.labelSelectLogFile.Text = "Log file:";
         // 
         // buttonOK
         // 
         this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
         this.buttonOK.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
         this.buttonOK.Location = new System.Drawing.Point(247, 528);
         this.buttonOK.Name = "buttonOK";
         this.buttonOK.Size = new System.Drawing.Size(75, 23);
         this.buttonOK.TabIndex = 2;
         this.buttonOK.Text = "OK";
         this.buttonOK.UseVisualStyleBackColor = true;
         this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
         // 
         // buttonCancel
         // 
         this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
         this.buttonCancel.Location = new System.Drawing.Point(328, 528);
         this.buttonCancel.Name = "buttonCancel";
         this.buttonCancel.Size = new System.Drawing.Size(75, 23);
         this.buttonCancel.TabIndex = 3;
         this.buttonCancel.Text = "Cancel";
         this.buttonCancel.UseVisualStyleBackColor = true;
         this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
         // 
         // folderBrowserDialog1
         // 
         this.folderBrowserDialog1.Description = "Select a location for log files. Chipmunk will generate one log file per day.";
         // 
         // openFileDialog1
         // 
         this.openFileDialog1.Filter = "Log files|*.log";
         // 
         // buttonApply
         // 
         this.buttonApply.Enabled = false;
         this.buttonApply.Location = new System.Drawing.Point(166, 528);
         this.buttonApply.Name = "buttonApply";
         this.buttonApply.Size = new System.Drawing.Size(75, 23);
         this.buttonApply.TabIndex = 4;
         this.buttonApply.Text = "Apply";
         this.buttonApply.UseVisualStyleBackColor = true;
         this.buttonApply.Click += new System.EventHandler(this.buttonApply_Click);
         // 
         // toolTip1
         // 
         this.toolTip1.ToolTipIcon = System.Windows.Forms.ToolTipIcon.Info;
         this.toolTip1.ToolTipTitle = "Logging Manager";
         // 
         // ManageLogging
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.ClientSize = new System.Drawing.Size(579, 560);
         this.Controls.Add(this.tabControl1);
         this.Controls.Add(this.buttonApply);
         this.Controls.Add(this.buttonOK);
         this.Controls.Add(this.buttonCancel);
         this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
         this.MaximizeBox = false;
         this.MinimizeBox = false;
         this.Name = "ManageLogging";
         this.ShowInTaskbar = false;
         this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
         this.Text = "Logging Manager";
         this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ManageLogging_FormClosing);
         this.Load += new System.EventHandler(this.ManageLogging_Load);
         this.tabControl1.ResumeLayout(false);
         this.tabPageSettings.ResumeLayout(false);
         this.tabPageSettings.PerformLayout();
         this.groupBoxEnable.ResumeLayout(false);
         this.groupBoxEnable.PerformLayout();
         ((System.ComponentModel.ISupportInitialize)(this.numericUpDownLogSize)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDeleteAfter)).EndInit();
         this.tabPageViewer.ResumeLayout(false);
         this.tabPageViewer.PerformLayout();
         this.contextMenuStrip1.ResumeLayout(false);
         this.ResumeLayout(false);
      }

      #endregion

      private System.Windows.Forms.TabControl tabControl1;
      private System.Windows.Forms.TabPage tabPageSettings;
      private System.Windows.Forms.CheckBox checkBoxEnable;
      private System.Windows.Forms.TabPage tabPageViewer;
      private System.Windows.Forms.Button buttonBrowse;
      private System.Windows.Forms.Label labelLogDirectory;
      private System.Windows.Forms.CheckedListBox checkedListBoxPlugins;
      private System.Windows.Forms.TextBox textBoxLogDirectory;
      private System.Windows.Forms.Button buttonOK;
      private System.Windows.Forms.Button buttonCancel;
      private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
      private System.Windows.Forms.Label labelSelectLogFile;
      private System.Windows.Forms.Button buttonSelectLog;
      private System.Windows.Forms.TextBox textBoxLogFile;
      private System.Windows.Forms.ListView listView1;
      private System.Windows.Forms.ColumnHeader columnHeaderType;
      private System.Windows.Forms.ColumnHeader columnHeaderDateTime;
      private System.Windows.Forms.ColumnHeader columnHeaderSource;
      private System.Windows.Forms.ColumnHeader columnHeaderTitle;
      private System.Windows.Forms.OpenFileDialog openFileDialog1;
      private System.Windows.Forms.ImageList imageList1;
      private System.Windows.Forms.Label labelCount;
      private System.Windows.Forms.CheckedListBox checkedListBoxMessagingPlugins;
      private System.Windows.Forms.CheckBox checkBoxAllPluginEvents;
      private System.Windows.Forms.CheckBox checkBoxAllPluginMessages;
      private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
      private System.Windows.Forms.ToolStripMenuItem propertiesToolStripMenuItem;
      private System.Windows.Forms.Button buttonRefresh;
      private System.Windows.Forms.Button buttonApply;
      private System.Windows.Forms.ToolTip toolTip1;
      private System.Windows.Forms.CheckBox checkBoxChipmunkEvents;
      private System.Windows.Forms.CheckBox checkBoxScriptingHost;
      private System.Windows.Forms.CheckBox checkBoxChipmunkCommands;
      private System.Windows.Forms.GroupBox groupBoxEnable;
      private System.Windows.Forms.NumericUpDown numericUpDownDeleteAfter;
      private System.Windows.Forms.Label labelDays;
      private System.Windows.Forms.RadioButton radioButtonDeleteAfter;
      private System.Windows.Forms.RadioButton radioButtonNoDelete;
      private System.Windows.Forms.Label labelMB;
      private System.Windows.Forms.NumericUpDown numericUpDownLogSize;
      private System.Windows.Forms.Label label1;
   }
}
