// Runs the GC-100 stand-in unit (Unit.cs) from the command line for runs of the program:
//   mono GC100Stub.exe [address] [port] [module ...] [sensor=m:c ...]
// e.g. mono GC100Stub.exe 127.0.0.1 4998 "1 SERIAL" "3 RELAY" "3 IR" sensor=3:3
// Lines on standard input make the unit send on its own:
//   statechange <m:c> <0|1>    a sensor input changes
//   serial <module> <text>     text (followed by a carriage return) arrives at a serial port
//   serialdata <module>        shows what the serial port of the module was sent
//   quit
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;

namespace GC100Stub
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			IPAddress address = args.Length > 0 ? IPAddress.Parse(args[0]) : IPAddress.Loopback;
			int port = args.Length > 1 ? int.Parse(args[1]) : 4998;
			List<string> modules = new List<string>();
			List<string> sensors = new List<string>();
			for (int i = 2; i < args.Length; i++)
			{
				if (args[i].StartsWith("sensor="))
					sensors.Add(args[i].Substring(7));
				else
					modules.Add(args[i]);
			}
			if (modules.Count == 0)
			{
				modules.AddRange(new string[] { "1 SERIAL", "3 RELAY", "3 IR" });
				sensors.Add("3:3");
			}

			using (Unit unit = new Unit(address, port, modules.ToArray(), sensors.ToArray()))
			{
				unit.Start();
				Console.WriteLine("GC-100 stand-in on {0}:{1}: {2}", address, port, string.Join("; ", modules.ToArray()));
				int shown = 0;
				Timer log = new Timer(delegate
				{
					string[] commands = unit.Commands;
					for (; shown < commands.Length; shown++)
						Console.WriteLine("received: " + commands[shown]);
				}, null, 200, 200);
				string line;
				while ((line = Console.ReadLine()) != null && line != "quit")
				{
					string[] words = line.Split(new char[] { ' ' }, 3);
					if (words[0] == "statechange" && words.Length == 3)
						unit.PushStateChange(words[1], int.Parse(words[2]));
					else if (words[0] == "serial" && words.Length == 3)
						unit.PushSerial(int.Parse(words[1]), words[2] + "\r");
					else if (words[0] == "serialdata" && words.Length >= 2)
						Console.WriteLine("serial {0}: {1}", words[1], unit.SerialReceived(int.Parse(words[1])).Replace("\r", "\\r"));
				}
				log.Dispose();
			}
		}
	}
}
