/*
 * Tests the remoting server plugin end to end with a RemoteClient, the raw UDP framing of
 * RemoteListener, and the Loader that builds WinForms controls from a layout file. The UDP tests
 * pick free ports with FreeUdpPort, build frames with Frame, and poll with WaitFor for results
 * that are raised on other threads. Each frame starts with the remoting guid, a sequence number
 * and an opcode byte.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Chipmunk.Plugins.Interfaces;
using Chipmunk.Plugins.Remoting.Framework;
using Chipmunk.Tests.Helpers;
using Xunit;
using Server = Chipmunk.Plugins.Remoting.Server.Program;

namespace Chipmunk.Tests.Remoting
{
	public class RemotingTests
	{
		/// <summary>
		/// xUnit creates a new instance for each test, so the variable is set before every test in
		/// this class.
		/// </summary>
		public RemotingTests()
		{
			// Invitations go to this machine only.
			Environment.SetEnvironmentVariable("CHIPMUNK_REMOTING_BROADCAST_IP", "127.0.0.1");
		}

		[Fact]
		public void RemoteJoinsSendsReceivesLeavesAndSeesTheServerStop()
		{
			// clientPort is where the remote's socket is bound and listenerPort is where the
			// server's listener receives.
			int clientPort = FreeUdpPort(), listenerPort = FreeUdpPort();
			TestPluginHost host = new TestPluginHost();
			Server plugin = new Server();
			plugin.PluginHost = host;
			TestProperties settings = new TestProperties();
			settings.SetProperty("ClientPort", clientPort);
			settings.SetProperty("ListenerPort", listenerPort);
			settings.SetProperty("Enabled", true);
			plugin.LoadSettings(settings);

			// The remote as ChipmunkRemoteUniversal starts it.
			List<IPayload> received = new List<IPayload>();
			RemoteClient remote = StartRemote(clientPort, listenerPort, received);
			Assert.Equal("127.0.0.1", host.WaitForEvent("OnRemoteClientJoin").Variables["IP"].Value);

			Assert.True(remote.Send(new Payload(1, "Play")));
			// The event raised for the remote's payload keeps the DeviceID 1 that it was sent
			// with.
			Assert.Equal(1, host.WaitForEvent("Play").DeviceID);

			Chipmunk.Plugins.Payload command = new Chipmunk.Plugins.Payload(1, string.Empty);
			command.Variables.Add(new Chipmunk.Plugins.Variable("labelStatus", "Playing"));
			// A payload with an empty EventString that carries a labelStatus variable goes from
			// the server to its members; the remote's OnReceive handler adds it to received.
			plugin.Transmit(command);
			Assert.True(WaitFor(() => received.Count == 1));
			Assert.Equal("Playing", received[0].Variables["labelStatus"].Value);

			remote.Stop();
			Assert.Equal("127.0.0.1", host.WaitForEvent("OnRemoteClientLeave").Variables["IP"].Value);

			// A left member is removed, so joining again is a new join.
			bool terminated = false;
			remote = StartRemote(clientPort, listenerPort, received);
			remote.OnTerminate += delegate { terminated = true; };
			// A count of 2 (the first join and this one) shows that the member who left was
			// removed rather than kept.
			Assert.True(WaitFor(() => { lock (host.Events) { return host.Events.FindAll(p => p.EventString == "OnRemoteClientJoin").Count == 2; } }));

			plugin.Dispose();
			// Disposing the server raises OnRemoteServerTerminate on the host and also reaches the
			// member, whose OnTerminate sets terminated.
			Assert.NotNull(host.WaitForEvent("OnRemoteServerTerminate"));
			Assert.True(WaitFor(() => terminated));
			remote.Stop();
		}

		[Fact]
		public void ListenerAnswersFramedMessagesAndIgnoresForeignOnes()
		{
			int clientPort = FreeUdpPort(), listenerPort = FreeUdpPort();
			// Only the listener runs here; the UdpClient bound to clientPort plays the remote, so
			// the test can send hand-built frames and read the raw answers.
			RemoteListener listener = new RemoteListener("Chipmunk Remoting", clientPort, listenerPort);
			List<IPAddress> joined = new List<IPAddress>();
			listener.OnJoined += delegate(object sender, JoinedEventArgs e) { joined.Add(e.IPMember); };
			using (UdpClient remote = new UdpClient(new IPEndPoint(IPAddress.Loopback, clientPort)))
			{
				// A missing answer makes Receive throw after three seconds instead of blocking the
				// test.
				remote.Client.ReceiveTimeout = 3000;
				IPEndPoint listenerEP = new IPEndPoint(IPAddress.Loopback, listenerPort);
				listener.Start();
				try
				{
					// guid, sequence, opcode (6 invite request), UTF-16 conversation name
					Send(remote, listenerEP, Frame(0, 6, Encoding.Unicode.GetBytes("Chipmunk Remoting")));
					byte[] invite = Receive(remote);
					// Answer layout: a 16-byte guid, a 4-byte sequence at 16, the opcode at 20,
					// then the listener port as an Int32 at 21 and the UTF-16 name from 25.
					Assert.Equal(new Guid(ChipmunkRemoteMessageManager.ChipmunkRemoteGuidString).ToByteArray(), Slice(invite, 0, 16));
					Assert.Equal((byte)OpCodes.Invite, invite[20]);
					Assert.Equal(listenerPort, BitConverter.ToInt32(invite, 21));
					Assert.Equal("Chipmunk Remoting", Encoding.Unicode.GetString(invite, 25, invite.Length - 25));

					// an accept for another conversation is refused with a Nack of its sequence
					Send(remote, listenerEP, Frame(5, 2, Encoding.Unicode.GetBytes("Other")));
					byte[] nack = Receive(remote);
					Assert.Equal((byte)OpCodes.Nack, nack[20]);
					Assert.Equal(5, BitConverter.ToInt32(nack, 21));

					// a foreign guid, a short frame and a body from a non-member get no answer
					byte[] foreign = Frame(7, 2, Encoding.Unicode.GetBytes("Chipmunk Remoting"));
					// Flipping the first guid byte makes the frame foreign while keeping it
					// otherwise valid.
					foreign[0] ^= 0xFF;
					Send(remote, listenerEP, foreign);
					Send(remote, listenerEP, new byte[10]);
					Send(remote, listenerEP, Frame(8, 3, Encoding.Unicode.GetBytes("<Payload />")));
					Send(remote, listenerEP, Frame(9, 2, Encoding.Unicode.GetBytes("Chipmunk Remoting")));
					// The first answer after the four sends is expected to be the Ack for sequence
					// 9, which shows that the three sends before it drew no reply.
					byte[] ack = Receive(remote);
					Assert.Equal((byte)OpCodes.Ack, ack[20]);
					Assert.Equal(9, BitConverter.ToInt32(ack, 21));
					Assert.True(WaitFor(() => joined.Count == 1));
					Assert.Equal(IPAddress.Loopback, joined[0]);
				}
				finally
				{
					listener.Stop();
				}
			}
		}

		[Fact]
		public void LoaderRecordsLayoutErrorsAndKeepsTheGoodControls()
		{
			string file = Path.GetTempFileName();
			File.WriteAllText(file, "<Remote>" +
				"<Object name=\"noType\" />" +
				"<Object type=\"System.Windows.Forms.NoSuchControl\" />" +
				"<Object type=\"System.Windows.Forms.Button\" name=\"buttonPlay\" EventString=\"Play\">" +
				"<Property name=\"Colour\">Red</Property><Property name=\"BackColor\">NotAColour</Property>" +
				"<Property name=\"Text\">Go</Property></Object>" +
				"<Object type=\"System.Windows.Forms.Label\"><Property name=\"Location\">10</Property></Object>" +
				"<Object type=\"System.Windows.Forms.Label\" name=\"afterTheFault\" />" +
				"</Remote>");
			try
			{
				using (Form form = new Form())
				{
					Loader loader = new Loader();
					List<string> sent = new List<string>();
					loader.Load(form, file, delegate(object sender, EventArgs e) { sent.Add((string)((Control)sender).Tag); });

					// The errors are kept in document order; only the first four are checked by
					// their text.
					Assert.Equal(5, loader.Errors.Count);
					Assert.Equal("<Object> tag is missing required type attribute", loader.Errors[0]);
					Assert.Equal("Type System.Windows.Forms.NoSuchControl could not be loaded.", loader.Errors[1]);
					Assert.Equal("Property Colour does not exist on System.Windows.Forms.Button", loader.Errors[2]);
					Assert.Equal("Color NotAColour not recognised", loader.Errors[3]);
					// a point with one part stops the reading: the label after it is not built
					Assert.False(form.Controls.ContainsKey("afterTheFault"));

					// Controls are found by their name attribute, and the button still gets Text
					// "Go" even though two of its other properties failed.
					Button button = (Button)form.Controls["buttonPlay"];
					Assert.Equal("Go", button.Text);
					// PerformClick does nothing on a control that cannot be selected, and a
					// control on a hidden form cannot be, hence Show.
					form.Show();
					button.PerformClick();
					Assert.Equal(new[] { "Play" }, sent.ToArray());
				}
			}
			finally
			{
				File.Delete(file);
			}
		}

		private static RemoteClient StartRemote(int clientPort, int listenerPort, List<IPayload> received)
		{
			RemoteClient remote = new RemoteClient("Chipmunk Remoting", clientPort);
			remote.OnReceive += delegate(object sender, ReceiveEventArgs e) { lock (received) { received.Add(e.Payload); } };
			remote.Start();
			// Asks again until joined, as the remote's timer does: an invitation that arrives
			// before its socket is bound is lost.
			for (int tries = 0; tries < 25 && !remote.IsInConversation; tries++)
			{
				try { remote.SendInviteRequest(listenerPort); } catch (ApplicationException) { }
				Thread.Sleep(200);
			}
			Assert.True(remote.IsInConversation);
			return remote;
		}

		private static byte[] Frame(int sequence, byte opCode, byte[] body)
		{
			// Frame(5, 2, "Other") gives 21 header bytes plus 10 UTF-16 body bytes, 31 in all;
			// BitConverter writes the sequence in the machine's byte order.
			byte[] frame = new byte[21 + body.Length];
			new Guid(ChipmunkRemoteMessageManager.ChipmunkRemoteGuidString).ToByteArray().CopyTo(frame, 0);
			BitConverter.GetBytes(sequence).CopyTo(frame, 16);
			frame[20] = opCode;
			body.CopyTo(frame, 21);
			return frame;
		}

		private static void Send(UdpClient remote, IPEndPoint to, byte[] frame)
		{
			remote.Send(frame, frame.Length, to);
		}

		private static byte[] Receive(UdpClient remote)
		{
			IPEndPoint from = null;
			// Receive fills from with the sender's endpoint, which these tests do not use.
			return remote.Receive(ref from);
		}

		private static byte[] Slice(byte[] bytes, int start, int length)
		{
			byte[] part = new byte[length];
			Array.Copy(bytes, start, part, 0, length);
			return part;
		}

		private static int FreeUdpPort()
		{
			using (UdpClient probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
			{
				return ((IPEndPoint)probe.Client.LocalEndPoint).Port;
			}
		}

		private static bool WaitFor(Func<bool> condition)
		{
			// The condition is polled every 20 ms for five seconds and then checked once more, so
			// a condition that turns true right at the end still passes.
			for (DateTime end = DateTime.Now.AddSeconds(5); DateTime.Now < end; Thread.Sleep(20))
			{
				if (condition())
				{
					return true;
				}
			}
			return condition();
		}
	}
}
