namespace Chipmunk
{
    internal partial class MainForm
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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem("&File");
            this.toolsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem("&Tools");
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem("&Help");
            this.panelLed = new System.Windows.Forms.Panel();
            this.ledLine1 = new Chipmunk.Windows.Forms.LedLabel();
            this.ledLine2 = new Chipmunk.Windows.Forms.LedLabel();
            this.splitContainer = new System.Windows.Forms.SplitContainer();
            this.commandTreeView = new Chipmunk.Windows.Forms.CommandTreeView();
            this.splitContainerRight = new System.Windows.Forms.SplitContainer();
            this.listViewCommands = new System.Windows.Forms.ListView();
            this.comboBoxEventFilter = new System.Windows.Forms.ComboBox();
            this.listViewEvents = new System.Windows.Forms.ListView();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuStripTray = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.splitContainerRight.Panel1.SuspendLayout();
            this.splitContainerRight.Panel2.SuspendLayout();
            this.splitContainerRight.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                new System.Windows.Forms.ToolStripMenuItem("&Open...", global::Chipmunk.Properties.Resources.Open, new System.EventHandler(this.openToolStripMenuItem_Click), System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O),
                new System.Windows.Forms.ToolStripMenuItem("&Save", global::Chipmunk.Properties.Resources.Save, new System.EventHandler(this.saveToolStripMenuItem_Click), System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S),
                new System.Windows.Forms.ToolStripSeparator(),
                new System.Windows.Forms.ToolStripMenuItem("&Hide Window", global::Chipmunk.Properties.Resources.HideWindow, new System.EventHandler(this.HideWindow)),
                new System.Windows.Forms.ToolStripMenuItem("E&xit", global::Chipmunk.Properties.Resources.Exit, new System.EventHandler(this.ExitClick))});
            this.toolsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                new System.Windows.Forms.ToolStripMenuItem("&Plugin Manager...", global::Chipmunk.Properties.Resources.Plugin, new System.EventHandler(this.pluginManagerToolStripMenuItem_Click)),
                new System.Windows.Forms.ToolStripMenuItem("&Logging Manager...", global::Chipmunk.Properties.Resources.Log, new System.EventHandler(this.loggingManagerToolStripMenuItem_Click)),
                new System.Windows.Forms.ToolStripMenuItem("LE&D Display...", global::Chipmunk.Properties.Resources.FontColor, new System.EventHandler(this.ledDisplayToolStripMenuItem_Click)),
                new System.Windows.Forms.ToolStripMenuItem("Dawn/D&usk...", global::Chipmunk.Properties.Resources.SunriseSunset, new System.EventHandler(this.dawnDuskToolStripMenuItem_Click)),
                new System.Windows.Forms.ToolStripSeparator(),
                new System.Windows.Forms.ToolStripMenuItem("Lua &Variables...", global::Chipmunk.Properties.Resources.Lua, new System.EventHandler(this.luaVariablesToolStripMenuItem_Click)),
                new System.Windows.Forms.ToolStripMenuItem("Lua &Environment...", global::Chipmunk.Properties.Resources.Lua, new System.EventHandler(this.luaEnvironmentToolStripMenuItem_Click)),
                new System.Windows.Forms.ToolStripMenuItem("&Reset Scripting Engine", global::Chipmunk.Properties.Resources.Lua, new System.EventHandler(this.resetScriptingEngineToolStripMenuItem_Click))});
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
                new System.Windows.Forms.ToolStripMenuItem("&Feedback...", global::Chipmunk.Properties.Resources.mail, new System.EventHandler(this.feedbackToolStripMenuItem_Click)),
                new System.Windows.Forms.ToolStripMenuItem("&About...", global::Chipmunk.Properties.Resources.Information, new System.EventHandler(this.aboutToolStripMenuItem_Click))});
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.fileToolStripMenuItem, this.toolsToolStripMenuItem, this.helpToolStripMenuItem});
            this.menuStrip.Name = "menuStrip";
            // 
            // panelLed: the two LED lines
            // 
            this.panelLed.BackColor = System.Drawing.Color.Black;
            this.panelLed.Controls.Add(this.ledLine1);
            this.panelLed.Controls.Add(this.ledLine2);
            this.panelLed.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelLed.Height = 48;
            this.ledLine1.Columns = 40;
            this.ledLine1.Location = new System.Drawing.Point(4, 3);
            this.ledLine1.Name = "ledLine1";
            this.ledLine1.Text = "";
            this.ledLine2.Columns = 40;
            this.ledLine2.Location = new System.Drawing.Point(4, 25);
            this.ledLine2.Name = "ledLine2";
            this.ledLine2.Text = "";
            // 
            // splitContainer: command tree | commands and events
            // 
            this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer.Panel1.Controls.Add(this.commandTreeView);
            this.splitContainer.Panel2.Controls.Add(this.splitContainerRight);
            this.splitContainer.Size = new System.Drawing.Size(800, 466);
            this.splitContainer.SplitterDistance = 420;
            this.commandTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.commandTreeView.AllowDrop = true;
            this.commandTreeView.Name = "commandTreeView";
            this.splitContainerRight.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerRight.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainerRight.Panel1.Controls.Add(this.listViewCommands);
            this.splitContainerRight.Panel2.Controls.Add(this.listViewEvents);
            this.splitContainerRight.Panel2.Controls.Add(this.comboBoxEventFilter);
            this.splitContainerRight.Size = new System.Drawing.Size(376, 466);
            this.splitContainerRight.SplitterDistance = 180;
            this.listViewCommands.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewCommands.View = System.Windows.Forms.View.Details;
            this.listViewCommands.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listViewCommands.Columns.Add("Chipmunk Commands", 250);
            this.listViewCommands.FullRowSelect = true;
            this.listViewCommands.Name = "listViewCommands";
            this.listViewCommands.ItemActivate += new System.EventHandler(this.listViewCommands_ItemActivate);
            this.listViewEvents.ItemActivate += new System.EventHandler(this.listViewEvents_ItemActivate);
            this.commandTreeView.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.commandTreeView_NodeMouseDoubleClick);
            this.comboBoxEventFilter.Dock = System.Windows.Forms.DockStyle.Top;
            this.comboBoxEventFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxEventFilter.Name = "comboBoxEventFilter";
            this.listViewEvents.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewEvents.View = System.Windows.Forms.View.Details;
            this.listViewEvents.Columns.Add("Time", 80);
            this.listViewEvents.Columns.Add("Device", 60);
            this.listViewEvents.Columns.Add("Event", 200);
            this.listViewEvents.FullRowSelect = true;
            this.listViewEvents.Name = "listViewEvents";
            // 
            // statusStrip
            // 
            this.statusStrip.Items.Add(this.toolStripStatusLabel);
            this.statusStrip.Name = "statusStrip";
            // 
            // notifyIcon and its menu
            // 
            this.contextMenuStripTray.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                new System.Windows.Forms.ToolStripMenuItem("&Show Window", global::Chipmunk.Properties.Resources.Window, new System.EventHandler(this.ShowWindow)),
                new System.Windows.Forms.ToolStripMenuItem("E&xit", global::Chipmunk.Properties.Resources.Exit, new System.EventHandler(this.ExitClick))});
            this.notifyIcon.ContextMenuStrip = this.contextMenuStripTray;
            this.notifyIcon.Visible = true;
            this.notifyIcon.DoubleClick += new System.EventHandler(this.ShowWindow);
            // 
            // MainForm
            // 
            this.ClientSize = new System.Drawing.Size(800, 560);
            this.Controls.Add(this.splitContainer);
            this.Controls.Add(this.panelLed);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.menuStrip);
            this.MainMenuStrip = this.menuStrip;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            this.splitContainer.ResumeLayout(false);
            this.splitContainerRight.Panel1.ResumeLayout(false);
            this.splitContainerRight.Panel2.ResumeLayout(false);
            this.splitContainerRight.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.MenuStrip menuStrip;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.Panel panelLed;
        private Chipmunk.Windows.Forms.LedLabel ledLine1;
        private Chipmunk.Windows.Forms.LedLabel ledLine2;
        private System.Windows.Forms.SplitContainer splitContainer;
        private Chipmunk.Windows.Forms.CommandTreeView commandTreeView;
        private System.Windows.Forms.SplitContainer splitContainerRight;
        private System.Windows.Forms.ListView listViewCommands;
        private System.Windows.Forms.ComboBox comboBoxEventFilter;
        private System.Windows.Forms.ListView listViewEvents;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel;
        private System.Windows.Forms.NotifyIcon notifyIcon;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripTray;
    }
}
