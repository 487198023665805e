namespace Chipmunk.Plugins.USBUIRT
{
	using System;

	/// <summary>
	/// Contains event data for the progress of an IR Learn
	/// </summary>
	public class LearningEventArgs : System.EventArgs
	{
		private int _progress;
		private int _signalQuality;
		private int _carrierFrequency;
		private object _userState;

		internal LearningEventArgs(int progress, int signalQuality, int carrierFrequency, object userState)
		{
			_progress = progress;
			_signalQuality = signalQuality;
			_carrierFrequency = carrierFrequency;
			_userState = userState;
		}

		/// <summary>
		/// Get learn progress in percent
		/// </summary>
		public int Progress
		{
			get { return _progress; }
		}

		/// <summary>
		/// Get signal quality in percent
		/// </summary>
		public int SignalQuality
		{
			get { return _signalQuality; }
		}

		/// <summary>
		/// Get carrier frequency in Hz
		/// </summary>
		public int CarrierFrequency
		{
			get { return _carrierFrequency; }
		}

		/// <summary>
		/// Get user state object
		/// </summary>
		public object UserState
		{
			get { return _userState; }
		}
	}
}
