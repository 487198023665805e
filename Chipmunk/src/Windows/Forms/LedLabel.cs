/*
 * A Windows Forms control that draws its text as a grid of LED-style characters, Rows by Columns
 * cells. Each cell is drawn through LedSegment.RenderChar. Display modes and segment styles live
 * in static, name-keyed registries that are filled in the static constructor. Size and grid are
 * kept in step in both directions: CalcSize sets the control's pixel size from rows, columns and
 * the segment's character size. A user resize instead recomputes either the segment size or the
 * rows and columns, depending on ResizeMode. A single LedRenderingArgs is cached across paints and
 * set to null whenever colours or segment size change, so the next paint rebuilds it. A timer
 * repaints at the current mode's RefreshRate.
 */
namespace Chipmunk.Windows.Forms
{
    using System;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Globalization;
    using System.Windows.Forms;

    [ToolboxItem(true)]
    public class LedLabel : Control
    {
        /// <summary>
        /// Both registries are static, so every LedLabel in the process shares the same registered
        /// modes and styles.
        /// </summary>
        private static HybridDictionary _modes;
        private static HybridDictionary _styles;

        /// <summary>
        /// Set just before CalcSize runs after a segment size change. The Resize event that the
        /// resulting SetBounds raises is then not handled as a user resize, and ResizeHandler
        /// clears the flag.
        /// </summary>
        internal bool _changingSegmentSize;
        /// <summary>
        /// Pixel height of one character cell, taken from the segment in CalcSize or derived from
        /// the control height in RecalculateSegmentSize.
        /// </summary>
        private int _charHt;
        private int _charWt;
        private int _columns;
        private BorderStyle _borderStyle = defaultBorderStyle;
        private Color _darkColor;
        /// <summary>
        /// Null means stale: PaintHandler builds a new one from ForeColor, the dark colour and
        /// Segment.Size.
        /// </summary>
        private LedRenderingArgs _ledRenderingArgs;
        private LedDisplayMode _mode;
        /// <summary>
        /// Used as the no-punctuation value when blank cells are drawn past the end of the text.
        /// </summary>
        private char _nullChar;
        private LedResizeMode _resizeMode;
        private int _rows;
        private LedSegment _segment;
        private bool _segmentEventHandlersSet;
        private Timer _timer;
        /// <summary>
        /// Kept equal to Text in invariant upper case, updated on every TextChanged.
        /// </summary>
        internal string _upperCaseText;

        private const BorderStyle defaultBorderStyle = BorderStyle.Flat;
        private const int defaultColumns = 10;
        private const string defaultModeName = "Normal";
        private const int defaultRows = 1;
        private const int nullCharAsInt = 0;
        /// <summary>
        /// An instance field rather than a const, because Color values cannot be compile-time
        /// constants.
        /// </summary>
        private Color _defaultDarkColor = Color.FromArgb(9, 62, 2);

        /// <summary>
        /// Registers three display modes and two segment styles once per process; registering a
        /// name that already exists would throw.
        /// </summary>
        static LedLabel()
        {
            // HybridDictionary(true) compares keys case-insensitively, so "normal" finds the mode
            // registered as "Normal".
            _modes = new HybridDictionary(true);
            RegisterDisplayMode(new LedNormalMode());
            RegisterDisplayMode(new LedClockMode());
            RegisterDisplayMode(new Led24HourClockMode());

            _styles = new HybridDictionary(true);
            RegisterSegmentStyle(new FourteenSegmentStyle());
            RegisterSegmentStyle(new SevenSegmentStyle());
        }

        public LedLabel()
        {
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            _changingSegmentSize = false;
            _columns = defaultColumns;
            _darkColor = _defaultDarkColor;
            // Relies on the static constructor having registered a mode named "Normal"; otherwise
            // FindDisplayMode throws ArgumentException here.
            _mode = LedLabel.FindDisplayMode(defaultModeName);
            _nullChar = '\0';
            _rows = defaultRows;
            _resizeMode = LedResizeMode.RetainSegmentSize;
            // A new Windows Forms Timer starts disabled; only the DisplayMode setter turns it on.
            _timer = new Timer();
            _timer.Tick += new EventHandler(TimerTick);
            this.BackColor = Color.Black;
            this.ForeColor = Color.GreenYellow;
            // CalcSize runs before the event handlers below are attached. It reads Segment, which
            // creates the default segment and hooks its events.
            CalcSize();
            this.DockChanged += new EventHandler(DockChangeHandler);
            this.ForeColorChanged += new EventHandler(ForeColorChangeHandler);
            this.Paint += new PaintEventHandler(PaintHandler);
            this.Resize += new EventHandler(ResizeHandler);
            this.TextChanged += new EventHandler(TextChangeHandler);
        }

