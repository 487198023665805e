/*
 * Converts between bytes, hex text and ASCII text, including hex decoding for Program.Transmit on
 * HexToBin ports. Hex parsing keeps only pairs of hex digits, and hex output is uppercase with no
 * separators.
 */
using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace Chipmunk.Plugins.Serial
{
	internal static class Utility
	{
		#region Static Internal Methods
		internal static byte[] GetBytesFromHexString(string s)
		{
			// Pairs are matched left to right without overlap, and anything else is skipped. For
			// example, "0A 1" gives one byte, "ABC" gives only AB, and "G1 2F" gives only 2F.
			MatchCollection matchCollection = new Regex("[A-Fa-f0-9]{2}").Matches(s);
			byte[] byteArray = new byte[matchCollection.Count];
			for (int i = 0; i < matchCollection.Count; i++)
			{
				byteArray[i] = byte.Parse(matchCollection[i].Value, NumberStyles.AllowHexSpecifier);
			}
			return byteArray;
		}

		public static string ConvertAsciiStringToHexString(string asciiString)
		{
			// Encoding.ASCII replaces characters outside ASCII with '?' before they are converted
			// to hex.
			byte[] asciiBytes = System.Text.Encoding.ASCII.GetBytes(asciiString);
			return ConvertBytesToHexString(asciiBytes);
		}
		public static string ConvertBytesToHexString(byte[] bytes, int startIndex, int length)
		{
			if (bytes.Length > 0)
			{
				// BitConverter gives text like "0D-0A", and removing the dashes leaves "0D0A".
				return BitConverter.ToString(bytes, startIndex, length).Replace("-", "");
			} 
			else 
			{
				return string.Empty;
			}
		}
        public static string ConvertBytesToHexString(byte[] bytes)
        {
            return ConvertBytesToHexString(bytes, 0, bytes.Length);
        }
		public static string ConvertHexStringToAsciiString(string hexString)
		{
			byte[] hexBytes = GetBytesFromHexString(hexString);
			return ConvertBytesToASCIIString(hexBytes);
		}
		public static string ConvertBytesToASCIIString(byte[] bytes) 
		{
			if (bytes.Length > 0) 
			{
				// Encoding.ASCII decodes bytes above 0x7F as '?'.
				return System.Text.Encoding.ASCII.GetString(bytes);
			} 
			else 
			{
				return string.Empty;
			}
		}
		#endregion
	}
}
