/*
 * Shows a settings dialog for GC-100 units, with one tab per connected unit and controls to
 * register a new IP address, reconnect to a saved one, unregister a saved one and set a shared
 * timeout. On load it pairs each connected unit in Program.gc100Collection with its saved entry in
 * Program.gc100Settings. It also fills the drop-down with saved addresses that have no live
 * connection. The Register/Connect button starts an asynchronous connect, and OnConnectCompleted
 * then either creates a new settings entry or restores a saved one before adding a tab. The
 * button's Tag holds the label to restore once an attempt ends, while the Text "Cancel" marks an
 * attempt still in progress.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;

using Chipmunk.Common;
using Chipmunk.Plugins;
using Chipmunk.Plugins.Interfaces;

namespace Chipmunk.Plugins.GC100
{
    using NorsaVio;

    internal class SettingsDialog : System.Windows.Forms.Form
    {
        private GC100Collection gcc = new GC100Collection();
        private Program program;
        /// <summary>
        /// Latest connect attempt started by this dialog; kept so the Cancel button can call
        /// CancelAsync on it.
        /// </summary>
        private GC100 currentGC100;
        private Button buttonSearch;
        private Button buttonOK;
        private Label labelTimeout;
        private NumericUpDown numericTimeout;
        private Label labelSeconds;
        private TabControl tabControlGC100Collection;
        private ComboBox comboBoxIP;
        private Button buttonUnregister;
        private LinkLabel linkLabel1;
        private HelpProvider helpProvider1;
        private System.ComponentModel.Container components;

        internal SettingsDialog(Program program)
        {
            this.program = program;

            InitializeComponent();

            Icon = Resources.GetIcon("App.ico");

            // Initialize help system
            helpProvider1.HelpNamespace = Path.Combine(Application.StartupPath, "Help\\chipmunk.chm");

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.buttonSearch = new System.Windows.Forms.Button();
            this.tabControlGC100Collection = new System.Windows.Forms.TabControl();
            this.buttonOK = new System.Windows.Forms.Button();
            this.labelTimeout = new System.Windows.Forms.Label();
            this.numericTimeout = new System.Windows.Forms.NumericUpDown();
            this.labelSeconds = new System.Windows.Forms.Label();
            this.comboBoxIP = new System.Windows.Forms.ComboBox();
            this.buttonUnregister = new System.Windows.Forms.Button();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.helpProvider1 = new System.Windows.Forms.HelpProvider();
            ((System.ComponentModel.ISupportInitialize)(this.numericTimeout)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonSearch
            // 
            this.buttonSearch.Location = new System.Drawing.Point(136, 7);
            this.buttonSearch.Name = "buttonSearch";
            this.buttonSearch.Size = new System.Drawing.Size(75, 23);
            this.buttonSearch.TabIndex = 1;
            this.buttonSearch.Text = "Register";
            this.buttonSearch.Click += new System.EventHandler(this.buttonSearch_Click);
            // 
            // tabControlGC100Collection
            // 
            this.tabControlGC100Collection.Location = new System.Drawing.Point(8, 40);
            this.tabControlGC100Collection.Name = "tabControlGC100Collection";
            this.tabControlGC100Collection.SelectedIndex = 0;
            this.tabControlGC100Collection.Size = new System.Drawing.Size(550, 450);
            this.tabControlGC100Collection.TabIndex = 2;
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(247, 496);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 3;
            this.buttonOK.Text = "OK";
            // 
            // labelTimeout
            // 
            this.labelTimeout.Location = new System.Drawing.Point(392, 12);
            this.labelTimeout.Name = "labelTimeout";
            this.labelTimeout.Size = new System.Drawing.Size(48, 16);
            this.labelTimeout.TabIndex = 4;
            this.labelTimeout.Text = "Timeout";
            this.labelTimeout.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // numericTimeout
            // 
            this.numericTimeout.Location = new System.Drawing.Point(440, 8);
            this.numericTimeout.Maximum = new decimal(new int[] {
                                                                    60,
                                                                    0,
                                                                    0,
                                                                    0});
            this.numericTimeout.Minimum = new decimal(new int[] {
                                                                    1,
                                                                    0,
                                                                    0,
                                                                    0});
            this.numericTimeout.Name = "numericTimeout";
            this.numericTimeout.Size = new System.Drawing.Size(64, 20);
            this.numericTimeout.TabIndex = 5;
            this.numericTimeout.Value = new decimal(new int[] {
                                                                  10,
                                                                  0,
                                                                  0,
                                                                  0});
            this.numericTimeout.ValueChanged += new System.EventHandler(this.numericTimeout_ValueChanged);
            this.numericTimeout.Validating += new System.ComponentModel.CancelEventHandler(this.numericTimeout_Validating);
            // 
            // labelSeconds
            // 
            this.labelSeconds.Location = new System.Drawing.Point(504, 12);
            this.labelSeconds.Name = "labelSeconds";
            this.labelSeconds.Size = new System.Drawing.Size(56, 16);
            this.labelSeconds.TabIndex = 6;
            this.labelSeconds.Text = "seconds";
            this.labelSeconds.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // comboBoxIP
            // 
            this.comboBoxIP.Location = new System.Drawing.Point(8, 8);
            this.comboBoxIP.Name = "comboBoxIP";
            this.comboBoxIP.Size = new System.Drawing.Size(121, 21);
            this.comboBoxIP.TabIndex = 7;
            this.comboBoxIP.Text = "192.168.1.70";
            this.comboBoxIP.SelectedIndexChanged += new System.EventHandler(this.comboBoxIP_SelectedIndexChanged);
            this.comboBoxIP.TextChanged += new System.EventHandler(this.comboBoxIP_TextChanged);
            // 
            // buttonUnregister
            // 
            this.buttonUnregister.Location = new System.Drawing.Point(216, 7);
            this.buttonUnregister.Name = "buttonUnregister";
            this.buttonUnregister.Size = new System.Drawing.Size(75, 23);
            this.buttonUnregister.TabIndex = 8;
            this.buttonUnregister.Text = "Unregister";
            this.buttonUnregister.Visible = false;
            this.buttonUnregister.Click += new System.EventHandler(this.buttonUnregister_Click);
            // 
            // linkLabel1
            // 
            this.linkLabel1.Location = new System.Drawing.Point(512, 504);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new System.Drawing.Size(48, 16);
            this.linkLabel1.TabIndex = 9;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Text = "F1 Help";
            this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
            // 
            // helpProvider1
            // 
            this.helpProvider1.HelpNamespace = @"chipmunk.chm";
            // 
            // SettingsDialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(568, 525);
            this.Controls.Add(this.linkLabel1);
            this.Controls.Add(this.buttonUnregister);
            this.Controls.Add(this.comboBoxIP);
            this.Controls.Add(this.labelSeconds);
            this.Controls.Add(this.numericTimeout);
            this.Controls.Add(this.labelTimeout);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.tabControlGC100Collection);
            this.Controls.Add(this.buttonSearch);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.helpProvider1.SetHelpKeyword(this, "GC100.htm#Settings");
            this.helpProvider1.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.Topic);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingsDialog";
            this.helpProvider1.SetShowHelp(this, true);
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "GC-100 Settings";
            this.Load += new System.EventHandler(this.SettingsDialog_Load);
            ((System.ComponentModel.ISupportInitialize)(this.numericTimeout)).EndInit();
            this.ResumeLayout(false);

        }

        #region Dialog Event Handlers
        private void SettingsDialog_Load(object sender, System.EventArgs e)
        {
            // GC100.Timeout is in milliseconds and integer division truncates it, so 10500 becomes
            // 10 seconds. NumericUpDown throws if Value falls outside its 1 to 60 range.
            numericTimeout.Value = (decimal)(GC100.Timeout / 1000);
            
            // Set up GC100UserControls
            foreach (GC100 gc100 in Program.gc100Collection)
            {
                // Each unit gets its own try block, so a failure while building one tab is logged
                // as a plugin error and the loop carries on with the remaining units.
                try
                {
                    // The settings associated with a connected GC100 are kept in
                    // Program.gc100Settings
                    GC100 settings = Program.gc100Settings.GC100Collection[gc100.IPAddress];
                    // Create new GC100UserControl
                    GC100UserControl control = new GC100UserControl(gc100, settings, program);
                    // Create new tab for adding to tabControlGC100Collection
                    int number = Program.gc100Collection.IndexOf(gc100) + 1;
                    // An empty friendly name falls back to the unit's 1-based position, so the
                    // third connected unit is titled "GC-100 Unit 3".
                    string friendlyName = (gc100.FriendlyName == "" ? "GC-100 Unit " + number.ToString() : gc100.FriendlyName);
                    TabPage tab = new TabPage(friendlyName);
                    tab.Controls.Add(control);
                    // Add new tab to tabControlGC100Collection
                    tabControlGC100Collection.TabPages.Add(tab);
                }
                catch (Exception ex)
                {
                    LogEntry le = new LogEntry();
                    le.Caption = "Plugin Error";
                    le.Description = ex.ToString();
                    le.LogEntryTime = DateTime.Now;
                    le.LogEntryType = LogEntryType.Error;
                    le.PluginID = Program.pluginID;
                    le.PluginName = Program.name;
                    Program.pluginHost.AddLogEntry(le);
                }
            }

            // The following loop sets up the drop down combo box list of known IP
            // addresses that are not connected
            foreach (GC100 gc100 in Program.gc100Settings.GC100Collection)
            {
                try
                {
                    // A saved address is added to the drop-down only when the live collection's
                    // indexer returns null for it, meaning it has no open connection.
                    if (Program.gc100Collection[gc100.IPAddress] == null)
                        comboBoxIP.Items.Add(gc100.IPAddress);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.ToString());
                }
            }

            // Sets the initial button state from the combo's default text. A valid address with no
            // saved entry gets Register, and a saved but unconnected one gets Connect plus
            // Unregister. An already connected address matches neither branch and keeps the
            // designer state.
            if (IPAddressValid(comboBoxIP.Text))
            {
                if (NotRegistered(comboBoxIP.Text))
                {
                    buttonSearch.Text = "Register";
                    buttonSearch.Tag = "Register";
                    buttonUnregister.Hide();
                }
                else if (Program.gc100Collection[comboBoxIP.Text] == null)
                {
                    buttonSearch.Text = "Connect";
                    buttonSearch.Tag = "Connect";
                    buttonUnregister.Show();               
                }
            }
        }

        // This method is called from the outside when an error occurs reconnecting to a registered device
        internal void UpdateAfterReconnectFailure(string ipAddress)
        {
            // Assigning Text raises TextChanged, which resets the button to Register and hides
            // Unregister. The following lines must therefore run after this assignment to leave
            // the Connect state in place.
            comboBoxIP.Text = ipAddress;
            buttonSearch.Text = "Connect";
            buttonSearch.Tag = "Connect";
            buttonUnregister.Show();
        }

        private void numericTimeout_ValueChanged(object sender, EventArgs e)
        {
            // Converts seconds to milliseconds, so 15 becomes 15000. The value is written both to
            // the static GC100.Timeout and to the saved settings used by later ConnectAsync calls.
            GC100.Timeout = (int)numericTimeout.Value * 1000;
            Program.gc100Settings.Timeout = GC100.Timeout;
        }

        private void numericTimeout_Validating(object sender, CancelEventArgs e)
        {
            // Repeats the same two writes when the control is validated, so the stored timeout
            // matches the displayed value at that point as well.
            GC100.Timeout = (int)numericTimeout.Value * 1000;
            Program.gc100Settings.Timeout = GC100.Timeout;
        }

        private void buttonSearch_Click(object sender, System.EventArgs e)
        {
            // While an attempt is pending the button reads "Cancel". Clicking it asks the pending
            // GC100 to cancel, and the result arrives through OnConnectCompleted with Cancelled
            // set.
            if (buttonSearch.Text == "Cancel")
            {
                if (currentGC100 != null)
                    currentGC100.CancelAsync();
            }
            else if (IPAddressValid(comboBoxIP.Text))
            {
                // The Register and Connect branches start identical attempts. Which way the result
                // is handled is decided later in OnConnectCompleted, which repeats the
                // NotRegistered check. If the address is already connected, neither branch runs
                // and the click does nothing.
                if (NotRegistered(comboBoxIP.Text))
                {
                    GC100 gc = new GC100(IPAddress.Parse(comboBoxIP.Text));
                    currentGC100 = gc;
                    WireUpEvents(gc);
                    // Events are wired before the attempt starts so no completion is missed. The
                    // instance passed as user state comes back as e.UserState. The combo and OK
                    // are disabled so the address cannot change while the attempt runs.
                    gc.ConnectAsync(Program.gc100Settings.Timeout, gc);
                    comboBoxIP.Enabled = false;
                    buttonOK.Enabled = false;
                    buttonSearch.Text = "Cancel";
                }
                else if (Program.gc100Collection[comboBoxIP.Text] == null)
                {
                    GC100 gc = new GC100(IPAddress.Parse(comboBoxIP.Text));
                    currentGC100 = gc;
                    WireUpEvents(gc);
                    gc.ConnectAsync(Program.gc100Settings.Timeout, gc);
                    comboBoxIP.Enabled = false;
                    buttonOK.Enabled = false;
                    buttonSearch.Text = "Cancel";
                }
            }
            else
            {
                MessageBox.Show("The IP Address is invalid", "Invalid IP Address");
            }
        }

        private void comboBoxIP_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Applies the same Register/Connect decision as Load when an address is picked from
            // the drop-down list.
            if (IPAddressValid(comboBoxIP.Text))
            {
                if (NotRegistered(comboBoxIP.Text))
                {
                    buttonSearch.Text = "Register";
                    buttonSearch.Tag = "Register";
                    buttonUnregister.Hide();
                }
                else if (Program.gc100Collection[comboBoxIP.Text] == null)
                {
                    buttonSearch.Text = "Connect";
                    buttonSearch.Tag = "Connect";
                    buttonUnregister.Show();
                }
            }
        }

        private void comboBoxIP_TextChanged(object sender, System.EventArgs e)
        {
            // Any edit to the address drops back to the Register state. A valid saved address
            // switches to Connect again only through SelectedIndexChanged.
            buttonSearch.Text = "Register";
            buttonSearch.Tag = "Register";
            buttonUnregister.Hide();
        }

        private void buttonUnregister_Click(object sender, System.EventArgs e)
        {
            // Removes only an address that is saved but not connected, deleting it from both the
            // saved settings and the drop-down. A failure during removal is traced, and the
            // buttons are still switched back to the Register state.
            if (IPAddressValid(comboBoxIP.Text))
            {
                // Remove a previously saved GC-100 from Program.gc100Settings.GC100Collection
                if(Program.gc100Collection[comboBoxIP.Text] == null && Program.gc100Settings.GC100Collection[comboBoxIP.Text] != null)
                {
                    try
                    {
                        GC100 g1 = Program.gc100Settings.GC100Collection[comboBoxIP.Text];
                        Program.gc100Settings.GC100Collection.Remove(g1);
                        comboBoxIP.Items.Remove(comboBoxIP.Text);
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(ex.ToString());
                    }
                    buttonUnregister.Hide();
                    buttonSearch.Text = "Register";
                }
            }
        }

        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Help.ShowHelp(this, helpProvider1.HelpNamespace, "GC100.htm#Settings");
        }

        #endregion
      
        #region Helper Methods
        /// <summary>
        /// An address counts as valid exactly when IPAddress.Parse succeeds. Any exception,
        /// including one for null or empty text, yields false.
        /// </summary>
        private bool IPAddressValid(string ipAddress)
        {
            try
            {
                IPAddress.Parse(ipAddress);
                return true;
            }
            catch
            {
                return false;
            }
        }

        // Check the saved settings to determine
        //      if the IP address has been registered with Chipmunk yet
        private bool NotRegistered(string ipAddress)
        {
            foreach (GC100 gc100 in Program.gc100Settings.GC100Collection)
            {
                if (gc100.IPAddress == ipAddress)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Builds a new settings entry by copying the unit's identity fields and the address and
        /// friendly name of each serial, relay and IR connector. It appends the entry to the saved
        /// collection and returns it so the caller can set its friendly name.
        /// </summary>
        private GC100 AddAdapterToSettings(GC100 gc100)
        {
            GC100 settingsEntry = new GC100();

            settingsEntry.IPAddress = gc100.IPAddress.ToString();
            settingsEntry.FriendlyName = gc100.FriendlyName;
            settingsEntry.ProductName = gc100.ProductName;
            settingsEntry.Location = gc100.Location;
            settingsEntry.Description = gc100.Description;

            foreach (SerialConnector sc in gc100.SerialConnectors)
            {
                SerialConnector newsc = new SerialConnector();

                newsc.Address = sc.Address;
                newsc.FriendlyName = sc.FriendlyName;

                settingsEntry.SerialConnectors.Add(newsc);
            }

            foreach (RelayConnector rc in gc100.RelayConnectors)
            {
                RelayConnector newrc = new RelayConnector();

                newrc.Address = rc.Address;
                newrc.FriendlyName = rc.FriendlyName;

                settingsEntry.RelayConnectors.Add(newrc);
            }

            foreach (IRConnector irc in gc100.IRConnectors)
            {
                IRConnector newirc = new IRConnector();

                newirc.Address = irc.Address;
                newirc.FriendlyName = irc.FriendlyName;

                settingsEntry.IRConnectors.Add(newirc);
            }

            Program.gc100Settings.GC100Collection.Add(settingsEntry);
            return settingsEntry;
        }
 
        private void WireUpEvents(GC100 gc)
        {
            // Connect completion is handled by this dialog. Disconnect, load, input,
            // unknown-command and serial events are routed to the Program instance passed to the
            // constructor.
            gc.ConnectCompleted += new System.ComponentModel.AsyncCompletedEventHandler(this.OnConnectCompleted);
            gc.Disconnected += new GC100Handler(program.OnDisconnected);
            gc.Loaded += new GC100Handler(program.OnLoaded);
            gc.InputChange += new StateChangeHandler(program.OnInputChange);
            gc.UnknownCommand += new UnknownCommandHandler(program.OnUnknownCommand);
            gc.SerialReceive += new SerialHandler(program.OnSerialReceive);
        }
        #endregion

        #region Async Event Handler
        /// <summary>
        /// Runs when an attempt finishes. It re-enables the controls and restores the button label
        /// from Tag, so a connect started from Register shows Register again. Error is checked
        /// before Cancelled, so a failed attempt reports only its error.
        /// </summary>
        private void OnConnectCompleted(object sender, AsyncCompletedEventArgs e)
        {
            comboBoxIP.Enabled = true;
            buttonOK.Enabled = true;
            buttonSearch.Text = (string)buttonSearch.Tag;

            if (e.Error != null)
            {
                MessageBox.Show(e.Error.Message, "Connection Error");
            }
            else if (e.Cancelled)
            {
                MessageBox.Show("Connection attempt cancelled by user", "Connection Cancelled");
            }
            else if (!e.Cancelled)
            {
                // The address now has a live connection, so it can no longer be unregistered from
                // this dialog.
                if (buttonUnregister.Visible)
                {
                    buttonUnregister.Hide();
                }
                GC100 gc100 = (GC100)e.UserState;

                // The combo is disabled during the attempt, so its text is still the address that
                // was connected.
                if (NotRegistered(comboBoxIP.Text))
                {
                    // Add the new connection info to the settings collection
                    GC100 settingsAdapter = AddAdapterToSettings(gc100);
                    // Add the newly connected GC100 to collection of connected GC100s
                    Program.gc100Collection.Add(gc100);
                    // Create GC100UserControl for this connection and add to
                    //      the connection collection tab control
                    int number = Program.gc100Settings.GC100Collection.IndexOf(settingsAdapter) + 1;
                    string friendlyName = "GC-100 Unit " + number.ToString();
                    settingsAdapter.FriendlyName = friendlyName;
                    gc100.FriendlyName = friendlyName;
                    TabPage tabPage = new TabPage(friendlyName);
                    GC100UserControl userControl = new GC100UserControl(gc100, settingsAdapter, program);
                    tabPage.Controls.Add(userControl);
                    tabControlGC100Collection.TabPages.Add(tabPage);
                    tabControlGC100Collection.SelectedIndex = tabControlGC100Collection.TabPages.IndexOf(tabPage);
                    // Leaves the button reading Connect for the address just registered. The
                    // drop-down is not changed in this branch.
                    buttonSearch.Text = "Connect";
                }
                else if (Program.gc100Collection[comboBoxIP.Text] == null)
                {
                    // Add the newly connected GC100 to collection of connected GC100s
                    Program.gc100Collection.Add(gc100);
                    /* 
                     * Retrieve the settings info and add to
                     *    gc100 to update its info per the settings info.
                     *    If you don't do this, any links to objects on 
                     *    mapped buttons etc won't connect correctly,
                     *    even if the connection is made
                     */
                    GC100 settings = Program.gc100Settings.GC100Collection[comboBoxIP.Text];
                    gc100.RestoreSettings(settings);

                    // Create GC100UserControl for this connection and add to
                    //      the connection collection tab control
                    int number = Program.gc100Collection.IndexOf(gc100) + 1;
                    // The saved friendly name is kept, and an empty one falls back to the unit's
                    // 1-based position in the live collection. The tab's control gets the saved
                    // entry, the same pairing Load uses.
                    string friendlyName = (settings.FriendlyName == "" ? "GC-100 Unit " + number.ToString() : settings.FriendlyName);
                    gc100.FriendlyName = friendlyName;
                    TabPage tabPage = new TabPage(friendlyName);
                    GC100UserControl userControl = new GC100UserControl(gc100, settings, program);
                    tabPage.Controls.Add(userControl);
                    tabControlGC100Collection.TabPages.Add(tabPage);
                    tabControlGC100Collection.SelectedIndex = tabControlGC100Collection.TabPages.IndexOf(tabPage);
                    buttonSearch.Text = "Register";
                    // Removes the newly connected address from the drop-down, as Load does.
                    // FindStringExact matches the whole text, ignores case and returns the first hit.
                    int index = comboBoxIP.FindStringExact(comboBoxIP.Text);
                    // FindStringExact returns -1 when the address is not listed, for example when
                    // it was typed in rather than picked, and in that case nothing is removed.
                    if (index >= 0)
                        comboBoxIP.Items.RemoveAt(index);
                }
            }
        }
        #endregion
    }
}
