// Stand-in for a Global Cache GC-100 unit, speaking the text protocol as NorsaVio reads it.
// It listens on the address and port given to it (the control port) and answers getdevices (its
// module lines, then endlistdevices), getversion, getstate, setstate (with state), sendir (with
// completeir) and stopir; anything else gets "unknowncommand 14". Each serial module listens on
// the following ports in list order (control port + 1, + 2, ...) and records what it is sent.
// PushStateChange and PushSerial send what the unit sends on its own: a sensor's statechange
// line and text arriving at a serial port.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GC100Stub
{
	public class Unit : IDisposable
	{
		private readonly List<string> modules = new List<string>();
		private readonly Dictionary<string, int> relays = new Dictionary<string, int>();
		private readonly Dictionary<string, int> sensors = new Dictionary<string, int>();
		private readonly List<string> irOutputs = new List<string>();
		private readonly TcpListener control;
		private readonly Dictionary<int, TcpListener> serialPorts = new Dictionary<int, TcpListener>();
		private readonly List<KeyValuePair<int, TcpClient>> clients = new List<KeyValuePair<int, TcpClient>>();
		private readonly List<string> commands = new List<string>();
		private readonly Dictionary<int, StringBuilder> serialData = new Dictionary<int, StringBuilder>();

		/// <param name="modules">Module lines in address order from 1, e.g. "1 SERIAL", "3 RELAY", "3 IR".</param>
		/// <param name="sensorAddresses">IR connectors set up as sensor inputs, e.g. "3:3".</param>
		public Unit(IPAddress address, int port, string[] modules, string[] sensorAddresses)
		{
			this.modules.AddRange(modules);
			control = new TcpListener(address, port);
			int serialPort = port;
			for (int m = 1; m <= modules.Length; m++)
			{
				string[] kind = modules[m - 1].Split(' ');
				for (int c = 1; c <= int.Parse(kind[0]); c++)
				{
					string connector = m + ":" + c;
					if (kind[1] == "RELAY")
						relays[connector] = 0;
					else if (kind[1] == "IR" && Array.IndexOf(sensorAddresses, connector) >= 0)
						sensors[connector] = 0;
					else if (kind[1] == "IR")
						irOutputs.Add(connector);
				}
				if (kind[1] == "SERIAL")
				{
					serialPort++;
					serialPorts[m] = new TcpListener(address, serialPort);
					serialData[m] = new StringBuilder();
				}
			}
		}

		public void Start()
		{
			Listen(control, 0);
			foreach (KeyValuePair<int, TcpListener> serial in serialPorts)
				Listen(serial.Value, serial.Key);
		}

		/// <summary>Commands received on the control port, without their carriage return.</summary>
		public string[] Commands
		{
			get { lock (commands) { return commands.ToArray(); } }
		}

		/// <summary>Waits until a command starting with the prefix has arrived; null if none came.</summary>
		public string WaitForCommand(string prefix, int milliseconds)
		{
			DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
			do
			{
				foreach (string command in Commands)
					if (command.StartsWith(prefix))
						return command;
				Thread.Sleep(20);
			} while (DateTime.Now < end);
			return null;
		}

		/// <summary>Text received so far on the serial port of the module.</summary>
		public string SerialReceived(int module)
		{
			lock (serialData) { return serialData[module].ToString(); }
		}

		/// <summary>A sensor input changes: the unit sends statechange on its control connections.</summary>
		public void PushStateChange(string connector, int state)
		{
			lock (sensors) { sensors[connector] = state; }
			Push(0, "statechange," + connector + "," + state + "\r");
		}

		/// <summary>Text arrives at the serial port of the module and goes out to its connections.</summary>
		public void PushSerial(int module, string text)
		{
			Push(module, text);
		}

		public void Dispose()
		{
			control.Stop();
			foreach (TcpListener serial in serialPorts.Values)
				serial.Stop();
			lock (clients)
			{
				foreach (KeyValuePair<int, TcpClient> client in clients)
					client.Value.Close();
				clients.Clear();
			}
		}

		private void Listen(TcpListener listener, int module)
		{
			listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			listener.Start();
			Thread thread = new Thread(delegate()
			{
				try
				{
					while (true)
					{
						TcpClient client = listener.AcceptTcpClient();
						lock (clients) { clients.Add(new KeyValuePair<int, TcpClient>(module, client)); }
						Thread reader = new Thread(delegate() { Read(client, module); });
						reader.IsBackground = true;
						reader.Start();
					}
				}
				catch (SocketException) { }
				catch (ObjectDisposedException) { }
			});
			thread.IsBackground = true;
			thread.Start();
		}

		private void Read(TcpClient client, int module)
		{
			byte[] buffer = new byte[4096];
			StringBuilder line = new StringBuilder();
			try
			{
				NetworkStream stream = client.GetStream();
				int read;
				while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
				{
					string text = Encoding.ASCII.GetString(buffer, 0, read);
					if (module != 0)
					{
						lock (serialData) { serialData[module].Append(text); }
						continue;
					}
					foreach (char ch in text)
					{
						if (ch != '\r')
						{
							line.Append(ch);
							continue;
						}
						string command = line.ToString();
						line.Length = 0;
						lock (commands) { commands.Add(command); }
						byte[] reply = Encoding.ASCII.GetBytes(Answer(command));
						stream.Write(reply, 0, reply.Length);
					}
				}
			}
			catch (Exception) { }
			lock (clients) { clients.RemoveAll(c => c.Value == client); }
			client.Close();
		}

		private string Answer(string command)
		{
			string[] fields = command.Split(',');
			string connector = fields.Length > 1 ? fields[1] : string.Empty;
			switch (fields[0])
			{
				case "getdevices":
					StringBuilder devices = new StringBuilder();
					for (int m = 1; m <= modules.Count; m++)
						devices.AppendFormat("device,{0},{1}\r", m, modules[m - 1]);
					return devices + "endlistdevices\r";
				case "getversion":
					int module;
					if (fields.Length == 2 && int.TryParse(connector, out module) && module >= 0 && module <= modules.Count)
						return "version," + module + ",3.0-12\r";
					return "unknowncommand 2\r";
				case "getstate":
					lock (sensors)
					{
						if (sensors.ContainsKey(connector))
							return "state," + connector + "," + sensors[connector] + "\r";
					}
					if (relays.ContainsKey(connector))
						return "state," + connector + "," + relays[connector] + "\r";
					return "unknowncommand 13\r";
				case "setstate":
					if (!relays.ContainsKey(connector))
						return "unknowncommand 11\r";
					relays[connector] = fields.Length == 3 && fields[2] == "1" ? 1 : 0;
					return "state," + connector + "," + relays[connector] + "\r";
				case "sendir":
					if (!irOutputs.Contains(connector))
						return "unknowncommand 4\r";
					// sendir,<connector>,<id>,<frequency>,<count>,<offset>,<on>,<off>,...: the
					// timing values come in on/off pairs.
					if (fields.Length < 8 || (fields.Length - 6) % 2 != 0)
						return "unknowncommand 10\r";
					return "completeir," + connector + "," + fields[2] + "\r";
				case "stopir":
					return irOutputs.Contains(connector) ? "stopir," + connector + "\r" : "unknowncommand 4\r";
				default:
					return "unknowncommand 14\r";
			}
		}

		private void Push(int module, string text)
		{
			byte[] bytes = Encoding.ASCII.GetBytes(text);
			lock (clients)
			{
				foreach (KeyValuePair<int, TcpClient> client in clients)
					if (client.Key == module)
						client.Value.GetStream().Write(bytes, 0, bytes.Length);
			}
		}
	}
}
