using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Chipmunk.Plugins;
using Chipmunk.Plugins.TCPServer;
using Chipmunk.Tests.Helpers;
using Xunit;

namespace Chipmunk.Tests.PluginsIO
{
	using Program = Chipmunk.Plugins.TCPServer.Program;

	public class TcpServerTests
	{
		private const char EOT = (char)4;

		/// <summary>
		/// Starts the server as the plugin does at a start with saved settings on loopback, and
		/// connects a client to it.
		/// </summary>
		private static Program StartAndConnect(TestPluginHost host, out TcpClient client)
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			TestProperties settings = new TestProperties();
			settings.SetProperty("IPAddress", "127.0.0.1");
			settings.SetProperty("Port", port);
			settings.SetProperty("Running", true);
			Program plugin = new Program();
			plugin.PluginHost = host;
			plugin.LoadSettings(settings);
			Assert.NotNull(host.WaitForEvent("OnTCPServerStarted"));
			client = new TcpClient();
			client.Connect(IPAddress.Loopback, port);
			client.ReceiveTimeout = 5000;
			Assert.NotNull(host.WaitForEvent("OnTCPServerClientAccepted"));
			return plugin;
		}

		/// <summary>
		/// Reads one reply, up to its EOT.
		/// </summary>
		private static string ReadReply(TcpClient client)
		{
			StringBuilder reply = new StringBuilder();
			int b;
			while ((b = client.GetStream().ReadByte()) != -1 && b != 4)
				reply.Append((char)b);
			return reply.ToString();
		}

		private static void Write(TcpClient client, string text)
		{
			byte[] bytes = Encoding.ASCII.GetBytes(text);
			client.GetStream().Write(bytes, 0, bytes.Length);
		}

		[Fact]
		public void ServerAnswersAPayloadRaisesItAndReachesItsClients()
		{
			TestPluginHost host = new TestPluginHost();
			TcpClient client;
			Program plugin = StartAndConnect(host, out client);
			try
			{
				Payload doorbell = new Payload(17, "Doorbell");
				doorbell.Variables.Add(new Variable("Room", "Hall"));
				Write(client, doorbell.ToXml() + EOT);
				Assert.Equal("~1 OK", ReadReply(client));
				Chipmunk.Plugins.Interfaces.IPayload received = host.WaitForEvent("Doorbell");
				Assert.NotNull(received);
				Assert.Equal("Hall", received.Variables["Room"].Value);
				Assert.StartsWith("127.0.0.1:", received.Variables["IPAddress"].Value);

				// As Lua's Chipmunk.Plugins.TCPEventServer.SendToAllClients does.
				plugin.SendToAllClients(new Payload(17, "Lights"));
				Assert.Equal("Lights", Payload.FromXml(ReadReply(client)).EventString);

				client.Close();
				Assert.NotNull(host.WaitForEvent("OnTCPServerClientDisconnected"));
			}
			finally
			{
				plugin.Dispose();
			}
			Assert.NotNull(host.WaitForEvent("OnTCPServerStopped"));
		}

		/// <summary>
		/// One read holding a lone EOT, a payload, text that is no payload and another payload: each
		/// message is answered in turn and both payloads are raised. Then the client resets its
		/// connection, which the server takes as a disconnect.
		/// </summary>
		[Fact]
		public void EveryMessageOfOneReadIsAnsweredInTurnAndAResetClientIsDropped()
		{
			TestPluginHost host = new TestPluginHost();
			TcpClient client;
			Program plugin = StartAndConnect(host, out client);
			try
			{
				Write(client, EOT + new Payload(17, "First").ToXml() + EOT + "no payload" + EOT + new Payload(17, "Second").ToXml() + EOT);
				Assert.Equal("~1 OK", ReadReply(client));
				Assert.Equal("~ERROR #2 0 OK", ReadReply(client));
				Assert.Equal("~1 OK", ReadReply(client));
				Assert.NotNull(host.WaitForEvent("First"));
				Assert.NotNull(host.WaitForEvent("Second"));

				client.LingerState = new LingerOption(true, 0);
				client.Close();
				Assert.NotNull(host.WaitForEvent("OnTCPServerClientDisconnected"));
			}
			finally
			{
				plugin.Dispose();
			}
		}
	}
}
