/*
 * Manages plugins on three tabs. The Download tab fetches a listing from a web service into a
 * DataSet, shows its plugin rows in listViewPlugins, and hands the selected plugin plus its
 * related files to a Downloader whose events drive the progress and log area. The Settings tab
 * builds a tree of loaded plugins from the property page manager and shows details of the selected
 * one. The File Manager tab moves DLLs between installed and offline folders on disk. List view
 * item indexes are used directly as row indexes into Tables[0], so the list must always be filled
 * in row order. The action field tells the Cancel button which operation to stop.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Net;
using System.IO;
using System.Media;
using System.Text;
using System.Windows.Forms;
using Chipmunk.Common;
using Chipmunk.Plugins;
using Chipmunk.Plugins.Interfaces;
using Chipmunk.com.quarotra.www;

namespace Chipmunk
{
	internal partial class ManagePlugins : Form
	{
	    /// <summary>
	    /// Records which asynchronous operation was started last, so the shared Cancel button can
	    /// route to the matching cancel method.
	    /// </summary>
	    enum Action
		{
			GetPluginListing,
			Download,
			None
		}

		/// <summary>
		/// Set just before a listing request or a download starts; buttonCancel_Click reads it to
		/// decide what to cancel.
		/// </summary>
		private Action action = Action.None;
		/// <summary>
		/// Holds the last plugin listing. Tables[0] has one row per plugin and Tables[1] has the
		/// support files, joined by deviceid. Rows are addressed by the index of the selected list
		/// view item.
		/// </summary>
		private DataSet dataSet;
		/// <summary>
		/// Base address for building download URLs; taken from the Web setting when it is not null.
		/// </summary>
		private string Url = string.Empty;
		/// <summary>
		/// The download in progress or the last one started. Its six handlers are attached in
		/// Download and removed in OnDownloadComplete and on form closing.
		/// </summary>
		private Downloader downloader;
		/// <summary>
		/// Web service proxy created in ManagePlugins_Load; its completion event feeds
		/// GetPluginList2Completed.
		/// </summary>
		private Chipmunk.com.quarotra.www.Chipmunk service;

		#region Plugin Settings: Declarations
		/// <summary>
		/// Shared host used to compare installed plugin names and versions, find plugin paths, and
		/// open settings dialogs.
		/// </summary>
		private PluginHost pluginHost = PluginHost.GetInstance();
		#endregion

		#region File Manager: Declarations

		/// <summary>
		/// Installed plugins live in one folder per plugin type. Offline copies sit in a parallel
		/// pair under Plugins\~Plugins, so moving a DLL between the two folders of a type is what
		/// takes it offline or brings it back online.
		/// </summary>
		private string iAppDomainPluginPath;
		private string iChipmunkPluginPath;
		private string offlineIAppDomainPluginPath;
		private string offlineIChipmunkPluginPath;
		/// <summary>
		/// Mirror the contents of the installed and offline list boxes; LoadPluginList and the
		/// TakePlugin methods keep each collection in step with its list box.
		/// </summary>
		private PluginDLLCollection onlinePluginCollection = new PluginDLLCollection();
		private PluginDLLCollection offlinePluginCollection = new PluginDLLCollection();

		#endregion

		/// <summary>
		/// Only sets up images and folder paths here; the web service, directories and lists are
		/// created in Load, which depends on these paths already being set.
		/// </summary>
		internal ManagePlugins()
		{
			InitializeComponent();

            this.Icon = Properties.Resources.AppIcon;

			// The animated image is shown while a listing or download runs and hidden again when
			// it ends.
			this.pictureBox1.Image = Properties.Resources.Loading;

			// Must run before the tabs and tree draw, because the designer refers to images in
			// this list by index.
			this.FillImageList();

			if (Properties.Settings.Default.Web != null)
			{
				this.Url = Properties.Settings.Default.Web;
			}
			else
			{
				this.Url = "http://www.quarotra.com";
			}

            // All four folders sit under the per-user application data path, so each user has
            // their own set of installed and offline plugins.
            this.iAppDomainPluginPath = Path.Combine(Application.UserAppDataPath, @"Plugins\IAppDomainPlugins");
            this.iChipmunkPluginPath = Path.Combine(Application.UserAppDataPath, @"Plugins\IChipmunkPlugins");
			this.offlineIAppDomainPluginPath = Path.Combine(Application.UserAppDataPath, @"Plugins\~Plugins\IAppDomainPlugins");
			this.offlineIChipmunkPluginPath = Path.Combine(Application.UserAppDataPath, @"Plugins\~Plugins\IChipmunkPlugins");

            // Replaces the designer's relative help path with one next to the executable, so help
            // still opens when the current directory is elsewhere.
            helpProvider1.HelpNamespace = Path.Combine(Application.StartupPath,"Help\\chipmunk.chm");

		    // Builds the read-only four-line summary of plugin folders shown on the File Manager
		    // tab.
		    StringBuilder builder = new StringBuilder();
			builder.AppendFormat("Installed IAppDomain Plugin Path: {0}{1}", this.iAppDomainPluginPath, Environment.NewLine);
			builder.AppendFormat("Installed IChipmunk Plugin Path: {0}{1}", this.iChipmunkPluginPath, Environment.NewLine);
			builder.AppendFormat("Offline IAppDomain Plugin Path: {0}{1}", this.offlineIAppDomainPluginPath, Environment.NewLine);
			builder.AppendFormat("Offline IChipmunk Plugin Path: {0}{1}", this.offlineIChipmunkPluginPath, Environment.NewLine);
			this.textBoxPluginPath.Text = builder.ToString();
		}

		/// <summary>
		/// Creates the service and wires its event before any request can be made, optionally
		/// starts a listing, fills the plugin tree, then makes sure the four folders exist before
		/// LoadPluginList reads them.
		/// </summary>
		private void ManagePlugins_Load(object sender, EventArgs e)
		{
			this.service = new Chipmunk.com.quarotra.www.Chipmunk();
			// Must be attached before GetPluginList2Async is first called, or the result would
			// never reach the form.
			this.service.GetPluginList2Completed += new GetPluginList2CompletedEventHandler(this.GetPluginList2Completed);

			this.buttonGetPlugins.Enabled = true;
			this.buttonDownload.Enabled = false;

			// Populate the Download tab
			this.checkBoxAutoConnect.Enabled = true;
			// Setting Checked raises CheckedChanged, which writes the same value back to isolated
			// storage.
			this.checkBoxAutoConnect.Checked = IsolatedStorage.Settings.AutoConnect;
			if (this.checkBoxAutoConnect.Checked)
			{
				this.action = Action.GetPluginListing;
				// Queued through Utilities.BeginInvoke so that Load can finish first. GetPlugins
				// re-enters itself on the UI thread if it is called from another thread.
				Utilities.BeginInvoke(new MethodInvoker(GetPlugins), null);
			}

			// Populate the Plugin Settings tab
			this.GetPluginTree();
			// Selects the first plugin node so that the details panel is filled when the tab
			// opens.
			this.SelectFirstPlugin(treeView1.Nodes);

			// Populate the File Manager tab
			if (!Directory.Exists(this.iAppDomainPluginPath))
			{
				// The folders are created here because Directory.GetFiles in LoadPluginList throws
				// DirectoryNotFoundException for a folder that does not exist.
				Directory.CreateDirectory(this.iAppDomainPluginPath);
			}
			if (!Directory.Exists(this.iChipmunkPluginPath))
			{
				Directory.CreateDirectory(this.iChipmunkPluginPath);
			}
			if (!Directory.Exists(this.offlineIAppDomainPluginPath))
			{
				Directory.CreateDirectory(this.offlineIAppDomainPluginPath);
			}
			if (!Directory.Exists(this.offlineIChipmunkPluginPath))
			{
				Directory.CreateDirectory(this.offlineIChipmunkPluginPath);
			}

			this.LoadPluginList();
		}

		/// <summary>
		/// Moves focus to the main control of the Download or Settings tab; the File Manager tab
		/// gets no explicit focus.
		/// </summary>
		private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.tabControl.SelectedTab == this.tabPageDownload)
			{
				this.listViewPlugins.Focus();
			}
			else if (this.tabControl.SelectedTab == this.tabPageSettings)
			{
				this.treeView1.Focus();
			}
		}

		/// <summary>
		/// Removes the form's handlers so that events the downloader raises after the form closes
		/// no longer reach its controls.
		/// </summary>
		private void ManagePlugins_FormClosing(object sender, FormClosingEventArgs e)
		{
			// detach event handlers
			if (this.downloader != null)
			{
				// Removing a freshly created delegate works because delegate equality compares
				// target and method, not the delegate instance.
				this.downloader.BeginFileDownload -= new RunWorkerCompletedEventHandler(this.OnBeginFileDownload);
				this.downloader.FileDownloadComplete -= new RunWorkerCompletedEventHandler(this.OnFileDownloadComplete);
				this.downloader.BeginInstallFiles -= new RunWorkerCompletedEventHandler(this.OnBeginInstallFiles);
				this.downloader.InstallFilesCompleted -= new RunWorkerCompletedEventHandler(this.OnInstallFilesCompleted);
				this.downloader.DownloadCompleted -= new RunWorkerCompletedEventHandler(this.OnDownloadComplete);
				this.downloader.ProgressChanged -= new DownloadProgressHandler(this.OnProgressChanged);
			}
		}


		/// <summary>
		/// The order of adds fixes the image indexes. 0 to 2 are the section and plugin node images
		/// in the tree, and 3, 4 and 5 are the Download, Settings and File Manager tab icons.
		/// Magenta is made transparent in the first four images.
		/// </summary>
		private void FillImageList()
		{
			this.imageList1.Images.Add(Properties.Resources.Plugin, Color.Magenta);
			this.imageList1.Images.Add(Properties.Resources.ClosedSelected, Color.Magenta);
			this.imageList1.Images.Add(Properties.Resources.OpenSelected, Color.Magenta);
			this.imageList1.Images.Add(Properties.Resources.install, Color.Magenta);
			this.imageList1.Images.Add(Properties.Resources.Properties);
			this.imageList1.Images.Add(Properties.Resources.Options);
		}

		/// <summary>
		/// Records the action first, so that Cancel knows to stop the listing request.
		/// </summary>
		private void buttonGetPlugins_Click(object sender, EventArgs e)
		{
			this.action = Action.GetPluginListing;
			this.GetPlugins();
		}

		/// <summary>
		/// Completion handler for the listing call. It can fire after the form has closed, hence
		/// the disposed check. Cancelled calls, failed calls and successful calls each produce
		/// their own output. The catch also covers PopulatePlugins throwing, for example when
		/// adding the relation fails. Every path that passes the disposed check ends by re-enabling
		/// the buttons.
		/// </summary>
		private void GetPluginList2Completed(object sender, GetPluginList2CompletedEventArgs e)
		{
			if (this.Disposing || this.IsDisposed)
			{
				return;
			}

			if (this.pictureBox1 != null)
			{
				this.pictureBox1.Visible = false;
				this.pictureBox1.Enabled = false;
			}

			try
			{
                if (e.Cancelled)
                {
                    const string text = "Operation cancelled by user. ";
                    this.SetDescriptionText(text);
                }
                else if (e.Error == null)
				{
					// The result is cast to DataSet; a result of another type throws here and is
					// reported by the catch.
					this.dataSet = (DataSet)e.Result;
					this.PopulatePlugins();
				}
                else
				{
					const string text1 = "There was a problem retrieving the plugin listing. ";
					this.SetDescriptionText(text1);
					// SetDescriptionText writes each message on its own red line.
					this.SetDescriptionText("Status: " + e.Error.Message);
					LoggingService.AddLogEntry("Plugin Listing", text1 + Environment.NewLine + e.Error.Message, LogEntryType.Error);
				}
			}
            catch (Exception ex)
            {
            	const string text1 = "There was a problem retrieving the plugin listing. ";
				this.SetDescriptionText(text1);
				this.SetDescriptionText("Status: " + ex.Message);
				LoggingService.AddLogEntry("Plugin Listing", text1 + Environment.NewLine + ex.Message, LogEntryType.Error);
            }

			// Runs whatever the outcome, so Get Listing and Reload become usable again.
			this.OnPluginListingComplete();
		}

		private void checkBoxAutoConnect_CheckedChanged(object sender, EventArgs e)
		{
			// Stored at once on each toggle, not when the dialog closes.
			IsolatedStorage.Settings.AutoConnect = this.checkBoxAutoConnect.Checked;
		}

		private void listViewPlugins_EnabledChanged(object sender, EventArgs e)
		{
			// The grey background shows that the list is disabled while a download or reload runs.
			this.listViewPlugins.BackColor = this.listViewPlugins.Enabled ? System.Drawing.SystemColors.Window : System.Drawing.SystemColors.Control;
		}

		/// <summary>
		/// Uses the selected item's index as a row index into Tables[0]. The texttype column
		/// chooses between loading the description as RTF or as plain text. Any failure clears the
		/// box instead, for example DBNull in texttype, invalid RTF or no DataSet.
		/// </summary>
		private void listViewPlugins_SelectedIndexChanged(object sender, EventArgs e)
		{
            this.textBoxDescription.ForeColor = Color.Black;

			if (this.listViewPlugins.SelectedItems.Count > 0)
			{
				try
				{
                    // The unboxing cast throws InvalidCastException when texttype holds DBNull or
                    // a non-bool value; the catch below handles that.
                    bool texttype = (bool)this.dataSet.Tables[0].Rows[this.listViewPlugins.SelectedItems[0].Index]["texttype"];
                    string text = this.dataSet.Tables[0].Rows[this.listViewPlugins.SelectedItems[0].Index]["description"].ToString();
			        if (texttype)
			        {
			            this.textBoxDescription.Rtf = text;
			        }
			        else
			        {
                        this.textBoxDescription.Text = text;
			        }
                    // The trailing newline makes the download messages appended later start on a
                    // fresh line.
                    this.textBoxDescription.AppendText(Environment.NewLine);
				}
				catch
				{
                    this.textBoxDescription.Clear();
				}

				this.buttonDownload.Enabled = true;
				this.ResetDownloadStatus();
			}
			else
			{
				this.textBoxDescription.Clear();
				this.buttonDownload.Enabled = false;
			}
		}


		/// <summary>
		/// Links in the description open in iexplore.exe. A failure is only logged, and the user
		/// sees nothing.
		/// </summary>
		private void textBoxDescription_LinkClicked(object sender, LinkClickedEventArgs e)
		{
			try
			{
				System.Diagnostics.Process.Start("iexplore.exe", e.LinkText);
			}
			catch (Exception ex)
			{
				LoggingService.AddLogEntry("Start iexplore.exe", ex.ToString(), LogEntryType.Error);
			}
		}

		/// <summary>
		/// The action is recorded before starting, so that Cancel targets the download.
		/// </summary>
		private void buttonDownload_Click(object sender, EventArgs e)
		{
			this.action = Action.Download;
			this.Download();
		}

		/// <summary>
		/// With action None, neither branch runs and the click does nothing.
		/// </summary>
		private void buttonCancel_Click(object sender, EventArgs e)
		{
			if (this.action == Action.Download)
			{
				this.CancelDownload();
			}
			else if (this.action == Action.GetPluginListing)
			{
				this.CancelGetPluginList();
			}
		}

		/// <summary>
		/// Disables the whole dialog and runs the loader's reload through Utilities.BeginInvoke
		/// with ReloadPluginsCallback as the completion callback and an error text; the callback
		/// turns the controls back on.
		/// </summary>
		private void buttonReload_Click(object sender, EventArgs e)
		{
			this.SetControlsWhenReloading(false);

            this.statusBarPanelFeedback.Text = "Reloading Plugins...";

            Loader loader = Loader.GetInstance();
            Utilities.BeginInvoke(new MethodInvoker(loader.ReloadPlugins), null,
                new MethodInvoker(this.ReloadPluginsCallback), null,
                "There was an error reloading plugins. ");
		}

		private void linkLabel2_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			Help.ShowHelp(this, helpProvider1.HelpNamespace, "MainMenu.htm#DownloadPlugins");
		}

		/// <summary>
		/// Prepares the Download tab and fires the asynchronous listing call. The result arrives in
		/// GetPluginList2Completed. Every button except Cancel is disabled until
		/// OnPluginListingComplete runs.
		/// </summary>
		private void GetPlugins()
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new MethodInvoker(this.GetPlugins));
				return;
			}

			if (this.pictureBox1 != null)
			{
				this.pictureBox1.Visible = true;
				this.pictureBox1.Enabled = true;
			}

			this.statusBarPanelFeedback.Text = "Contacting web service...";

			this.ResetDownloadStatus();

			// The list is emptied now, so no row lookups can hit the old DataSet before the new
			// one arrives.
			this.listViewPlugins.Items.Clear();

			this.textBoxDescription.Clear();
			// On an empty box, the selection font and color apply to the text appended next.
			this.textBoxDescription.SelectionFont = new Font("Microsoft San Serif", 8);
			this.textBoxDescription.SelectionColor = Color.Navy;
			this.textBoxDescription.AppendText("Contacting server...");
			this.textBoxDescription.AppendText(Environment.NewLine);

			this.buttonGetPlugins.Enabled = false;
			this.buttonDownload.Enabled = false;
			this.buttonCancel.Enabled = true;
			this.buttonReload.Enabled = false;

			// Timeout is in milliseconds, so 15000 lets a call run for 15 seconds.
			this.service.Timeout = 15000;

			// The header object is attached to the proxy and sent with the request.
			QuaroTraHeaders headers = new QuaroTraHeaders();
			headers.guid = new Guid("00000000-0000-0000-0000-000000000000");
			this.service.QuaroTraHeadersValue = headers;

			// Uses the system proxy with the logged-on user's credentials, so requests can pass
			// through an authenticating proxy.
			IWebProxy wp = WebRequest.GetSystemWebProxy();
			wp.Credentials = CredentialCache.DefaultCredentials;
			this.service.Proxy = wp;

			this.service.GetPluginList2Async();
		}

        /// <summary>
        /// Links each plugin row to its support files through the plugin_file relation, which
        /// Download reads with GetChildRows. Adding the relation also adds constraints, so
        /// duplicate parent deviceids or orphan file rows throw; the caller's catch reports that.
        /// </summary>
        private void PopulatePlugins()
        {
            if (this.dataSet != null)
            {
                DataRelation relation = new DataRelation("plugin_file",
                                                         this.dataSet.Tables[0].Columns["deviceid"],
                                                         this.dataSet.Tables[1].Columns["deviceid"]);
                this.dataSet.Relations.Add(relation);

                this.FillListView();
            }
        }

		/// <summary>
		/// Adds one item per Tables[0] row, in row order, so item index equals row index. Plugins
		/// that are not installed get violet text. Plugins with a newer repository version than the
		/// installed one get green text. The version check runs second, so its color wins when both
		/// apply.
		/// </summary>
		private void FillListView()
		{
			foreach (DataRow plugin in this.dataSet.Tables[0].Rows)
			{
				string[] items = new string[5];
				items[0] = plugin["deviceid"].ToString();
				items[1] = plugin["name"].ToString();
				items[2] = plugin["author"].ToString();
				items[3] = plugin["version"].ToString();
				items[4] = plugin["created"].ToString();

				// Create a new list view item based on the subitems of the plugin
				ListViewItem listViewItem = new ListViewItem(items);

				// Mark repository versions newer than local versions
				int deviceID = 0;

				try
				{
					// The unboxing cast only succeeds when the column holds an int. Anything else
					// leaves deviceID at 0 and skips both highlights.
					deviceID = (int)plugin["deviceid"];
				}
				catch
				{
				}

				if (deviceID != 0)
				{
					// Mark plugins that are not installed
					if (pluginHost.GetPluginName(deviceID) == string.Empty)
					{
						listViewItem.ForeColor = Color.BlueViolet;
						listViewItem.BackColor = SystemColors.Info;
					}

					// GetVersion returns null for strings that cannot be parsed, so such rows are
					// never marked as newer.
					Version version = this.GetVersion(plugin["version"].ToString());
					if (version != null)
					{
						Version oldVersion = pluginHost.GetPluginVersion(deviceID);
						if (oldVersion != null)
						{
							// Versions compare component by component, so a listing of 1.10 beats
							// an installed 1.9 because 10 > 9.
							if (version > oldVersion)
							{
								listViewItem.ForeColor = Color.Green;
								listViewItem.BackColor = SystemColors.Info;
							}
						}
					}
				}

				// Finally add the item to the list view
				this.listViewPlugins.Items.Add(listViewItem);
			}

			// Selecting the first item raises SelectedIndexChanged, which fills the description
			// and enables Download.
			if (this.listViewPlugins.Items.Count > 0)
			{
			    this.listViewPlugins.Focus();
				this.listViewPlugins.Items[0].Selected = true;
			}
		}


		/// <summary>
		/// Builds the list of files for the selected plugin and starts the Downloader. The main
		/// plugin file is fetched by deviceid, then each related file by its fileid. Controls that
		/// could change the selection or start other work are disabled until OnDownloadComplete or
		/// CancelDownload runs.
		/// </summary>
		private void Download()
		{
			if (this.listViewPlugins.SelectedItems.Count > 0)
			{
				if (this.pictureBox1 != null)
				{
					this.pictureBox1.Visible = true;
					this.pictureBox1.Enabled = true;
				}

				this.textBoxDescription.Clear();
				this.textBoxDescription.SelectionFont = new Font("Microsoft San Serif", 8);

				this.groupBox1.Enabled = true;
				this.buttonCancel.Enabled = true;
				this.buttonDownload.Enabled = false;
				this.buttonGetPlugins.Enabled = false;
				this.buttonReload.Enabled = false;
				this.buttonReload2.Enabled = false;
				this.buttonReload3.Enabled = false;
				this.listViewPlugins.Enabled = false;

				this.ResetDownloadStatus();

				// Reading the row by the selected index relies on FillListView keeping item order
				// equal to row order.
				string type = this.dataSet.Tables[0].Rows[this.listViewPlugins.SelectedItems[0].Index]["plugintype"].ToString();
			    PluginType pluginType = PluginType.None;
			    // Type "1" maps to IChipmunkPlugin and "2" to IAppDomainPlugin; any other value
			    // stays None.
			    if (type == "1")
			    {
			        pluginType = PluginType.IChipmunkPlugin;
			    }
			    else if (type == "2")
			    {
			        pluginType = PluginType.IAppDomainPlugin;
			    }

			    DownloadFileCollection collection = new DownloadFileCollection(pluginType);

				// For deviceid 42, this appends plugins.axd after a slash and adds the query
				// rv=2.0&deviceid=42 plus the fixed id parameter.
				string url = string.Format("{0}/plugins.axd?rv=2.0&deviceid={1}&id={2}",
					this.Url,
					this.dataSet.Tables[0].Rows[this.listViewPlugins.SelectedItems[0].Index]["deviceid"].ToString(),
					"00000000-0000-0000-0000-000000000000");

				string fileName = this.dataSet.Tables[0].Rows[this.listViewPlugins.SelectedItems[0].Index]["filename"].ToString();

				collection.Add(new DownloadFile(url, fileName, DownloadType.Plugin));

				// Files that belong to the plugin and are either dependencies or need to run alongside the plugin.
				DataRow[] pluginFiles = this.dataSet.Tables[0].Rows[this.listViewPlugins.SelectedItems[0].Index].GetChildRows("plugin_file");
				// Each child row of the plugin adds a support file addressed by fileid. A plugin
				// with no child rows downloads only its main file.
				for (int i = 0; i < pluginFiles.Length; i++)
				{
					url = string.Format("{0}/plugins.axd?rv=2.0&fileid={1}&id={2}",
						this.Url,
						pluginFiles[i]["fileid"].ToString(),
						"00000000-0000-0000-0000-000000000000");

					fileName = pluginFiles[i]["filename"].ToString();

					collection.Add(new DownloadFile(url, fileName, DownloadType.File));
				}

				// A new Downloader is made for each download; the previous one had its handlers
				// removed and was disposed in OnDownloadComplete.
				this.downloader = new Downloader(collection);
				this.downloader.BeginFileDownload += new RunWorkerCompletedEventHandler(this.OnBeginFileDownload);
				this.downloader.FileDownloadComplete += new RunWorkerCompletedEventHandler(this.OnFileDownloadComplete);
				this.downloader.BeginInstallFiles += new RunWorkerCompletedEventHandler(this.OnBeginInstallFiles);
				this.downloader.InstallFilesCompleted += new RunWorkerCompletedEventHandler(this.OnInstallFilesCompleted);
				this.downloader.DownloadCompleted += new RunWorkerCompletedEventHandler(this.OnDownloadComplete);
				this.downloader.ProgressChanged += new DownloadProgressHandler(this.OnProgressChanged);
				// Starts the transfer. Progress and results come back only through the handlers
				// attached above.
				this.downloader.Download();
			}
		}

		/// <summary>
		/// Asks the downloader to stop, then restores the controls at once without waiting for
		/// OnDownloadComplete.
		/// </summary>
		private void CancelDownload()
		{
			if (this.downloader != null)
			{
				this.downloader.Cancel();
			}
			this.listViewPlugins.Enabled = true;
			this.buttonDownload.Enabled = true;
			this.buttonOK.Enabled = true;
			this.buttonGetPlugins.Enabled = true;
			this.buttonReload.Enabled = true;
			this.buttonReload2.Enabled = true;
			this.buttonReload3.Enabled = true;
			this.ResetDownloadStatus();
			this.listViewPlugins.Focus();
		}

		private void CancelGetPluginList()
		{
			// The listing call was started with no user state, so cancelling with null targets it.
			// Its completion then reports Cancelled.
			this.service.CancelAsync(null);
			this.buttonGetPlugins.Enabled = true;
			this.buttonCancel.Enabled = false;
			this.buttonReload.Enabled = true;

			if (this.listViewPlugins.Items.Count > 0)
			{
				this.buttonDownload.Enabled = true;
			}
		}

		/// <summary>
		/// Setting Maximum and Value to 0 empties the bar between downloads.
		/// </summary>
		private void ResetDownloadStatus()
		{
			this.textBoxTotalBytes.Clear();
			this.textBoxBytesDownloaded.Clear();
			this.progressBar.Minimum = 0;
			this.progressBar.Maximum = 0;
			this.progressBar.Value = 0;
		}

        /// <summary>
        /// The color is set before appending, so only the new text is red; the caret is then
        /// scrolled into view.
        /// </summary>
        private void SetDescriptionText(string text)
        {
            this.textBoxDescription.SelectionColor = Color.Red;
            this.textBoxDescription.AppendText(text);
            this.textBoxDescription.AppendText(Environment.NewLine);
            this.textBoxDescription.ScrollToCaret();
        }

		/// <summary>
		/// Switches every button on or off for a reload. When turning them back on, buttons that
		/// need a selection only come on if one exists. For example, with two offline items
		/// selected and none installed, Online and Delete come on but Offline stays off.
		/// </summary>
		private void SetControlsWhenReloading(bool enabled)
		{
			this.statusBarPanelFeedback.Text = enabled ? "Reloading complete" : "Reloading plugins...";
			this.Cursor = enabled ? Cursors.Default : Cursors.WaitCursor;

			this.listViewPlugins.Enabled = enabled;
			this.textBoxDescription.Enabled = enabled;

			this.buttonDownload.Enabled = enabled && this.listViewPlugins.SelectedItems.Count > 0;
			this.buttonGetPlugins.Enabled = enabled;
			this.buttonCancel.Enabled = enabled;
			this.buttonReload.Enabled = enabled;
			this.buttonReload2.Enabled = enabled;
			this.buttonReload3.Enabled = enabled;

			// File Manager
			this.buttonInstall.Enabled = enabled;
			this.buttonOffline.Enabled = enabled && this.listBoxOnlinePlugins.SelectedItems.Count > 0;
			this.buttonOnline.Enabled = enabled && this.listBoxOfflinePlugins.SelectedItems.Count > 0;
			this.buttonDelete.Enabled = enabled && (this.listBoxOnlinePlugins.SelectedItems.Count + this.listBoxOfflinePlugins.SelectedItems.Count) > 0;

			// Plugin Settings
			this.buttonSettings.Enabled = enabled;
			this.treeView1.Enabled = enabled;
			
            // Download Progress controls
			this.groupBox1.Enabled = enabled;
		}

		/// <summary>
		/// The Version constructor throws on null, single-component, non-numeric or negative input,
		/// such as "3" or "1.x". In those cases this returns null, while "1.2" parses.
		/// </summary>
		private Version GetVersion(string version)
		{
			try
			{
				return new Version(version);
			}
			catch
			{
				return null;
			}
		}

		#region Downloader Handlers

		/// <summary>
		/// Raised once per file as its transfer starts; e.Result carries that DownloadFile. Labels
		/// longer than 80 characters are cut to 77 characters plus "...", so a 100-character label
		/// shows 80. The log line is left open so that OnFileDownloadComplete can finish it.
		/// </summary>
		private void OnBeginFileDownload(object sender, RunWorkerCompletedEventArgs e)
		{
			this.ResetDownloadStatus();

			DownloadFile file = (DownloadFile)e.Result;

			if (file.DownloadType == DownloadType.Plugin)
			{
				this.statusBarPanelFeedback.Text = "Downloading Plugin...";
			}
			else
			{
				this.statusBarPanelFeedback.Text = "Downloading support file...";
			}

			string displayString = "Downloading file: " + file.FilePath;
			displayString = (displayString.Length > 80) ? displayString.Substring(0, 77) + "..." : displayString;
			this.labelDownloading.Text = displayString;

			this.textBoxDescription.SelectionColor = Color.Navy;
			this.textBoxDescription.AppendText("Downloading: " + file.FilePath + "... ");
		}

		/// <summary>
		/// A TotalBytes of -1 means the size is unknown, so the bar is hidden and the total reads
		/// Unknown. Counts use group separators, so 1234567 shows as 1,234,567 in cultures that use
		/// commas.
		/// </summary>
		private void OnProgressChanged(object sender, DownloadProgressArgs e)
		{
			this.textBoxBytesDownloaded.Text = e.CurrentBytes.ToString("#,##0");
			if (e.TotalBytes != -1)
			{
				this.progressBar.Minimum = 0;
				this.progressBar.Maximum = e.TotalBytes;
				this.progressBar.Value = e.CurrentBytes;
				this.textBoxTotalBytes.Text = e.TotalBytes.ToString("#,##0");
			}
			else
			{
				this.progressBar.Visible = false;
				this.textBoxTotalBytes.Text = "Unknown";
			}
		}

		/// <summary>
		/// Finishes the open log line with cancelled, failed or complete. For a failure, the error
		/// message follows on its own red line.
		/// </summary>
		private void OnFileDownloadComplete(object sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Cancelled)
			{
				this.textBoxDescription.SelectionColor = Color.Green;
				this.textBoxDescription.AppendText("cancelled");
				this.textBoxDescription.AppendText(Environment.NewLine);
				this.textBoxDescription.ScrollToCaret();
			}
			else if (e.Error != null)
			{
				this.textBoxDescription.AppendText("failed");
				this.textBoxDescription.AppendText(Environment.NewLine);
				this.textBoxDescription.SelectionColor = Color.Red;
				this.textBoxDescription.AppendText(e.Error.Message);
				this.textBoxDescription.AppendText(Environment.NewLine);
				this.textBoxDescription.ScrollToCaret();
			}
			else // completed
			{
				this.textBoxDescription.SelectionColor = Color.Green;
				this.textBoxDescription.AppendText("complete");
				this.textBoxDescription.AppendText(Environment.NewLine);
				this.textBoxDescription.ScrollToCaret();
			}
		}

		/// <summary>
		/// Logged once the downloaded files are about to be copied into the user application data
		/// path.
		/// </summary>
		private void OnBeginInstallFiles(object sender, RunWorkerCompletedEventArgs e)
		{
			this.textBoxDescription.SelectionColor = Color.Green;
			this.textBoxDescription.AppendText("Copying files to " + Application.UserAppDataPath);
			this.textBoxDescription.AppendText(Environment.NewLine);
			this.textBoxDescription.ScrollToCaret();
		}

		/// <summary>
		/// An install error goes on a new red line; otherwise the clean-up step is logged.
		/// </summary>
		private void OnInstallFilesCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Error != null)
			{
				this.textBoxDescription.AppendText(Environment.NewLine);
				this.textBoxDescription.SelectionColor = Color.Red;
				this.textBoxDescription.AppendText(e.Error.Message);
				this.textBoxDescription.AppendText(Environment.NewLine);
				this.textBoxDescription.ScrollToCaret();
			}
			else
			{
				this.textBoxDescription.SelectionColor = Color.Green;
				this.textBoxDescription.AppendText("Removing temporary files...");
				this.textBoxDescription.AppendText(Environment.NewLine);
				this.textBoxBytesDownloaded.ScrollToCaret();
			}
		}

		/// <summary>
		/// Final event of a download. It detaches the handlers first so the downloader can raise
		/// nothing further, then logs the outcome. On success, e.Result, when present, holds the
		/// PluginType and selects between the restart message and the reload message. It then
		/// disposes the downloader, restores the controls and refreshes the File Manager lists.
		/// </summary>
		private void OnDownloadComplete(object sender, RunWorkerCompletedEventArgs e)
		{
			this.pictureBox1.Enabled = false;
			this.pictureBox1.Visible = false;

			this.downloader.BeginFileDownload -= new RunWorkerCompletedEventHandler(this.OnBeginFileDownload);
			this.downloader.FileDownloadComplete -= new RunWorkerCompletedEventHandler(this.OnFileDownloadComplete);
			this.downloader.BeginInstallFiles -= new RunWorkerCompletedEventHandler(this.OnBeginInstallFiles);
			this.downloader.InstallFilesCompleted -= new RunWorkerCompletedEventHandler(this.OnInstallFilesCompleted);
			this.downloader.DownloadCompleted -= new RunWorkerCompletedEventHandler(this.OnDownloadComplete);
			this.downloader.ProgressChanged -= new DownloadProgressHandler(this.OnProgressChanged);

			if (e.Cancelled)
			{
				this.textBoxDescription.SelectionColor = Color.Red;
				this.textBoxDescription.AppendText("Download cancelled");
				this.textBoxDescription.AppendText(Environment.NewLine);
				this.textBoxDescription.ScrollToCaret();
			}
			else if (e.Error != null)
			{
				this.textBoxDescription.SelectionColor = Color.Red;
				this.textBoxDescription.AppendText(e.Error.Message);
				this.textBoxDescription.AppendText(Environment.NewLine);
				this.textBoxDescription.ScrollToCaret();
			}
			else
			{
				this.textBoxDescription.SelectionColor = Color.Green;
				this.textBoxDescription.AppendText("Download complete");
				this.textBoxDescription.AppendText(Environment.NewLine);
				this.textBoxDescription.ScrollToCaret();

				if (e.Result != null)
				{
					// The unboxing cast expects a boxed PluginType in Result.
					PluginType resultPluginType = (PluginType)e.Result;
					
					this.textBoxDescription.SelectionColor = Color.Red;
				    if (resultPluginType == PluginType.IChipmunkPlugin)
				    {
				        this.textBoxDescription.AppendText(
				            "This plugin requires Chipmunk to be restarted for changes to take effect."
				            );
				    }
				    else if (resultPluginType == PluginType.IAppDomainPlugin)
				    {
				        this.textBoxDescription.AppendText("Click on the \"Reload Plugins\" button to use.");
				    }

					this.textBoxDescription.ScrollToCaret();
				}
			}

			// The field still refers to the disposed downloader until the next Download replaces
			// it. The detach on form closing then removes handlers that are already gone, which
			// has no effect.
			this.downloader.Dispose();

			this.listViewPlugins.Enabled = true;
			this.buttonDownload.Enabled = true;
			this.buttonReload.Enabled = true;
			this.buttonReload2.Enabled = true;
			this.buttonReload3.Enabled = true;
			this.buttonGetPlugins.Enabled = true;
			this.buttonCancel.Enabled = false;
			this.statusBarPanelFeedback.Text = "Done";
			this.labelDownloading.Text = "Download Progress";

			SystemSounds.Beep.Play();
			this.listViewPlugins.Select();
			
			// Re-reads the plugin folders so that a newly installed DLL shows in the File Manager
			// lists.
			LoadPluginList();
		}

		/// <summary>
		/// Can be reached from another thread, so it re-invokes itself synchronously on the UI
		/// thread. Download is only enabled when the list has items.
		/// </summary>
		private void OnPluginListingComplete()
		{
			if (this.InvokeRequired)
			{
				this.Invoke(new MethodInvoker(this.OnPluginListingComplete));
			}
			else
			{
				this.statusBarPanelFeedback.Text = "Done";

				this.buttonGetPlugins.Enabled = true;
				this.buttonReload.Enabled = true;
				this.buttonCancel.Enabled = false;
				if (this.listViewPlugins.Items.Count > 0)
				{
					this.buttonDownload.Enabled = true;
				}
			}
		}

		/// <summary>
		/// Runs after the loader finishes and returns early if the form is gone. Refilling the list
		/// view from the existing DataSet recomputes the color marks against the newly loaded
		/// plugin versions, and the tree is rebuilt from the reloaded plugins.
		/// </summary>
		private void ReloadPluginsCallback()
		{
			if (!this.Disposing && !this.IsDisposed)
			{
				if (this.InvokeRequired)
				{
					this.Invoke(new MethodInvoker(this.ReloadPluginsCallback));
				}
				else
				{
					this.SetControlsWhenReloading(true);

					SystemSounds.Beep.Play();

					// With no listing fetched yet, there is nothing to refill.
					if (this.dataSet != null)
					{
						// Remove all the items first
						this.listViewPlugins.Items.Clear();
						// Fill the listview with items from the updated information
						this.FillListView();
					}

					this.GetPluginTree();
					this.SelectFirstPlugin(this.treeView1.Nodes);
				}
			}
		}

		#endregion

		#region Plugin Settings

		/// <summary>
		/// Clears the details first, so that selecting a section node, which has no IPlugin in its
		/// Tag, leaves the panel empty. For a plugin node, five property rows, the description and
		/// the path are filled, and Settings is enabled only when the plugin uses a settings
		/// dialog.
		/// </summary>
		private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
		{
			this.listViewSettingsPlugins.Items.Clear();
			this.textBoxPluginSettingsDesc.Clear();
			this.labelPluginPath.Text = string.Empty;
			this.buttonSettings.Enabled = false;

			IPlugin plugin = this.treeView1.SelectedNode.Tag as IPlugin;

			if (plugin != null)
			{
				this.buttonSettings.Enabled = plugin.UsesSettingsDialog;

				this.listViewSettingsPlugins.Items.Add(new ListViewItem(new string[] { "DeviceID", plugin.DeviceID.ToString() }));
				this.listViewSettingsPlugins.Items.Add(new ListViewItem(new string[] { "Plugin Name", plugin.Name }));
				this.listViewSettingsPlugins.Items.Add(new ListViewItem(new string[] { "Author", plugin.Author }));
				this.listViewSettingsPlugins.Items.Add(new ListViewItem(new string[] { "Date", plugin.Date.ToShortDateString() }));
				this.listViewSettingsPlugins.Items.Add(new ListViewItem(new string[] { "Version", plugin.Version.ToString() }));

				this.textBoxPluginSettingsDesc.Text = plugin.Description;
				this.labelPluginPath.Text = this.pluginHost.GetPluginPath(plugin.DeviceID);
			}
		}

		private void treeView1_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
		{
			// Collapsing is always refused, so the tree stays fully expanded.
			e.Cancel = true;
		}

		/// <summary>
		/// A right-click selects the node under the cursor, so the context menu's Show acts on that
		/// node rather than the previous selection.
		/// </summary>
		private void treeView1_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				if (this.treeView1.GetNodeAt(e.X, e.Y) != null)
				{
					this.treeView1.SelectedNode = this.treeView1.GetNodeAt(e.X, e.Y);
				}
			}
		}

		/// <summary>
		/// Shows the context menu only over plugin nodes. Converting to screen and back through the
		/// same form gives the original point, which is the mouse position relative to treeView1
		/// that Show expects.
		/// </summary>
		private void treeView1_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				Point p = new Point(e.X, e.Y);

				TreeNode node = this.treeView1.GetNodeAt(e.X, e.Y);
				if (node != null && node.Tag is IPlugin)
				{
					Point screen = this.PointToScreen(p);
					Point client = this.PointToClient(screen);
					this.contextMenuStrip1.Show(this.treeView1, client);
				}
			}
		}

		private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			Help.ShowHelp(this, helpProvider1.HelpNamespace, "MainMenu.htm#PluginSettings");
		}

		/// <summary>
		/// Rebuilds the tree on the UI thread inside BeginUpdate and EndUpdate, so the tree redraws
		/// once rather than per node. Section nodes use image 0. Plugin nodes use 1, or 2 while
		/// selected, and hold their IPlugin in Tag, which the other handlers test to tell plugins
		/// from sections.
		/// </summary>
		private void GetPluginTree()
		{
			if (this.treeView1.InvokeRequired)
			{
				this.treeView1.Invoke(new MethodInvoker(this.GetPluginTree));
			}
			else
			{
				this.treeView1.BeginUpdate();
				this.treeView1.Nodes.Clear();

				foreach (string section in StateService.PropertyPageManager.GetPluginSections())
				{
					TreeNode sectionNode = this.treeView1.Nodes.Add(section);
					sectionNode.ImageIndex = 0;
					sectionNode.SelectedImageIndex = 0;

					foreach (IPlugin plugin in StateService.PropertyPageManager.GetSectionPlugins(section))
					{
						TreeNode pluginNode = sectionNode.Nodes.Add(plugin.Name);
						pluginNode.ImageIndex = 1;
						pluginNode.SelectedImageIndex = 2;
						pluginNode.Tag = plugin;
					}

					sectionNode.ExpandAll();
				}

				this.treeView1.EndUpdate();
			}
		}

		/// <summary>
		/// Walks the nodes in order and descends into each section's children. Setting SelectedNode
		/// raises AfterSelect, which fills the details panel.
		/// </summary>
		private bool SelectFirstPlugin(TreeNodeCollection nodes)
		{
			foreach (TreeNode node in nodes)
			{
				if (node.Tag is IPlugin)
				{
					this.treeView1.SelectedNode = node;
					return true;
				}
				else
				{
					if (this.SelectFirstPlugin(node.Nodes))
					{
						break;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Shared by the Settings button, double-click and the Show menu item; it does nothing when
		/// a section node is selected.
		/// </summary>
		private void ShowSettingsDialog(object sender, EventArgs e)
		{
			if (this.treeView1.SelectedNode != null)
			{
				IPlugin plugin = this.treeView1.SelectedNode.Tag as IPlugin;
				if (plugin != null)
				{
					this.pluginHost.LaunchSettingsDialog(plugin);
				}
			}
		}
		#endregion

		#region File Manager

		/// <summary>
		/// Clears the offline selection with its handler detached, so the two handlers do not
		/// trigger each other; only one list has a selection at a time. The plugin type radio
		/// button follows the first selected DLL, so a later Install defaults to that type.
		/// </summary>
		private void listBoxOnlinePlugins_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (listBoxOfflinePlugins.SelectedItems.Count > 0)
			{
				this.listBoxOfflinePlugins.SelectedIndexChanged -= new System.EventHandler(this.listBoxOfflinePlugins_SelectedIndexChanged);
				this.listBoxOfflinePlugins.ClearSelected();
				this.listBoxOfflinePlugins.SelectedIndexChanged += new System.EventHandler(this.listBoxOfflinePlugins_SelectedIndexChanged);
			}

			this.buttonOffline.Enabled = this.listBoxOnlinePlugins.SelectedItems.Count > 0;
			this.buttonOnline.Enabled = this.listBoxOfflinePlugins.SelectedItems.Count > 0;

			this.buttonDelete.Enabled = (listBoxOnlinePlugins.SelectedItems.Count + listBoxOfflinePlugins.SelectedItems.Count) > 0;

			PluginDLL pluginDll = (PluginDLL)listBoxOnlinePlugins.SelectedItem;
			if (pluginDll == null)
			{
				return;
			}

			if (pluginDll.PluginType == PluginType.IAppDomainPlugin)
			{
				radioButtonIAppDomainPlugin.Checked = true;
			}
			else
			{
				radioButtonIChipmunkPlugin.Checked = true;

			}
		}

		/// <summary>
		/// The selection is copied first because TakePluginOffline removes items from this list
		/// box, which changes SelectedItems while it is being used.
		/// </summary>
		private void buttonOffline_Click(object sender, EventArgs e)
		{
			PluginDLL[] pluginDLLs = new PluginDLL[this.listBoxOnlinePlugins.SelectedItems.Count];
			this.listBoxOnlinePlugins.SelectedItems.CopyTo(pluginDLLs, 0);
			foreach (PluginDLL pluginDLL in pluginDLLs)
			{
				this.TakePluginOffline(pluginDLL);
			}
		}

		/// <summary>
		/// Copied into an array for the same reason: TakePluginOnline removes items from the
		/// offline list.
		/// </summary>
		private void buttonOnline_Click(object sender, EventArgs e)
		{
			PluginDLL[] pluginDLLs = new PluginDLL[this.listBoxOfflinePlugins.SelectedItems.Count];
			this.listBoxOfflinePlugins.SelectedItems.CopyTo(pluginDLLs, 0);
			foreach (PluginDLL pluginDLL in pluginDLLs)
			{
				this.TakePluginOnline(pluginDLL);
			}
		}

		/// <summary>
		/// Mirrors the installed list's handler without the radio button update.
		/// </summary>
		private void listBoxOfflinePlugins_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (listBoxOnlinePlugins.SelectedItems.Count > 0)
			{
				this.listBoxOnlinePlugins.SelectedIndexChanged -= new System.EventHandler(this.listBoxOnlinePlugins_SelectedIndexChanged);
				this.listBoxOnlinePlugins.ClearSelected();
				this.listBoxOnlinePlugins.SelectedIndexChanged += new System.EventHandler(this.listBoxOnlinePlugins_SelectedIndexChanged);
			}

			this.buttonOffline.Enabled = this.listBoxOnlinePlugins.SelectedItems.Count > 0;
			this.buttonOnline.Enabled = this.listBoxOfflinePlugins.SelectedItems.Count > 0;
			this.buttonDelete.Enabled = (listBoxOnlinePlugins.SelectedItems.Count + listBoxOfflinePlugins.SelectedItems.Count) > 0;
		}

		/// <summary>
		/// Copies the chosen file into the installed folder for the selected plugin type. The
		/// extension check ignores case, so Foo.Dll passes, while files of other types are silently
		/// ignored. An existing file is only overwritten after a Yes, and copy errors are shown in
		/// a message box.
		/// </summary>
		private void buttonInstall_Click(object sender, EventArgs e)
		{
			using (OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog())
			{
				if (openFileDialog.ShowDialog() == DialogResult.OK && File.Exists(openFileDialog.FileName))
				{
					string filename = openFileDialog.FileName;
					string shortFileName = Path.GetFileName(filename);
					string extension = Path.GetExtension(filename);

					if (extension.ToUpper() == ".DLL")
					{
						try
						{
							string pluginPath;
							if (radioButtonIAppDomainPlugin.Checked)
							{
								pluginPath = this.iAppDomainPluginPath;
							}
							else
							{
								pluginPath = this.iChipmunkPluginPath;
							}

							if (File.Exists(Path.Combine(pluginPath, shortFileName)))
							{
								string query = "The plugin already exists. Do you want to overwrite?";
								string caption = "Install Plugin";
								MessageBoxButtons buttons = MessageBoxButtons.YesNo;
								MessageBoxIcon icon = MessageBoxIcon.Question;

								if (MessageBox.Show(query, caption, buttons, icon) == DialogResult.Yes)
								{
									File.Copy(filename, Path.Combine(pluginPath, shortFileName), true);
									this.LoadPluginList();
								}
							}
							else
							{
								File.Copy(filename, Path.Combine(pluginPath, shortFileName), true);
								this.LoadPluginList();
							}
						}
						catch (Exception ex)
						{
							MessageBox.Show("The file could not be copied" + Environment.NewLine + ex.Message, "Install Plugin Error");
						}
					}
				}
			}
		}

		private void buttonDelete_Click(object sender, EventArgs e)
		{
			if ((this.listBoxOnlinePlugins.SelectedItems.Count + this.listBoxOfflinePlugins.SelectedItems.Count) > 0)
			{
				string query = "Are you sure you want to permanently delete the selected plugins?";
				string caption = "Permanently Delete Plugins";

				// Only Yes proceeds; No and Cancel both leave the files alone.
				if (MessageBox.Show(query, caption, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					// Offline selections are deleted first, then installed ones, and a single
					// LoadPluginList afterwards rebuilds both lists from disk.
					PluginDLL[] pluginDLLs = new PluginDLL[this.listBoxOfflinePlugins.SelectedItems.Count];
					this.listBoxOfflinePlugins.SelectedItems.CopyTo(pluginDLLs, 0);
					foreach (PluginDLL plugin in pluginDLLs)
					{
						this.DeletePlugin(plugin);
					}

					{
						PluginDLL[] pluginDLLs2 = new PluginDLL[this.listBoxOnlinePlugins.SelectedItems.Count];
						this.listBoxOnlinePlugins.SelectedItems.CopyTo(pluginDLLs2, 0);
						foreach (PluginDLL plugin in pluginDLLs2)
						{
							this.DeletePlugin(plugin);
						}

						this.LoadPluginList();
					}
				}
			}
		}

		private void linkLabel3_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			Help.ShowHelp(this, helpProvider1.HelpNamespace, "MainMenu.htm#FileManager");
		}


		/// <summary>
		/// Rebuilds both collections and list boxes from disk. Installed DLLs come from the two
		/// installed folders and offline ones from the two offline folders, and each list is
		/// sorted. Any current selection is lost.
		/// </summary>
		private void LoadPluginList()
		{
			// Populate the Installed Plugins list 
			this.onlinePluginCollection.Clear();
			this.listBoxOnlinePlugins.Items.Clear();

			string[] pluginDLLs = Directory.GetFiles(this.iAppDomainPluginPath, "*.dll");
			this.AddToPluginsCollection(pluginDLLs, this.onlinePluginCollection, true, PluginType.IAppDomainPlugin);

			{
				string[] pluginDLLs1 = Directory.GetFiles(this.iChipmunkPluginPath, "*.dll");
				this.AddToPluginsCollection(pluginDLLs1, this.onlinePluginCollection, true, PluginType.IChipmunkPlugin);
			}


			this.onlinePluginCollection.Sort();

			this.listBoxOnlinePlugins.BeginUpdate();
			foreach (PluginDLL plugin in this.onlinePluginCollection)
			{
				this.listBoxOnlinePlugins.Items.Add(plugin);
			}
			this.listBoxOnlinePlugins.EndUpdate();

			// Populate the Offline Plugins list
			this.offlinePluginCollection.Clear();
			this.listBoxOfflinePlugins.Items.Clear();

			{
				string[] pluginDLLs2 = Directory.GetFiles(this.offlineIAppDomainPluginPath, "*.dll");
				this.AddToPluginsCollection(pluginDLLs2, this.offlinePluginCollection, false, PluginType.IAppDomainPlugin);

				{
					string[] pluginDLLs3 = Directory.GetFiles(this.offlineIChipmunkPluginPath, "*.dll");
					this.AddToPluginsCollection(pluginDLLs3, this.offlinePluginCollection, false, PluginType.IChipmunkPlugin);

					this.offlinePluginCollection.Sort();

					this.listBoxOfflinePlugins.BeginUpdate();
					foreach (PluginDLL plugin in this.offlinePluginCollection)
					{
						this.listBoxOfflinePlugins.Items.Add(plugin);
					}

					this.listBoxOfflinePlugins.EndUpdate();
				}
			}
		}

		/// <summary>
		/// Wraps each file path in a PluginDLL carrying the installed flag and plugin type.
		/// </summary>
		private void AddToPluginsCollection(string[] plugins, PluginDLLCollection collection, bool installed, PluginType pluginType)
		{
			foreach (string file in plugins)
			{
				collection.Add(new PluginDLL(file, installed, pluginType));
			}
		}

		/// <summary>
		/// Moves the DLL into the offline folder of its type, then updates its path and flag and
		/// shifts it between collections and list boxes without a full reload. If anything fails,
		/// such as a file of the same name already sitting in the target, the lists are rebuilt
		/// from disk. Both lists are disabled during the move.
		/// </summary>
		private void TakePluginOffline(PluginDLL pluginDLL)
		{
			if (pluginDLL != null)
			{
				this.listBoxOnlinePlugins.Enabled = false;
				this.listBoxOfflinePlugins.Enabled = false;

				try
				{
					string newFileName;
					if (pluginDLL.PluginType == PluginType.IAppDomainPlugin)
					{
						newFileName = Path.Combine(this.offlineIAppDomainPluginPath, pluginDLL.Name);
					}
					else
					{
						newFileName = Path.Combine(this.offlineIChipmunkPluginPath, pluginDLL.Name);
					}

					File.Move(pluginDLL.FullPath, newFileName);
					pluginDLL.FullPath = newFileName;
					pluginDLL.Installed = false;

					this.onlinePluginCollection.Remove(pluginDLL);
					this.listBoxOnlinePlugins.Items.Remove(pluginDLL);

					this.offlinePluginCollection.Add(pluginDLL);
					this.listBoxOfflinePlugins.Items.Add(pluginDLL);
				}
				catch
				{
					this.LoadPluginList();
				}
				finally
				{
					this.listBoxOnlinePlugins.Enabled = true;
					this.listBoxOfflinePlugins.Enabled = true;
				}
			}
		}

		/// <summary>
		/// Mirror of TakePluginOffline: the move goes into the installed folder of the same type
		/// and marks the DLL installed.
		/// </summary>
		private void TakePluginOnline(PluginDLL pluginDLL)
		{
			if (pluginDLL != null)
			{
				this.listBoxOnlinePlugins.Enabled = false;
				this.listBoxOfflinePlugins.Enabled = false;

				try
				{
					string newFileName;
					if (pluginDLL.PluginType == PluginType.IAppDomainPlugin)
					{
						newFileName = Path.Combine(this.iAppDomainPluginPath, pluginDLL.Name);
					}
					else
					{
						newFileName = Path.Combine(this.iChipmunkPluginPath, pluginDLL.Name);
					}

					File.Move(pluginDLL.FullPath, newFileName);
					pluginDLL.FullPath = newFileName;
					pluginDLL.Installed = true;

					this.offlinePluginCollection.Remove(pluginDLL);
					this.listBoxOfflinePlugins.Items.Remove(pluginDLL);

					this.onlinePluginCollection.Add(pluginDLL);
					this.listBoxOnlinePlugins.Items.Add(pluginDLL);
				}
				catch
				{
					this.LoadPluginList();
				}
				finally
				{
					this.listBoxOnlinePlugins.Enabled = true;
					this.listBoxOfflinePlugins.Enabled = true;
				}
			}
		}

		/// <summary>
		/// Deletes one file and reports a failure for that file only, so the caller's loop goes on
		/// with the rest. File.Delete does not throw when the file is already gone, and the caller
		/// refreshes the lists afterwards.
		/// </summary>
		private void DeletePlugin(PluginDLL plugin)
		{
			try
			{
				File.Delete(plugin.FullPath);
			}
			catch
			{
				string query = string.Format("{0} could not be deleted", plugin.Name);
				string caption = "Delete Plugin Error";
				MessageBoxButtons buttons = MessageBoxButtons.OK;
				MessageBoxIcon icon = MessageBoxIcon.Error;

				MessageBox.Show(query, caption, buttons, icon);
			}
		}
		#endregion
	}
}
