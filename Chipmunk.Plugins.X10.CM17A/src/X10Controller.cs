using System;
using System.Text.RegularExpressions;
using System.Threading;

namespace Chipmunk.Plugins.X10.CM17A
{
	internal enum X10Function
	{
		On,
		Off,
		Bright,
		Dim
	}

	/// <summary>
	/// One X10 command: house code A-P, unit 1-16 (not used by Bright and Dim) and function.
	/// </summary>
	internal class X10Command
	{
		internal char HouseCode;
		internal int Unit;
		internal X10Function Function;

		/// <summary>
		/// Reads a command written as "A1 On", "P16 Off", "C Bright" or "C Dim".
		/// </summary>
		internal static X10Command Parse(string text)
		{
			Match m = Regex.Match(text == null ? "" : text, @"^\s*([A-P])\s*(\d{0,2})\s+(On|Off|Bright|Dim)\s*$", RegexOptions.IgnoreCase);
			X10Command command = new X10Command();
			if (m.Success)
			{
				command.HouseCode = Char.ToUpperInvariant(m.Groups[1].Value[0]);
				command.Unit = m.Groups[2].Value.Length > 0 ? int.Parse(m.Groups[2].Value) : 0;
				command.Function = (X10Function)Enum.Parse(typeof(X10Function), m.Groups[3].Value, true);
				if (command.Function == X10Function.Bright || command.Function == X10Function.Dim
					|| (command.Unit >= 1 && command.Unit <= 16))
					return command;
			}
			throw new FormatException(String.Format("\"{0}\" is not an X10 command such as \"A1 On\", \"A1 Off\", \"A Bright\" or \"A Dim\".", text));
		}
	}

	/// <summary>
	/// Drives a CM17A "Firecracker" RF transmitter. The CM17A draws its power from the DTR and RTS
	/// lines: both high is standby, both low resets it. A frame is 40 bits, most significant bit
	/// first: header 0xD5 0xAA, two data bytes for house code, unit and function, footer 0xAD. A 1
	/// bit drops DTR (RTS stays high), a 0 bit drops RTS (DTR stays high); each bit is held and
	/// followed by standby.
	/// </summary>
	internal class X10Controller
	{
		private const int BitMilliseconds = 1;
		// House codes A-P as the high nibble of the first data byte.
		private static readonly byte[] houseCodes = { 0x6, 0x7, 0x4, 0x5, 0x8, 0x9, 0xA, 0xB, 0xE, 0xF, 0xC, 0xD, 0x0, 0x1, 0x2, 0x3 };

		private readonly SerialPort port;
		private readonly object syncRoot = new object();

		internal X10Controller(string portName)
		{
			port = new SerialPort(portName);
			// Open leaves both lines low (reset); standby powers the transmitter up.
			port.Open();
			port.DtrEnable = true;
			port.RtsEnable = true;
		}

		/// <summary>
		/// The five bytes of the frame for a command.
		/// </summary>
		internal static byte[] Encode(X10Command command)
		{
			byte first = (byte)(houseCodes[command.HouseCode - 'A'] << 4);
			byte second;
			switch (command.Function)
			{
				case X10Function.Bright:
					second = 0x88;
					break;
				case X10Function.Dim:
					second = 0x98;
					break;
				default:
					int unit = command.Unit - 1;
					if ((unit & 8) != 0) first |= 0x04;
					second = (byte)(((unit & 4) != 0 ? 0x40 : 0) | ((unit & 2) != 0 ? 0x08 : 0) | ((unit & 1) != 0 ? 0x10 : 0));
					if (command.Function == X10Function.Off) second |= 0x20;
					break;
			}
			return new byte[] { 0xD5, 0xAA, first, second, 0xAD };
		}

		/// <summary>
		/// Sends the frame of a command on the port's lines.
		/// </summary>
		internal void Send(X10Command command)
		{
			byte[] frame = Encode(command);
			lock (syncRoot)
			{
				foreach (byte b in frame)
				{
					for (int bit = 7; bit >= 0; bit--)
					{
						bool one = ((b >> bit) & 1) == 1;
						if (one)
							port.DtrEnable = false;
						else
							port.RtsEnable = false;
						Thread.Sleep(BitMilliseconds);
						if (one)
							port.DtrEnable = true;
						else
							port.RtsEnable = true;
						Thread.Sleep(BitMilliseconds);
					}
				}
			}
		}

		/// <summary>
		/// Closes the port, after any frame being sent.
		/// </summary>
		internal void Shutdown()
		{
			lock (syncRoot)
			{
				port.Close();
			}
		}
	}
}
