using System;

namespace Chipmunk.Remote.Universal {
    /// <summary>
    /// The remote's settings, kept in settings.config by the framework's Settings helper (XmlSerializer).
    /// </summary>
    public class UserSettings {
        public bool FirstUse = true;
        public string InitialDirectory = string.Empty;
        public string FilePath = string.Empty;
        public int ClientPort = 5999;
        public int ServerPort = 5998;
    }
}
