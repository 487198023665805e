namespace Chipmunk.Windows.Forms
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;

    /// <summary>
    /// The segments of one LED character cell: their size and style, and the drawing of a
    /// character into a cell. Size 1 gives a 12 x 19 pixel cell.
    /// </summary>
    [TypeConverter(typeof(LedSegmentConverter))]
    public class LedSegment
    {
        private const int baseWidth = 12;
        private const int baseHeight = 19;
        private const string defaultStyleName = FourteenSegmentStyle.Name;

        private int _size = 1;
        private string _style = defaultStyleName;

        public event EventHandler SizeChanged;
        public event EventHandler StyleChanged;

        [Description("The size of the segments; 1 is the smallest.")]
        [DefaultValue(1)]
        public int Size
        {
            get
            {
                return _size;
            }
            set
            {
                int size = value < 1 ? 1 : value;
                if (_size != size)
                {
                    _size = size;
                    if (SizeChanged != null)
                    {
                        SizeChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        [Description("The name of a registered segment style.")]
        [DefaultValue(defaultStyleName)]
        public string Style
        {
            get
            {
                return _style;
            }
            set
            {
                if (_style != value)
                {
                    // throws for a name that has not been registered
                    LedLabel.FindSegmentStyle(value);
                    _style = value;
                    if (StyleChanged != null)
                    {
                        StyleChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        [Browsable(false)]
        public int CharacterWidth
        {
            get
            {
                return baseWidth * _size;
            }
        }

        [Browsable(false)]
        public int CharacterHeight
        {
            get
            {
                return baseHeight * _size;
            }
        }

        /// <summary>
        /// Draws a character with its following punctuation ('.' or ',' or none) at args.X, args.Y.
        /// Returns false, drawing nothing, for a character the style cannot show.
        /// </summary>
        public bool RenderChar(char character, char punctuation, LedRenderingArgs args)
        {
            return LedLabel.FindSegmentStyle(_style).Render(character, punctuation, args, _size);
        }

        public override string ToString()
        {
            return string.Format("{0}, size {1}", _style, _size);
        }
    }

    /// <summary>
    /// A segment style: the segments of a cell and the characters they can show. Segments are
    /// lines on a 12 x 19 grid scaled by the segment size; 14 is the decimal point, 15 the comma.
    /// </summary>
    public abstract class LedSegmentStyle
    {
        // a b c d e f g1 g2 h i j k l m as lines: x1, y1, x2, y2
        private static readonly float[][] lines = new float[][]
        {
            new float[] { 2.5f, 2f, 8.5f, 2f },     // a top
            new float[] { 8.5f, 2f, 8.5f, 9f },     // b upper right
            new float[] { 8.5f, 9f, 8.5f, 16f },    // c lower right
            new float[] { 2.5f, 16f, 8.5f, 16f },   // d bottom
            new float[] { 2.5f, 9f, 2.5f, 16f },    // e lower left
            new float[] { 2.5f, 2f, 2.5f, 9f },     // f upper left
            new float[] { 2.5f, 9f, 5.5f, 9f },     // g1 middle left
            new float[] { 5.5f, 9f, 8.5f, 9f },     // g2 middle right
            new float[] { 2.5f, 2f, 5.5f, 9f },     // h upper left diagonal
            new float[] { 5.5f, 2f, 5.5f, 9f },     // i upper centre
            new float[] { 8.5f, 2f, 5.5f, 9f },     // j upper right diagonal
            new float[] { 5.5f, 9f, 2.5f, 16f },    // k lower left diagonal
            new float[] { 5.5f, 9f, 5.5f, 16f },    // l lower centre
            new float[] { 5.5f, 9f, 8.5f, 16f }     // m lower right diagonal
        };

        private readonly Hashtable characters = new Hashtable();

        public abstract string StyleName { get; }

        /// <summary>The segment indexes (into the 14 lines) this style draws.</summary>
        protected abstract int[] Segments { get; }

        /// <summary>
        /// Adds characters; each entry is the character followed by its lit segment letters
        /// (a-f, g = g1, G = g2, h-m).
        /// </summary>
        protected void Define(params string[] entries)
        {
            foreach (string entry in entries)
            {
                int[] values = new int[16];
                for (int i = 1; i < entry.Length; i++)
                {
                    char s = entry[i];
                    values[s == 'G' ? 7 : (s == 'g' ? 6 : (s <= 'f' ? s - 'a' : s - 'h' + 8))] = 1;
                }
                characters[entry[0]] = new LedCharacterSegments(entry[0], values);
            }
        }

        internal bool Render(char character, char punctuation, LedRenderingArgs args, int size)
        {
            char ch = char.ToUpperInvariant(character);
            LedCharacterSegments segments = characters[ch] as LedCharacterSegments;
            bool colon = ch == ':';
            bool point = ch == '.' || ch == ',';
            if (segments == null && !colon && !point)
            {
                return false;
            }

            Graphics g = args.Graphics;
            SmoothingMode smoothing = g.SmoothingMode;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            float width = Math.Max(1.5f, 1.6f * size);
            using (Pen on = new Pen(args.OnColor, width))
            using (Pen off = new Pen(args.OffColor, width))
            {
                foreach (int i in Segments)
                {
                    bool lit = segments != null && segments[i];
                    float[] l = lines[i];
                    g.DrawLine(lit ? on : off, args.X + 1 + l[0] * size, args.Y + 1 + l[1] * size,
                        args.X + 1 + l[2] * size, args.Y + 1 + l[3] * size);
                }

                using (Brush onBrush = new SolidBrush(args.OnColor))
                using (Brush offBrush = new SolidBrush(args.OffColor))
                {
                    float dot = width + 0.5f;
                    bool dp = punctuation == '.' || punctuation == ',' || point;
                    g.FillEllipse(dp ? onBrush : offBrush, args.X + 1 + 10.2f * size - dot / 2, args.Y + 1 + 16f * size - dot / 2, dot, dot);
                    if (punctuation == ',' || ch == ',')
                    {
                        g.DrawLine(on, args.X + 1 + 10.2f * size, args.Y + 1 + 16f * size, args.X + 1 + 9.2f * size, args.Y + 1 + 18f * size);
                    }
                    if (colon)
                    {
                        g.FillEllipse(onBrush, args.X + 1 + 5.5f * size - dot / 2, args.Y + 1 + 5.5f * size - dot / 2, dot, dot);
                        g.FillEllipse(onBrush, args.X + 1 + 5.5f * size - dot / 2, args.Y + 1 + 12.5f * size - dot / 2, dot, dot);
                    }
                }
            }
            g.SmoothingMode = smoothing;
            return true;
        }
    }

    /// <summary>
    /// Seven segments: digits and an approximation of the letters.
    /// </summary>
    public class SevenSegmentStyle : LedSegmentStyle
    {
        public const string Name = "SevenSegment";

        public SevenSegmentStyle()
        {
            Define(" ", "0abcdef", "1bc", "2abdegG", "3abcdgG", "4bcfgG", "5acdfgG", "6acdefgG", "7abc",
                "8abcdefgG", "9abcdfgG", "AabcefgG", "BcdefgG", "Cadef", "DbcdegG", "EadefgG", "FaefgG",
                "Gacdef", "HbcefgG", "Ief", "Jbcde", "KbcefgG", "Ldef", "Mabcef", "NcegG", "OcdegG",
                "PabefgG", "QabcfgG", "Reg", "SacdfgG", "TdefgG", "Ubcdef", "Vcde", "Wbcdef", "XbcefgG",
                "YbcdfgG", "ZabdegG", "-gG", "_d", "=dgG", "'f", "\"bf", "[adef", "]abcd", "(adef", ")abcd");
        }

        public override string StyleName
        {
            get { return Name; }
        }

        protected override int[] Segments
        {
            get { return new int[] { 0, 1, 2, 3, 4, 5, 6, 7 }; }
        }
    }

    /// <summary>
    /// Fourteen segments: digits, letters and common signs.
    /// </summary>
    public class FourteenSegmentStyle : LedSegmentStyle
    {
        public const string Name = "FourteenSegment";

        public FourteenSegmentStyle()
        {
            Define(" ", "0abcdefjk", "1bcj", "2abdegG", "3abcdG", "4bcfgG", "5acdfgG", "6acdefgG", "7abc",
                "8abcdefgG", "9abcdfgG", "AabcefgG", "BabcdGil", "Cadef", "Dabcdil", "Eadefg", "Faefg",
                "GacdefG", "HbcefgG", "Iadil", "Jbcde", "Kefgjm", "Ldef", "Mbcefhj", "Nbcefhm", "Oabcdef",
                "PabefgG", "Qabcdefm", "RabefgGm", "SacdfgG", "Tail", "Ubcdef", "Vefjk", "Wbcefkm",
                "Xhjkm", "Yhjl", "Zadjk", "-gG", "+gGil", "/jk", "\\hm", "*gGhijklm", "_d", "=dgG",
                "'i", "\"fi", "(jm", ")hk", "<jm", ">hk", "[adef", "]abcd", "$acdfgGil", "%cfgGjk",
                "?abGl", "!bc", "@abdefGi", "#bcdgGil", "&adeghjm");
        }

        public override string StyleName
        {
            get { return Name; }
        }

        protected override int[] Segments
        {
            get { return new int[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13 }; }
        }
    }

    /// <summary>
    /// Shows a LedSegment as an expandable property.
    /// </summary>
    public class LedSegmentConverter : ExpandableObjectConverter
    {
    }
}
