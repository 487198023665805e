/*
 * Tests the CM17A X10 plugin. One test transmits through a temporary file given as the port, then
 * rebuilds the sent frame from the DTR and RTS changes recorded there. The other tests call
 * X10Command.Parse and X10Controller.Encode directly. Program.connected and Program.processor are
 * static, so the transmit test shuts them down and resets them in finally to leave no state for
 * later tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Chipmunk.Plugins;
using Chipmunk.Plugins.Interfaces;
using Chipmunk.Plugins.X10.CM17A;
using Chipmunk.Tests.Helpers;
using Xunit;

namespace Chipmunk.Tests.X10
{
	public class X10Tests
	{
		[Fact]
		public void TransmittedCommandLeavesTheCM17AFrameOnTheLines()
		{
			string portPath = Path.GetTempFileName();
			Program plugin = new Program();
			plugin.PluginHost = new TestPluginHost();
			TestProperties settings = new TestProperties();
			settings.SetProperty("Port", portPath);
			settings.SetProperty("Connected", true);
			plugin.LoadSettings(settings);
			try
			{
				// LoadSettings with Connected set to true sets the static connected flag.
				Assert.True(Program.connected);
				plugin.Transmit(new Payload(6, "B12 Off"));
				// Transmit can return before the frame is on the lines, so WaitForFrame polls the
				// file.
				Assert.Equal(new byte[] { 0xD5, 0xAA, 0x74, 0x38, 0xAD }, WaitForFrame(portPath));
			}
			finally
			{
				if (Program.processor != null)
				{
					Program.processor.X10Controller.Shutdown();
					Program.processor.Dispose();
				}
				Program.connected = false;
				File.Delete(portPath);
			}
		}

		[Fact]
		public void EachHouseCodeHasItsHighNibble()
		{
			// The table holds the expected high nibble for each house code from A to P, in order.
			byte[] nibbles = { 0x6, 0x7, 0x4, 0x5, 0x8, 0x9, 0xA, 0xB, 0xE, 0xF, 0xC, 0xD, 0x0, 0x1, 0x2, 0x3 };
			for (int i = 0; i < 16; i++)
			{
				byte[] frame = X10Controller.Encode(X10Command.Parse((char)('A' + i) + "1 On"));
				// For A, 0x6 << 4 gives 0x60, the same first data byte as "A1 On" in the theory
				// below.
				Assert.Equal(nibbles[i] << 4, frame[2]);
			}
		}

		[Theory]
		[InlineData("A1 On", 0x60, 0x00)]
		[InlineData("a1 off", 0x60, 0x20)]
		[InlineData("A2 On", 0x60, 0x10)]
		[InlineData("A3 On", 0x60, 0x08)]
		[InlineData("A5 On", 0x60, 0x40)]
		[InlineData("A8 Off", 0x60, 0x78)]
		[InlineData("A9 On", 0x64, 0x00)]
		[InlineData("A16 Off", 0x64, 0x78)]
		[InlineData("A Bright", 0x60, 0x88)]
		[InlineData("A Dim", 0x60, 0x98)]
		public void FunctionAndUnitGiveTheDataBytes(string text, int first, int second)
		{
			// Only the third and fourth bytes vary; for example, unit 9 sets 0x04 in the first
			// data byte (0x64, against 0x60 for unit 1).
			Assert.Equal(new byte[] { 0xD5, 0xAA, (byte)first, (byte)second, 0xAD }, X10Controller.Encode(X10Command.Parse(text)));
		}

		[Theory]
		[InlineData("Q1 On")]
		[InlineData("A17 On")]
		[InlineData("A On")]
		[InlineData("A1 Toggle")]
		public void CommandsOutsideX10AreRefused(string text)
		{
			// A house code past P, a unit past 16, On without a unit and an unknown function each
			// throw FormatException.
			Assert.Throws<FormatException>(() => X10Command.Parse(text));
		}

		/// <summary>
		/// Reads the bits back from the recorded lines: from standby (both high) a drop of DTR is
		/// a 1 and a drop of RTS a 0; each drop must be held at least half a millisecond.
		/// </summary>
		private static byte[] WaitForFrame(string portPath)
		{
			DateTime end = DateTime.Now.AddSeconds(5);
			List<int> bits = new List<int>();
			// Each pass re-reads the whole file and rebuilds the bits from scratch, until 40 bits
			// are found or five seconds pass.
			while (bits.Count < 40 && DateTime.Now < end)
			{
				Thread.Sleep(20);
				bits.Clear();
				// Both lines start at 0, so the first recorded line can never count as a drop.
				int dtr = 0, rts = 0;
				long dropped = 0;
				foreach (string line in ReadLines(portPath))
				{
					string[] parts = line.Split(' ');
					long time = long.Parse(parts[0]);
					int newDtr = parts[2] == "DTR=1" ? 1 : 0, newRts = parts[3] == "RTS=1" ? 1 : 0;
					// A bit is one line going low while the other stays high, starting from
					// standby.
					if (dtr == 1 && rts == 1 && newDtr != newRts)
					{
						bits.Add(newDtr == 0 ? 1 : 0);
						dropped = time;
					}
					else if (newDtr == 1 && newRts == 1 && dropped != 0)
					{
						// 500000 ns is the half millisecond between a drop and the return to both
						// lines high.
						Assert.True(time - dropped >= 500000, "bit held " + (time - dropped) + " ns");
						dropped = 0;
					}
					dtr = newDtr;
					rts = newRts;
				}
			}
			Assert.Equal(40, bits.Count);
			byte[] frame = new byte[5];
			for (int i = 0; i < 40; i++)
				frame[i / 8] |= (byte)(bits[i] << (7 - i % 8));
			return frame;
		}

		private static string[] ReadLines(string path)
		{
			// FileShare.ReadWrite lets the file be read while another handle still has it open for
			// writing.
			using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			using (StreamReader reader = new StreamReader(stream))
				return reader.ReadToEnd().Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
		}
	}
}
