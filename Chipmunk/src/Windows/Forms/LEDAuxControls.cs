using System.Windows.Forms;

namespace Chipmunk.Windows.Forms
{
    /// <summary>
    /// Represents the border styles available for the Chipmunk Windows Forms LED.
    /// </summary>
    public enum BorderStyle
    {
        /// <summary>
        /// No border.
        /// </summary>
        None = 1,
        /// <summary>
        /// Border raised.
        /// </summary>
        Raised = 2,
        /// <summary>
        /// Border sunken.
        /// </summary>
        Sunken = 3,
        /// <summary>
        /// Border ridge.
        /// </summary>
        Ridge = 4,
        /// <summary>
        /// Border groove.
        /// </summary>
        Groove = 5,
        /// <summary>
        /// Border flat.
        /// </summary>
        Flat = 6
    }

    /// <summary>
    /// RetainRowsAndColumns is 0, so it is the value of an unset field.
    /// </summary>
    public enum LedResizeMode
    {
        RetainRowsAndColumns,
        RetainSegmentSize
    }
}
