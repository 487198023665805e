namespace Chipmunk.Plugins.USBUIRT
{
    /// <summary>
    /// Specifies the format that IR codes will be displayed as.
    /// </summary>
    public enum CodeFormat : int
    {
        /// <summary>
        /// The values are spaced apart rather than sequential.
        /// </summary>
        Uuirt = 0x00,
        Pronto = 0x10
    }

    /// <summary>
    /// Specifies the format that IR codes will be learned, if not default.
    /// </summary>
    public enum LearnCodeModifier : int
    {
        /// <summary>
        /// The modifier values are separate bits, so they may be combined, and None leaves the
        /// default learning format.
        /// </summary>
        None = 0x0000,
        /// <summary>
        /// Learn code as raw timings only.
        /// </summary>
        ForceRaw = 0x0100,
        /// <summary>
        /// Learn code as struct only.
        /// </summary>
        ForceStruct = 0x0200,
        /// <summary>
        /// Learn code using frequency learning.
        /// </summary>
        ForceFrequency = 0x0400,
        /// <summary>
        /// Return frequency if detected; raw timings else.
        /// </summary>
        FrequencyDetect = 0x0800
    }

    /// <summary>
    /// Carries learning progress to subscribers.
    /// </summary>
    internal delegate void LearningEventHandler(LearningEventArgs e);

    internal delegate void SetDialogResultHandler(System.Windows.Forms.DialogResult result);
}
