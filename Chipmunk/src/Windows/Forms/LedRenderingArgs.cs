/*
 * Carries what a segment needs in order to draw one character. The colours and segment size are
 * fixed at construction, while Graphics and X/Y change. LedLabel keeps one instance, sets Graphics
 * on each paint and X/Y before each character, and builds a new instance when colours or segment
 * size change, because those three have no setters.
 */
namespace Chipmunk.Windows.Forms
{
    using System.Drawing;

    /// <summary>
    /// Represents the state an LED segment needs to repaint itself.
    /// </summary>
    public class LedRenderingArgs
    {
        /// <summary>
        /// Set by LedLabel at the start of each paint; outside that paint it refers to a Graphics
        /// that is no longer valid.
        /// </summary>
        private Graphics _graphics;
        private Color _onColor;
        private Color _offColor;
        /// <summary>
        /// Holds the LedSegment.Size value read when the instance was built; it is not updated
        /// later.
        /// </summary>
        private int _segmentSize;
        /// <summary>
        /// X and Y are the pixel offset of the current cell's top-left corner inside the control,
        /// for example column 3 times the character width.
        /// </summary>
        private int _x;
        private int _y;

        public LedRenderingArgs(Color onColor, Color offColor, int segmentSize)
        {
            _onColor = onColor;
            _offColor = offColor;
            _segmentSize = segmentSize;
        }

        public Graphics Graphics
        {
            get
            {
                return _graphics;
            }
            set
            {
                _graphics = value;
            }
        }

        public Color OnColor
        {
            get
            {
                return _onColor;
            }
        }

        public Color OffColor
        {
            get
            {
                return _offColor;
            }
        }

        public int SegmentSize
        {
            get
            {
                return _segmentSize;
            }
        }

        public int X
        {
            get
            {
                return _x;
            }
            set
            {
                _x = value;
            }
        }

        public int Y
        {
            get
            {
                return _y;
            }
            set
            {
                _y = value;
            }
        }
    }
}
