namespace Chipmunk.Common
{
	/// <summary>
	/// The kind of a log entry. The first five values index the Logging Manager's images.
	/// </summary>
	public enum LogEntryType
	{
		Warning = 0,
		Exclamation = Warning,
		Information = 1,
		Informational = Information,
		Trace = Information,
		Success = 2,
		SendSuccess = Success,
		Error = 3,
		ErrorMessage = Error,
		BugError = Error,
		Critical = 4,
		Fatal = Critical,
		Event = 5
	}

	/// <summary>
	/// Which learn dialog a plugin offers for a command tree event.
	/// </summary>
	public enum LearnDialog
	{
		Default,
		NoType,
		NoGui,
		Yes,
		EVENT,
		LearnButton,
		MiniDialog,
		Advanced,
		NorsaVio
	}

	/// <summary>
	/// The state of Chipmunk and of a command tree event; each value is its own bit.
	/// </summary>
	[System.Flags]
	public enum Status
	{
		Any = 0,
		Initializing = 1,
		LoadingData = 2,
		DataFileError = 4,
		PluginLoading = 8,
		Activated = 16,
		Idle = 32,
		Active = 64,
		AntiRepeat = 128,
		OkToReset = 256,
		Error = 512,
		Disabled = 1024
	}
}
