using System;
using Chipmunk.Plugins.Interfaces;

namespace Chipmunk.Plugins
{
	/// <summary>
	/// Represents the payloads used for comparing 2 events
	/// </summary>
	[Serializable]
	public class PayloadEventArgs : EventArgs, IComparePayloadEventArgs
	{
		private IPayload commandTreeEventPayload;

		private IPayload pluginEventPayload;


		public IPayload PluginEventPayload
		{
			get
			{
				return this.pluginEventPayload;
			}
		}

		public IPayload CommandTreeEventPayload
		{
			get 
			{
				return this.commandTreeEventPayload;
			}
		}


		/// <summary>
		/// Initializes a new instance of the PayloadEventArgs class using the provided values
		/// </summary>
		/// <param name="commandTreeEventPayload">The payload of the event being received from the CommandTree</param>
		/// <param name="pluginEventPayload">The payload of the matching event receiver in the Plugin</param>
		public PayloadEventArgs(IPayload commandTreeEventPayload, IPayload pluginEventPayload)
		{
			this.commandTreeEventPayload = commandTreeEventPayload;
			this.pluginEventPayload = pluginEventPayload;
		}

		/// <summary>
		/// Leaves both payloads null.
		/// </summary>
		public PayloadEventArgs()
		{
		}
	}
}
