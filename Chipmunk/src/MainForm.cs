namespace Chipmunk
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Threading;
    using System.Windows.Forms;

    using Chipmunk.Common;
    using Chipmunk.Factory;
    using Chipmunk.Properties;
    using Chipmunk.Windows.Forms;

    /// <summary>
    /// The main window: the command tree, the Chipmunk commands, the events received (filtered by
    /// the event filter), the two LED lines, the menus to the dialogs, and the tray icon that
    /// shows the window or exits. Closing the window hides it to the tray; Exit ends Chipmunk.
    /// </summary>
    internal partial class MainForm : Form
    {
        private delegate void ExitHandler(bool prompt);

        private bool exiting;

        internal MainForm()
        {
            InitializeComponent();
            Icon = Resources.AppIcon;
            notifyIcon.Icon = Resources.AppIcon;
            notifyIcon.Text = Application.ProductName;
            Text = FileIO.Text;
            ApplyLedThemes();
            // size, state and place as the settings keep them; a window never placed is centred
            Size = IsolatedStorage.Settings.FormSize;
            WindowState = IsolatedStorage.Settings.FormState;
            if (IsolatedStorage.Settings.Location != Point.Empty)
            {
                StartPosition = FormStartPosition.Manual;
                Location = IsolatedStorage.Settings.Location;
            }

            commandTreeView.DataSource = StateService.CommandTreeProvider;
            commandTreeView.CommandTreeContextMenu = new CommandTreeContextMenu(commandTreeView);

            // The loader raises these on its own thread as soon as it starts, so the handle is
            // made here: InvokeRequired and BeginInvoke need it, and without it a handler would
            // touch the controls from the loader's thread.
            CreateHandle();

            FileIO.CommandTreeDataLoaded += new EventHandler(this.FileIO_CommandTreeDataLoaded);
            Loader.PopulateChipmunkCommandsList += new EventHandler(this.Loader_PopulateChipmunkCommandsList);
            Loader.PopulateEventFilterCombo += new EventHandler(this.Loader_PopulateEventFilterCombo);
            StateService.ChangeState += new ChangeStateHandler(this.StateService_ChangeState);
            PluginHost.GetInstance().PluginEvent += new PluginHostEventHandler(this.PluginHost_PluginEvent);
            EventService.GetInstance().HotTrack += new HotTrackingHandler(this.EventService_HotTrack);
        }

        /// <summary>
        /// Prepares the window without showing it; Chipmunk then runs from the tray icon.
        /// </summary>
        internal void Initialize()
        {
            notifyIcon.Visible = true;
        }

        /// <summary>
        /// Ends Chipmunk: sends OnChipmunkClose, unloads the plugins, stops logging, saves the
        /// settings and ends the application. With prompt, unsaved command tree changes are
        /// offered for saving first and Cancel keeps Chipmunk running.
        /// </summary>
        internal void Exit(bool prompt)
        {
            if (InvokeRequired)
            {
                Invoke(new ExitHandler(this.Exit), new object[] { prompt });
                return;
            }

            if (prompt && StateService.CommandTreeChanged)
            {
                DialogResult result = MessageBox.Show(this, "The Command Tree has changed. Save the changes?",
                    Application.ProductName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                if (result == DialogResult.Cancel)
                {
                    return;
                }
                if (result == DialogResult.Yes)
                {
                    FileIO.SaveCommandTree(true);
                }
            }

            exiting = true;
            try
            {
                if (StateService.ChipmunkEvents.Contains(EventType.OnChipmunkClose))
                {
                    PluginHost.GetInstance().SendInternalEvent(StateService.ChipmunkEvents[EventType.OnChipmunkClose].GetPayload().ToPluginPayload());
                    // let the event reach the command tree and the plugins before they unload
                    for (int i = 0; i < 10; i++)
                    {
                        Application.DoEvents();
                        Thread.Sleep(50);
                    }
                }
                Loader.GetInstance().UnloadPlugins();
            }
            catch (Exception e)
            {
                LoggingService.AddLogEntry("Exit", e.ToString(), LogEntryType.Error);
            }
            LoggingService.Stop();
            // the window's size, state and place are saved with the settings
            IsolatedStorage.Settings.FormState = WindowState;
            IsolatedStorage.Settings.FormSize = Size;
            IsolatedStorage.Settings.Location = Location;
            IsolatedStorage.SaveSettings();
            notifyIcon.Visible = false;
            Application.Exit();
        }

        private void ApplyLedThemes()
        {
            IsolatedStorage.Settings.LCDLine1.SetLEDLabel(ledLine1);
            IsolatedStorage.Settings.LCDLine2.SetLEDLabel(ledLine2);
        }

        /// <summary>
        /// Runs a handler on the window's thread; handlers raised by other threads are queued so
        /// they never wait on the window.
        /// </summary>
        private void OnWindowThread(MethodInvoker method)
        {
            if (IsDisposed)
            {
                return;
            }
            if (InvokeRequired)
            {
                BeginInvoke(method);
            }
            else
            {
                method();
            }
        }

        #region Loader, FileIO, StateService and PluginHost events

        private void FileIO_CommandTreeDataLoaded(object sender, EventArgs e)
        {
            OnWindowThread(delegate
            {
                commandTreeView.Fill();
                if (commandTreeView.Nodes.Count > 0)
                {
                    commandTreeView.Nodes[0].Expand();
                }
                Text = FileIO.Text;
            });
        }

        private void Loader_PopulateChipmunkCommandsList(object sender, EventArgs e)
        {
            OnWindowThread(delegate
            {
                listViewCommands.BeginUpdate();
                listViewCommands.Items.Clear();
                foreach (ChipmunkCommand command in StateService.ChipmunkCommands)
                {
                    ListViewItem item = new ListViewItem(command.Name);
                    item.Tag = command;
                    listViewCommands.Items.Add(item);
                }
                listViewCommands.EndUpdate();
            });
        }

        private void Loader_PopulateEventFilterCombo(object sender, EventArgs e)
        {
            OnWindowThread(delegate
            {
                comboBoxEventFilter.Items.Clear();
                foreach (EventFilter filter in StateService.ChipmunkEventFilters)
                {
                    comboBoxEventFilter.Items.Add(filter);
                }
                if (comboBoxEventFilter.Items.Count > 0)
                {
                    comboBoxEventFilter.SelectedIndex = 0;
                }
            });
        }

        private void StateService_ChangeState(object sender, ChangeStateEventArgs e)
        {
            // raised under StateService's lock: read nothing back from StateService here
            Status status = e.NewStatus;
            OnWindowThread(delegate
            {
                toolStripStatusLabel.Text = status.ToString();
                ledLine2.Text = status.ToString();
            });
        }

        private void PluginHost_PluginEvent(object sender, PluginHostEventArgs e)
        {
            Plugins.Interfaces.IPayload payload = e.Payload;
            OnWindowThread(delegate
            {
                ledLine1.Text = payload.EventString;
                EventFilter filter = comboBoxEventFilter.SelectedItem as EventFilter;
                if (filter == null || filter.EventFilterType == EventFilterType.None ||
                    (filter.EventFilterType != EventFilterType.All && filter.DeviceID != payload.DeviceID))
                {
                    return;
                }
                ListViewItem item = new ListViewItem(new string[] { DateTime.Now.ToLongTimeString(), payload.DeviceID.ToString(), payload.EventString });
                item.Tag = payload;
                listViewEvents.Items.Insert(0, item);
                if (listViewEvents.Items.Count > 500)
                {
                    listViewEvents.Items.RemoveAt(500);
                }
            });
        }

        private void EventService_HotTrack(object sender, HotTrackingEventArgs e)
        {
            TreeNode node = e.TreeNode;
            OnWindowThread(delegate
            {
                if (node != null && node.TreeView == commandTreeView)
                {
                    commandTreeView.SelectedNode = node;
                }
            });
        }

        /// <summary>
        /// Opens the dialog of the activated Chipmunk command for the command selected in the
        /// tree; what the dialog returns becomes that command's payload.
        /// </summary>
        private void listViewCommands_ItemActivate(object sender, EventArgs e)
        {
            CommandTreeNode node = commandTreeView.SelectedNode as CommandTreeNode;
            Chipmunk.CommandTree.Command command = node == null ? null : node.CommandTreeComponent as Chipmunk.CommandTree.Command;
            if (command == null || listViewCommands.SelectedItems.Count == 0)
            {
                MessageBox.Show(this, "Select a command in the Command Tree first.", Application.ProductName);
                return;
            }

            commandTreeView.EditCommand((ChipmunkCommand)listViewCommands.SelectedItems[0].Tag);
        }

        /// <summary>
        /// Makes the activated received event the payload of the event selected in the tree.
        /// </summary>
        private void listViewEvents_ItemActivate(object sender, EventArgs e)
        {
            if (listViewEvents.SelectedItems.Count > 0)
            {
                commandTreeView.SetEventPayload(new Chipmunk.CommandTree.Payload((Plugins.Interfaces.IPayload)listViewEvents.SelectedItems[0].Tag));
            }
        }

        /// <summary>
        /// Opens the learn dialog of a double-clicked event, or the command dialog of a
        /// double-clicked command, of the plugin that its payload names (without a payload, the
        /// plugin chosen in the event filter); what the plugin returns becomes its payload.
        /// </summary>
        private void commandTreeView_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            CommandTreeNode node = e.Node as CommandTreeNode;
            Chipmunk.CommandTree.Event treeEvent = node == null ? null : node.CommandTreeComponent as Chipmunk.CommandTree.Event;
            Chipmunk.CommandTree.Command command = node == null ? null : node.CommandTreeComponent as Chipmunk.CommandTree.Command;
            Chipmunk.CommandTree.Payload payload = treeEvent != null ? treeEvent.GetPayload() : command != null ? command.GetPayload() : null;
            EventFilter filter = comboBoxEventFilter.SelectedItem as EventFilter;
            int deviceID = payload != null ? payload.DeviceID : filter != null && filter.EventFilterType == EventFilterType.PluginEvent ? filter.DeviceID : 0;
            // device 0 is Chipmunk's own: its commands open from the Chipmunk Commands list; a
            // plugin without a learn dialog gives its events through the received events list
            if ((treeEvent == null && command == null) || deviceID <= 0)
            {
                return;
            }
            LearnDialog learnDialog = PluginHost.GetInstance().GetPluginLearnDialog(deviceID);
            if (treeEvent != null && (learnDialog == LearnDialog.NoGui || learnDialog == LearnDialog.MiniDialog))
            {
                return;
            }
            if (command != null && !PluginHost.GetInstance().GetPluginUsesCommandDialog(deviceID))
            {
                return;
            }

            commandTreeView.SelectedNode = node;
            Plugins.Interfaces.IPayload old = payload == null ? null : payload.ToPluginPayload();
            Plugins.Interfaces.IPayload result = treeEvent != null
                ? PluginHost.GetInstance().LaunchPluginLearnDialog(deviceID, old)
                : PluginHost.GetInstance().LaunchCommandDialog(deviceID, old);
            if (result == null)
            {
                return;
            }
            if (treeEvent != null)
            {
                commandTreeView.SetEventPayload(new Chipmunk.CommandTree.Payload(result));
            }
            else
            {
                commandTreeView.SetCommandPayload(new Chipmunk.CommandTree.Payload(result));
            }
        }

        #endregion

        #region Window and tray icon

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // closing the window hides it; Exit ends Chipmunk
            if (!exiting && e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }

        private void ShowWindow(object sender, EventArgs e)
        {
            Show();
            if (WindowState == FormWindowState.Minimized)
            {
                WindowState = FormWindowState.Normal;
            }
            Activate();
        }

        private void HideWindow(object sender, EventArgs e)
        {
            Hide();
        }

        private void ExitClick(object sender, EventArgs e)
        {
            Exit(true);
        }

        #endregion

        #region Menus

        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FileIO.OpenFile();
        }

        private void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FileIO.SaveCommandTree(true);
            Text = FileIO.Text;
        }

        private void pluginManagerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (ManagePlugins dialog = new ManagePlugins())
            {
                dialog.ShowDialog(this);
            }
        }

        private void loggingManagerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (ManageLogging dialog = new ManageLogging())
            {
                dialog.ShowDialog(this);
            }
        }

        private void ledDisplayToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (ConfigureLED dialog = new ConfigureLED())
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    ApplyLedThemes();
                }
            }
        }

        private void dawnDuskToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (DawnDuskSettings dialog = new DawnDuskSettings())
            {
                dialog.ShowDialog(this);
            }
        }

        private void luaVariablesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (LuaVariableViewer dialog = new LuaVariableViewer())
            {
                dialog.ShowDialog(this);
            }
        }

        private void luaEnvironmentToolStripMenuItem_Click(object sender, EventArgs e)
        {
            LuaEnvironmentViewer viewer = LuaEnvironmentViewer.GetInstance();
            viewer.Show();
            viewer.Activate();
        }

        private void resetScriptingEngineToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ScriptingHost.GetInstance().ResetScriptingEngine();
        }

        private void feedbackToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (Feedback dialog = new Feedback())
            {
                dialog.ShowDialog(this);
            }
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (AboutBox dialog = new AboutBox())
            {
                dialog.ShowDialog(this);
            }
        }

        #endregion
    }
}
