/*
 * The main remote-control window. On load it reads the saved user settings and has the loader
 * build the UI from an XML file, then starts a RemoteClient. A 500 ms timer keeps restarting the
 * client and resending the invite until OnJoined switches it off. A click on a loaded button sends
 * that button's Tag as a payload, and incoming payload variables set the text of controls with
 * matching names. Opening a file or changing ports stops the client, saves the settings, reloads
 * and starts a new client.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows.Forms;


using Chipmunk.Plugins.Interfaces;
using Chipmunk.Plugins.Remoting.Framework;
using Settings = Chipmunk.Plugins.Remoting.Framework.Settings;


namespace Chipmunk.Remote.Universal {
    public class Form1 : System.Windows.Forms.Form {

        #region Fields/Props

        private System.ComponentModel.IContainer components;
        private MainMenu mainMenu1;
        private MenuItem menuFile;
        private MenuItem menuExit;
        private MenuItem menuOpenFile;
        private MenuItem menuView;
        private MenuItem menuViewMessages;
        private MenuItem menuConfigure;
        private MenuItem menuSettings;
        private System.Windows.Forms.Timer timer1;
        private OpenFileDialog openFileDialog1;
        /// <summary>
        /// Lazily filled caches behind UserAppDataPath and UserAppDocPath.
        /// </summary>
        private string userAppDataPath = null;
        private string userAppDocPath = null;
        private UserSettings settings = null;
        private Loader loader = null;
        private RemoteClient client = null;
        private ReceiveInvoker receiveInvoker = null;

        /// <summary>
        /// The settings file sits in the per-user application data folder, or in the documents
        /// folder on Windows CE.
        /// </summary>
        internal string SettingsPath {
            get {
                return Path.Combine(this.UserAppDataPath, "settings.config");
            }
        }

        /// <summary>
        /// On Windows CE this returns UserAppDocPath without caching it in userAppDataPath.
        /// Elsewhere the folder is created on first access and the path is cached.
        /// </summary>
        internal string UserAppDataPath {
            get {
                if (this.userAppDataPath == null) {
                    if (System.Environment.OSVersion.Platform == PlatformID.WinCE) {
                        return this.UserAppDocPath;
                    }
                    string specialPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
                    this.userAppDataPath = Path.Combine(specialPath, @"Example Media Works\Chipmunk Remote Control\2.0");

                    if (!Directory.Exists(this.userAppDataPath)) {
                            Directory.CreateDirectory(this.userAppDataPath);
                    }
                }
                return this.userAppDataPath;
            }
        }

        internal string UserAppDocPath {
            get {
                // The documents subfolder is created the first time the path is read, so later
                // file writes into it have a directory to land in.
                if (this.userAppDocPath == null) {
                    string specialPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                    this.userAppDocPath = Path.Combine(specialPath, "Chipmunk Remote");
                    if (!Directory.Exists(this.userAppDocPath)) {
                        Directory.CreateDirectory(this.userAppDocPath);
                    }
                }
                return this.userAppDocPath;
            }
        }

        #endregion

        #region ctor/dispose 

        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (this.components != null) {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuFile = new System.Windows.Forms.MenuItem();
            this.menuOpenFile = new System.Windows.Forms.MenuItem();
            this.menuExit = new System.Windows.Forms.MenuItem();
            this.menuView = new System.Windows.Forms.MenuItem();
            this.menuViewMessages = new System.Windows.Forms.MenuItem();
            this.menuConfigure = new System.Windows.Forms.MenuItem();
            this.menuSettings = new System.Windows.Forms.MenuItem();
            this.timer1 = new System.Windows.Forms.Timer();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuFile);
            this.mainMenu1.MenuItems.Add(this.menuView);
            this.mainMenu1.MenuItems.Add(this.menuConfigure);
            // 
            // menuFile
            // 
            this.menuFile.MenuItems.Add(this.menuOpenFile);
            this.menuFile.MenuItems.Add(this.menuExit);
            this.menuFile.Text = "File";
            // 
            // menuOpenFile
            // 
            this.menuOpenFile.Text = "Open Xml File";
            this.menuOpenFile.Click += new System.EventHandler(this.OpenFileClick);
            // 
            // menuExit
            // 
            this.menuExit.Text = "Exit";
            this.menuExit.Click += new System.EventHandler(this.MenuExitClick);
            // 
            // menuView
            // 
            this.menuView.MenuItems.Add(this.menuViewMessages);
            this.menuView.Text = "View";
            // 
            // menuViewMessages
            // 
            this.menuViewMessages.Text = "View Load Messages";
            this.menuViewMessages.Click += new System.EventHandler(this.MenuViewErrorsClick);
            // 
            // menuConfigure
            // 
            this.menuConfigure.MenuItems.Add(this.menuSettings);
            this.menuConfigure.Text = "Configure";
            // 
            // menuSettings
            // 
            this.menuSettings.Text = "Settings";
            this.menuSettings.Click += new System.EventHandler(this.MenuSettingsClick);
            // 
            // timer1
            // 
            this.timer1.Interval = 500;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.Filter = "Xml files|*.xml";
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Menu = this.mainMenu1;
            this.Name = "Form1";
            this.Text = "Chipmunk Remote";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.Closing += new CancelEventHandler(this.Form1_Closing);
            this.ResumeLayout(false);

        }

        public Form1() {
            InitializeComponent();

            if (System.Environment.OSVersion.Platform != PlatformID.WinCE) {
                this.Icon = Properties.Resources.AppIcon;
            }
            // This default instance is passed to Settings.ReadSettings in Form1_Load, and whatever
            // that call returns replaces it.
            this.settings = new UserSettings();
            this.loader = new Loader();
            // Wraps client_OnReceive so that Invoke can re-run it on the UI thread.
            this.receiveInvoker = new ReceiveInvoker(this.client_OnReceive);
        }

        private void Form1_Load(object sender, System.EventArgs e) {
            this.settings = (UserSettings)Settings.ReadSettings(this.SettingsPath, this.settings);

            // FirstUse is cleared and saved inside this branch, so it runs once per settings file.
            // The sample file is written, and FilePath pointed at it, only if no sample.xml exists
            // yet.
            if (settings.FirstUse) {
                // only on first use
                this.openFileDialog1.InitialDirectory = this.UserAppDocPath;
                this.settings.InitialDirectory = this.UserAppDocPath;
                string samplePath = Path.Combine(this.UserAppDocPath, "sample.xml");
                if (!File.Exists(samplePath)) {
                    using (StreamWriter writer = new StreamWriter(samplePath)) {
                        writer.Write(Properties.Resources.Sample);
                    }
                    this.settings.FilePath = samplePath;
                }

                settings.FirstUse = false;
                Settings.SaveSettings(this.SettingsPath, this.settings);
            } else {
                // from second use on
                this.openFileDialog1.InitialDirectory = this.settings.InitialDirectory;
            }

            // ButtonClick is passed as the click handler. It casts its sender to Button and reads
            // the command from its Tag.
            this.loader.Load(this, this.settings.FilePath, new EventHandler(this.ButtonClick));
            this.StartClient();
        }

        /// <summary>
        /// The client is stopped before Application.Exit so that its Stop runs while the form still
        /// exists.
        /// </summary>
        private void Form1_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            this.loader = null;
            this.StopClient();
            Application.Exit();
        }

        private void MenuExitClick(object sender, System.EventArgs e) {
            this.StopClient();
            Application.Exit();
        }

        private void OpenFileClick(object sender, System.EventArgs e) {
            if (this.openFileDialog1.ShowDialog() == DialogResult.OK) {
                this.settings.FilePath = this.openFileDialog1.FileName;
                this.settings.InitialDirectory = Path.GetDirectoryName(this.openFileDialog1.FileName);
                // The client is stopped before reloading, and a fresh one is started afterwards
                // with the same ports. A failed save is only reported, and loading continues.
                this.StopClient();
                try {
                    Settings.SaveSettings(this.SettingsPath, this.settings);
                } catch (Exception ex) {
                    MessageBox.Show("Unable to save settings:\r\n" + ex.Message, "Save Error");
                }
                this.loader.Load(this, this.settings.FilePath, new EventHandler(this.ButtonClick));
                this.StartClient();
            }
        }

        private void MenuViewErrorsClick(object sender, System.EventArgs e) {
            Errors errDialog = new Errors();
            StringBuilder sb = new StringBuilder();
            // Each loader message is followed by a blank line. The dialog opens non-modally, so
            // several can be open at once.
            foreach (string message in this.loader.Errors) {
                sb.Append(message);
                sb.Append("\r\n\r\n");
            }
            errDialog.textBoxErrors.Text = sb.ToString();
            errDialog.Show();
        }

        private void MenuSettingsClick(object sender, System.EventArgs e) {
            Configure dialog = new Configure();
            dialog.txtClientPort.Text = this.settings.ClientPort.ToString();
            dialog.txtServerPort.Text = this.settings.ServerPort.ToString();

            int clientPort;
            int serverPort;
            // The values were validated by the dialog before OK was returned. The client is
            // restarted only if at least one port differs; for example, confirming unchanged ports
            // does nothing.
            if (dialog.ShowDialog() == DialogResult.OK) {
                clientPort = this.GetPortValue(dialog.txtClientPort.Text);
                serverPort = this.GetPortValue(dialog.txtServerPort.Text);
                if (this.settings.ClientPort != clientPort || this.settings.ServerPort != serverPort) {
                    // Stopping first matters because StartClient creates a new client on the new
                    // client port without touching the old one.
                    this.StopClient();
                    this.settings.ClientPort = clientPort;
                    this.settings.ServerPort = serverPort;

                    Settings.SaveSettings(this.SettingsPath, this.settings);

                    this.StartClient();
                }
            }
        }

        #endregion

        #region Other methods

        /// <summary>
        /// While a client exists, every 500 ms tick restarts it if it is not running and resends
        /// the invite until a conversation is established.
        /// </summary>
        private void timer1_Tick(object sender, System.EventArgs e) {
            if (this.client != null) {
                try {
                    if (!this.client.IsRunning) {
                        this.client.Start();
                    }

                    if (!this.client.IsInConversation) {
                        this.client.SendInviteRequest(this.settings.ServerPort);
                    }
                } catch (Exception ex) {
                    // The timer is disabled before the message box so that only one error is
                    // shown. Only StartClient turns retries back on.
                    if (this.timer1.Enabled) {
                        this.timer1.Enabled = false;
                        MessageBox.Show(ex.Message, "Network Error");
                    }
                }
            }
        }

        internal void ButtonClick(object sender, System.EventArgs e) {
            try {
                // The clicked button's Tag holds the command text. Clicks while no conversation is
                // active are silently dropped.
                string commandToSend = ((Button)sender).Tag.ToString();
                if (commandToSend != null) {
                    if (this.client != null) {
                        if (this.client.IsInConversation) {
                            Payload payload = new Payload(1, commandToSend);
                            this.client.Send(payload);
                        }
                    }
                }
            } catch (Exception ex) {
                MessageBox.Show(ex.Message, "Send Error");
            }
        }

        /// <summary>
        /// Joining ends the retry loop driven by timer1_Tick.
        /// </summary>
        private void client_OnJoined(object sender, JoinedEventArgs e) {
            this.timer1.Enabled = false;
        }

        private void client_OnTerminate(object sender, TerminateEventArgs e) {
            MessageBox.Show("Chipmunk Controller Not Running", "Information");
        }

        private void client_OnReceive(object sender, ReceiveEventArgs e) {
            // Receive events may arrive off the UI thread. Invoke calls this method again on the
            // UI thread with the same arguments, which then takes the else branch.
            if (this.InvokeRequired) {
                object[] eMessage = new object[2];
                eMessage[0] = sender;
                eMessage[1] = e;
                this.Invoke(this.receiveInvoker, eMessage);
            }
            else {
                if (e.Payload != null) {
                    Variable variable;
                    foreach (IVariable ivariable in e.Payload.Variables) {
                        variable = (Variable)ivariable;
                        // A variable whose name equals the form's Name sets the window title. All
                        // other variables are matched against control names.
                        if (this.Name == variable.Name) {
                            this.Text = variable.Value;
                            continue;
                        }
                        this.SetControlText(this, variable.Name, variable.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first search through the control tree. A match stops the scan of that Controls
        /// collection only. Controls sharing the name in sibling branches searched earlier can also
        /// be updated, and a matching control's own children are not searched.
        /// </summary>
        private void SetControlText(Control control, string name, string value) {
            foreach (Control child in control.Controls) {
                if (child.Name == name) {
                    child.Text = value;
                    break;
                }
                this.SetControlText(child, name, value);
            }
        }

        private void StartClient() {
            // Each call creates a new client and attaches the three handlers. The client port
            // comes from settings, and the invite targets the server port.
            this.client = new RemoteClient("Chipmunk Remoting", this.settings.ClientPort);
            this.client.OnJoined += new JoinedEventHandler(this.client_OnJoined);
            this.client.OnReceive += new ReceiveEventHandler(this.client_OnReceive);
            this.client.OnTerminate += new TerminateEventHandler(this.client_OnTerminate);

            try {
                // The timer is enabled before the client starts so that retries continue if the
                // controller does not answer yet, and so that the catch below reports a failed start.
                this.timer1.Enabled = true;
                this.client.Start();
                this.client.SendInviteRequest(this.settings.ServerPort);
            } catch (Exception ex) {
                if (this.timer1.Enabled) {
                    this.timer1.Enabled = false;
                    MessageBox.Show(ex.Message, "Network Error");
                }
            }
        }

        private void StopClient() {
            if (this.client != null) {
                try {
                    this.client.Stop();
                }
                catch (Exception ex) {
                    MessageBox.Show(ex.Message, "Network Error");
                }
                finally {
                    // The reference is cleared even if Stop throws. This keeps timer ticks from
                    // using a stopped client.
                    this.client = null;
                }
            }
            // Disabling the timer ends the retries even when no client existed.
            this.timer1.Enabled = false;
        }

        private int GetPortValue(string portAsString) {
            // Blank text yields 0. Non-numeric text makes int.Parse throw, which is why the
            // Configure dialog validates the ports first.
            int port = 0; // default to zero
            if (portAsString.Trim() != string.Empty) {
                port = int.Parse(portAsString);
            }
            return port;
        }

        #endregion

        #region Delegates
        
        /// <summary>
        /// Its signature matches client_OnReceive, so Invoke can pass the sender and event
        /// arguments through as an object array.
        /// </summary>
        private delegate void ReceiveInvoker(object sender, ReceiveEventArgs e);

        #endregion Delegates
    }
}
