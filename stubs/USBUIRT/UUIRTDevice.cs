// Stand-in for the USB-UIRT IR transceiver and its driver (uuirtdrv.dll), which the USBUIRT
// plugin's Controller drives: driver and device info, the LED configuration, transmitting,
// receiving and learning. It records each transmitted code; Deliver is a remote's button pressed
// at the device: the code is received, or, while a learn runs, learned with progress up to
// completion (or until the learn is cancelled or its burst accepted). With USBUIRT_STUB_FOLDER
// set, each *.txt file dropped there is delivered (and deleted) and every transmission is
// appended to sent.log there, so a running program can be tried.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace UUIRTDrv
{
	public delegate void ReceiveCallback(string code);

	public delegate void LearnCallback(int progress, int signalQuality, int carrierFrequency);

	public class Transmission
	{
		public string Code;
		public int Format;
		public int RepeatCount;
		public int InactivityWaitTime;
	}

	public class UUIRTDevice
	{
		public const int DriverVersion = 0x100;
		public const uint ConfigLedRx = 0x0001;
		public const uint ConfigLedTx = 0x0002;
		/// <summary>Values of the learn's abort flag.</summary>
		public const int LearnAbort = 1, LearnAcceptBurst = 2;

		static UUIRTDevice device;

		public readonly List<Transmission> Transmitted = new List<Transmission>();
		public readonly int ProtocolVersion = 0x0102;
		public readonly int FirmwareVersion = 0x0109;
		public readonly DateTime FirmwareDate = new DateTime(2006, 6, 1);
		public uint Config = ConfigLedRx | ConfigLedTx;
		/// <summary>Time between two steps of a learn's progress: a hand's pace (3 s a learn) when
		/// tried in a running program, so that Accept Burst and Abort can be clicked.</summary>
		public int LearnStepMilliseconds = string.IsNullOrEmpty(Environment.GetEnvironmentVariable("USBUIRT_STUB_FOLDER")) ? 30 : 300;

		ReceiveCallback receive;
		volatile bool learning;

		/// <summary>True while a learn waits for or takes in a code.</summary>
		public bool Learning { get { return learning; } }
		volatile string held;
		readonly string folder = Environment.GetEnvironmentVariable("USBUIRT_STUB_FOLDER");
		Timer poll;

		/// <summary>
		/// The one USB-UIRT.
		/// </summary>
		public static UUIRTDevice Open()
		{
			if (device == null)
			{
				device = new UUIRTDevice();
				if (!string.IsNullOrEmpty(device.folder))
				{
					Directory.CreateDirectory(device.folder);
					device.poll = new Timer(device.Poll, null, 200, 200);
				}
			}
			return device;
		}

		public void Close()
		{
			receive = null;
			if (poll != null) poll.Dispose();
			device = null;
		}

		public void SetReceiveCallback(ReceiveCallback callback)
		{
			receive = callback;
		}

		public void TransmitIR(string code, int format, int repeatCount, int inactivityWaitTime)
		{
			if (string.IsNullOrEmpty(code)) throw new ArgumentException("No IR code.");
			Transmission t = new Transmission { Code = code, Format = format, RepeatCount = repeatCount, InactivityWaitTime = inactivityWaitTime };
			lock (Transmitted) Transmitted.Add(t);
			if (!string.IsNullOrEmpty(folder))
			{
				File.AppendAllText(Path.Combine(folder, "sent.log"), string.Format("{0:O} format={1} repeat={2} {3}{4}", DateTime.Now, format, repeatCount, code, Environment.NewLine));
			}
		}

		/// <summary>
		/// Learns the next code delivered, reporting progress; null when aborted. Setting abort to
		/// LearnAcceptBurst once progress has begun completes the learn at once.
		/// </summary>
		public string LearnIR(int format, LearnCallback progress, ref int abort)
		{
			held = null;
			learning = true;
			try
			{
				while (held == null)
				{
					if (Volatile.Read(ref abort) == LearnAbort) return null;
					Thread.Sleep(20);
				}
				string code = held;
				int frequency = CarrierFrequency(code);
				for (int step = 1; step <= 10; step++)
				{
					progress(step * 10, 100, frequency);
					int flag = Volatile.Read(ref abort);
					if (flag == LearnAbort) return null;
					if (flag == LearnAcceptBurst) break;
					Thread.Sleep(LearnStepMilliseconds);
				}
				return code;
			}
			finally
			{
				learning = false;
			}
		}

		/// <summary>
		/// A remote's button pressed at the device.
		/// </summary>
		public void Deliver(string code)
		{
			if (learning)
			{
				held = code;
				return;
			}
			ReceiveCallback callback = receive;
			if (callback != null) callback(code);
		}

		/// <summary>
		/// A Pronto code's second word gives the carrier: 4145146 / word Hz; other codes have none.
		/// </summary>
		static int CarrierFrequency(string code)
		{
			string[] words = code.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			int word;
			if (words.Length > 1 && words[0] == "0000" && int.TryParse(words[1], System.Globalization.NumberStyles.HexNumber, null, out word) && word > 0)
			{
				return 4145146 / word;
			}
			return 0;
		}

		void Poll(object state)
		{
			foreach (string file in Directory.GetFiles(folder, "*.txt"))
			{
				string code;
				try
				{
					code = File.ReadAllText(file).Trim();
					File.Delete(file);
				}
				catch (Exception)
				{
					continue;
				}
				Deliver(code);
			}
		}
	}
}
