/*
 * Converts between hex strings, byte arrays, decimal strings and text for the TCP client. The
 * internal helpers parse and format bytes, and GetEncoding maps the plugin's Encoding enum to
 * framework encodings. The public methods, which Program imports into Lua, combine them: Decode
 * goes from hex to text, while ToHexString and ToDecimalString go from text to bytes to a
 * formatted string.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace Chipmunk.Plugins.TCPClient
{
    public static class Utility
    {
        internal static byte[] GetBytesFromHexString(string s)
        {
            // Collects non-overlapping pairs of hex digits anywhere in the input and ignores
            // everything else. So "41 42-43" gives 0x41, 0x42, 0x43, while "4 1" gives no bytes,
            // and a trailing odd digit is dropped.
            MatchCollection matches = new Regex("[A-Fa-f0-9]{2}").Matches(s);
            byte[] result = new byte[matches.Count];
            for (int i = 0; i < matches.Count; i++)
            {
                result[i] = byte.Parse(matches[i].Value, System.Globalization.NumberStyles.AllowHexSpecifier);
            }
            return result;
        }

        internal static string ConvertBytesToHexString(byte[] bytes, int startIndex, int length)
        {
            if (bytes.Length > 0)
            {
                // BitConverter writes uppercase pairs joined by dashes, e.g. "41-0A"; removing the
                // dashes gives "410A". Empty arrays return early with an empty string.
                return BitConverter.ToString(bytes, startIndex, length).Replace("-", "");
            }
            else
            {
                return String.Empty;
            }
        }

        internal static string ConvertBytesToHexString(byte[] bytes)
        {
            return ConvertBytesToHexString(bytes,0,bytes.Length);
        }

        internal static string ConvertBytesToDecimalString(byte[] bytes)
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < bytes.Length; i++)
            {
                if (i > 0)
                {
                    builder.Append("-");
                }
                // D2 pads each value to at least two digits without capping it, so {5, 65, 200}
                // becomes "05-65-200".
                builder.Append(bytes[i].ToString("D2"));
            }
            return builder.ToString();
        }

        internal static System.Text.Encoding GetEncoding(Encoding encoding)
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
                    return System.Text.Encoding.GetEncoding(28591);
                // Binary maps to the same code page as ISO28591; Data and Decode branch on Binary
                // before calling here, and any value outside the enum falls back to ASCII.
                case Encoding.Binary:
                    return System.Text.Encoding.GetEncoding(28591);
                default:
                    return System.Text.Encoding.ASCII;
            }
        }
        // Decodes the hex string given into text of the given encoding.
        // For binary encoding it returns a decimal string instead.
        public static string Decode(string hexString, Encoding encoding)
        {
            byte[] bytes = Utility.GetBytesFromHexString(hexString);
            if (encoding == Encoding.Binary)
            {
                // An empty or digit-free hex string yields an empty result on both branches.
                return Utility.ConvertBytesToDecimalString(bytes);
            }
            else
            {
                if (bytes.Length > 0)
                {
                    return Utility.GetEncoding(encoding).GetString(bytes);
                }
                else
                {
                    return String.Empty;
                }
            }
        }

        public static string ToHexString(string input)
        {
            if (input != null && input.Length > 0)
            {
                // Bytes come from System.Text.Encoding.Default rather than the Encoding enum, so
                // the result follows the platform default; "AB" gives "4142" under any
                // ASCII-compatible default.
                byte[] bytes = System.Text.Encoding.Default.GetBytes(input);
                return ConvertBytesToHexString(bytes);
            }
            else
            {
                return String.Empty;
            }
        }

        public static string ToDecimalString(string input)
        {
            if (input != null && input.Length > 0)
            {
                byte[] bytes = System.Text.Encoding.Default.GetBytes(input);
                return ConvertBytesToDecimalString(bytes);
            }
            else
            {
                return String.Empty;
            }
        }

    }
}