        /// <summary>
        /// Throws ArgumentException instead of returning null when the name is unknown.
        /// </summary>
        public static LedDisplayMode FindDisplayMode(string modeName)
        {
            if (_modes.Contains(modeName))
            {
                return (LedDisplayMode)_modes[modeName];
            }
            throw new ArgumentException(string.Format("LedDisplayMode '{0}' has not been registered.", modeName));
        }

        public static LedSegmentStyle FindSegmentStyle(string styleName)
        {
            if (_styles.Contains(styleName))
            {
                return (LedSegmentStyle)_styles[styleName];
            }
            throw new ArgumentException(string.Format("LedSegmentStyle '{0}' has not been registered.", styleName));
        }

        /// <summary>
        /// The key is the mode's own ModeName; a second mode with the same name, ignoring case,
        /// throws.
        /// </summary>
        public static void RegisterDisplayMode(LedDisplayMode mode)
        {
            if (_modes.Contains(mode.ModeName))
            {
                throw new ArgumentException(string.Format("LedDisplayMode '{0}' has already been registered.", mode.ModeName));
            }
            _modes.Add(mode.ModeName, mode);
        }

        public static void RegisterSegmentStyle(LedSegmentStyle style)
        {
            if (_styles.Contains(style.StyleName))
            {
                throw new ArgumentException(string.Format("LedSegmentStyle '{0}' has already been registered.", style.StyleName));
            }
            _styles.Add(style.StyleName, style);
        }

        /// <summary>
        /// Returns the live shared dictionary, so anything added through it is visible to every
        /// LedLabel.
        /// </summary>
        public static HybridDictionary DisplayModes
        {
            get
            {
                return _modes;
            }
        }

        public static HybridDictionary SegmentStyles
        {
            get
            {
                return _styles;
            }
        }

        /// <summary>
        /// Hidden from the property grid, because PaintHandler fills the whole client area with
        /// BackColor.
        /// </summary>
        [Browsable(false)]
        public override Image BackgroundImage
        {
            get
            {
                return base.BackgroundImage;
            }
            set
            {
                base.BackgroundImage = value;
            }
        }

        [Description("Determines the style of the border surrounding the LedLabel.")]
        [Category("Appearance")]
        [DefaultValue(defaultBorderStyle)]
        public BorderStyle BorderStyle
        {
            get
            {
                return _borderStyle;
            }
            set
            {
                if (_borderStyle != value)
                {
                    _borderStyle = value;
                    Invalidate();
                }
            }
        }

        [Category("Appearance")]
        [Description("The number of character columns in the LedLabel.")]
        [DefaultValue(defaultColumns)]
        public int Columns
        {
            get
            {
                return _columns;
            }
            set
            {
                // The equality test runs before clamping, and values below 1 are stored as 1. For
                // example, setting 0 or -5 gives one column.
                if (_columns != value)
                {
                    if (value < 1)
                    {
                        _columns = 1;
                    }
                    else
                    {
                        _columns = value;
                    }
                    // CalcSize resizes the control to fit the new grid before the repaint is
                    // requested.
                    CalcSize();
                    Invalidate();
                }
            }
        }

