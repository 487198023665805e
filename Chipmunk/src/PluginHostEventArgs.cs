using System;
using Chipmunk.Plugins.Interfaces;

namespace Chipmunk
{
	/// <summary>
	/// Container for Chipmunk.PluginHost.PluginEvent.
	/// </summary>
	[Serializable]
	public class PluginHostEventArgs : EventArgs
	{
		#region Constructors

		/// <summary>
		/// Default PluginHostEventArgs Contructor.
		/// </summary>
		/// <remarks>
		/// Required to Deserialize the Object.
		/// </remarks>
		public PluginHostEventArgs()
		{
		}

		/// <summary>
		/// Parameterized PluginHostEventArgs Constructor.
		/// </summary>
		/// <param name="payload">
		/// An Chipmunk.Plugins.Payload data structure that represents an event.
		/// </param>
		public PluginHostEventArgs(IPayload payload)
		{
			// Stores the reference as given.
			this.payload = payload;
		}

		#endregion
		#region Properties

		/// <summary>
		/// Property for retrieving the appropriate event.
		/// </summary>
		/// <value>
		/// An Chipmunk.Plugins.Payload data structure that represents an event.
		/// </value>
		public IPayload Payload
		{
			get
			{
				return this.payload;
			}
			set
			{
				this.payload = value;
			}
		}

		#endregion

		#region Data Members

		private IPayload payload;

		#endregion
	}
}
