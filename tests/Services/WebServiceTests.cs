/*
 * Serves a folder holding one copied plugin assembly through a local PluginWebService on a free
 * port. The program's generated web-service client lists that plugin, Downloader fetches it into
 * the user's plugin folder, and SubmitError sends a report that the service records. The
 * downloaded file is compared byte for byte with the source assembly, and both the installed copy
 * and the offered folder are removed afterwards.
 */
extern alias chipmunk;
using System;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Chipmunk.Stubs.WebService;
using Xunit;

namespace Chipmunk.Tests.Services
{
	using chipmunk::Chipmunk;
	using chipmunk::Chipmunk.Common;

	[Collection("Chipmunk program")]
	public class WebServiceTests
	{
		/// <summary>
		/// The program's web-service client lists the plugins the stand-in offers, the downloader
		/// puts one where PluginHost.LoadPlugins looks for its type, and an error report arrives.
		/// </summary>
		[Fact]
		public void ListsDownloadsIntoThePluginFolderAndReportsErrors()
		{
			string offered = Path.Combine(Path.GetTempPath(), "h1b-offered-" + Guid.NewGuid());
			Directory.CreateDirectory(offered);
			// The TCP client plugin's own assembly is the file on offer, so the download can be
			// checked against it.
			string plugin = typeof(Chipmunk.Plugins.TCPClient.Program).Assembly.Location;
			File.Copy(plugin, Path.Combine(offered, Path.GetFileName(plugin)));
			string installed = Path.Combine(Path.Combine(Path.Combine(Application.UserAppDataPath, "Plugins"), "IChipmunkPlugins"), Path.GetFileName(plugin));
			int port = FreePort();
			using (PluginWebService stub = new PluginWebService(offered, port, null, null))
			{
				stub.Start();
				try
				{
					chipmunk::Chipmunk.com.quarotra.www.Chipmunk client = new chipmunk::Chipmunk.com.quarotra.www.Chipmunk();
					// Url is redirected from the client's default to the local service on the
					// chosen port.
					client.Url = string.Format("http://127.0.0.1:{0}/support/webservice/chipmunk.asmx", port);
					DataSet listing = client.GetPluginList2();
					Assert.Equal(1, listing.Tables[0].Rows.Count);
					DataRow row = listing.Tables[0].Rows[0];
					Assert.Equal(18, (int)row["deviceid"]);
					Assert.Equal("1", row["plugintype"]);

					DownloadFileCollection files = new DownloadFileCollection(PluginType.IChipmunkPlugin);
					files.Add(new DownloadFile(string.Format("http://127.0.0.1:{0}/plugins.axd?rv=2.0&deviceid=18&id=0", port), (string)row["filename"], DownloadType.Plugin));
					ManualResetEvent done = new ManualResetEvent(false);
					Exception error = null;
					Downloader downloader = new Downloader(files);
					// The handler keeps the completion error and signals done; the test waits up
					// to ten seconds for it.
					downloader.DownloadCompleted += (sender, e) => { error = e.Error; done.Set(); };
					downloader.Download();
					Assert.True(done.WaitOne(10000));
					Assert.Null(error);
					Assert.Equal(File.ReadAllBytes(plugin), File.ReadAllBytes(installed));

					Assert.True(client.SubmitError("System.Exception: test report"));
					// Submissions records each call as text, so the check matches the submitted
					// exception text inside it.
					Assert.Contains("SubmitError: exception=System.Exception: test report;", stub.Submissions);
				}
				finally
				{
					File.Delete(installed);
					Directory.Delete(offered, true);
				}
			}
		}

		private static int FreePort()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			// The port is freed again by Stop before the service binds it.
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}
	}
}
