using Chipmunk.Common;

namespace Chipmunk.Factory
{
	/// <summary>
	/// Command Tree Factory Item.
	/// </summary>
	internal abstract class ChipmunkPayload
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		protected ChipmunkPayload()
		{
		}

		/// <summary>
		/// Each subclass fixes its stored shape: events pass device 0 and a fixed event string,
		/// while commands also add variables.
		/// </summary>
		internal abstract Chipmunk.CommandTree.Payload GetPayload();

		/// <summary>
		/// Gets Payload.
		/// </summary>
		/// <param name="deviceID">Device ID.</param>
		/// <param name="eventString">Event String.</param>
		/// <returns>Payload.</returns>
		protected virtual Chipmunk.CommandTree.Payload GetPayload(int deviceID, string eventString)
		{
			return new Chipmunk.CommandTree.Payload(deviceID, eventString);
		}
	}
}
