// Stand-in for the product's web service (SOAP chipmunk.asmx: GetPluginList, GetPluginList2,
// SubmitFeedback, SubmitError) and its plugin download (plugins.axd), on loopback only.
// It lists the plugin DLLs of a folder it is given (a DataSet with the columns ManagePlugins
// reads), serves those files, and records what is submitted (in memory and, if given, a file).
// Run: mono ChipmunkWebService.exe <plugin folder> [port, default 8917] [record file] [library folder]
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;

using Chipmunk.Plugins.Interfaces;

namespace Chipmunk.Stubs.WebService
{
    /// <summary>
    /// Start runs Serve on a background thread, which takes one request at a time until Dispose
    /// closes the listener and GetContext throws; any exception from Handle becomes a 500 response.
    /// Handle sends plugins.axd requests to FindFile, which rescans the plugin folder through
    /// ListPlugins on every request and matches deviceid against the plugin table, or, without
    /// deviceid, fileid against the file table. A POST to any .asmx path is answered by Answer,
    /// which reads only the first element inside the SOAP Body and wraps the result in
    /// MethodResponse and MethodResult elements; an unknown method throws and so gets a 500.
    /// ListPlugins loads each DLL and instantiates every non-abstract plugin type, and
    /// ResolveLibrary supplies their dependencies from the plugin folder first, then the library
    /// folder. Submissions share one list, which is locked for both writing and reading.
    /// </summary>
    public class PluginWebService : IDisposable
    {
        private const string ServiceNamespace = "http://www.quarotra.com/";
        private readonly HttpListener listener = new HttpListener();
        private readonly string pluginFolder;
        private readonly string libraryFolder;
        private readonly string recordFile;
        private readonly List<string> submissions = new List<string>();
        private Thread thread;

        public PluginWebService(string pluginFolder, int port, string recordFile, string libraryFolder)
        {
            this.pluginFolder = Path.GetFullPath(pluginFolder);
            this.recordFile = recordFile;
            this.libraryFolder = libraryFolder;
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            AppDomain.CurrentDomain.AssemblyResolve += ResolveLibrary;
        }

        /// <summary>What was submitted: "Method: field=value; ..." per call.</summary>
        public string[] Submissions
        {
            get { lock (submissions) { return submissions.ToArray(); } }
        }

        public void Start()
        {
            listener.Start();
            thread = new Thread(Serve);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Dispose()
        {
            listener.Close();
            AppDomain.CurrentDomain.AssemblyResolve -= ResolveLibrary;
        }

        public static void Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: ChipmunkWebService.exe <plugin folder> [port] [record file] [library folder]");
                Environment.Exit(2);
            }
            int port = args.Length > 1 ? int.Parse(args[1]) : 8917;
            PluginWebService service = new PluginWebService(args[0], port, args.Length > 2 ? args[2] : null, args.Length > 3 ? args[3] : null);
            service.Start();
            Console.WriteLine("Chipmunk web service stand-in on http://127.0.0.1:{0}/ serving {1}", port, service.pluginFolder);
            Thread.Sleep(Timeout.Infinite);
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Handle(context);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath;
            if (path.EndsWith("/plugins.axd", StringComparison.OrdinalIgnoreCase))
            {
                string file = FindFile(request.QueryString["deviceid"], request.QueryString["fileid"]);
                if (file == null)
                {
                    context.Response.StatusCode = 404;
                    return;
                }
                byte[] data = File.ReadAllBytes(file);
                context.Response.ContentType = "application/octet-stream";
                context.Response.ContentLength64 = data.Length;
                context.Response.OutputStream.Write(data, 0, data.Length);
            }
            else if (path.EndsWith(".asmx", StringComparison.OrdinalIgnoreCase) && request.HttpMethod == "POST")
            {
                XmlDocument document = new XmlDocument();
                document.Load(request.InputStream);
                XmlElement call = null;
                foreach (XmlNode node in document.GetElementsByTagName("Body", "http://schemas.xmlsoap.org/soap/envelope/")[0].ChildNodes)
                {
                    if (node is XmlElement)
                    {
                        call = (XmlElement)node;
                        break;
                    }
                }
                byte[] data = Encoding.UTF8.GetBytes(Answer(call));
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.ContentLength64 = data.Length;
                context.Response.OutputStream.Write(data, 0, data.Length);
            }
            else
            {
                context.Response.StatusCode = 404;
            }
        }

