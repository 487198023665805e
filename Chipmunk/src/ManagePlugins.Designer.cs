namespace Chipmunk
{
	partial class ManagePlugins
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
			this.components = new System.ComponentModel.Container();
			this.statusStrip1 = new System.Windows.Forms.StatusStrip();
			this.statusBarPanelAnimation = new System.Windows.Forms.ToolStripStatusLabel();
			this.statusBarPanelFeedback = new System.Windows.Forms.ToolStripStatusLabel();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.tabPageDownload = new System.Windows.Forms.TabPage();
			this.linkLabel2 = new System.Windows.Forms.LinkLabel();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonReload = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonDownload = new System.Windows.Forms.Button();
			this.buttonGetPlugins = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.labelDownloading = new System.Windows.Forms.Label();
			this.textBoxTotalBytes = new System.Windows.Forms.TextBox();
			this.labelTotalBytes = new System.Windows.Forms.Label();
			this.textBoxBytesDownloaded = new System.Windows.Forms.TextBox();
			this.labelDownloadedBytes = new System.Windows.Forms.Label();
			this.textBoxDescription = new System.Windows.Forms.RichTextBox();
			this.listViewPlugins = new System.Windows.Forms.ListView();
			this.columnHeaderDeviceID = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderName = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderAuthor = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderVersion = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderDate = new System.Windows.Forms.ColumnHeader();
			this.checkBoxAutoConnect = new System.Windows.Forms.CheckBox();
			this.labelInfo = new System.Windows.Forms.Label();
			this.tabPageSettings = new System.Windows.Forms.TabPage();
			this.linkLabel1 = new System.Windows.Forms.LinkLabel();
			this.buttonClose = new System.Windows.Forms.Button();
			this.buttonReload2 = new System.Windows.Forms.Button();
			this.buttonSettings = new System.Windows.Forms.Button();
			this.labelPluginPath = new System.Windows.Forms.Label();
			this.textBoxPluginSettingsDesc = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.listViewSettingsPlugins = new System.Windows.Forms.ListView();
			this.propertyName = new System.Windows.Forms.ColumnHeader();
			this.propertyValue = new System.Windows.Forms.ColumnHeader();
			this.label2 = new System.Windows.Forms.Label();
			this.treeView1 = new System.Windows.Forms.TreeView();
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.menuItemShow = new System.Windows.Forms.ToolStripMenuItem();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.label1 = new System.Windows.Forms.Label();
			this.tabPageFiles = new System.Windows.Forms.TabPage();
			this.groupBoxPluginType = new System.Windows.Forms.GroupBox();
			this.radioButtonIChipmunkPlugin = new System.Windows.Forms.RadioButton();
			this.radioButtonIAppDomainPlugin = new System.Windows.Forms.RadioButton();
			this.linkLabel3 = new System.Windows.Forms.LinkLabel();
			this.buttonOK2 = new System.Windows.Forms.Button();
			this.buttonReload3 = new System.Windows.Forms.Button();
			this.buttonDelete = new System.Windows.Forms.Button();
			this.buttonInstall = new System.Windows.Forms.Button();
			this.textBoxPluginPath = new System.Windows.Forms.TextBox();
			this.listBoxOfflinePlugins = new System.Windows.Forms.ListBox();
			this.label5 = new System.Windows.Forms.Label();
			this.buttonOnline = new System.Windows.Forms.Button();
			this.buttonOffline = new System.Windows.Forms.Button();
			this.listBoxOnlinePlugins = new System.Windows.Forms.ListBox();
			this.label4 = new System.Windows.Forms.Label();
			this.helpProvider1 = new System.Windows.Forms.HelpProvider();
			this.statusStrip1.SuspendLayout();
			this.tabControl.SuspendLayout();
			this.tabPageDownload.SuspendLayout();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.tabPageSettings.SuspendLayout();
			this.contextMenuStrip1.SuspendLayout();
			this.tabPageFiles.SuspendLayout();
			this.groupBoxPluginType.SuspendLayout();
			this.SuspendLayout();
			// 
			// statusStrip1
			// 
			this.statusStrip1.AutoSize = false;
			this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusBarPanelAnimation,
            this.statusBarPanelFeedback});
			this.statusStrip1.Location = new System.Drawing.Point(0, 553);
			this.statusStrip1.Name = "statusStrip1";
			this.statusStrip1.Size = new System.Drawing.Size(594, 22);
			this.statusStrip1.SizingGrip = false;
			this.statusStrip1.TabIndex = 0;
			// 
			// statusBarPanelAnimation
			// 
			this.statusBarPanelAnimation.AutoSize = false;
			this.statusBarPanelAnimation.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
			this.statusBarPanelAnimation.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.statusBarPanelAnimation.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
			this.statusBarPanelAnimation.Margin = new System.Windows.Forms.Padding(0);
			this.statusBarPanelAnimation.Name = "statusBarPanelAnimation";
			this.statusBarPanelAnimation.Size = new System.Drawing.Size(300, 22);
			this.statusBarPanelAnimation.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// statusBarPanelFeedback
			// 
			this.statusBarPanelFeedback.AutoSize = false;
			this.statusBarPanelFeedback.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.statusBarPanelFeedback.Margin = new System.Windows.Forms.Padding(0);
			this.statusBarPanelFeedback.Name = "statusBarPanelFeedback";
			this.statusBarPanelFeedback.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
			this.statusBarPanelFeedback.Size = new System.Drawing.Size(279, 22);
			this.statusBarPanelFeedback.Spring = true;
			this.statusBarPanelFeedback.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// tabControl
			// 
			this.tabControl.Controls.Add(this.tabPageDownload);
			this.tabControl.Controls.Add(this.tabPageSettings);
			this.tabControl.Controls.Add(this.tabPageFiles);
			this.tabControl.ImageList = this.imageList1;
			this.tabControl.Location = new System.Drawing.Point(9, 10);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(576, 536);
			this.tabControl.TabIndex = 1;
			this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
			// 
			// tabPageDownload
			// 
			this.tabPageDownload.Controls.Add(this.linkLabel2);
			this.tabPageDownload.Controls.Add(this.buttonOK);
			this.tabPageDownload.Controls.Add(this.buttonReload);
			this.tabPageDownload.Controls.Add(this.buttonCancel);
			this.tabPageDownload.Controls.Add(this.buttonDownload);
			this.tabPageDownload.Controls.Add(this.buttonGetPlugins);
			this.tabPageDownload.Controls.Add(this.groupBox1);
			this.tabPageDownload.Controls.Add(this.textBoxDescription);
			this.tabPageDownload.Controls.Add(this.listViewPlugins);
			this.tabPageDownload.Controls.Add(this.checkBoxAutoConnect);
			this.tabPageDownload.Controls.Add(this.labelInfo);
			this.tabPageDownload.ImageIndex = 3;
			this.tabPageDownload.Location = new System.Drawing.Point(4, 23);
			this.tabPageDownload.Name = "tabPageDownload";
			this.tabPageDownload.Padding = new System.Windows.Forms.Padding(3);
			this.tabPageDownload.Size = new System.Drawing.Size(568, 509);
			this.tabPageDownload.TabIndex = 0;
			this.tabPageDownload.Text = "Download Plugins";
			this.tabPageDownload.UseVisualStyleBackColor = true;
			// 
			// linkLabel2
			// 
			this.linkLabel2.AutoSize = true;
			this.linkLabel2.Location = new System.Drawing.Point(507, 484);
			this.linkLabel2.Name = "linkLabel2";
			this.linkLabel2.Size = new System.Drawing.Size(44, 13);
			this.linkLabel2.TabIndex = 10;
			this.linkLabel2.TabStop = true;
			this.linkLabel2.Text = "F1 Help";
			this.linkLabel2.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel2_LinkClicked);
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(419, 480);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 9;
			this.buttonOK.Text = "OK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// buttonReload
			// 
			this.buttonReload.Location = new System.Drawing.Point(318, 480);
			this.buttonReload.Name = "buttonReload";
			this.buttonReload.Size = new System.Drawing.Size(95, 23);
			this.buttonReload.TabIndex = 8;
			this.buttonReload.Text = "Reload Plugins";
			this.buttonReload.UseVisualStyleBackColor = true;
			this.buttonReload.Click += new System.EventHandler(this.buttonReload_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Enabled = false;
			this.buttonCancel.Location = new System.Drawing.Point(237, 480);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 7;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// buttonDownload
			// 
			this.buttonDownload.Enabled = false;
			this.buttonDownload.Location = new System.Drawing.Point(156, 480);
			this.buttonDownload.Name = "buttonDownload";
			this.buttonDownload.Size = new System.Drawing.Size(75, 23);
			this.buttonDownload.TabIndex = 6;
			this.buttonDownload.Text = "Download";
			this.buttonDownload.UseVisualStyleBackColor = true;
			this.buttonDownload.Click += new System.EventHandler(this.buttonDownload_Click);
			// 
			// buttonGetPlugins
			// 
			this.buttonGetPlugins.Enabled = false;
			this.buttonGetPlugins.Location = new System.Drawing.Point(75, 480);
			this.buttonGetPlugins.Name = "buttonGetPlugins";
			this.buttonGetPlugins.Size = new System.Drawing.Size(75, 23);
			this.buttonGetPlugins.TabIndex = 5;
			this.buttonGetPlugins.Text = "Get Listing";
			this.buttonGetPlugins.UseVisualStyleBackColor = true;
			this.buttonGetPlugins.Click += new System.EventHandler(this.buttonGetPlugins_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.pictureBox1);
			this.groupBox1.Controls.Add(this.progressBar);
			this.groupBox1.Controls.Add(this.labelDownloading);
			this.groupBox1.Controls.Add(this.textBoxTotalBytes);
			this.groupBox1.Controls.Add(this.labelTotalBytes);
			this.groupBox1.Controls.Add(this.textBoxBytesDownloaded);
			this.groupBox1.Controls.Add(this.labelDownloadedBytes);
			this.groupBox1.Location = new System.Drawing.Point(20, 363);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(531, 110);
			this.groupBox1.TabIndex = 4;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Download Progress";
			// 
			// pictureBox1
			// 
			this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
			this.pictureBox1.Enabled = false;
			this.pictureBox1.Location = new System.Drawing.Point(459, 25);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(32, 16);
			this.pictureBox1.TabIndex = 6;
			this.pictureBox1.TabStop = false;
			this.pictureBox1.Visible = false;
			// 
			// progressBar
			// 
			this.progressBar.Location = new System.Drawing.Point(19, 67);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(490, 23);
			this.progressBar.TabIndex = 5;
			// 
			// labelDownloading
			// 
			this.labelDownloading.AutoSize = true;
			this.labelDownloading.Location = new System.Drawing.Point(16, 50);
			this.labelDownloading.Name = "labelDownloading";
			this.labelDownloading.Size = new System.Drawing.Size(98, 13);
			this.labelDownloading.TabIndex = 4;
			this.labelDownloading.Text = "Download progress";
			// 
			// textBoxTotalBytes
			// 
			this.textBoxTotalBytes.Location = new System.Drawing.Point(311, 22);
			this.textBoxTotalBytes.Name = "textBoxTotalBytes";
			this.textBoxTotalBytes.ReadOnly = true;
			this.textBoxTotalBytes.Size = new System.Drawing.Size(112, 20);
			this.textBoxTotalBytes.TabIndex = 3;
			// 
			// labelTotalBytes
			// 
			this.labelTotalBytes.AutoSize = true;
			this.labelTotalBytes.Location = new System.Drawing.Point(246, 25);
			this.labelTotalBytes.Name = "labelTotalBytes";
			this.labelTotalBytes.Size = new System.Drawing.Size(59, 13);
			this.labelTotalBytes.TabIndex = 2;
			this.labelTotalBytes.Text = "Total bytes";
			// 
			// textBoxBytesDownloaded
			// 
			this.textBoxBytesDownloaded.Location = new System.Drawing.Point(116, 22);
			this.textBoxBytesDownloaded.Name = "textBoxBytesDownloaded";
			this.textBoxBytesDownloaded.ReadOnly = true;
			this.textBoxBytesDownloaded.Size = new System.Drawing.Size(112, 20);
			this.textBoxBytesDownloaded.TabIndex = 1;
			// 
			// labelDownloadedBytes
			// 
			this.labelDownloadedBytes.AutoSize = true;
			this.labelDownloadedBytes.Location = new System.Drawing.Point(16, 25);
			this.labelDownloadedBytes.Name = "labelDownloadedBytes";
			this.labelDownloadedBytes.Size = new System.Drawing.Size(94, 13);
			this.labelDownloadedBytes.TabIndex = 0;
			this.labelDownloadedBytes.Text = "Bytes downloaded";
			// 
			// textBoxDescription
			// 
			this.textBoxDescription.BackColor = System.Drawing.Color.White;
			this.textBoxDescription.Location = new System.Drawing.Point(20, 252);
			this.textBoxDescription.Name = "textBoxDescription";
			this.textBoxDescription.ReadOnly = true;
			this.textBoxDescription.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.ForcedVertical;
			this.textBoxDescription.Size = new System.Drawing.Size(531, 96);
			this.textBoxDescription.TabIndex = 3;
			this.textBoxDescription.Text = "";
			this.textBoxDescription.LinkClicked += new System.Windows.Forms.LinkClickedEventHandler(this.textBoxDescription_LinkClicked);
			// 
			// listViewPlugins
			// 
			this.listViewPlugins.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderDeviceID,
            this.columnHeaderName,
            this.columnHeaderAuthor,
            this.columnHeaderVersion,
            this.columnHeaderDate});
			this.listViewPlugins.FullRowSelect = true;
			this.listViewPlugins.GridLines = true;
			this.listViewPlugins.Location = new System.Drawing.Point(20, 27);
			this.listViewPlugins.MultiSelect = false;
			this.listViewPlugins.Name = "listViewPlugins";
			this.listViewPlugins.Size = new System.Drawing.Size(531, 207);
			this.listViewPlugins.TabIndex = 2;
			this.listViewPlugins.UseCompatibleStateImageBehavior = false;
			this.listViewPlugins.View = System.Windows.Forms.View.Details;
			this.listViewPlugins.EnabledChanged += new System.EventHandler(this.listViewPlugins_EnabledChanged);
			this.listViewPlugins.SelectedIndexChanged += new System.EventHandler(this.listViewPlugins_SelectedIndexChanged);
			// 
			// columnHeaderDeviceID
			// 
			this.columnHeaderDeviceID.Text = "ID";
			this.columnHeaderDeviceID.Width = 30;
			// 
			// columnHeaderName
			// 
			this.columnHeaderName.Text = "Plugin Name";
			this.columnHeaderName.Width = 170;
			// 
			// columnHeaderAuthor
			// 
			this.columnHeaderAuthor.Text = "Author";
			this.columnHeaderAuthor.Width = 150;
			// 
			// columnHeaderVersion
			// 
			this.columnHeaderVersion.Text = "Version";
			// 
			// columnHeaderDate
			// 
			this.columnHeaderDate.Text = "Date";
			this.columnHeaderDate.Width = 90;
			// 
			// checkBoxAutoConnect
			// 
			this.checkBoxAutoConnect.AutoSize = true;
			this.checkBoxAutoConnect.Location = new System.Drawing.Point(415, 8);
			this.checkBoxAutoConnect.Name = "checkBoxAutoConnect";
			this.checkBoxAutoConnect.Size = new System.Drawing.Size(140, 17);
			this.checkBoxAutoConnect.TabIndex = 1;
			this.checkBoxAutoConnect.Text = "Auto connect on launch";
			this.checkBoxAutoConnect.UseVisualStyleBackColor = true;
			this.checkBoxAutoConnect.CheckedChanged += new System.EventHandler(this.checkBoxAutoConnect_CheckedChanged);
			// 
			// labelInfo
			// 
			this.labelInfo.Location = new System.Drawing.Point(17, 9);
			this.labelInfo.Name = "labelInfo";
			this.labelInfo.Size = new System.Drawing.Size(388, 17);
			this.labelInfo.TabIndex = 0;
			this.labelInfo.Text = "Click on \"Get Listing\" to retrieve a plugin listing from quarotra.com.";
			// 
			// tabPageSettings
			// 
			this.tabPageSettings.Controls.Add(this.linkLabel1);
			this.tabPageSettings.Controls.Add(this.buttonClose);
			this.tabPageSettings.Controls.Add(this.buttonReload2);
			this.tabPageSettings.Controls.Add(this.buttonSettings);
			this.tabPageSettings.Controls.Add(this.labelPluginPath);
			this.tabPageSettings.Controls.Add(this.textBoxPluginSettingsDesc);
			this.tabPageSettings.Controls.Add(this.label3);
			this.tabPageSettings.Controls.Add(this.listViewSettingsPlugins);
			this.tabPageSettings.Controls.Add(this.label2);
			this.tabPageSettings.Controls.Add(this.treeView1);
			this.tabPageSettings.Controls.Add(this.label1);
			this.tabPageSettings.ImageIndex = 4;
			this.tabPageSettings.Location = new System.Drawing.Point(4, 23);
			this.tabPageSettings.Name = "tabPageSettings";
			this.tabPageSettings.Padding = new System.Windows.Forms.Padding(3);
			this.tabPageSettings.Size = new System.Drawing.Size(568, 509);
			this.tabPageSettings.TabIndex = 1;
			this.tabPageSettings.Text = "Plugin Settings";
			this.tabPageSettings.UseVisualStyleBackColor = true;
			// 
			// linkLabel1
			// 
			this.linkLabel1.AutoSize = true;
			this.linkLabel1.Location = new System.Drawing.Point(504, 484);
			this.linkLabel1.Name = "linkLabel1";
			this.linkLabel1.Size = new System.Drawing.Size(44, 13);
			this.linkLabel1.TabIndex = 10;
			this.linkLabel1.TabStop = true;
			this.linkLabel1.Text = "F1 Help";
			this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
			// 
			// buttonClose
			// 
			this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonClose.Location = new System.Drawing.Point(335, 480);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new System.Drawing.Size(90, 23);
			this.buttonClose.TabIndex = 9;
			this.buttonClose.Text = "OK";
			this.buttonClose.UseVisualStyleBackColor = true;
			// 
			// buttonReload2
			// 
			this.buttonReload2.Location = new System.Drawing.Point(239, 480);
			this.buttonReload2.Name = "buttonReload2";
			this.buttonReload2.Size = new System.Drawing.Size(90, 23);
			this.buttonReload2.TabIndex = 8;
			this.buttonReload2.Text = "Reload Plugins";
			this.buttonReload2.UseVisualStyleBackColor = true;
			this.buttonReload2.Click += new System.EventHandler(this.buttonReload_Click);
			// 
			// buttonSettings
			// 
			this.buttonSettings.Enabled = false;
			this.buttonSettings.Location = new System.Drawing.Point(143, 480);
			this.buttonSettings.Name = "buttonSettings";
			this.buttonSettings.Size = new System.Drawing.Size(90, 23);
			this.buttonSettings.TabIndex = 7;
			this.buttonSettings.Text = "Settings";
			this.buttonSettings.UseVisualStyleBackColor = true;
			this.buttonSettings.Click += new System.EventHandler(this.ShowSettingsDialog);
			// 
			// labelPluginPath
			// 
			this.labelPluginPath.Location = new System.Drawing.Point(20, 431);
			this.labelPluginPath.Name = "labelPluginPath";
			this.labelPluginPath.Size = new System.Drawing.Size(528, 40);
			this.labelPluginPath.TabIndex = 6;
			// 
			// textBoxPluginSettingsDesc
			// 
			this.textBoxPluginSettingsDesc.BackColor = System.Drawing.Color.White;
			this.textBoxPluginSettingsDesc.Location = new System.Drawing.Point(19, 364);
			this.textBoxPluginSettingsDesc.Multiline = true;
			this.textBoxPluginSettingsDesc.Name = "textBoxPluginSettingsDesc";
			this.textBoxPluginSettingsDesc.ReadOnly = true;
			this.textBoxPluginSettingsDesc.Size = new System.Drawing.Size(532, 64);
			this.textBoxPluginSettingsDesc.TabIndex = 5;
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(16, 348);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(90, 13);
			this.label3.TabIndex = 4;
			this.label3.Text = "Plugin description";
			// 
			// listViewSettingsPlugins
			// 
			this.listViewSettingsPlugins.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.propertyName,
            this.propertyValue});
			this.listViewSettingsPlugins.FullRowSelect = true;
			this.listViewSettingsPlugins.GridLines = true;
			this.listViewSettingsPlugins.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.listViewSettingsPlugins.Location = new System.Drawing.Point(19, 262);
			this.listViewSettingsPlugins.Name = "listViewSettingsPlugins";
			this.listViewSettingsPlugins.Size = new System.Drawing.Size(532, 80);
			this.listViewSettingsPlugins.TabIndex = 3;
			this.listViewSettingsPlugins.UseCompatibleStateImageBehavior = false;
			this.listViewSettingsPlugins.View = System.Windows.Forms.View.Details;
			// 
			// propertyName
			// 
			this.propertyName.Width = 102;
			// 
			// propertyValue
			// 
			this.propertyValue.Width = 420;
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(17, 246);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(69, 13);
			this.label2.TabIndex = 2;
			this.label2.Text = "Plugin details";
			// 
			// treeView1
			// 
			this.treeView1.ContextMenuStrip = this.contextMenuStrip1;
			this.treeView1.ImageIndex = 0;
			this.treeView1.ImageList = this.imageList1;
			this.treeView1.Indent = 19;
			this.treeView1.Location = new System.Drawing.Point(19, 25);
			this.treeView1.Name = "treeView1";
			this.treeView1.SelectedImageIndex = 0;
			this.treeView1.ShowPlusMinus = false;
			this.treeView1.Size = new System.Drawing.Size(532, 215);
			this.treeView1.TabIndex = 1;
			this.treeView1.DoubleClick += new System.EventHandler(this.ShowSettingsDialog);
			this.treeView1.BeforeCollapse += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView1_BeforeCollapse);
			this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
			this.treeView1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.treeView1_MouseUp);
			this.treeView1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.treeView1_MouseDown);
			// 
			// contextMenuStrip1
			// 
			this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemShow});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.contextMenuStrip1.Size = new System.Drawing.Size(112, 26);
			// 
			// menuItemShow
			// 
			this.menuItemShow.Name = "menuItemShow";
			this.menuItemShow.Size = new System.Drawing.Size(111, 22);
			this.menuItemShow.Text = "Show";
			this.menuItemShow.Click += new System.EventHandler(this.ShowSettingsDialog);
			// 
			// imageList1
			// 
			this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(17, 9);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(79, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Loaded plugins";
			// 
			// tabPageFiles
			// 
			this.tabPageFiles.Controls.Add(this.groupBoxPluginType);
			this.tabPageFiles.Controls.Add(this.linkLabel3);
			this.tabPageFiles.Controls.Add(this.buttonOK2);
			this.tabPageFiles.Controls.Add(this.buttonReload3);
			this.tabPageFiles.Controls.Add(this.buttonDelete);
			this.tabPageFiles.Controls.Add(this.buttonInstall);
			this.tabPageFiles.Controls.Add(this.textBoxPluginPath);
			this.tabPageFiles.Controls.Add(this.listBoxOfflinePlugins);
			this.tabPageFiles.Controls.Add(this.label5);
			this.tabPageFiles.Controls.Add(this.buttonOnline);
			this.tabPageFiles.Controls.Add(this.buttonOffline);
			this.tabPageFiles.Controls.Add(this.listBoxOnlinePlugins);
			this.tabPageFiles.Controls.Add(this.label4);
			this.tabPageFiles.ImageIndex = 5;
			this.tabPageFiles.Location = new System.Drawing.Point(4, 23);
			this.tabPageFiles.Name = "tabPageFiles";
			this.tabPageFiles.Padding = new System.Windows.Forms.Padding(3);
			this.tabPageFiles.Size = new System.Drawing.Size(568, 509);
			this.tabPageFiles.TabIndex = 2;
			this.tabPageFiles.Text = "File Manager";
			this.tabPageFiles.UseVisualStyleBackColor = true;
			// 
			// groupBoxPluginType
			// 
			this.groupBoxPluginType.Controls.Add(this.radioButtonIChipmunkPlugin);
			this.groupBoxPluginType.Controls.Add(this.radioButtonIAppDomainPlugin);
			this.groupBoxPluginType.Location = new System.Drawing.Point(19, 403);
			this.groupBoxPluginType.Name = "groupBoxPluginType";
			this.groupBoxPluginType.Size = new System.Drawing.Size(250, 50);
			this.groupBoxPluginType.TabIndex = 15;
			this.groupBoxPluginType.TabStop = false;
			this.groupBoxPluginType.Text = "Plugin Type";
			// 
			// radioButtonIChipmunkPlugin
			// 
			this.radioButtonIChipmunkPlugin.AutoSize = true;
			this.radioButtonIChipmunkPlugin.Checked = true;
			this.radioButtonIChipmunkPlugin.Location = new System.Drawing.Point(13, 19);
			this.radioButtonIChipmunkPlugin.Name = "radioButtonIChipmunkPlugin";
			this.radioButtonIChipmunkPlugin.Size = new System.Drawing.Size(104, 17);
			this.radioButtonIChipmunkPlugin.TabIndex = 14;
			this.radioButtonIChipmunkPlugin.TabStop = true;
			this.radioButtonIChipmunkPlugin.Text = "IChipmunkPlugin";
			this.radioButtonIChipmunkPlugin.UseVisualStyleBackColor = true;
			// 
			// radioButtonIAppDomainPlugin
			// 
			this.radioButtonIAppDomainPlugin.AutoSize = true;
			this.radioButtonIAppDomainPlugin.Location = new System.Drawing.Point(123, 19);
			this.radioButtonIAppDomainPlugin.Name = "radioButtonIAppDomainPlugin";
			this.radioButtonIAppDomainPlugin.Size = new System.Drawing.Size(112, 17);
			this.radioButtonIAppDomainPlugin.TabIndex = 13;
			this.radioButtonIAppDomainPlugin.TabStop = true;
			this.radioButtonIAppDomainPlugin.Text = "IAppDomainPlugin";
			this.radioButtonIAppDomainPlugin.UseVisualStyleBackColor = true;
			// 
			// linkLabel3
			// 
			this.linkLabel3.AutoSize = true;
			this.linkLabel3.Location = new System.Drawing.Point(502, 485);
			this.linkLabel3.Name = "linkLabel3";
			this.linkLabel3.Size = new System.Drawing.Size(44, 13);
			this.linkLabel3.TabIndex = 12;
			this.linkLabel3.TabStop = true;
			this.linkLabel3.Text = "F1 Help";
			this.linkLabel3.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel3_LinkClicked);
			// 
			// buttonOK2
			// 
			this.buttonOK2.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK2.Location = new System.Drawing.Point(383, 480);
			this.buttonOK2.Name = "buttonOK2";
			this.buttonOK2.Size = new System.Drawing.Size(90, 23);
			this.buttonOK2.TabIndex = 0;
			this.buttonOK2.Text = "OK";
			this.buttonOK2.UseVisualStyleBackColor = true;
			// 
			// buttonReload3
			// 
			this.buttonReload3.Location = new System.Drawing.Point(287, 480);
			this.buttonReload3.Name = "buttonReload3";
			this.buttonReload3.Size = new System.Drawing.Size(90, 23);
			this.buttonReload3.TabIndex = 5;
			this.buttonReload3.Text = "Reload Plugins";
			this.buttonReload3.UseVisualStyleBackColor = true;
			this.buttonReload3.Click += new System.EventHandler(this.buttonReload_Click);
			// 
			// buttonDelete
			// 
			this.buttonDelete.Enabled = false;
			this.buttonDelete.Location = new System.Drawing.Point(191, 480);
			this.buttonDelete.Name = "buttonDelete";
			this.buttonDelete.Size = new System.Drawing.Size(90, 23);
			this.buttonDelete.TabIndex = 4;
			this.buttonDelete.Text = "Delete Plugin";
			this.buttonDelete.UseVisualStyleBackColor = true;
			this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
			// 
			// buttonInstall
			// 
			this.buttonInstall.Location = new System.Drawing.Point(95, 480);
			this.buttonInstall.Name = "buttonInstall";
			this.buttonInstall.Size = new System.Drawing.Size(90, 23);
			this.buttonInstall.TabIndex = 3;
			this.buttonInstall.Text = "Install Plugin";
			this.buttonInstall.UseVisualStyleBackColor = true;
			this.buttonInstall.Click += new System.EventHandler(this.buttonInstall_Click);
			// 
			// textBoxPluginPath
			// 
			this.textBoxPluginPath.BackColor = System.Drawing.Color.White;
			this.textBoxPluginPath.Location = new System.Drawing.Point(19, 292);
			this.textBoxPluginPath.Multiline = true;
			this.textBoxPluginPath.Name = "textBoxPluginPath";
			this.textBoxPluginPath.ReadOnly = true;
			this.textBoxPluginPath.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBoxPluginPath.Size = new System.Drawing.Size(534, 98);
			this.textBoxPluginPath.TabIndex = 6;
			this.textBoxPluginPath.WordWrap = false;
			// 
			// listBoxOfflinePlugins
			// 
			this.listBoxOfflinePlugins.FormattingEnabled = true;
			this.listBoxOfflinePlugins.Location = new System.Drawing.Point(321, 25);
			this.listBoxOfflinePlugins.Name = "listBoxOfflinePlugins";
			this.listBoxOfflinePlugins.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.listBoxOfflinePlugins.Size = new System.Drawing.Size(232, 251);
			this.listBoxOfflinePlugins.TabIndex = 7;
			this.listBoxOfflinePlugins.SelectedIndexChanged += new System.EventHandler(this.listBoxOfflinePlugins_SelectedIndexChanged);
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(318, 9);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(73, 13);
			this.label5.TabIndex = 4;
			this.label5.Text = "Offline plugins";
			// 
			// buttonOnline
			// 
			this.buttonOnline.Enabled = false;
			this.buttonOnline.Location = new System.Drawing.Point(266, 124);
			this.buttonOnline.Name = "buttonOnline";
			this.buttonOnline.Size = new System.Drawing.Size(40, 23);
			this.buttonOnline.TabIndex = 2;
			this.buttonOnline.Text = "<";
			this.buttonOnline.UseVisualStyleBackColor = true;
			this.buttonOnline.Click += new System.EventHandler(this.buttonOnline_Click);
			// 
			// buttonOffline
			// 
			this.buttonOffline.Enabled = false;
			this.buttonOffline.Location = new System.Drawing.Point(266, 95);
			this.buttonOffline.Name = "buttonOffline";
			this.buttonOffline.Size = new System.Drawing.Size(40, 23);
			this.buttonOffline.TabIndex = 1;
			this.buttonOffline.Text = ">";
			this.buttonOffline.UseVisualStyleBackColor = true;
			this.buttonOffline.Click += new System.EventHandler(this.buttonOffline_Click);
			// 
			// listBoxOnlinePlugins
			// 
			this.listBoxOnlinePlugins.FormattingEnabled = true;
			this.listBoxOnlinePlugins.Location = new System.Drawing.Point(19, 25);
			this.listBoxOnlinePlugins.Name = "listBoxOnlinePlugins";
			this.listBoxOnlinePlugins.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.listBoxOnlinePlugins.Size = new System.Drawing.Size(232, 251);
			this.listBoxOnlinePlugins.TabIndex = 6;
			this.listBoxOnlinePlugins.SelectedIndexChanged += new System.EventHandler(this.listBoxOnlinePlugins_SelectedIndexChanged);
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(16, 9);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(82, 13);
			this.label4.TabIndex = 0;
			this.label4.Text = "Installed plugins";
			// 
			// helpProvider1
			// 
			this.helpProvider1.HelpNamespace = "Help\\chipmunk.chm";
			// 
			// ManagePlugins
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(594, 575);
			this.Controls.Add(this.tabControl);
			this.Controls.Add(this.statusStrip1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.helpProvider1.SetHelpKeyword(this, "MainMenu.htm#PluginManager");
			this.helpProvider1.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.Topic);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ManagePlugins";
			this.helpProvider1.SetShowHelp(this, true);
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Plugin Manager";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ManagePlugins_FormClosing);
			this.Load += new System.EventHandler(this.ManagePlugins_Load);
			this.statusStrip1.ResumeLayout(false);
			this.statusStrip1.PerformLayout();
			this.tabControl.ResumeLayout(false);
			this.tabPageDownload.ResumeLayout(false);
			this.tabPageDownload.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.tabPageSettings.ResumeLayout(false);
			this.tabPageSettings.PerformLayout();
			this.contextMenuStrip1.ResumeLayout(false);
			this.tabPageFiles.ResumeLayout(false);
			this.tabPageFiles.PerformLayout();
			this.groupBoxPluginType.ResumeLayout(false);
			this.groupBoxPluginType.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.StatusStrip statusStrip1;
		private System.Windows.Forms.ToolStripStatusLabel statusBarPanelAnimation;
		private System.Windows.Forms.ToolStripStatusLabel statusBarPanelFeedback;
		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.TabPage tabPageDownload;
		private System.Windows.Forms.Label labelInfo;
		private System.Windows.Forms.TabPage tabPageSettings;
		private System.Windows.Forms.TabPage tabPageFiles;
		private System.Windows.Forms.ListView listViewPlugins;
		private System.Windows.Forms.ColumnHeader columnHeaderDeviceID;
		private System.Windows.Forms.ColumnHeader columnHeaderName;
		private System.Windows.Forms.ColumnHeader columnHeaderAuthor;
		private System.Windows.Forms.ColumnHeader columnHeaderVersion;
		private System.Windows.Forms.ColumnHeader columnHeaderDate;
		private System.Windows.Forms.CheckBox checkBoxAutoConnect;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.TextBox textBoxBytesDownloaded;
		private System.Windows.Forms.Label labelDownloadedBytes;
		private System.Windows.Forms.RichTextBox textBoxDescription;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.Label labelDownloading;
		private System.Windows.Forms.TextBox textBoxTotalBytes;
		private System.Windows.Forms.Label labelTotalBytes;
		private System.Windows.Forms.Button buttonReload;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonDownload;
		private System.Windows.Forms.Button buttonGetPlugins;
        private System.Windows.Forms.LinkLabel linkLabel2;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.TreeView treeView1;
        private System.Windows.Forms.Label label1;
		private System.Windows.Forms.HelpProvider helpProvider1;
        private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ListView listViewSettingsPlugins;
		private System.Windows.Forms.ColumnHeader propertyName;
		private System.Windows.Forms.ColumnHeader propertyValue;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label labelPluginPath;
		private System.Windows.Forms.TextBox textBoxPluginSettingsDesc;
		private System.Windows.Forms.LinkLabel linkLabel1;
        private System.Windows.Forms.Button buttonClose;
		private System.Windows.Forms.Button buttonReload2;
		private System.Windows.Forms.Button buttonSettings;
		private System.Windows.Forms.ListBox listBoxOfflinePlugins;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Button buttonOnline;
		private System.Windows.Forms.Button buttonOffline;
		private System.Windows.Forms.ListBox listBoxOnlinePlugins;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Button buttonInstall;
		private System.Windows.Forms.TextBox textBoxPluginPath;
        private System.Windows.Forms.Button buttonOK2;
		private System.Windows.Forms.Button buttonReload3;
		private System.Windows.Forms.Button buttonDelete;
        private System.Windows.Forms.LinkLabel linkLabel3;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
		private System.Windows.Forms.ToolStripMenuItem menuItemShow;
		private System.Windows.Forms.RadioButton radioButtonIChipmunkPlugin;
		private System.Windows.Forms.RadioButton radioButtonIAppDomainPlugin;
		private System.Windows.Forms.GroupBox groupBoxPluginType;
		private System.Windows.Forms.PictureBox pictureBox1;
	}
}
