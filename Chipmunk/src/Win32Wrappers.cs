using System.Runtime.InteropServices;

namespace Chipmunk
{
    /// <summary>
    /// Represents the SunThreshold, used by the <see cref="Chipmunk.SunCalculator"/>.
    /// </summary>
    public enum SunThreshold
    {
        /// <summary>
        /// Sunrise or sunset is considered to have occured when the top edge of the sun disk is on the horizon. This allows for atmospheric diffraction.
        /// </summary>
        Official,
        /// <summary>
        /// Dawn or dusk is considered to have occured at the moment the sun is geometrically 6 degrees below the horizon.
        /// </summary>
        Civil,
        /// <summary>
        /// Dawn or dusk is considered to have occured at the moment the sun is geometrically 12 degrees below the horizon.
        /// </summary>
        Nautical,
        /// <summary>
        /// Dawn or dusk is considered to have occured at the moment the sun is geometrically 18 degrees below the horizon.
        /// </summary>
        Astronomical
    }

    /// <summary>
    /// Sequential layout with Pack = 1 keeps these fields in declared order with no padding, 8
    /// bytes for LUID.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct LUID
    {
        public int LowPart;
        public int HighPart;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct LUID_AND_ATTRIBUTES
    {
        public LUID pLuid;
        public int Attributes;
    }

    /// <summary>
    /// Only one LUID_AND_ATTRIBUTES is held inline (4 + 12 = 16 bytes), so PrivilegeCount cannot
    /// describe more than one entry.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct TOKEN_PRIVILEGES
    {
        public int PrivilegeCount;
        public LUID_AND_ATTRIBUTES Privileges;
    }
}
