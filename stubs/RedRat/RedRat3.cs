// Stand-in for the RedRat SDK's device side (RedRat, RedRat.RedRat3, RedRat.RedRat3.USB): finding
// the RedRat3, its remote-control detector event and its outputs. The device records what is
// output and blinked, and delivers a received signal through Deliver; with REDRAT3_STUB_FOLDER
// set it also delivers each ModulatedSignal XML file dropped in that folder (and deletes it) and
// appends every output to sent.log there, so a running program can be tried.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using RedRat.IR;
using RedRat.RedRat3;

namespace RedRat
{
	public enum SignalEventAction
	{
		MODULATED_SIGNAL,
		IRDA_PACKET,
		EXCEPTION
	}

	public class SignalEventArgs : EventArgs
	{
		public SignalEventArgs(SignalEventAction action, ModulatedSignal modulatedSignal)
		{
			Action = action;
			ModulatedSignal = modulatedSignal;
		}

		public SignalEventAction Action { get; private set; }
		public ModulatedSignal ModulatedSignal { get; private set; }
	}
}

namespace RedRat.RedRat3
{
	public interface IRedRat3
	{
		event EventHandler RCDetectorSignalIn;
		bool RCDetectorEnabled { get; set; }
		void Blink();
		void OutputModulatedSignal(ModulatedSignal signal);
		void OutputIrDaPacket(IrDaPacket packet);
	}
}

namespace RedRat.RedRat3.USB
{
	public class RedRat3USBImpl : IRedRat3
	{
		static readonly Dictionary<string, RedRat3USBImpl> instances = new Dictionary<string, RedRat3USBImpl>();

		/// <summary>What was output, in order.</summary>
		public readonly List<IRPacket> Sent = new List<IRPacket>();
		public int Blinks;

		readonly string name;
		readonly string folder = Environment.GetEnvironmentVariable("REDRAT3_STUB_FOLDER");
		Timer poll;

		RedRat3USBImpl(string name)
		{
			this.name = name;
			if (!string.IsNullOrEmpty(folder))
			{
				Directory.CreateDirectory(folder);
				poll = new Timer(Poll, null, 200, 200);
			}
		}

		public event EventHandler RCDetectorSignalIn;

		public bool RCDetectorEnabled { get; set; }

		/// <summary>The one RedRat3 on USB.</summary>
		public static string[] FindRedRat3s()
		{
			return new string[] { "RedRat3-0" };
		}

		public static IRedRat3 GetInstance(string name)
		{
			lock (instances)
			{
				RedRat3USBImpl device;
				if (!instances.TryGetValue(name, out device))
				{
					device = new RedRat3USBImpl(name);
					instances[name] = device;
				}
				return device;
			}
		}

		public static void DisposeOfAll()
		{
			lock (instances)
			{
				foreach (RedRat3USBImpl device in instances.Values)
				{
					if (device.poll != null) device.poll.Dispose();
				}
				instances.Clear();
			}
		}

		public void Blink()
		{
			Interlocked.Increment(ref Blinks);
		}

		public void OutputModulatedSignal(ModulatedSignal signal)
		{
			Record(signal);
		}

		public void OutputIrDaPacket(IrDaPacket packet)
		{
			Record(packet);
		}

		/// <summary>
		/// The detector receives a signal: raised only while it is enabled.
		/// </summary>
		public void Deliver(ModulatedSignal signal)
		{
			EventHandler handler = RCDetectorSignalIn;
			if (RCDetectorEnabled && handler != null)
			{
				handler(this, new SignalEventArgs(SignalEventAction.MODULATED_SIGNAL, signal));
			}
		}

		void Record(IRPacket packet)
		{
			lock (Sent) Sent.Add(packet);
			if (!string.IsNullOrEmpty(folder))
			{
				string line = string.Format("{0:O} {1} {2} {3}{4}", DateTime.Now, name, packet.GetType().Name, packet.Name, Environment.NewLine);
				File.AppendAllText(Path.Combine(folder, "sent.log"), line);
			}
		}

		void Poll(object state)
		{
			foreach (string file in Directory.GetFiles(folder, "*.xml"))
			{
				ModulatedSignal signal;
				try
				{
					using (FileStream stream = File.OpenRead(file))
					{
						signal = (ModulatedSignal)new XmlSerializer(typeof(ModulatedSignal)).Deserialize(stream);
					}
					File.Delete(file);
				}
				catch (Exception)
				{
					continue;
				}
				Deliver(signal);
			}
		}
	}
}