        [Description("Background color of unused (darkened) LED segments.")]
        [Category("Appearance")]
        public Color DarkSegmentColor
        {
            get
            {
                return _darkColor;
            }
            set
            {
                if (_darkColor != value)
                {
                    _darkColor = value;
                    // The cached rendering args hold the old off colour, so they are dropped and
                    // rebuilt on the next paint.
                    _ledRenderingArgs = null;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// ResetX and ShouldSerializeX follow the Windows Forms designer convention for
        /// DarkSegmentColor, which has no DefaultValue attribute because Color cannot be a
        /// constant.
        /// </summary>
        protected void ResetDarkSegmentColor()
        {
            DarkSegmentColor = _defaultDarkColor;
        }

        protected bool ShouldSerializeDarkSegmentColor()
        {
            return DarkSegmentColor != _defaultDarkColor;
        }

        [Category("Appearance")]
        [Description("The manner in which the LedLabel's Text property is displayed.")]
        [TypeConverter(typeof(LedDisplayModeConverter))]
        public string DisplayMode
        {
            get
            {
                return _mode.ModeName;
            }
            set
            {
                // The comparison is case-sensitive while the lookup is not, so setting "normal"
                // while in "Normal" looks up the same mode again and restarts the timer.
                if (_mode.ModeName != value)
                {
                    _mode = FindDisplayMode(value);
                    Invalidate();
                    // The timer is stopped first and restarted only for modes with a positive
                    // RefreshRate, used as the interval in milliseconds. Switching to a mode with
                    // a rate of 0 leaves it stopped.
                    _timer.Enabled = false;
                    if (_mode.RefreshRate > 0)
                    {
                        _timer.Interval = _mode.RefreshRate;
                        _timer.Enabled = true;
                    }
                }
            }
        }

        protected void ResetDisplayMode()
        {
            DisplayMode = defaultModeName;
        }

        protected bool ShouldSerializeDisplayMode()
        {
            return !this.DisplayMode.Equals(defaultModeName);
        }

        /// <summary>
        /// Hidden from the property grid, since characters are drawn from segments and not with a
        /// font.
        /// </summary>
        [Browsable(false)]
        public override Font Font
        {
            get
            {
                return base.Font;
            }
            set
            {
                base.Font = value;
            }
        }

        [Description("The resizing behavior of the LedLabel.")]
        [Category("Behavior")]
        [DefaultValue(LedResizeMode.RetainSegmentSize)]
        public LedResizeMode ResizeMode
        {
            get
            {
                return _resizeMode;
            }
            set
            {
                if (_resizeMode != value)
                {
                    // Only stored; it takes effect at the next resize or paint, and nothing is
                    // recalculated here.
                    _resizeMode = value;
                }
            }
        }

        [Category("Appearance")]
        [Description("The number of rows in the LedLabel.")]
        [DefaultValue(defaultRows)]
        public int Rows
        {
            get
            {
                return _rows;
            }
            set
            {
                if (_rows != value)
                {
                    if (value < 1)
                    {
                        _rows = 1;
                    }
                    else
                    {
                        _rows = value;
                    }
                    CalcSize();
                    Invalidate();
                }
            }
        }

        [Description("Properties governing display of the LedLabel's segments.")]
        [Category("Appearance")]
        [DefaultValue(null)]
        [TypeConverter(typeof(LedSegmentConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public LedSegment Segment
        {
            get
            {
                // Created on first access, so Segment is never null when read, even after null was
                // assigned.
                if (_segment == null)
                {
                    _segment = new LedSegment();
                }
                // The flag keeps the handlers from being attached again on every read of the
                // getter.
                if (!_segmentEventHandlersSet)
                {
                    _segment.StyleChanged += new EventHandler(SegmentStyleChangeHandler);
                    _segment.SizeChanged += new EventHandler(SegmentSizeChangeHandler);
                    _segmentEventHandlersSet = true;
                }
                return _segment;
            }
            set
            {
                if (_segment != value)
                {
                    if (_segment != null)
                    {
                        // Removing with a new delegate works because delegates compare equal when
                        // their target and method match.
                        _segment.StyleChanged -= new EventHandler(SegmentStyleChangeHandler);
                        _segment.SizeChanged -= new EventHandler(SegmentSizeChangeHandler);
                        _segmentEventHandlersSet = false;
                    }
                    _segment = value;
                    if (_segment != null)
                    {
                        _segment.StyleChanged += new EventHandler(SegmentStyleChangeHandler);
                        _segment.SizeChanged += new EventHandler(SegmentSizeChangeHandler);
                        _segmentEventHandlersSet = true;
                    }
                    // If null was assigned, CalcSize reads the getter, which then creates and
                    // hooks a new default segment.
                    CalcSize();
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Maps the linear cell index pos to a row and column and then draws there. With 10
        /// columns, pos 23 gives row 2 and column 3, so x = 3 * _charWt and y = 2 * _charHt.
        /// Returns what RenderChar returns, which PaintHandler treats as whether the character took
        /// the cell.
        /// </summary>
        protected bool RenderCharacter(char character, char punctuation, int pos)
        {
            int num;
            if (_rows == 1)
            {
                num = 0;
            }
            else
            {
                // pos / _columns is already integer division, so Math.Ceiling leaves the row index
                // unchanged: pos 9 with 10 columns gives row 0.
                num = (int)Math.Ceiling((double)(pos / _columns));
            }
            int num2;

            if (_rows == 1 || num == 0)
            {
                num2 = pos;
            }
            else
            {
                num2 = pos - (num * _columns);
            }
            int x = num2 * _charWt;
            int num4 = num * _charHt;
            // The shared args are changed in place before every character, so RenderChar always
            // sees the position of the current cell.
            _ledRenderingArgs.X = x;
            _ledRenderingArgs.Y = num4;

            return Segment.RenderChar(character, punctuation, _ledRenderingArgs);
        }

        /// <summary>
        /// Sets the control size from the grid. Segment size 1 adds 3 pixels of width and 2 of
        /// height; larger sizes add 4 to each. For example, 10 columns with a character width of 12
        /// at size 1 gives a width of 123.
        /// </summary>
        protected internal void CalcSize()
        {
            LedSegment segment = this.Segment;
            _charHt = segment.CharacterHeight;
            _charWt = segment.CharacterWidth;
            if (segment.Size == 1)
            {
                this.Width = (_columns * _charWt) + 3;
                this.Height = (_rows * _charHt) + 2;
            }
            else
            {
                this.Width = (_columns * _charWt) + 4;
                this.Height = (_rows * _charHt) + 4;
            }
            // SetBounds raises Resize when the size actually changes, which leads into
            // ResizeHandler.
            SetBounds(this.Left, this.Top, this.Width, this.Height);
        }

        /// <summary>
        /// The inverse of CalcSize for RetainRowsAndColumns: it finds a segment size that fills the
        /// control. Each dimension gives a candidate, width at one step per 17 pixels of cell width
        /// (0x11 is 17) and height at one step per 30 pixels. For example, width 204 with 4 columns
        /// gives a cell width of 50 and a candidate of 50 / 17 + 1 = 3.
        /// </summary>
        protected void RecalculateSegmentSize()
        {
            int segmentSize = 1;
            int num3 = 1;
            _charWt = (this.Width - 4) / _columns;
            if (_charWt >= 17)
            {
                segmentSize = (_charWt / 0x11) + 1;
            }
            _charHt = (this.Height - 4) / _rows;
            if (_charHt >= 30)
            {
                num3 = (_charHt / 30) + 1;
            }
            LedSegment segment = this.Segment;
            // If both candidates differ from the current size, the larger wins. If only one
            // differs, that one is applied even when it is the smaller; if neither differs, the
            // size stays as it is.
            if ((segmentSize != segment.Size) && (num3 != segment.Size))
            {
                segment.Size = Math.Max(segmentSize, num3);
            }
            else if (segmentSize != segment.Size)
            {
                this.Segment.Size = segmentSize;
            }
            else if (num3 != segment.Size)
            {
                segment.Size = num3;
            }
            // The cached args carry the segment size, so they are dropped even when the size did
            // not change.
            _ledRenderingArgs = null;
        }

        /// <summary>
        /// Used for RetainSegmentSize: it keeps the segment's character size and fits as many whole
        /// cells as the control holds. For example, width 100 at size 1 with a character width of
        /// 12 gives (100 - 3) / 12 = 8 columns.
        /// </summary>
        protected void RecalculateRowsAndColumns()
        {
            LedSegment segment = this.Segment;
            _charHt = segment.CharacterHeight;
            _charWt = segment.CharacterWidth;
            if (segment.Size == 1)
            {
                _columns = (this.Width - 3) / _charWt;
                _rows = (this.Height - 2) / _charHt;
            }
            else
            {
                _columns = (this.Width - 4) / _charWt;
                _rows = (this.Height - 4) / _charHt;
            }
            // Clamped so that a control smaller than one cell still shows a 1 by 1 grid and never
            // divides by zero columns.
            if (_columns < 1)
            {
                _columns = 1;
            }
            if (_rows < 1)
            {
                _rows = 1;
            }
        }

        private void DockChangeHandler(object sender, EventArgs e)
        {
            // Any docked state forces RetainSegmentSize, because the container sets the size;
            // PaintHandler applies the same rule again.
            if (this.Dock != DockStyle.None)
            {
                this.ResizeMode = LedResizeMode.RetainSegmentSize;
            }
        }

        private void ForeColorChangeHandler(object sender, EventArgs e)
        {
            // The cached args hold the old on colour, so they are rebuilt at the next paint.
            _ledRenderingArgs = null;
        }

        private void PaintHandler(object sender, PaintEventArgs e)
        {
            // In the undocked RetainSegmentSize case, every paint snaps the control back to the
            // size implied by the grid and the segment.
            if (this.Dock == DockStyle.None && _resizeMode == LedResizeMode.RetainSegmentSize)
            {
                CalcSize();
            }
            if (this.Dock != DockStyle.None)
            {
                this.ResizeMode = LedResizeMode.RetainSegmentSize;
            }
            if (_ledRenderingArgs == null)
            {
                _ledRenderingArgs = new LedRenderingArgs(ForeColor, _darkColor, Segment.Size);
            }
            // The Graphics is valid only for this paint, so it is assigned on every call,
            // including when the cached args are reused.
            _ledRenderingArgs.Graphics = e.Graphics;

            // Passed by ref, so whatever DrawBorder leaves in the rectangle is the area filled
            // with BackColor.
            Rectangle rect = new Rectangle(0, 0, this.Width - 1, this.Height - 1);

            if (_borderStyle != BorderStyle.None)
            {
                if (_borderStyle == BorderStyle.Ridge || _borderStyle == BorderStyle.Groove)
                {
                    rect.Width -= 1;
                    rect.Height -= 1;
                }
                CanvasUtilities.DrawBorder(e.Graphics, ref rect, _borderStyle);
            }
            e.Graphics.FillRectangle(new SolidBrush(this.BackColor), rect);
            // The display mode decides what text is shown, for example a clock string instead of
            // Text. A null result is treated as empty.
            string input = _mode.DisplayText(this);
            if (input == null)
            {
                input = string.Empty;
            }

            // expands punctuation into punctuation + space when the punctuation does not immediately follow standard characters
            if (input.Length > 0)
            {
                // A leading '.' or ',' has no character before it to attach to, so a space is put
                // in front and the mark shares a blank cell.
                if (input[0] == ',' || input[0] == '.')
                {
                    input = ' ' + input;
                }
                // Scanning starts at 2 because the index-0 case was handled above. Whenever a mark
                // follows another mark, a space is inserted before it so each mark gets its own
                // cell: "A.." becomes "A. ." and i skips past the inserted pair.
                int i = 2;
                while (i < input.Length)
                {
                    if (input[i] == '.' || input[i] == ',')
                    {
                        if (input[i - 1] == '.' || input[i - 1] == ',')
                        {
                            input = input.Insert(i, " ");
                            i += 2;
                            continue;
                        }
                    }
                    i++;
                }
            }

            int index = 0;
            // Every one of Rows * Columns cells is filled. Past the end of the text, cells receive
            // spaces, so old content is overwritten.
            for (int i = 0; i < (_columns * _rows); i++)
            {
                bool flag = false;
                char p = '\0';
                // The same cell keeps taking the next character until RenderCharacter returns
                // true. A character it rejects is skipped without using up a cell.
                while (!flag)
                {
                    p = '\0';
                    // The lookahead is bounded so input[index + 1] stays in range; a '.' or ','
                    // that follows the character is drawn in the same cell.
                    if (index < (input.Length - 1))
                    {
                        if (input[index + 1] == '.' || input[index + 1] == ',')
                        {
                            p = input[index + 1];
                        }
                    }
                    if (index >= input.Length)
                    {
                        flag = RenderCharacter(' ', _nullChar, i);
                    }
                    else
                    {
                        flag = RenderCharacter(input[index], p, i);
                    }
                    // When a mark was merged in, index moves past both characters. For "12.5", the
                    // cells get '1', then '2' with '.', then '5'.
                    if (p > '\0')
                    {
                        index += 2;
                    }
                    else
                    {
                        index++;
                    }
                }
            }
        }

        private void ResizeHandler(object sender, EventArgs e)
        {
            // A Resize caused by a segment size change is ignored once and the flag is cleared;
            // any other resize recalculates according to ResizeMode.
            if (!_changingSegmentSize)
            {
                if (_resizeMode == LedResizeMode.RetainRowsAndColumns)
                {
                    RecalculateSegmentSize();
                }
                else
                {
                    RecalculateRowsAndColumns();
                }
                Invalidate();
            }
            else
            {
                _changingSegmentSize = false;
            }
        }

        private void SegmentSizeChangeHandler(object sender, EventArgs e)
        {
            _ledRenderingArgs = null;
            // The flag is raised before CalcSize, whose SetBounds call can raise the Resize event
            // that ResizeHandler must skip.
            _changingSegmentSize = true;
            CalcSize();
            Invalidate();
        }

        private void SegmentStyleChangeHandler(object sender, EventArgs e)
        {
            // A style change needs only a repaint, because neither the size nor the cached args
            // depend on it here.
            Invalidate();
        }

        private void TextChangeHandler(object sender, EventArgs e)
        {
            // The invariant culture gives the same upper case on every machine: "i" becomes "I"
            // even under Turkish culture settings.
            _upperCaseText = this.Text.ToUpper(CultureInfo.InvariantCulture);
            Invalidate();
        }

        private void TimerTick(object sender, EventArgs e)
        {
            // The timer runs only when the mode has a positive RefreshRate, so time-based modes
            // are redrawn without any change to Text.
            Invalidate();
        }
    }
}
