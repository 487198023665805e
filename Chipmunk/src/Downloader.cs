/*
 * Downloads a queue of plugin files over HTTP one at a time into temporary files, then moves them
 * all into the plugin folder for the collection's plugin type. Download starts the chain.
 * DownloadFile requests the head of the collection, ResponseReceived opens a temp file and starts
 * reading, and OnDataRead loops on asynchronous reads. When a file finishes, OnDataRead removes
 * its entry and calls DownloadFile again; once the collection is empty, BatchInstallFiles runs.
 * The temp-file map, the open response and stream, and the byte counters are shared across these
 * callbacks, which may run on thread pool threads. Cancel sets a flag that each callback checks
 * first, and events reach subscribers through InvokeDelegate, which marshals calls onto UI
 * controls' threads.
 */
using System;
using System.IO;
using System.Net;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Collections.Generic;
using Chipmunk.Common;

namespace Chipmunk
{
    internal class Downloader
    {
        /// <summary>
        /// Static, so one lock guards the Cancelled, SupportsCancellation and ReportsProgress flags
        /// of every Downloader instance, not only this one.
        /// </summary>
        static readonly object syncLock = new object();
        /// <summary>
        /// Backing delegates for the events below; each add and remove accessor is marked
        /// Synchronized, so concurrent subscriptions lock on this instance and no combined delegate
        /// is lost.
        /// </summary>
        RunWorkerCompletedEventHandler beginFileDownloadHandler;
        RunWorkerCompletedEventHandler fileDownloadCompleteHandler;
        RunWorkerCompletedEventHandler beginInstallFilesHandler;
        RunWorkerCompletedEventHandler installFilesCompletedHandler;
        RunWorkerCompletedEventHandler downloadCompletedHandler;
        DownloadProgressHandler progressChangedHandler;

        /// <summary>
        /// Queue of files still to fetch; the entry at index 0 is the one in flight and is removed
        /// only after it has downloaded in full.
        /// </summary>
        private DownloadFileCollection dfc;
        private bool cancelled;
        private bool downloadCalled;
        /// <summary>
        /// Request, response and temp stream of the file in flight; Reset closes and nulls the
        /// response and stream between files.
        /// </summary>
        private HttpWebRequest request;
        private HttpWebResponse response;
        private FileStream fs;
        private byte[] dataBuffer;
        /// <summary>
        /// Bytes received so far and the Content-Length of the current file; Reset sets both back
        /// to zero. If the server sends no length, ContentLength is -1, so the completeness check
        /// in OnDataRead passes for any byte count.
        /// </summary>
        private int currentVal;
        private int totalVal;
        private bool disposed;

        private bool reportsProgress = true;
        private bool supportsCancellation = true;
        /// <summary>
        /// Size of each asynchronous read buffer, so each OnDataRead pass handles at most 65536
        /// bytes.
        /// </summary>
        private int DataBlockSize = 65536;
        /// <summary>
        /// The constructor appends the plugin type folder to both paths; files are moved into
        /// pluginPath, while any same-named file under storePath is only deleted.
        /// </summary>
        private string storePath = Path.Combine(Application.UserAppDataPath, "Plugins\\~Plugins");
        private string pluginPath = Path.Combine(Application.UserAppDataPath, "Plugins");
        /// <summary>
        /// Maps each temporary file path to the relative FilePath of its DownloadFile entry; it is
        /// filled in ResponseReceived and changed only under a lock on itself.
        /// </summary>
        private Dictionary<string, string> tempFiles = new Dictionary<string, string>();

        /// <summary>
        /// Raised in ResponseReceived once a response has arrived and the temp file is open; the
        /// args' Result is the DownloadFile being fetched.
        /// </summary>
        internal event RunWorkerCompletedEventHandler BeginFileDownload
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                beginFileDownloadHandler = (RunWorkerCompletedEventHandler)Delegate.Combine(beginFileDownloadHandler, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                beginFileDownloadHandler = (RunWorkerCompletedEventHandler)Delegate.Remove(beginFileDownloadHandler, value);
            }
        }