        private string Answer(XmlElement call)
        {
            string method = call.LocalName;
            StringBuilder text = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.OmitXmlDeclaration = true;
            using (XmlWriter writer = XmlWriter.Create(text, settings))
            {
                writer.WriteStartElement("soap", "Envelope", "http://schemas.xmlsoap.org/soap/envelope/");
                writer.WriteStartElement("soap", "Body", "http://schemas.xmlsoap.org/soap/envelope/");
                writer.WriteStartElement(method + "Response", ServiceNamespace);
                writer.WriteStartElement(method + "Result", ServiceNamespace);
                if (method == "GetPluginList" || method == "GetPluginList2")
                {
                    ((IXmlSerializable)ListPlugins()).WriteXml(writer);
                }
                else if (method == "SubmitFeedback" || method == "SubmitError")
                {
                    Record(call);
                    writer.WriteString("true");
                }
                else
                {
                    throw new NotSupportedException(method);
                }
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            return text.ToString();
        }

        private void Record(XmlElement call)
        {
            StringBuilder entry = new StringBuilder(call.LocalName + ":");
            foreach (XmlNode field in call.ChildNodes)
            {
                if (field is XmlElement)
                {
                    entry.AppendFormat(" {0}={1};", field.LocalName, field.InnerText);
                }
            }
            lock (submissions)
            {
                submissions.Add(entry.ToString());
                if (recordFile != null)
                {
                    File.AppendAllText(recordFile, DateTime.Now.ToString("s") + " " + entry + Environment.NewLine);
                }
            }
            Console.WriteLine(entry);
        }

        /// <summary>
        /// Table 0 lists the plugins of the folder, table 1 the files that go with them (a
        /// plugin's .config file).
        /// </summary>
        private DataSet ListPlugins()
        {
            DataSet dataSet = new DataSet("Plugins");
            DataTable plugins = dataSet.Tables.Add("plugin");
            plugins.Columns.Add("deviceid", typeof(int));
            plugins.Columns.Add("name", typeof(string));
            plugins.Columns.Add("author", typeof(string));
            plugins.Columns.Add("version", typeof(string));
            plugins.Columns.Add("created", typeof(DateTime));
            plugins.Columns.Add("description", typeof(string));
            plugins.Columns.Add("texttype", typeof(bool));
            plugins.Columns.Add("plugintype", typeof(string));
            plugins.Columns.Add("filename", typeof(string));
            DataTable files = dataSet.Tables.Add("file");
            files.Columns.Add("fileid", typeof(int));
            files.Columns.Add("deviceid", typeof(int));
            files.Columns.Add("filename", typeof(string));

            foreach (string file in Directory.GetFiles(pluginFolder, "*.dll"))
            {
                foreach (Type type in LoadTypes(file))
                {
                    bool appDomainPlugin = typeof(IAppDomainPlugin).IsAssignableFrom(type);
                    if (type.IsAbstract || !(appDomainPlugin || typeof(IChipmunkPlugin).IsAssignableFrom(type)))
                    {
                        continue;
                    }
                    try
                    {
                        IPlugin plugin = (IPlugin)Activator.CreateInstance(type);
                        plugins.Rows.Add(plugin.DeviceID, plugin.Name, plugin.Author, plugin.Version.ToString(),
                            File.GetLastWriteTime(file), plugin.Description, false, appDomainPlugin ? "2" : "1", Path.GetFileName(file));
                        if (File.Exists(file + ".config"))
                        {
                            files.Rows.Add(files.Rows.Count + 1, plugin.DeviceID, Path.GetFileName(file) + ".config");
                        }
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine("{0}: {1}", type.FullName, e.Message);
                    }
                }
            }
            return dataSet;
        }

        private string FindFile(string deviceID, string fileID)
        {
            DataSet dataSet = ListPlugins();
            DataTable table = dataSet.Tables[deviceID != null ? 0 : 1];
            string column = deviceID != null ? "deviceid" : "fileid";
            foreach (DataRow row in table.Rows)
            {
                if (row[column].ToString() == (deviceID ?? fileID))
                {
                    return Path.Combine(pluginFolder, (string)row["filename"]);
                }
            }
            return null;
        }

        private static Type[] LoadTypes(string file)
        {
            try
            {
                return Assembly.LoadFrom(file).GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return Array.FindAll(e.Types, t => t != null);
            }
            catch (BadImageFormatException)
            {
                return new Type[0];
            }
        }

        private Assembly ResolveLibrary(object sender, ResolveEventArgs args)
        {
            string name = new AssemblyName(args.Name).Name + ".dll";
            foreach (string folder in new string[] { pluginFolder, libraryFolder })
            {
                if (folder != null && File.Exists(Path.Combine(folder, name)))
                {
                    return Assembly.LoadFrom(Path.Combine(folder, name));
                }
            }
            return null;
        }
    }
}
