// Stand-in for the RedRat SDK's IR signal types (RedRat.IR): the members the RedRat3 plugin
// calls. They serialize with XmlSerializer as the plugin stores them.
using System;
using System.Xml.Serialization;

namespace RedRat.IR
{
	/// <summary>
	/// A signal the RedRat3 can output.
	/// </summary>
	[XmlInclude(typeof(ModulatedSignal)), XmlInclude(typeof(IrDaPacket))]
	public abstract class IRPacket
	{
		public string Name = string.Empty;
	}

	/// <summary>
	/// An IR signal: a carrier frequency and a run of on/off lengths, stored as a table of
	/// distinct lengths (milliseconds) and the indexes into it in signal order.
	/// </summary>
	public class ModulatedSignal : IRPacket
	{
		public double ModulationFreq;
		public double[] Lengths = new double[0];
		public byte[] SigData = new byte[0];

		/// <summary>
		/// True when both signals have the same number of edges, and the carrier frequency and
		/// each length differ by no more than tolerance percent of the larger.
		/// </summary>
		public static bool CompareSignal(ModulatedSignal first, ModulatedSignal second, int tolerance)
		{
			if (first == null || second == null || first.SigData.Length != second.SigData.Length)
			{
				return false;
			}
			if (!Within(first.ModulationFreq, second.ModulationFreq, tolerance))
			{
				return false;
			}
			for (int i = 0; i < first.SigData.Length; i++)
			{
				if (!Within(first.Lengths[first.SigData[i]], second.Lengths[second.SigData[i]], tolerance))
				{
					return false;
				}
			}
			return true;
		}

		static bool Within(double a, double b, int tolerance)
		{
			return Math.Abs(a - b) <= Math.Max(Math.Abs(a), Math.Abs(b)) * tolerance / 100.0;
		}
	}

	/// <summary>
	/// An IrDA data packet.
	/// </summary>
	public class IrDaPacket : IRPacket
	{
		public byte[] Data = new byte[0];
	}
}