        /// <summary>
        /// Raised when one file ends: Result is true after a complete download, and false with
        /// Error or Cancelled set otherwise.
        /// </summary>
        internal event RunWorkerCompletedEventHandler FileDownloadComplete
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                fileDownloadCompleteHandler = (RunWorkerCompletedEventHandler)Delegate.Combine(fileDownloadCompleteHandler, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                fileDownloadCompleteHandler = (RunWorkerCompletedEventHandler)Delegate.Remove(fileDownloadCompleteHandler, value);
            }
        }

        /// <summary>
        /// Raised just before the downloaded temp files are moved into the plugin folder.
        /// </summary>
        internal event RunWorkerCompletedEventHandler BeginInstallFiles
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                beginInstallFilesHandler = (RunWorkerCompletedEventHandler)Delegate.Combine(beginInstallFilesHandler, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                beginInstallFilesHandler = (RunWorkerCompletedEventHandler)Delegate.Remove(beginInstallFilesHandler, value);
            }
        }

        /// <summary>
        /// Raised after the move; Result is true on success, or false with the exception in Error.
        /// </summary>
        internal event RunWorkerCompletedEventHandler InstallFilesCompleted
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                installFilesCompletedHandler = (RunWorkerCompletedEventHandler)Delegate.Combine(installFilesCompletedHandler, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                installFilesCompletedHandler = (RunWorkerCompletedEventHandler)Delegate.Remove(installFilesCompletedHandler, value);
            }
        }

        /// <summary>
        /// Raised when the run ends for any reason; Result is the collection's PluginType. With no
        /// subscriber, OnDownloadCompleted shows a message box instead.
        /// </summary>
        internal event RunWorkerCompletedEventHandler DownloadCompleted
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                downloadCompletedHandler = (RunWorkerCompletedEventHandler)Delegate.Combine(downloadCompletedHandler, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                downloadCompletedHandler = (RunWorkerCompletedEventHandler)Delegate.Remove(downloadCompletedHandler, value);
            }
        }

        /// <summary>
        /// Raised after every read with the total and received byte counts, and only while
        /// ReportsProgress is true.
        /// </summary>
        internal event DownloadProgressHandler ProgressChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                progressChangedHandler = (DownloadProgressHandler)Delegate.Combine(progressChangedHandler, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                progressChangedHandler = (DownloadProgressHandler)Delegate.Remove(progressChangedHandler, value);
            }
        }

        internal Downloader(DownloadFileCollection dfc)
        {
            this.dfc = dfc;
            // files are installed in the folder PluginHost.LoadPlugins scans for the plugin's type
            string typeFolder = dfc.PluginType == PluginType.IAppDomainPlugin ? "IAppDomainPlugins" : "IChipmunkPlugins";
            // Example: for an IAppDomainPlugin collection, pluginPath becomes the user app data
            // folder plus Plugins\IAppDomainPlugins, and storePath becomes that folder plus
            // Plugins\~Plugins\IAppDomainPlugins.
            this.storePath = Path.Combine(this.storePath, typeFolder);
            this.pluginPath = Path.Combine(this.pluginPath, typeFolder);
        }

        internal void Download()
        {
            // The flag is never reset, so a second call on the same instance does nothing and a
            // Downloader runs its queue only once.
            if (!downloadCalled)
            {
                downloadCalled = true;
                this.DownloadFile();
            }
        }

        internal void Cancel()
        {
            // Cancel sets the flag and tears down the current I/O; callbacks still pending check
            // Cancelled first and report a cancelled completion.
            if (SupportsCancellation && !Cancelled)
            {
                Cancelled = true;
                Abort();
                Reset();
                DeleteTempFiles();
            }
        }

        internal bool Cancelled
        {
            get
            {
                lock (syncLock)
                {
                    return cancelled;
                }
            }
            // Only Cancel sets this flag, so once it is true it stays true for this instance.
            private set
            {
                lock (syncLock)
                {
                    cancelled = value;
                }
            }
        }

        internal bool SupportsCancellation
        {
            get
            {
                lock (syncLock)
                {
                    return supportsCancellation;
                }
            }
            set
            {
                lock (syncLock)
                {
                    supportsCancellation = value;
                }
            }
        }

        internal bool ReportsProgress
        {
            get
            {
                lock (syncLock)
                {
                    return reportsProgress;
                }
            }
            set
            {
                lock (syncLock)
                {
                    reportsProgress = value;
                }
            }
        }

        /// <summary>
        /// Each On method passes its handler to ProcessDelegate, so subscribers are called one at a
        /// time and handlers on controls are marshalled to their thread.
        /// </summary>
        protected virtual void OnBeginFileDownload(RunWorkerCompletedEventArgs completedArgs)
        {
            ProcessDelegate(beginFileDownloadHandler, this, completedArgs);
        }

        protected virtual void OnFileDownloadComplete(RunWorkerCompletedEventArgs completedArgs)
        {
            ProcessDelegate(fileDownloadCompleteHandler, this, completedArgs);
        }

        protected virtual void OnBeginInstallFiles(RunWorkerCompletedEventArgs completedArgs)
        {
            ProcessDelegate(beginInstallFilesHandler, this, completedArgs);
        }

        protected virtual void OnInstallFilesCompleted(RunWorkerCompletedEventArgs completedArgs)
        {
            ProcessDelegate(installFilesCompletedHandler, this, completedArgs);
        }

        protected virtual void OnDownloadCompleted(RunWorkerCompletedEventArgs completedArgs)
        {
            // A subscriber replaces the built-in message box entirely; the box below appears only
            // when nobody listens.
            if (downloadCompletedHandler != null)
            {
                ProcessDelegate(downloadCompletedHandler, this, completedArgs);
                return;
            }

            string message = string.Empty;
            string caption = "Plugin Download";
            // Cancelled takes priority over Error; on success, Result holds the PluginType and
            // selects the extra restart or reload hint.
            if (completedArgs.Cancelled)
            {
                message = "Plugin download cancelled";
            }
            else if (completedArgs.Error != null)
            {
                message = completedArgs.Error.Message;
            }
            else
            {
                message = "Plugin download completed";
                if (completedArgs.Result != null)
                {
                    PluginType pluginType = (PluginType)completedArgs.Result;
                    if (pluginType == PluginType.IChipmunkPlugin)
                    {
                        message += "\r\nThis plugin requires Chipmunk to\r\nbe restarted for changes to take effect";
                    }
                    else if (pluginType == PluginType.IAppDomainPlugin)
                    {
                        message += "\r\nUse the Plugin Manager to reload plugins";
                    }
                }
            }
            MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        protected virtual void OnProgressChanged(DownloadProgressArgs progressArgs)
        {
            // The flag is read under syncLock on each call, so setting ReportsProgress to false
            // mid-download stops any further progress events.
            if (ReportsProgress)
            {
                ProcessDelegate(progressChangedHandler, this, progressArgs);
            }
        }

        private void DownloadFile()
        {
            // Checked first because OnDataRead calls back into this method after each file; a
            // cancel between files ends the run here.
            if (Cancelled)
            {
                OnDownloadCompleted(new RunWorkerCompletedEventArgs(dfc.PluginType, null, true));
                return;
            }
            if (dfc == null)
            {
                return;
            }

            // Only the head entry is fetched; OnDataRead removes it after success and calls back
            // in, so files download strictly one after another.
            if (dfc.Count > 0)
            {
                DownloadFile file = dfc[0];
                // An empty Url or FilePath ends the whole run and discards files already fetched,
                // not only this entry.
                if (file.Url != string.Empty && file.FilePath != string.Empty)
                {
                    request = (HttpWebRequest)WebRequest.Create(file.Url);
                    try
                    {
                        // The file entry is passed as AsyncState so ResponseReceived knows its
                        // target path.
                        request.BeginGetResponse(new AsyncCallback(ResponseReceived), file);
                    }
                    catch (WebException ex)
                    {
                        Reset();
                        DeleteTempFiles();
                        OnDownloadCompleted(new RunWorkerCompletedEventArgs(dfc.PluginType, ex, false));
                    }
                }
                else
                {
                    Reset();
                    DeleteTempFiles();
                    OnDownloadCompleted(new RunWorkerCompletedEventArgs(dfc.PluginType, new ArgumentException("URL/FileName cannot be empty"), false));
                }
            }
            else
            {
                // The queue is empty; installing happens only if something was downloaded, so an
                // empty starting collection goes straight to a successful DownloadCompleted.
                if (tempFiles.Count > 0)
                {
                    OnBeginInstallFiles(new RunWorkerCompletedEventArgs(true, null, false));
                    try
                    {
                        // On failure two events follow: InstallFilesCompleted carrying the real
                        // exception, then DownloadCompleted with a general copy error.
                        BatchInstallFiles();
                        OnInstallFilesCompleted(new RunWorkerCompletedEventArgs(true, null, false));
                    }
                    catch (Exception ex)
                    {
                        OnInstallFilesCompleted(new RunWorkerCompletedEventArgs(false, ex, false));
                        OnDownloadCompleted(new RunWorkerCompletedEventArgs(dfc.PluginType, new Exception("The downloaded files could not be copied"), false));
                        return;
                    }
                }
                OnDownloadCompleted(new RunWorkerCompletedEventArgs(dfc.PluginType, null, false));
            }
        }

        private void ResponseReceived(IAsyncResult result)
        {
            if (Cancelled)
            {
                OnDownloadCompleted(new RunWorkerCompletedEventArgs(dfc.PluginType, null, true));
                return;
            }
            try
            {
                // EndGetResponse throws for failed or aborted requests, which lands in the catch
                // below.
                response = (HttpWebResponse)request.EndGetResponse(result);
                DownloadFile file = (DownloadFile)result.AsyncState;
                string filePath = file.FilePath;
                dataBuffer = new byte[DataBlockSize];
                totalVal = (int)response.ContentLength;
                // GetTempFileName creates an empty file, which is registered in tempFiles before
                // any data arrives so a later failure or cancel deletes it.
                string tempFile = Path.GetTempFileName();
                fs = new FileStream(tempFile, FileMode.Create);
                lock (tempFiles)
                {
                    tempFiles.Add(tempFile, filePath);
                }
                OnBeginFileDownload(new RunWorkerCompletedEventArgs(file, null, false));
                // Starts the read loop; each OnDataRead pass takes one chunk and queues the next
                // read.
                response.GetResponseStream().BeginRead(dataBuffer, 0, DataBlockSize, new AsyncCallback(OnDataRead), null);
            }
            catch (Exception ex)
            {
                WebException webEx = ex as WebException;
                // The error response carried by a WebException is closed to release its
                // connection.
                if (webEx != null && webEx.Response != null)
                {
                    webEx.Response.Close();
                }
                // If Cancel ran, it has already reset state and deleted temp files, so only the
                // cancelled events are raised.
                if (!Cancelled)
                {
                    Reset();
                    DeleteTempFiles();
                    OnDownloadCompleted(new RunWorkerCompletedEventArgs(dfc.PluginType, ex, false));
                }
                else
                {
                    OnFileDownloadComplete(new RunWorkerCompletedEventArgs(false, null, true));
                    OnDownloadCompleted(new RunWorkerCompletedEventArgs(dfc.PluginType, null, true));
                }
            }
        }

        private void OnDataRead(IAsyncResult result)
        {
            if (Cancelled)
            {
                OnFileDownloadComplete(new RunWorkerCompletedEventArgs(false, null, true));
                OnDownloadCompleted(new RunWorkerCompletedEventArgs(dfc.PluginType, null, true));
                return;
            }
            try
            {
                // EndRead returns 0 at the end of the stream; that last pass writes nothing but
                // still raises one progress event.
                int bytesRead = response.GetResponseStream().EndRead(result);
                fs.Write(dataBuffer, 0, bytesRead);
                currentVal += bytesRead;
                // Example: for a 150000-byte file whose reads each fill the 65536-byte buffer,
                // progress reports 65536, 131072 and 150000, then 150000 again on the final
                // zero-byte read.
                DownloadProgressArgs progressArgs = new DownloadProgressArgs(totalVal, currentVal);
                OnProgressChanged(progressArgs);

                if (bytesRead > 0)
                {
                    response.GetResponseStream().BeginRead(dataBuffer, 0, DataBlockSize, new AsyncCallback(OnDataRead), null);
                }
                else if (currentVal < totalVal)
                {
                    Reset();
                    DeleteTempFiles();
                    OnFileDownloadComplete(new RunWorkerCompletedEventArgs(false, new Exception("Incomplete or corrupted file"), false));
                    OnDownloadCompleted(new RunWorkerCompletedEventArgs(dfc.PluginType, new Exception("Download cancelled"), false));
                }
                else
                {
                    // Reset closes the temp stream before the file counts as finished, so its data
                    // is flushed to disk before installation moves it.
                    Reset();
                    if (!Cancelled)
                    {
                        OnFileDownloadComplete(new RunWorkerCompletedEventArgs(true, null, false));
                        lock (dfc)
                        {
                            dfc.RemoveAt(0);
                        }
                        // Calling DownloadFile moves on to the next queued file; once the queue is
                        // empty, that call installs the files and finishes the run.
                        this.DownloadFile();
                    }
                    else
                    {
                        OnFileDownloadComplete(new RunWorkerCompletedEventArgs(false, null, true));
                        OnDownloadCompleted(new RunWorkerCompletedEventArgs(dfc.PluginType, null, true));
                    }
                }
            }
            catch (Exception ex)
            {
                Reset();
                DeleteTempFiles();
                // Any read or write error fails the whole run; passing Cancelled shows whether the
                // error came from an aborted transfer.
                OnFileDownloadComplete(new RunWorkerCompletedEventArgs(false, ex, Cancelled));
                OnDownloadCompleted(new RunWorkerCompletedEventArgs(dfc.PluginType, ex, Cancelled));
            }
        }

        private void ProcessDelegate(Delegate del, params object[] args)
        {
            // The invocation list is walked so each subscriber is handled on its own: a disposed
            // form is skipped, and a failing control handler is logged without stopping the rest.
            Delegate handler = del;
            if (handler == null)
            {
                return;
            }
            Delegate[] invocationList = handler.GetInvocationList();
            foreach (Delegate sink in invocationList)
            {
                InvokeDelegate(sink, args);
            }
        }

        private void InvokeDelegate(Delegate del, object[] args)
        {
            // Handlers whose form is disposed or being disposed are dropped, because invoking on
            // such a control would throw.
            Form form = del.Target as Form;
            if (form != null)
            {
                if (form.IsDisposed || form.Disposing)
                {
                    return;
                }
            }
            ISynchronizeInvoke synchronizer = del.Target as ISynchronizeInvoke;
            if (synchronizer != null)
            {
                try
                {
                    // Events are raised from the asynchronous callbacks, so handlers on controls
                    // are run synchronously on the control's thread with Invoke, which blocks
                    // until the handler returns.
                    if (synchronizer.InvokeRequired)
                    {
                        synchronizer.Invoke(del, args);
                    }
                    else
                    {
                        del.DynamicInvoke(args);
                    }
                }
                catch (Exception ex)
                {
                    LoggingService.AddLogEntry("Plugin Downloader", ex.ToString(), LogEntryType.Error);
                }
            }
            else
            {
                // Static handlers and targets that are not controls run on the raising thread with
                // no catch here, so their exceptions reach the raising method's own try block, if
                // it has one.
                del.DynamicInvoke(args);
            }
        }

        private void BatchInstallFiles()
        {
            // Installing is skipped entirely after a cancel.
            if (Cancelled)
            {
                return;
            }
            lock (tempFiles)
            {
                // Every target is checked against both folders before any file is moved, so one
                // bad path throws with nothing installed.
                foreach (KeyValuePair<string, string> pair in tempFiles)
                {
                    if (!IsWithinFolder(pluginPath, Path.Combine(pluginPath, pair.Value)) ||
                        !IsWithinFolder(storePath, Path.Combine(storePath, pair.Value)))
                    {
                        throw new InvalidOperationException("The plugin file path is outside the plugin folder: " + pair.Value);
                    }
                }
                foreach (KeyValuePair<string, string> pair in tempFiles)
                {
                    string storeFile = Path.Combine(storePath, pair.Value);
                    string pluginFile = Path.Combine(pluginPath, pair.Value);
                    // Existing copies are deleted from both folders because File.Move throws when
                    // the target already exists; this also leaves no same-named file in the store
                    // folder.
                    if (File.Exists(storeFile))
                    {
                        File.Delete(storeFile);
                    }
                    if (File.Exists(pluginFile))
                    {
                        File.Delete(pluginFile);
                    }
                    // A relative path with subfolders, such as sub\a.dll, gets its folder created
                    // first.
                    string pluginDirectory = Path.GetDirectoryName(pluginFile);
                    if (!Directory.Exists(pluginDirectory))
                    {
                        Directory.CreateDirectory(pluginDirectory);
                    }
                    File.Move(pair.Key, pluginFile);
                }
                // Each temp file has been moved away, so the map is cleared and DeleteTempFiles
                // will not look for paths that no longer exist.
                tempFiles.Clear();
            }
        }

        private static bool IsWithinFolder(string baseFolder, string path)
        {
            // GetFullPath resolves .. segments, and a trailing separator is added so a sibling
            // such as Plugins2 does not pass as inside Plugins. Example: base C:\A\Plugins with
            // value ..\x.dll resolves to C:\A\x.dll, which does not start with C:\A\Plugins\ and
            // fails.
            string root = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private void DeleteTempFiles()
        {
            lock (tempFiles)
            {
                foreach (KeyValuePair<string, string> pair in tempFiles)
                {
                    if (File.Exists(pair.Key))
                    {
                        File.Delete(pair.Key);
                    }
                }
                tempFiles.Clear();
            }
        }

        /// <summary>
        /// Closes only the current response and temp stream and zeroes the counters; the request
        /// and the temp-file map are left alone, so callers that abandon the run also call
        /// DeleteTempFiles.
        /// </summary>
        private void Reset()
        {
            if (fs != null)
            {
                fs.Close();
                fs = null;
            }
            if (response != null)
            {
                response.Close();
                response = null;
            }
            currentVal = 0;
            totalVal = 0;
        }

        /// <summary>
        /// Aborting a pending HttpWebRequest makes its outstanding callback complete with a
        /// WebException.
        /// </summary>
        private void Abort()
        {
            if (request != null)
            {
                request.Abort();
            }
        }

        /// <summary>
        /// Dispose and the finalizer share CleanUp, but only Dispose closes the stream, because a
        /// finalizer must not touch other managed objects.
        /// </summary>
        public void Dispose()
        {
            CleanUp(true);
            GC.SuppressFinalize(this);
        }

        private void CleanUp(bool disposing)
        {
            if (!disposed)
            {
                if (disposing && fs != null)
                {
                    fs.Close();
                    fs = null;
                }
            }
            // The flag is set outside the check, so any later call does nothing.
            disposed = true;
        }

        ~Downloader()
        {
            CleanUp(false);
        }
    }
}
