namespace Chipmunk.Windows.Forms
{
    using System;
    using System.ComponentModel;
    using System.Globalization;

    /// <summary>
    /// The manner in which an LedLabel shows text: the text to draw and how often to redraw it.
    /// </summary>
    public abstract class LedDisplayMode
    {
        public abstract string ModeName { get; }

        /// <summary>Milliseconds between redraws; 0 redraws only when the text changes.</summary>
        public virtual int RefreshRate
        {
            get { return 0; }
        }

        public abstract string DisplayText(LedLabel label);
    }

    /// <summary>Shows the label's text.</summary>
    public class LedNormalMode : LedDisplayMode
    {
        public override string ModeName
        {
            get { return "Normal"; }
        }

        public override string DisplayText(LedLabel label)
        {
            return label._upperCaseText;
        }
    }

    /// <summary>Shows the time of day on a 12 hour clock.</summary>
    public class LedClockMode : LedDisplayMode
    {
        public override string ModeName
        {
            get { return "Clock"; }
        }

        public override int RefreshRate
        {
            get { return 1000; }
        }

        public override string DisplayText(LedLabel label)
        {
            return DateTime.Now.ToString("h:mm:ss tt", CultureInfo.InvariantCulture);
        }
    }

    /// <summary>Shows the time of day on a 24 hour clock.</summary>
    public class Led24HourClockMode : LedDisplayMode
    {
        public override string ModeName
        {
            get { return "24HourClock"; }
        }

        public override int RefreshRate
        {
            get { return 1000; }
        }

        public override string DisplayText(LedLabel label)
        {
            return DateTime.Now.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Offers the registered display mode names for LedLabel.DisplayMode.
    /// </summary>
    public class LedDisplayModeConverter : StringConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            string[] names = new string[LedLabel.DisplayModes.Count];
            LedLabel.DisplayModes.Keys.CopyTo(names, 0);
            return new StandardValuesCollection(names);
        }
    }
}
