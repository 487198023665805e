/*
 * Runs a modal dialog that edits logging settings and shows a viewer for XML log files. On Load it
 * copies IsolatedStorage.Settings into the controls, and buttonApply.Enabled then serves as the
 * dirty flag until SaveChanges writes everything back. LogPath and EnableLogging are written to
 * the settings the moment they change, so Cancel, or answering No to the save prompt, restores
 * them from the values captured at construction or at the last Apply. The viewer parses a log on a
 * background delegate call into ListViewItems for a virtual ListView, and swaps them in on the UI
 * thread. When today's file does not exist yet, a FileSystemWatcher waits for it to be created.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Runtime.Remoting.Messaging;
using System.Xml;
using Chipmunk.Common;
using Chipmunk.Plugins.Interfaces;
using Chipmunk.Plugins;
using Chipmunk.Plugins.Framework;

namespace Chipmunk
{
   internal partial class ManageLogging : Form
   {
      /// <summary>
      /// Shared signature of LoadLog and ReadXmlLog, so either can be started through a delegate
      /// BeginInvoke with the file path as its only argument.
      /// </summary>
      private delegate void LoadLogHandler(string logFile);
      /// <summary>
      /// Baseline for the EnableLogging setting, which checkBoxEnable writes at once; Cancel and a
      /// declined save prompt put this value back.
      /// </summary>
      private bool originalEnabledStatus;
      /// <summary>
      /// Baseline for the LogPath setting, which buttonBrowse writes at once; it is restored the
      /// same way as originalEnabledStatus.
      /// </summary>
      private string originalLogPath;
      /// <summary>
      /// Created only the first time SetFileName finds today's log missing, and then reused.
      /// </summary>
      private FileSystemWatcher fsw;
      /// <summary>
      /// Built by ReadXmlLog on a worker thread, swapped in on the UI thread and read by
      /// RetrieveVirtualItem. VirtualListSize must never exceed its Count.
      /// </summary>
      private List<ListViewItem> listViewItemCollection = new List<ListViewItem>();

      #region Constructor
      internal ManageLogging()
      {
         // InitializeComponent fills imageList1 with five log entry images, so the two added below
         // land at indexes 5 and 6, the ImageIndex values of the Settings and Viewer tabs.
         InitializeComponent();
         Icon = Properties.Resources.AppIcon;
         // Both baselines are taken before Load runs, because Load assigns checkBoxEnable.Checked,
         // and that fires a handler which overwrites EnableLogging.
         originalEnabledStatus = IsolatedStorage.Settings.EnableLogging;
         originalLogPath = IsolatedStorage.Settings.LogPath;
         // Controls enabled/disabled on control status
         buttonBrowse.DataBindings.Add("Enabled", checkBoxEnable, "Checked");
         // With these bindings, unchecking Enable logging greys out every setting except the
         // checkbox itself, while the viewer tab stays usable.
         checkedListBoxPlugins.DataBindings.Add("Enabled", checkBoxEnable, "Checked");
         checkedListBoxMessagingPlugins.DataBindings.Add("Enabled", checkBoxEnable, "Checked");
         checkBoxAllPluginEvents.DataBindings.Add("Enabled", checkBoxEnable, "Checked");
         checkBoxAllPluginMessages.DataBindings.Add("Enabled", checkBoxEnable, "Checked");
         groupBoxEnable.DataBindings.Add("Enabled", checkBoxEnable, "Checked");
         // The day count can be edited only while Delete logs older than is selected.
         numericUpDownDeleteAfter.DataBindings.Add("Enabled", radioButtonDeleteAfter, "Checked");

         // Add some images
         imageList1.Images.Add(Properties.Resources.Properties);
         imageList1.Images.Add(Properties.Resources.Log);
      }
      #endregion

      /// <summary>
      /// Load form data.
      /// </summary>
      private void ManageLogging_Load(object sender, EventArgs e)
      {
         // The directory is created up front so that the dialogs and the watcher below start in a
         // folder that exists. A failure is reported to the global handler, and loading continues
         // anyway.
         if (!Directory.Exists(IsolatedStorage.Settings.LogPath))
         {
            try
            {
               Directory.CreateDirectory(IsolatedStorage.Settings.LogPath);
            }
            catch (Exception ex)
            {
               GlobalErrorHandler.OnChipmunkException(this, new ExceptionEventArgs(ex));
            }
         }

         folderBrowserDialog1.SelectedPath = IsolatedStorage.Settings.LogPath;
         openFileDialog1.InitialDirectory = IsolatedStorage.Settings.LogPath;
         textBoxLogDirectory.Text = IsolatedStorage.Settings.LogPath;
         // Each assignment that changes a control raises its change handler, which sets
         // buttonApply.Enabled; the last line of Load clears that flag again, so a freshly opened
         // dialog counts as unchanged.
         checkBoxEnable.Checked = IsolatedStorage.Settings.EnableLogging;
         checkBoxChipmunkCommands.Checked = IsolatedStorage.Settings.LogCommands;
         checkBoxChipmunkEvents.Checked = IsolatedStorage.Settings.LogChipmunkEvents;
         checkBoxScriptingHost.Checked = IsolatedStorage.Settings.LogScriptingHost;
         radioButtonNoDelete.Checked = !IsolatedStorage.Settings.LogDeletion;
         radioButtonDeleteAfter.Checked = IsolatedStorage.Settings.LogDeletion;
         numericUpDownDeleteAfter.Value = IsolatedStorage.Settings.LogDeletionAge;
         numericUpDownLogSize.Value = IsolatedStorage.Settings.LogSize;

         SetFileName();
         LoadPluginListBox(checkedListBoxPlugins, LogCategoryType.Event);
         // When every plugin is enabled, and also when no plugins are loaded at all (0 == 0), the
         // All checkbox starts ticked. Its CheckedChanged handler then reapplies the checked state
         // to every item.
         if (checkedListBoxPlugins.CheckedItems.Count == checkedListBoxPlugins.Items.Count)
         {
            checkBoxAllPluginEvents.Checked = true;
         }
         LoadPluginListBox(checkedListBoxMessagingPlugins, LogCategoryType.Message);
         if (checkedListBoxMessagingPlugins.CheckedItems.Count == checkedListBoxMessagingPlugins.Items.Count)
         {
            checkBoxAllPluginMessages.Checked = true;
         }
         buttonApply.Enabled = false;
      }

      /// <summary>
      /// ItemCheck is raised before the check state changes, so e.CurrentValue holds the old state
      /// and the plugin of the checked item gets its inverse.
      /// </summary>
      private void checkedListBoxPlugins_ItemCheck(object sender, ItemCheckEventArgs e)
      {
         LoggablePlugin lp = (LoggablePlugin)checkedListBoxPlugins.Items[e.Index];
         lp.LoggingEnabled = (e.CurrentValue == CheckState.Checked ? false : true);
         buttonApply.Enabled = true;
      }

      /// <summary>
      /// Same as checkedListBoxPlugins_ItemCheck, but for the list of plugins whose messages are
      /// logged.
      /// </summary>
      private void checkedListBoxMessagingPlugins_ItemCheck(object sender, ItemCheckEventArgs e)
      {
         LoggablePlugin lp = (LoggablePlugin)checkedListBoxMessagingPlugins.Items[e.Index];
         lp.LoggingEnabled = (e.CurrentValue == CheckState.Checked ? false : true);
         buttonApply.Enabled = true;
      }

      private void buttonBrowse_Click(object sender, EventArgs e)
      {
         // The chosen folder becomes the LogPath setting at once. The viewer is then emptied so
         // that SetFileName, which acts only when no file is shown, looks for today's log in the
         // new folder.
         if (folderBrowserDialog1.ShowDialog() == DialogResult.OK && folderBrowserDialog1.SelectedPath != null)
         {
            textBoxLogDirectory.Text = folderBrowserDialog1.SelectedPath;
            IsolatedStorage.Settings.LogPath = folderBrowserDialog1.SelectedPath;
            openFileDialog1.InitialDirectory = IsolatedStorage.Settings.LogPath;
            textBoxLogFile.Clear();
            // VirtualListSize is set to 0 before the collection is cleared, so RetrieveVirtualItem
            // is never asked for an item that has already been removed.
            listView1.VirtualListSize = 0;
            listViewItemCollection.Clear();
            SetFileName();
            buttonApply.Enabled = true;
         }
      }

      private void buttonSelectLog_Click(object sender, EventArgs e)
      {
         // The extension check is case-insensitive, so "LOG" passes the same as "log".
         if (openFileDialog1.ShowDialog() == DialogResult.OK &&
             Path.GetExtension(openFileDialog1.FileName).ToLower() == ".log")
         {
            textBoxLogFile.Text = openFileDialog1.FileName;
            // The load is handed to Utilities.BeginInvoke as a LoadLogHandler delegate together
            // with the chosen path.
            LoadLogHandler load = LoadLog;
            Utilities.BeginInvoke(load, new object[] { openFileDialog1.FileName });
         }
      }

      /// <summary>
      /// Retrieve the virtual list view item from the collection.
      /// </summary>
      private void listView1_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
      {
         // e.ItemIndex comes from the ListView and is below VirtualListSize, which ReadXmlLog sets
         // from the same collection it swaps in.
         e.Item = listViewItemCollection[e.ItemIndex];
      }

      /// <summary>
      /// Reached both by a double-click on the list and by the Properties context menu item. Tag
      /// holds the line of the LogEntry element, so the full entry, including its description, is
      /// re-read from the file rather than kept in memory.
      /// </summary>
      private void ShowProperties(object sender, EventArgs e)
      {
         if (listView1.SelectedIndices.Count == 1)
         {
            ListViewItem item = listView1.Items[listView1.SelectedIndices[0]];
            int lineNumber = (int) item.Tag;
            ILogEntry logEntry = GetLogEntry(textBoxLogFile.Text, lineNumber);

            // GetLogEntry returns null when the file cannot be read, after showing its own
            // message, so in that case nothing opens here.
            if (logEntry != null)
            {
               // The viewer calls this delegate to step to the previous or next entry without
               // closing.
               LogEntryHandler moveToLogEntry = MoveToLogEntry;
               using (LogEntryViewer lev = new LogEntryViewer(logEntry, moveToLogEntry))
               {
                  lev.ShowDialog();
               }
            }
         }
      }

      private void checkBoxAllPluginEvents_CheckedChanged(object sender, EventArgs e)
      {
         // Each SetItemChecked raises ItemCheck, which also updates the plugin's flag. The
         // explicit assignment that follows leaves the flag at the same value.
         for (int i = 0; i < checkedListBoxPlugins.Items.Count; i++)
         {
            checkedListBoxPlugins.SetItemChecked(i, checkBoxAllPluginEvents.Checked);
            LoggablePlugin lp = (LoggablePlugin)checkedListBoxPlugins.Items[i];
            lp.LoggingEnabled = checkBoxAllPluginEvents.Checked;
         }
         buttonApply.Enabled = true;
      }

      /// <summary>
      /// Same as checkBoxAllPluginEvents_CheckedChanged, but over the messaging plugin list.
      /// </summary>
      private void checkBoxAllPluginMessages_CheckedChanged(object sender, EventArgs e)
      {
         for (int i = 0; i < checkedListBoxMessagingPlugins.Items.Count; i++)
         {
            checkedListBoxMessagingPlugins.SetItemChecked(i, checkBoxAllPluginMessages.Checked);
            LoggablePlugin lp = (LoggablePlugin)checkedListBoxMessagingPlugins.Items[i];
            lp.LoggingEnabled = checkBoxAllPluginMessages.Checked;
         }
         buttonApply.Enabled = true;
      }

      private void checkBoxEnable_CheckedChanged(object sender, EventArgs e)
      {
         // The setting is written immediately rather than in SaveChanges; originalEnabledStatus is
         // what undoes it.
         IsolatedStorage.Settings.EnableLogging = checkBoxEnable.Checked;
         if (checkBoxEnable.Checked)
         {
            // Turning logging on starts looking for today's file, or starts watching the folder
            // for it.
            SetFileName();
         }
         buttonApply.Enabled = true;
      }
      
      private void buttonRefresh_Click(object sender, EventArgs e)
      {
         // LoadLog runs the actual read in the background, so this click returns at once.
         if (textBoxLogFile.Text != string.Empty && File.Exists(textBoxLogFile.Text))
         {
            LoadLog(textBoxLogFile.Text);
         }
      }

      private void buttonApply_Click(object sender, EventArgs e)
      {
         SaveChanges();
         // Once saved, the current settings become the baseline, so a later Cancel reverts only
         // what changed after this Apply.
         originalEnabledStatus =  IsolatedStorage.Settings.EnableLogging;
         originalLogPath = IsolatedStorage.Settings.LogPath;
         buttonApply.Enabled = false;
      }

      private void buttonOK_Click(object sender, EventArgs e)
      {
         // Any unsaved change is offered for saving first; setting DialogResult then closes the
         // modal form.
         PromptToSave();
         DialogResult = DialogResult.OK;
      }

      private void buttonCancel_Click(object sender, EventArgs e)
      {
         // Only these two settings need restoring, because all the others are written only by
         // SaveChanges.
         IsolatedStorage.Settings.LogPath = originalLogPath;
         IsolatedStorage.Settings.EnableLogging = originalEnabledStatus;
         DialogResult = DialogResult.Cancel;
      }

      private void SettingsChanged(object sender, EventArgs e)
      {
         buttonApply.Enabled = true;
      }

      /// <summary>
      /// Marks a change as soon as a key is typed, since a typed number does not reach Value, and
      /// so raise ValueChanged, until the control commits the text.
      /// </summary>
      private void numericUpDownKeyPress(object sender, KeyPressEventArgs e)
      {
         buttonApply.Enabled = true;
      }

      private void ManageLogging_FormClosing(object sender, FormClosingEventArgs e)
      {
         // The prompt is limited to closes that the user started, such as the title bar close
         // button.
         if (e.CloseReason == CloseReason.UserClosing)
         {
            PromptToSave();
         }
      }

      private void PromptToSave()
      {
         // buttonApply.Enabled is the only record of unsaved changes: every change handler sets
         // it, and Load and Apply clear it.
         if (buttonApply.Enabled)
         {
            MessageBoxButtons buttons = MessageBoxButtons.YesNo;
            MessageBoxIcon icon = MessageBoxIcon.Question;
            string message = "Apply Changes?";
            string captiion = "Settings Changed";

            if (MessageBox.Show(message, captiion, buttons, icon) == DialogResult.Yes)
            {
               SaveChanges();
            }
            else
            {
               IsolatedStorage.Settings.LogPath = originalLogPath;
               IsolatedStorage.Settings.EnableLogging = originalEnabledStatus;
            }
         }
      }

      private void SetFileName()
      {
         // OnLogFileCreated calls this on a FileSystemWatcher thread, so the call is marshalled to
         // the UI thread before any control is touched.
         if (this.InvokeRequired)
         {
            this.Invoke(new MethodInvoker(SetFileName));
            return;
         }

         // The search runs only while no log is shown, so a file the user picked is never
         // replaced. The name is LogPath combined with today's date in yyyy-MM-dd form plus
         // ".log".
         if (textBoxLogFile.Text == String.Empty)
         {
            string logFile = Path.Combine(IsolatedStorage.Settings.LogPath, DateTime.Today.ToString("yyyy-MM-dd") + ".log");
            // If today's log file already exists then select it.
            if (File.Exists(logFile))
            {
               textBoxLogFile.Text = logFile;
               LoadLog(logFile);
            }
               // else start a filesystem watcher for the new file being created.
            else
            {
               if (fsw == null)
               {
                  // The watcher reports file names created in LogPath that match *.log, and raises
                  // events from the moment EnableRaisingEvents is set.
                  fsw = new FileSystemWatcher();
                  fsw.Path = IsolatedStorage.Settings.LogPath;
                  fsw.NotifyFilter = NotifyFilters.FileName;
                  fsw.Filter = "*.log";
                  fsw.Created += OnLogFileCreated;
                  fsw.EnableRaisingEvents = true;
               }
            }
         }
      }

      /// <summary>
      /// 
      /// This method is called everytime a new file is created in the watched directory.
      /// It will call select the created file, then cancel the filesystem watcher.
      /// 
      /// </summary>
      private void OnLogFileCreated(object sender, FileSystemEventArgs e)
      {
         // SetFileName runs again and loads today's file if it now exists; the handler then
         // unsubscribes itself after this first call.
         SetFileName();
         fsw.Created -= OnLogFileCreated;
      }

      /// <summary>
      /// Each loaded plugin gets a new LoggablePlugin, whose flag comes from the saved ID list for
      /// logType, and the item's check mirrors that flag. Clearing first lets the method fill a
      /// list again; BeginUpdate avoids a repaint for each item.
      /// </summary>
      private void LoadPluginListBox(CheckedListBox listBox, LogCategoryType logType)
      {
         listBox.BeginUpdate();
         listBox.Items.Clear();
         foreach (LoadedPlugin loadedPlugin in PluginManager.LoadedPlugins)
         {
            IPlugin plugin = loadedPlugin.Plugin as IPlugin;
            LoggablePlugin lp = new LoggablePlugin(plugin, logType);
            int index = listBox.Items.Add(lp);
            listBox.SetItemChecked(index, lp.LoggingEnabled);
         }
         listBox.EndUpdate();
      }

      private void LoadLog(string logFile)
      {
         // The list size drops to zero before ReadXmlLog builds a new collection on another
         // thread, so RetrieveVirtualItem is never asked for an index that is not there.
         listView1.VirtualListSize = 0;
         // The red text stays until OnReadXmlLogComplete sets the item count, or clears the text
         // on failure.
         labelCount.ForeColor = Color.Red;
         labelCount.Text = "Loading. Please wait...";
         LoadLogHandler lH = ReadXmlLog;
         // The delegate BeginInvoke runs ReadXmlLog on a thread-pool thread and calls
         // OnReadXmlLogComplete when it finishes, also on a worker thread.
         lH.BeginInvoke(logFile, OnReadXmlLogComplete, null);
      }

      /// <summary>
      /// Reads the log file and populates a collection of ListViewItems for the Virtual ListView.
      /// </summary>
      /// <param name="logFile"></param>
      private void ReadXmlLog(string logFile)
      {
         List<ListViewItem> items = new List<ListViewItem>();
         // FileShare.Write lets another writer keep appending to the log while it is read here.
         using (FileStream fs = new FileStream(logFile, FileMode.Open, FileAccess.Read, FileShare.Write))
         {
            // Reading in Element fragment mode accepts a file made of LogEntry elements side by
            // side, with no single root element.
            XmlParserContext xmlParserContext = new XmlParserContext(new NameTable(), null, null, XmlSpace.Default);
            // The XmlTextReader seems to use less memory than XmlValidatingReader, which was tested.
            XmlTextReader xmlTextReader = new XmlTextReader(fs, XmlNodeType.Element, xmlParserContext);
            xmlTextReader.XmlResolver = null;

            while (xmlTextReader.ReadToFollowing("LogEntry"))
            {
               // The start line of the entry is kept in the item's Tag; GetLogEntry and
               // MoveToLogEntry use it to find the same entry again.
               int lineNumber = xmlTextReader.LineNumber;
               // Attributes are read by position: 0 is the creation time, 2 the plugin name, 3 the
               // entry type. Position 1, a plugin ID, is read only by GetLogEntry.
               xmlTextReader.MoveToAttribute(0);
               string createdDate = xmlTextReader.Value;
               xmlTextReader.MoveToAttribute(2);
               string pluginName = xmlTextReader.Value;
               xmlTextReader.MoveToAttribute(3);
               // An unknown type name makes Enum.Parse throw. The exception ends the read, and
               // EndInvoke rethrows it into the catch in OnReadXmlLogComplete.
               LogEntryType eventType = (LogEntryType)Enum.Parse(typeof(LogEntryType), xmlTextReader.Value);
               xmlTextReader.ReadToFollowing("Caption");
               string caption = xmlTextReader.ReadString();
               ListViewItem item = new ListViewItem(new string[] {eventType.ToString(), createdDate, pluginName, caption},
                                                    // five images: an Event entry shows the Information one
                                                    eventType == LogEntryType.Event ? (int)LogEntryType.Information : (int)eventType);
               item.Tag = lineNumber;
               items.Add(item);
            }
            xmlTextReader.Close();
         }
         // Reversing puts the last entry in the file at index 0.
         items.Reverse();
         // Swapped in on the UI thread so the list and its size always change together.
         Invoke(new MethodInvoker(delegate
         {
            listViewItemCollection = items;
            listView1.VirtualListSize = items.Count;
         }));
      }

      private void OnReadXmlLogComplete(IAsyncResult result)
      {
         // The form may have been closed while the file was being read, and then there is nothing
         // left to update.
         if (!IsDisposed && !Disposing)
         {
            if (InvokeRequired)
            {
               try
               {
                  AsyncCallback d = OnReadXmlLogComplete;
                  // The callback first arrives on the worker thread and re-enters itself on the UI
                  // thread through Invoke, where the else branch does the work.
                  Invoke(d, result);
               }
               catch (Exception ex)
               {
                  LoggingService.AddLogEntry("Logging Manager", ex.ToString(), LogEntryType.Error);
               }
            }
            else
            {
               // AsyncResult exposes the delegate that BeginInvoke was called on, which is needed
               // to call EndInvoke for it.
               AsyncResult aResult = (AsyncResult)result;
               // Obtain the managed delegate.
               LoadLogHandler caller = (LoadLogHandler)aResult.AsyncDelegate;
               try
               {
                  // The EndInvokeCalled check guards against calling EndInvoke twice on the same
                  // call.
                  if (!aResult.EndInvokeCalled)
                  {
                     // Rethrows any exception from ReadXmlLog. In that case the swap at the end of
                     // ReadXmlLog never ran, and VirtualListSize is still the 0 set by LoadLog.
                     caller.EndInvoke(result);
                     if (!IsDisposed && !Disposing)
                     {
                        labelCount.ForeColor = Color.Black;
                        listView1.VirtualListSize = listViewItemCollection.Count;
                        labelCount.Text = string.Format("QuaroTra Controller Log: {0} items", listViewItemCollection.Count);
                     }
                  }
               }
               catch (Exception ex)
               {
                  labelCount.ForeColor = Color.Black;
                  listViewItemCollection.Clear();
                  labelCount.Text = "";
                  string message = string.Format("The log file could not be loaded.{0}{1}", Environment.NewLine, ex.Message);
                  MessageBox.Show(message, "Log Load Failure");
               }
            }
         }
      }

      /// <summary>
      /// Scans the file again from the start for the LogEntry element that begins on lineNumber. It
      /// returns null when no element starts on that line, or when reading fails, in which case a
      /// message box explains why.
      /// </summary>
      private ILogEntry GetLogEntry(string logFile, int lineNumber)
      {
         LogEntry logEntry = null;
         FileStream fs = null;

         try
         {
            using (fs = new FileStream(logFile, FileMode.Open, FileAccess.Read, FileShare.Write))
            {
               XmlParserContext xmlParserContext = new XmlParserContext(new NameTable(), null, null, XmlSpace.Default);
               // The XmlTextReader seems to use less memory than XmlValidatingReader, which was tested.
               XmlTextReader xmlTextReader = new XmlTextReader(fs, XmlNodeType.Element, xmlParserContext);
               xmlTextReader.XmlResolver = null;

               // The reader is placed on the first LogEntry. Skip then moves past a whole element,
               // or a single node such as whitespace, until an element's start line matches.
               xmlTextReader.ReadToFollowing("LogEntry");
               while (!xmlTextReader.EOF)
               {
                  if (xmlTextReader.LineNumber == lineNumber)
                  {
                     logEntry = new LogEntry();
                     // Attributes are taken in document order: time, plugin ID, plugin name, entry
                     // type. This must match the positional reads in ReadXmlLog.
                     xmlTextReader.MoveToNextAttribute();
                     logEntry.LogEntryTime = DateTime.Parse(xmlTextReader.Value);
                     xmlTextReader.MoveToNextAttribute();
                     logEntry.PluginID = Utilities.TryParse(xmlTextReader.Value);
                     xmlTextReader.MoveToNextAttribute();
                     logEntry.PluginName = xmlTextReader.Value;
                     xmlTextReader.MoveToNextAttribute();
                     logEntry.LogEntryType = (LogEntryType)Enum.Parse(typeof(LogEntryType), xmlTextReader.Value);
                     xmlTextReader.ReadToFollowing("Caption");
                     logEntry.Caption = xmlTextReader.ReadString();
                     xmlTextReader.ReadToFollowing("Description");
                     // Assign logEntry.Description must be asigned last because it holds the position of the next Log Entry element tag.
                     logEntry.Description = xmlTextReader.ReadString();
                     break;
                  }
                  else
                  {
                     xmlTextReader.Skip();
                  }
               }
               xmlTextReader.Close();
            }
         }
         catch (Exception ex)
         {
            if (fs != null)
            {
               fs.Close();
            }
            MessageBox.Show(ex.Message, "Log File Access");
         }
         return logEntry;
      }

      /// <summary>
      /// Callback for LogEntryViewer. It moves the single selection one row and returns the entry
      /// at the new row, or null when there is no selection or the move would pass either end.
      /// Because the list is reversed, Previous (index - 1) moves to the entry later in the file.
      /// </summary>
      private ILogEntry MoveToLogEntry(Navigation navigation)
      {
         if (listView1.SelectedIndices.Count == 1)
         {
            int index = listView1.SelectedIndices[0];
            bool move = false;
            if (navigation == Navigation.Previous)
            {
               if (index > 0)
               {
                  listView1.Items[index - 1].Selected = true;
                  listView1.Items[index - 1].EnsureVisible();
                  move = true;
               }
            }
            else if (navigation == Navigation.Next)
            {
               if (index < listView1.Items.Count - 1)
               {
                  listView1.Items[index + 1].Selected = true;
                  listView1.Items[index + 1].EnsureVisible();
                  move = true;
               }
            }
            if (move)
            {
               // MultiSelect is off, so selecting the neighbour drops the old row, and
               // SelectedIndices[0] is now the new one.
               ListViewItem item = listView1.Items[listView1.SelectedIndices[0]];
               int lineNumber = (int)item.Tag;
               return GetLogEntry(textBoxLogFile.Text, lineNumber);
            }
            return null;
         }
         return null;
      }

      private void SaveChanges()
      {
         List<int> selectedPlugins = new List<int>();
         // The ID lists are built from each plugin's LoggingEnabled flag, which the ItemCheck and
         // All handlers keep in step with the checkboxes.
         foreach (LoggablePlugin lp in checkedListBoxPlugins.Items)
         {
            if (lp.LoggingEnabled)
            {
               selectedPlugins.Add(lp.Plugin.DeviceID);
            }
         }
         IsolatedStorage.Settings.LoggablePlugins = selectedPlugins.ToArray();

         selectedPlugins = new List<int>();
         foreach (LoggablePlugin lp in checkedListBoxMessagingPlugins.Items)
         {
            if (lp.LoggingEnabled)
            {
               selectedPlugins.Add(lp.Plugin.DeviceID);
            }
         }
         IsolatedStorage.Settings.LogPath = textBoxLogDirectory.Text;
         IsolatedStorage.Settings.MessagingPlugins = selectedPlugins.ToArray();
         IsolatedStorage.Settings.LogCommands = checkBoxChipmunkCommands.Checked;
         IsolatedStorage.Settings.LogChipmunkEvents = checkBoxChipmunkEvents.Checked;
         IsolatedStorage.Settings.LogScriptingHost = checkBoxScriptingHost.Checked;
         IsolatedStorage.Settings.EnableLogging = checkBoxEnable.Checked;
         // Rounding turns the decimal control value into the whole number of days or megabytes
         // stored; for example, 30.0 becomes 30.
         IsolatedStorage.Settings.LogDeletionAge = (int)Decimal.Round(numericUpDownDeleteAfter.Value);
         IsolatedStorage.Settings.LogDeletion = radioButtonDeleteAfter.Checked;
         IsolatedStorage.Settings.LogSize = (int)Decimal.Round(numericUpDownLogSize.Value);
      }

      /// <summary>
      /// Pairs a plugin with one yes/no flag for a single log category. The events list and the
      /// messages list each hold their own wrapper for the same plugin, and ToString supplies the
      /// text shown in the CheckedListBox.
      /// </summary>
      internal class LoggablePlugin
      {
         private IPlugin plugin;
         private bool loggingEnabled;

         internal LoggablePlugin(IPlugin plugin, LogCategoryType logType)
         {
            this.plugin = plugin;
            SetEnabledStatus(plugin.DeviceID, logType);
         }

         /// <summary>
         /// The flag stays false unless pluginID appears in the saved array for the category; a
         /// duplicate ID in that array only sets true again.
         /// </summary>
         private void SetEnabledStatus(int pluginID, LogCategoryType logType)
         {
            int[] loggablePlugins;

            if (logType == LogCategoryType.Event)
            {
               loggablePlugins = IsolatedStorage.Settings.LoggablePlugins;
            }
            else
            {
               loggablePlugins = IsolatedStorage.Settings.MessagingPlugins;
            }
            foreach (var id in loggablePlugins)
            {
               if (pluginID == id)
               {
                  this.loggingEnabled = true;
               }
            }
         }

         internal IPlugin Plugin
         {
            get { return plugin; }
         }

         internal bool LoggingEnabled
         {
            get { return loggingEnabled; }
            set { loggingEnabled = value; }
         }

         public override string ToString()
         {
            return plugin.Name;
         }
      }
   }
}
