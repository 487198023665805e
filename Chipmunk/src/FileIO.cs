using System;
using System.IO;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Chipmunk.Common;
using Chipmunk.Properties;
using Chipmunk.CommandTree;
using Chipmunk.Interfaces;
using Chipmunk.Windows.Forms;

namespace Chipmunk
{

    internal static class FileIO
    {
        private static string text = string.Empty;
        internal static event EventHandler CommandTreeDataLoaded;
        
        static FileIO()
        {
            FileIO.Text = FileIO.GetFormTitle();
        }
        
        internal static void OpenFile()
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "dat files|*.dat|xml files|*.xml";
                dialog.FilterIndex = 2;
                dialog.Title = "Open Command Tree";
                dialog.CheckFileExists = true;
                dialog.CheckPathExists = true;
                dialog.AddExtension = true;
                dialog.Multiselect = false;

                if (dialog.ShowDialog(StateService.MainWindow) == DialogResult.OK)
                {
                    StateService.ResetID();

                    // invoke data loading asyncronously
                    GetCommandTreeInvoker caller = new GetCommandTreeInvoker(GetCommandTree);
                    AsyncCallback callback = new AsyncCallback(CommandTreeComplete);

                    caller.BeginInvoke(dialog.FileName, callback, null);
                }
            }
        }

        internal static string GetFormTitle()
        {
            // construct form title
            StringBuilder builder = new StringBuilder();
            builder.Append(Application.CompanyName);
            builder.Append(" - ");
            builder.Append(Application.ProductName);
            builder.Append(" ");
            string[] versionParts = Application.ProductVersion.Split(new char[1] { '.' });
            builder.AppendFormat("{0}.{1}", versionParts[0], versionParts[1]);
            return builder.ToString();
        }

        /// <summary>
        /// Loads the command tree data from the stored or default file path.
        /// If no file is available, a new command tree is created.
        /// </summary>
        internal static void GetCommandTree()
        {
            StateService.Status = Status.LoadingData;
            FileIO.PopulateCommandTreeView(GetPath());
            StateService.CommandTreeChanged = false;
        }

        /// <summary>
        /// Attempts to retrieve the file path to the command tree data.
        /// If none is stored, the default file location is used.
        /// </summary>
        private static string GetPath()
        {
            // try to get path to data file from settings
            string file = IsolatedStorage.Settings.FilePath;

            // setting not set, get path to default file location
            if (file == null || file == string.Empty)
            {
                try
                {
                    // get path to data file 
                    file = Path.Combine(Application.StartupPath, Properties.Settings.Default.CommandTree);

                    // set new path
                    IsolatedStorage.Settings.FilePath = file;
                }
                catch
                {
                    return string.Empty;
                }
            }

            return file;
        }

        /// <summary>
        /// Loads the command tree data from the specified file.
        /// </summary>
        /// <param name="path">Source file path</param>
        internal static void GetCommandTree(string path)
        {
            StateService.Status = Status.LoadingData;
            PopulateCommandTreeView(path);
            IsolatedStorage.Settings.FilePath = path;
            StateService.CommandTreeChanged = false;
        }

        /// <summary>
        /// Either populates the GUI with data or creates new data
        /// if no file was selected.
        /// </summary>
        /// <param name="path">Target file path</param>
        private static void PopulateCommandTreeView(string path)
        {
            // no file was selected
            if (path == string.Empty || !File.Exists(path))
            {
                // create new data items
                StateService.CommandTreeProvider.CommandTree = new Root();

                // update file type
                StateService.FileType = FileType.New;

                // populate GUI on a background thread
                OnDataProviderComplete();

                // update status bar
                FileIO.Text = FileIO.GetFormTitle() + " [New]";
            }
            // load command tree data from target (old) file
            else
            {
                DeserializeCommandTree(path);
            }
        }

        /// <summary>
        /// Imports the folder into a node in the command tree treeview.
        /// </summary>
        internal static bool ImportFolder(TreeNode node)
        {
            // configure the file dialog
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                // set properties
                dialog.Filter = "dat files|*.dat|xml files|*.xml";
                dialog.FilterIndex = 2;
                dialog.Title = "Import Folder";
                dialog.CheckFileExists = true;
                dialog.CheckPathExists = true;
                dialog.AddExtension = true;
                dialog.Multiselect = false;

                // open the dialog
                if (dialog.ShowDialog(StateService.MainWindow) == DialogResult.OK)
                {
                    Folder folder = DeserializeFolder(dialog.FileName);
                    if (folder == null)
                    {
                        return false;
                    }

                    if (StateService.LicenseMode != LicenseMode.Activated &&
                        StateService.CommandTreeProvider.GetTotalItems(folder) +
                        StateService.CommandTreeProvider.GetTotalItems(StateService.CommandTreeProvider.CommandTree) >
                        StateService.TrialItemLimit)
                    {
                        MessageBoxButtons buttons = MessageBoxButtons.OK;
                        MessageBoxIcon icon = MessageBoxIcon.Exclamation;
                        string caption = "Licensing";
                        string text = string.Format(
                            "The trial version of this software is fully functional but limits the number of Command Tree" +
                            "\nitems to {0}. This allows you to fully evaluate the product before making a decision to purchase.\n" +
                            "There are already {1} items in the Command Tree. Importing {2} items will exceed this limit.",
                            StateService.TrialItemLimit - 1,
                            StateService.CommandTreeProvider.GetTotalItems(StateService.CommandTreeProvider.CommandTree) - 1,
                            StateService.CommandTreeProvider.GetTotalItems(folder));
                        MessageBox.Show(text, caption, buttons, icon);
                        return false;
                    }

                    if (node != null)
                    {
                        //
                        // Get the imported folder.
                        //
                        ICommandTreeComponent import = folder.Clone();

                        //
                        // Create a TreeNodeCollection for the given CommandTreeComponent.
                        //
                        TreeNodeCollection treeNodes = new TreeNode().Nodes;
                        StateService.CommandTreeProvider.PopulateClonedNodes(import, treeNodes);

                        //
                        // Add the command tree component to the treeview.
                        //
                        ((CommandTreeNode)node).AddCommandTreeComponent((CommandTreeNode)treeNodes[0]);
                        StateService.CommandTreeChanged = true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Imports the CommandTree Folder object from the specified file.
        /// </summary>
        internal static Folder DeserializeFolder(string path)
        {
            // declare folder object
            Folder folder = null;

            // declare file stream
            FileStream fileStream = null;

            try
            {
                // open and create a File Stream for reading
                fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);

                // xml format
                if (Path.GetExtension(path).ToLower() == ".xml")
                {
                    // create settings
                    XmlReaderSettings settings = new XmlReaderSettings();
                    settings.CheckCharacters = false;
                    settings.ValidationType = ValidationType.Schema;
                    settings.Schemas.Add(null, XmlReader.Create(new StringReader(Resources.CommandTreeXsd)));

                    // create reader
                    XmlReader reader = XmlReader.Create(fileStream, settings);

                    // create serializer
                    XmlSerializer serializer = new XmlSerializer(typeof(Folder));

                    // deserialize
                    folder = (Folder)serializer.Deserialize(reader);
                }
                // binary format
                else if (Path.GetExtension(path).ToLower() == ".dat")
                {
                    // create formatter
                    BinaryFormatter formatter = new BinaryFormatter();
                    formatter.Binder = new CommandTreeBinder();

                    // deserialize
                    folder = (Folder)formatter.Deserialize(fileStream);
                }
            }
            catch (UnauthorizedAccessException e)
            {
                OnFolderImportFailure(e.Message, "Import Folder Error");
            }
            catch (Exception e)
            {
                // create error message
                string message = string.Format("Failed to import folder \"{0}\".", Path.GetFileName(path));
                message += Environment.NewLine + e.Message;

                // inner exception
                if (e.InnerException != null)
                {
                    message += Environment.NewLine + e.InnerException.Message;
                }

                // handle exceptions
                OnFolderImportFailure(message, "Import Folder Error");
            }
            finally
            {
                // relase the file resourcs
                if (fileStream != null)
                {
                    fileStream.Dispose();
                }
            }

            return folder;
        }

        /// <summary>
        /// Displays an error message box.
        /// </summary>
        private static void OnFolderImportFailure(string message, string title)
        {
            MessageBox.Show(StateService.MainWindow, message, title);
        }

        /// <summary>
        /// Imports the CommandTree root object from the specified file.
        /// </summary>
        private static void DeserializeCommandTree(string path)
        {
            // declare file stream
            FileStream fileStream = null;

            try
            {
                // open and create a File Stream for reading
                fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);

                // xml format
                if (Path.GetExtension(path).ToLower() == ".xml")
                {
                    // create settings
                    XmlReaderSettings settings = new XmlReaderSettings();
                    settings.CheckCharacters = false;
                    settings.ValidationType = ValidationType.Schema;
                    settings.Schemas.Add(null, XmlReader.Create(new StringReader(Resources.CommandTreeXsd)));

                    // create reader
                    XmlReader reader = XmlReader.Create(fileStream, settings);

                    // create serializer
                    XmlSerializer serializer = new XmlSerializer(typeof(Root));

                    // deserialize data
                    StateService.CommandTreeProvider.CommandTree = (Root)serializer.Deserialize(reader);

                    if (StateService.LicenseMode != LicenseMode.Activated &&
                        StateService.CommandTreeProvider.GetTotalItems(StateService.CommandTreeProvider.CommandTree) >
                        StateService.TrialItemLimit)
                    {
                        throw new Exception(string.Format(
                            "The Command Tree contains more than {0} items.",
                            StateService.TrialItemLimit - 1));
                    }
                }
                // binary format
                else if (Path.GetExtension(path).ToLower() == ".dat")
                {
                    // create formatter
                    BinaryFormatter formatter = new BinaryFormatter();
                    formatter.Binder = new CommandTreeBinder();

                    // deserialize data
                    StateService.CommandTreeProvider.CommandTree = (Root)formatter.Deserialize(fileStream);

                    if (StateService.LicenseMode != LicenseMode.Activated &&
                        StateService.CommandTreeProvider.GetTotalItems(StateService.CommandTreeProvider.CommandTree) >
                        StateService.TrialItemLimit)
                    {
                        throw new Exception(string.Format(
                            "The Command Tree contains more than {0} items.",
                            StateService.TrialItemLimit - 1));
                    }
                }

                // link each item to its parent, which the event service reads
                ((Root)StateService.CommandTreeProvider.CommandTree).LinkParents();

                // update file type
                StateService.FileType = FileType.Old;

                // display file name
                FileIO.Text = string.Format(
                    "{0} [{1}]", FileIO.GetFormTitle(), Path.GetFileName(path));

                // populate the treeview on a background thread
                OnDataProviderComplete();
            }
            catch (InvalidCastException e)
            {
                // create error message
                string message = string.Format("The file \"{0}\" did not contain a valid Command Tree.", Path.GetFileName(path));
                message += Environment.NewLine + e.Message;

                // inner exception
                if (e.InnerException != null)
                {
                    message += Environment.NewLine + e.InnerException.Message;
                }
                string title = "Open File Error";

                // handle exceptions
                OnDeserializationFailure(message, title);
            }
            catch (SerializationException e)
            {
                // create error message
                string message = string.Format(
                    "Failed to load command tree file \"{0}\".",
                    Path.GetFileName(path));
                message += Environment.NewLine + e.Message;

                // inner exception
                if (e.InnerException != null)
                {
                    message += Environment.NewLine + e.InnerException.Message;
                }
                string title = "Open File Error";

                // handle exceptions
                OnDeserializationFailure(message, title);
            }
            catch (Exception e)
            {
                // create error message
                string message = string.Format(
                    "Failed to load command tree file \"{0}\".",
                    Path.GetFileName(path));
                message += Environment.NewLine + e.Message;

                // inner exception
                if (e.InnerException != null)
                {
                    message += Environment.NewLine + e.InnerException.Message;
                }
                string title = "Open File Error";

                // handle exceptions
                OnDeserializationFailure(message, title);
            }
            finally
            {
                // relase the file resourcs
                if (fileStream != null)
                {
                    fileStream.Dispose();
                }
            }
        }

        /// <summary>
        /// Displays an error message box.
        /// </summary>
        private static void OnDeserializationFailure(string message, string title)
        {
            // create new tables
            OnDeserializationFailure();

            MessageBoxInvoker caller = Utilities.InvokeMessageBox;
            caller.BeginInvoke(message, title, new AsyncCallback(Utilities.InvokeMessageBoxCallback), null);
        }

        /// <summary>
        /// Creates new Command Tree.
        /// </summary>
        private static void OnDeserializationFailure()
        {
            // create new tables
            StateService.CommandTreeProvider.CommandTree = new Root();

            // update file type
            StateService.FileType = FileType.New;

            // display file name
            FileIO.Text = FileIO.GetFormTitle() + " [New]";

            // populate treeview on background thread
            OnDataProviderComplete();

            // update status
            StateService.Status = Status.DataFileError;
        }

        /// <summary>
        /// Raises the CommandTreeDataLoaded event
        /// </summary>
        private static void OnDataProviderComplete()
        {
            if (CommandTreeDataLoaded != null)
            {
                CommandTreeDataLoaded(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Saves the Command Tree file to the specified path.
        /// </summary>
        internal static void SaveCommandTree(bool prompt)
        {
            if (StateService.FileType == FileType.Old)
            {
                // save file
                SerializeCommandTree(IsolatedStorage.Settings.FilePath);

                return;
            }

            if (prompt && StateService.FileType == FileType.New)
            {
                // configure the file dialog
                using (SaveFileDialog dialog = new SaveFileDialog())
                {
                    dialog.Filter = "dat files|*.dat|xml files|*.xml";
                    dialog.FilterIndex = 2;
                    dialog.AddExtension = true;
                    dialog.DefaultExt = "dat";
                    dialog.FileName = "commandtree";
                    dialog.Title = "Save Command Tree";

                    // prompt
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        SerializeCommandTree(dialog.FileName);
                    }
                }
            }
        }

        /// <summary>
        /// Prompts the user to export the Comamnd Tree folder to a file on disk.
        /// </summary>
        internal static void ExportFolder(ICommandTreeBranch folder)
        {
            // configure the file dialog
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Title = "Export Folder";
                dialog.Filter = "dat files|*.dat|xml files|*.xml";
                dialog.FilterIndex = 2;
                dialog.AddExtension = true;
                dialog.DefaultExt = "dat";
                dialog.FileName = "folder";

                // prompt
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    SerializeFolder(dialog.FileName, folder);
                }
            }
        }

        /// <summary>
        /// Saves File object to the specified path.
        /// </summary>
        internal static void SerializeCommandTree(string file)
        {
            // declare file stream
            FileStream fileStream = null;

            // declare xml writer
            XmlWriter xmlWriter = null;

            try
            {
                // xml format
                if (Path.GetExtension(file).ToLower() == ".xml")
                {
                    // create settings
                    XmlWriterSettings settings = new XmlWriterSettings();
                    settings.CheckCharacters = false;
                    settings.Indent = true;

                    // create writer
                    xmlWriter = XmlWriter.Create(file, settings);

                    // create serializer
                    XmlSerializer serializer = new XmlSerializer(typeof(Root));

                    // serialize
                    serializer.Serialize(xmlWriter, StateService.CommandTreeProvider.CommandTree);
                }
                // binary format
                else if (Path.GetExtension(file).ToLower() == ".dat")
                {
                    // create formatter
                    BinaryFormatter formatter = new BinaryFormatter();

                    // create stream
                    fileStream = new FileStream(file, FileMode.Create);

                    // serialize
                    formatter.Serialize(fileStream, StateService.CommandTreeProvider.CommandTree);
                }
                else
                {
                    throw new ArgumentException(string.Format("\"{0}\" is neither an xml nor a dat file.", Path.GetFileName(file)));
                }

                // update status
                StateService.CommandTreeChanged = false;

                // set new file type
                StateService.FileType = FileType.Old;

                // set new path
                IsolatedStorage.Settings.FilePath = file;

                // update status bar
                FileIO.Text = FileIO.GetFormTitle() + " [" + Path.GetFileName(file) + "]";
            }
            catch (UnauthorizedAccessException e)
            {
                string message = "The Command Tree could not be saved.\n" + e.Message;
                string title = "Save File Error";
                MessageBox.Show(StateService.MainWindow, message, title);
                StateService.FileType = FileType.New;
                FileIO.SaveCommandTree(true);
            }
            catch (Exception e)
            {
                string message = "The command Tree could not be saved.\n" + e.Message;
                string title = "Save File Error";
                MessageBox.Show(StateService.MainWindow, message, title);
            }
            finally
            {
                // rlease file stream resources
                if (xmlWriter != null)
                {
                    xmlWriter.Close();
                }

                if (fileStream != null)
                {
                    fileStream.Close();
                    fileStream.Dispose();
                }
            }
        }

        /// <summary>
        /// Saves Folder object to the specified path.
        /// </summary>
        private static void SerializeFolder(string file, ICommandTreeBranch folder)
        {
            Folder temp = folder as Folder;
            if (temp == null)
            {
                return;
            }

            // declare xml writer
            XmlWriter xmlWriter = null;

            // declare file stream
            FileStream fileStream = null;

            try
            {
                // xml format
                if (Path.GetExtension(file).ToLower() == ".xml")
                {
                    // create settings
                    XmlWriterSettings settings = new XmlWriterSettings();
                    settings.CheckCharacters = false;
                    settings.Indent = true;

                    // create writer
                    xmlWriter = XmlWriter.Create(file, settings);

                    // create serializer
                    XmlSerializer serializer = new XmlSerializer(typeof(Folder));

                    // serialize
                    serializer.Serialize(xmlWriter, temp);
                }
                // binary format
                else if (Path.GetExtension(file).ToLower() == ".dat")
                {
                    // create stream
                    fileStream = new FileStream(file, FileMode.Create);

                    // create formatter
                    BinaryFormatter formatter = new BinaryFormatter();

                    // serialize
                    formatter.Serialize(fileStream, temp);
                }
                else
                {
                    throw new ArgumentException(string.Format("\"{0}\" is neither an xml nor a dat file.", Path.GetFileName(file)));
                }
            }
            catch (Exception e)
            {
                string message = "The Folder could not be exported.\n" + e.Message;
                string title = "Export Folder Error";
                MessageBox.Show(StateService.MainWindow, message, title);
            }
            finally
            {
                // rlease file stream resources
                if (xmlWriter != null)
                {
                    xmlWriter.Close();
                }

                if (fileStream != null)
                {
                    fileStream.Close();
                    fileStream.Dispose();
                }
            }
        }

        /// <summary>
        /// Gets or sets the text in to the status bar.
        /// </summary>
        internal static string Text
        {
            get { return FileIO.text; }
            set { FileIO.text = value; }
        }

        /// <summary>
        /// Called when the asynchronous GetCommandTree call completes. Ends the
        /// invocation, raises the open event and reports any errors that occured.
        /// </summary>
        /// <param name="result">Resulting data</param>
        private static void CommandTreeComplete(IAsyncResult result)
        {
            AsyncResult async = (AsyncResult)result;
            GetCommandTreeInvoker invoker = (GetCommandTreeInvoker)async.AsyncDelegate;

            try
            {
                if (!async.EndInvokeCalled)
                {
                    invoker.EndInvoke(result);
                }
                // loading is done, as Loader.Initialize sets it after the startup load
                StateService.Status = Status.Idle;
                Loader.GetInstance().SendOnChipmunkOpenEvent();
            }
            catch (Exception ex)
            {
                GlobalErrorHandler.OnChipmunkException(null, new ExceptionEventArgs(ex));
            }
        }

        /// <summary>
        /// Lets a dat file build only the command tree's own types, so that a file from elsewhere
        /// cannot make the formatter create any other object.
        /// </summary>
        private sealed class CommandTreeBinder : SerializationBinder
        {
            private static readonly Type[] types = new Type[] {
                typeof(Root), typeof(Folder), typeof(Macro), typeof(Command), typeof(Event), typeof(Payload),
                typeof(Variable), typeof(NodeType), typeof(Status), typeof(System.Collections.ArrayList) };

            public override Type BindToType(string assemblyName, string typeName)
            {
                foreach (Type type in types)
                {
                    if (type.FullName == typeName)
                    {
                        return type;
                    }
                }
                throw new SerializationException(string.Format("The type \"{0}\" is not part of a Command Tree.", typeName));
            }
        }
    }
}
