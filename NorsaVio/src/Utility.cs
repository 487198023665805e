using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;

namespace NorsaVio
{
	/// <summary>
	/// Contains common utility methods that are used throughout the objects.
	/// </summary>
	public static class Utility
	{
        /// <summary>
        /// Converts a byte array to a decimal string, separating each byte value with a dash (i.e. "02-86-146-75-210")
        /// </summary>
        public static string ConvertBytesToDecimalString(byte[] bytes)
        {
            // Each byte is written in decimal with at least two digits, so 2 becomes "02" and 146
            // stays "146". The output is not fixed-width and cannot be split by length.
            StringBuilder sb = new StringBuilder();
            // decimal byte format of XX-XX-XX-XX-XX
            for (int i = 0; i < bytes.Length; i++)
            {
                // Dashes go only between values, so one byte gives no dash and an empty array
                // gives an empty string.
                if (i > 0)
                {
                    sb.Append("-");
                }
                sb.Append(bytes[i].ToString("D2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Converts a byte array into a hex string without delimiters.
        /// </summary>
        public static string ConvertBytesToHexString(byte[] bytes)
        {
            // An empty array returns an empty string at once. A null array throws here.
            if (bytes.Length > 0)
            {
                // BitConverter gives "0A-FF"; removing the dashes leaves "0AFF", two uppercase
                // characters per byte.
                return BitConverter.ToString(bytes).Replace("-", "");
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the number of bytes that are in the specified hex string.
        /// </summary>
        public static int GetByteCount(string hexString)
        {
            // Counts non-overlapping pairs of hex digits anywhere in the text, so separators are
            // ignored. "0A 1" counts 1, and "0A1B" counts 2.
            Regex regex = new Regex("[A-Fa-f0-9]{2}");
            MatchCollection matches = regex.Matches(hexString);
            return matches.Count;
        }

        /// <summary>
        /// Returns a byte array from the specified hex string, and returns the amount of hex characters that were discarded because they were invalid or incomplete.
        /// </summary>
        public static byte[] GetBytesFromHexString(string hexString, out int discarded)
        {
            // Pairs are taken left to right without regard to separators, so "A 0B" yields only
            // 0x0B. The lone "A" and the space are skipped.
            Regex regex = new Regex("[A-Fa-f0-9]{2}");
            MatchCollection matches = regex.Matches(hexString);
            byte[] val = new byte[matches.Count];
            for (int i = 0; i < matches.Count; i++)
            {
                val[i] = Byte.Parse(matches[i].Value, NumberStyles.AllowHexSpecifier);
            }
            // Counts every character outside a matched pair, spaces included. For "0A 1B" this is
            // 5 - 2*2 = 1.
            discarded = hexString.Length - (val.Length * 2);
            return val;
        }

        /// <summary>
        /// Returns a byte array from the specified hex string.  Any leftover hex characters are discarded.
        /// </summary>
        public static byte[] GetBytesFromHexString(string hexString)
        {
            // The discarded count is computed and then dropped, so bad input is not reported from
            // this overload.
            int discarded;
            return GetBytesFromHexString(hexString, out discarded);
        }
        
        /// <summary>
        /// Converts a string into decimal format.
        /// </summary>
        public static string ConvertStringToDecimal(string s)
        {
            char[] chars = s.ToCharArray();
            StringBuilder sb = new StringBuilder();
            foreach (char c in chars)
            {
                // Each character becomes its UTF-16 code value plus a trailing space. "AB" gives
                // "65 66 ", so the result always ends with a space unless the input is empty.
                sb.Append((int)c + " ");
            }
            return sb.ToString();
        }
        
        /// <summary>
        /// Returns true if the passed in string is a fully hex formatted string.
        /// Hex characters may be upper or lowercase.
        /// This method does not accept strings that have characters other than valid hex characters such as space characters.
        /// </summary>
        public static bool InHexFormat(string hexString)
        {
            // An empty or null string is not hex, so callers can use this as a guard before
            // parsing.
            if (hexString == null || hexString == string.Empty)
            {
                return false;
            }
            foreach (char c in hexString)
            {
                if (!Uri.IsHexDigit(c))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Determines if the input string is a valid CCF that can be broadcast by a NorsaVio device.
        /// </summary>
        public static bool CCFValid(string strInput)
        {
            // Needs 6 to 260 four-digit hex words, separated by single spaces, with no leading or
            // trailing whitespace.
            if (!Regex.IsMatch(strInput, "^[A-Fa-f0-9]{4}( [A-Fa-f0-9]{4}){5,259}$")) return false;
            // Characters 5 to 8 hold the second word. The regex above guarantees it exists and is
            // hex.
            int Patlen = int.Parse(strInput.Substring(5, 4), NumberStyles.HexNumber);  // pattern length
            // Only second-word values from 16 through 212 inclusive are accepted.
            if ((Patlen < 16) || (Patlen > 212)) return false;
            return true;
        }

        /// <summary>
        /// Maps the library's Encoding enum to a framework encoding. Any unmapped value falls back
        /// to ASCII.
        /// </summary>
        internal static System.Text.Encoding GetEncoding(NorsaVio.Encoding encoding)
        {
            switch (encoding)
            {
                case Encoding.ASCII:
                    return System.Text.Encoding.ASCII;
                case Encoding.UTF8:
                    return System.Text.Encoding.UTF8;
                case Encoding.UTF32:
                    return System.Text.Encoding.UTF32;
                case Encoding.Unicode:
                    return System.Text.Encoding.Unicode;
                case Encoding.Default:
                    return System.Text.Encoding.Default;
                case Encoding.ISO28591:
                    // Code page 28591 is ISO-8859-1.
                    return System.Text.Encoding.GetEncoding(28591);
                default:
                    return System.Text.Encoding.ASCII;
            }
        }
	}
}
