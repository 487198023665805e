/*
 * Holds the three colors an LED label is painted with, plus a theme type, builds preset palettes
 * from that type and copies the colors onto a LedLabel. Each color is exposed twice: as a Color
 * property for code, and as a public int property that packs the color into its ARGB integer. The
 * int properties serve XML serialization, which is why the Color properties carry XmlIgnore.
 */
using System;
using System.Drawing;
using System.Xml.Serialization;

using Chipmunk.Common;
using Chipmunk.Windows.Forms;

namespace Chipmunk
{
    /// <summary>
    /// Defines LEDTheme objects.
    /// </summary>
    [Serializable]
    public class LEDTheme
    {
        /// <summary>
        /// A parameterless constructor lets XmlSerializer create instances; it starts from the
        /// Yellow preset before the stored properties are applied.
        /// </summary>
        public LEDTheme() : this(LEDThemeType.Yellow)
        {
        }

        public LEDTheme(Color background, Color darkSegment, Color foreground, LEDThemeType themeType)
        {
            this.background = background;
            this.darkSegment = darkSegment;
            this.foreground = foreground;
            this.themeType = themeType;
        }

        /// <summary>
        /// Field initializers run before this body, so a type with no case here keeps the
        /// initializers' colors while themeType still holds the given value.
        /// </summary>
        public LEDTheme(LEDThemeType themeType)
        {
            this.themeType = themeType;

            switch (themeType)
            {
                case LEDThemeType.Red:
                    background = Color.Black;
                    darkSegment = Color.FromArgb(85, 20, 0);
                    foreground = Color.Red;
                    break;

                case LEDThemeType.Blue:
                    background = Color.Black;
                    darkSegment = Color.Navy;
                    foreground = Color.PaleTurquoise;
                    break;

                case LEDThemeType.Green:
                    background = Color.Black;
                    darkSegment = Color.FromArgb(9, 62, 2);
                    foreground = Color.GreenYellow;
                    break;

                case LEDThemeType.Yellow:
                    background = Color.Black;
                    darkSegment = Color.FromArgb(57, 57, 4);
                    foreground = Color.Gold;
                    break;

                case LEDThemeType.Magenta:
                    background = Color.Black;
                    darkSegment = Color.FromArgb(83, 0, 83);
                    foreground = Color.FromArgb(255, 102, 255);
                    break;

                default:
                    return;
            }
        }

        [XmlIgnore]
        internal Color Background
        {
            get { return background; }
            set { background = value; }
        }

        public int BackgroundRGB
        {
            get { return background.ToArgb(); }
            // Color.FromArgb(int) restores the alpha, red, green and blue that ToArgb packed; for
            // example, opaque red is stored as -65536.
            set { background = Color.FromArgb(value); }
        }

        [XmlIgnore]
        internal Color DarkSegment
        {
            get { return darkSegment; }
            set { darkSegment = value; }
        }

        public int DarkSegmentRGB
        {
            get { return darkSegment.ToArgb(); }
            set { darkSegment = Color.FromArgb(value); }
        }

        [XmlIgnore]
        internal Color Foreground
        {
            get { return foreground; }
            set { foreground = value; }
        }

        public int ForegroundRGB
        {
            get { return foreground.ToArgb(); }
            set { foreground = Color.FromArgb(value); }
        }

        public LEDThemeType LEDThemeType
        {
            get { return themeType; }
            set { themeType = value; }
        }
        
        public void SetLEDLabel( LedLabel label)
        {
            label.BackColor = background;
            label.DarkSegmentColor = darkSegment;
            label.ForeColor = foreground;
        }

        /// <summary>
        /// Color is a struct, so the new theme's colors are independent copies of this one's.
        /// </summary>
        public LEDTheme Clone()
        {
            LEDTheme theme = new LEDTheme( background, darkSegment, foreground, themeType );
            return theme;
        }

        /// <summary>
        /// These initializers only matter where a constructor leaves a field unset.
        /// </summary>
        private Color background = Color.Black;
        private Color darkSegment = Color.Navy;
        private Color foreground = Color.PaleTurquoise;
        private LEDThemeType themeType= LEDThemeType.Blue;
    }
}
