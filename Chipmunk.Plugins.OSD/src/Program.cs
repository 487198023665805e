/*
 * Relays each command payload to a single on-screen display window and keeps the window's
 * appearance settings. The settings live in one static OSDSettings object that every plugin
 * instance shares. LoadSettings fills that object from the host's properties and, if a window
 * already exists, calls SetOSD on it. Transmit creates the window on its first call, through the
 * host's Invoke with CreateOSD, and then passes every payload to ShowOSD. SaveSettings writes the
 * same keys back; Font, OSDSize and Location are stored as converter text and the other settings
 * as plain values.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Chipmunk.Plugins;
using Chipmunk.Plugins.Interfaces;
using Chipmunk.Common;

namespace Chipmunk.Plugins.OSD
{
    /// <summary>
    /// Shows the text of each command sent to it in the on-screen display.
    /// </summary>
    [Serializable]
    public class Program : IChipmunkPlugin
    {
        /// <summary>
        /// Has the same signature as CreateOSD, so it can be handed to the host's Invoke; Invoke
        /// returns the new display as an object, which Transmit casts back.
        /// </summary>
        private delegate OnScreenDisplay CreateOSDInvoker();

        /// <summary>
        /// Static, so every instance reads and writes one settings object; it holds the field
        /// defaults until LoadSettings runs.
        /// </summary>
        internal static OSDSettings osdsettings = new OSDSettings();
        /// <summary>
        /// Shared by all instances; Transmit dereferences it on its first call, so it must be set
        /// before then.
        /// </summary>
        [NonSerialized]
        internal static IPluginHost pluginHost;
        /// <summary>
        /// Null until the first Transmit and not serialized, so a deserialized instance starts with
        /// no window and creates one on its next Transmit.
        /// </summary>
        [NonSerialized]
        private OnScreenDisplay osd;

        private readonly DateTime date = new DateTime(2007, 3, 15);
        private readonly Version version = new Version(2, 0, 0, 0);

        public IPluginHost PluginHost
        {
            get { return pluginHost; }
            set { pluginHost = value; }
        }

        public int DeviceID { get { return 4; } }
        public string Name { get { return "On Screen Display"; } }
        public string Section { get { return "Chipmunk Plugins"; } }
        public string Description { get { return "Shows the text of a command on the screen."; } }
        public string Author { get { return "Chipmunk"; } }
        public DateTime Date { get { return date; } }
        public Version Version { get { return version; } }
        /// <summary>
        /// None of the three dialogs is used, so the Launch methods below return null or do
        /// nothing.
        /// </summary>
        public bool UsesCommandDialog { get { return false; } }
        public LearnDialog UsesLearnDialog { get { return LearnDialog.NoGui; } }
        public bool UsesSettingsDialog { get { return false; } }

        public IPayload LaunchCommandDialog(IPayload payload) { return null; }
        public IPayload LaunchLearnDialog(IPayload payload) { return null; }
        public void LaunchSettingsDialog() { }

        public void LoadSettings(IProperties settings)
        {
            osdsettings.Load(settings);
            // Before the first Transmit there is no window, so only the stored settings change
            // here.
            if (osd != null)
            {
                osd.SetOSD();
            }
        }

        public void SaveSettings(IProperties settings)
        {
            osdsettings.Save(settings);
        }

        /// <summary>
        /// The window is made on the host's UI thread the first time, so it lives on its message loop.
        /// </summary>
        public void Transmit(IPayload payload)
        {
            // Only the first call creates the window; each later payload goes to that same window.
            if (osd == null)
            {
                osd = (OnScreenDisplay)pluginHost.Invoke(new CreateOSDInvoker(CreateOSD), null);
            }
            osd.ShowOSD(payload);
        }

        /// <summary>
        /// Called by the display once it has hidden itself; nothing more is to be done then.
        /// </summary>
        internal void OnTimeout()
        {
        }

        /// <summary>
        /// Passes this instance to the display's constructor.
        /// </summary>
        private OnScreenDisplay CreateOSD()
        {
            return new OnScreenDisplay(this);
        }
    }

    /// <summary>
    /// The display's settings, kept under their own names with these defaults.
    /// </summary>
    internal class OSDSettings
    {
        internal int DisplayDuration = 5;
        /// <summary>
        /// Colours are kept as ARGB integers, so Load and Save pass them as numbers with no
        /// converter.
        /// </summary>
        internal int ForegroundColor = Color.White.ToArgb();
        internal int BackgroundColor = Color.Black.ToArgb();
        internal Font Font = new Font(FontFamily.GenericSansSerif, 24F);
        internal ContentAlignment TextAlign = ContentAlignment.MiddleCenter;
        internal Size OSDSize = new Size(432, 341);
        internal Point Location = new Point(0, 0);
        internal bool ShowBorder = true;
        internal bool Centred = true;
        internal bool Transparent = false;
        internal bool Fade = false;

        /// <summary>
        /// Each lookup passes the field's current value as its fallback.
        /// </summary>
        internal void Load(IProperties settings)
        {
            DisplayDuration = settings.GetProperty("DisplayDuration", DisplayDuration);
            ForegroundColor = settings.GetProperty("ForegroundColor", ForegroundColor);
            BackgroundColor = settings.GetProperty("BackgroundColor", BackgroundColor);
            Font = (Font)Convert(settings, "Font", Font);
            // TextAlign is cast back from the returned value; Save writes it as the enum itself
            // rather than as converter text.
            TextAlign = (ContentAlignment)settings.GetProperty("TextAlign", TextAlign);
            OSDSize = (Size)Convert(settings, "OSDSize", OSDSize);
            Location = (Point)Convert(settings, "Location", Location);
            ShowBorder = settings.GetProperty("ShowBorder", ShowBorder);
            Centred = settings.GetProperty("Centred", Centred);
            Transparent = settings.GetProperty("Transparent", Transparent);
            Fade = settings.GetProperty("Fade", Fade);
        }

        internal void Save(IProperties settings)
        {
            settings.SetProperty("DisplayDuration", DisplayDuration);
            settings.SetProperty("ForegroundColor", ForegroundColor);
            settings.SetProperty("BackgroundColor", BackgroundColor);
            // ConvertToInvariantString gives text that does not depend on the current culture; for
            // example, the default OSDSize is written as "432, 341".
            settings.SetProperty("Font", TypeDescriptor.GetConverter(Font).ConvertToInvariantString(Font));
            settings.SetProperty("TextAlign", TextAlign);
            settings.SetProperty("OSDSize", TypeDescriptor.GetConverter(OSDSize).ConvertToInvariantString(OSDSize));
            settings.SetProperty("Location", TypeDescriptor.GetConverter(Location).ConvertToInvariantString(Location));
            settings.SetProperty("ShowBorder", ShowBorder);
            settings.SetProperty("Centred", Centred);
            settings.SetProperty("Transparent", Transparent);
            settings.SetProperty("Fade", Fade);
        }

        /// <summary>
        /// Font, size and location are kept as their converters' invariant text.
        /// </summary>
        private static object Convert(IProperties settings, string key, object defaultValue)
        {
            // The converter is picked from the default's runtime type, so the default must not be
            // null. The default is also turned into text, and a missing key then parses back to
            // the same value.
            TypeConverter converter = TypeDescriptor.GetConverter(defaultValue);
            string text = settings.GetProperty(key, converter.ConvertToInvariantString(defaultValue));
            return converter.ConvertFromInvariantString(text);
        }
    }
}
