/*
 * Drives the TCP client's ChipmunkClient against a loopback TcpListener. It connects, waits for
 * the connect event, sends "hello" and reads it on the accepted peer, then sends "pong" back and
 * checks the receive event with its Data variable. The plugin's Program is given the test host
 * first, and the client's events are then looked up in that host's list.
 */
using System.Net;
using System.Net.Sockets;
using Chipmunk.Plugins.Interfaces;
using Chipmunk.Plugins.TCPClient;
using Chipmunk.Tests.Helpers;
using Xunit;

namespace Chipmunk.Tests.Plugins
{
	public class TcpClientTests
	{
		[Fact]
		public void ClientConnectsSendsAndRaisesItsReceiveEvent()
		{
			TestPluginHost host = new TestPluginHost();
			Program plugin = new Program();
			plugin.PluginHost = host;
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			try
			{
				using (ChipmunkClient client = new ChipmunkClient())
				{
					// Turned on so that data from the peer is reported as an OnTCPClientReceive
					// event.
					client.RaiseOnTCPClientReceive = true;
					Assert.True(client.Connect("127.0.0.1", port));
					using (TcpClient peer = listener.AcceptTcpClient())
					{
						Assert.NotNull(host.WaitForEvent("OnTCPClientConnect"));
						client.Send("hello");
						byte[] buffer = new byte[5];
						int read = 0;
						// A single Read may return fewer bytes than asked for, so it loops until
						// all 5 bytes have arrived.
						while (read < 5)
						{
							read += peer.GetStream().Read(buffer, read, 5 - read);
						}
						Assert.Equal("hello", System.Text.Encoding.ASCII.GetString(buffer));

						peer.GetStream().Write(System.Text.Encoding.ASCII.GetBytes("pong"), 0, 4);
						IPayload received = host.WaitForEvent("OnTCPClientReceive");
						Assert.NotNull(received);
						// The event carries device ID 18, the same ID the plugin manager test
						// expects for this plugin.
						Assert.Equal(18, received.DeviceID);
						Assert.Equal("pong", received.Variables["Data"].Value);
					}
				}
			}
			finally
			{
				listener.Stop();
			}
		}
	}
}
