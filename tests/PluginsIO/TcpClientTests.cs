/*
 * Runs the TCP client plugin's ChipmunkClient against loopback listeners. It checks that the
 * client connects, disconnects, connects again to a second server and sends text there, and that a
 * connect to a port with no listener fails. Setting PluginHost on a Program instance lets the test
 * host record the clients' connect, disconnect and failure events, which the test reads through
 * WaitForEvent and the Events list.
 */
using System.Net;
using System.Net.Sockets;
using Chipmunk.Plugins.TCPClient;
using Chipmunk.Tests.Helpers;
using Xunit;

namespace Chipmunk.Tests.PluginsIO
{
	using Program = Chipmunk.Plugins.TCPClient.Program;

	/// <summary>
	/// The TCP client plugin keeps its host in a static field, which other tests set too; this
	/// collection runs on its own.
	/// </summary>
	[CollectionDefinition("TCP client plugin", DisableParallelization = true)]
	public class TcpClientPluginCollection
	{
	}

	[Collection("TCP client plugin")]
	public class TcpClientTests
	{
		[Fact]
		public void ClientConnectsAgainAfterDisconnectAndReportsAFailedConnect()
		{
			TestPluginHost host = new TestPluginHost();
			Program plugin = new Program();
			plugin.PluginHost = host;
			// Port 0 lets the system choose a free port, which LocalEndpoint then reports.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			using (ChipmunkClient client = new ChipmunkClient())
			{
				Assert.True(client.Connect("127.0.0.1", port));
				// The accepted peer stays open until the disconnect event arrives, so that event
				// comes from the client's own Disconnect call.
				using (TcpClient peer = listener.AcceptTcpClient())
				{
					client.Disconnect();
					Assert.NotNull(host.WaitForEvent("OnTCPClientDisconnect"));
				}

				// again, to another server
				TcpListener other = new TcpListener(IPAddress.Loopback, 0);
				other.Start();
				int otherPort = ((IPEndPoint)other.LocalEndpoint).Port;
				Assert.True(client.Connect("127.0.0.1", otherPort));
				using (TcpClient peer = other.AcceptTcpClient())
				{
					Assert.Equal(otherPort, client.Port);
					peer.ReceiveTimeout = 5000;
					// Two connect events are expected on this fresh host: one from the first
					// server and one from this one.
					Assert.Equal(2, host.Events.FindAll(p => p.EventString == "OnTCPClientConnect").Count);
					client.Send("again");
					byte[] buffer = new byte[5];
					int read = 0;
					// A TCP read may return fewer bytes than asked, so the loop gathers all five;
					// the ReceiveTimeout makes a missing send throw instead of hanging.
					while (read < 5)
						read += peer.GetStream().Read(buffer, read, 5 - read);
					Assert.Equal("again", System.Text.Encoding.ASCII.GetString(buffer));
				}
				other.Stop();
			}
			listener.Stop();

			using (ChipmunkClient client = new ChipmunkClient())
			{
				// The first listener has stopped, so nothing accepts on its port; the failure
				// event carries that port as text.
				Assert.False(client.Connect("127.0.0.1", port));
				Chipmunk.Plugins.Interfaces.IPayload failed = host.WaitForEvent("OnTCPClientConnectFail");
				Assert.NotNull(failed);
				Assert.Equal(port.ToString(), failed.Variables["Port"].Value);
			}
		}
	}
}
