using Chipmunk.Common;

namespace Chipmunk.Factory
{
	/// <summary>
	/// "On Chipmunk Shutdown" Command Tree Factory Event Item.
	/// </summary>
	internal class ChipmunkClose : ChipmunkEvent
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public ChipmunkClose()
		{
			this.eventType = Chipmunk.Common.EventType.OnChipmunkClose;
			this.name = "On Chipmunk Shutdown";
		}

		internal override Chipmunk.CommandTree.Payload GetPayload()
		{
			// No variables are stored; device 0 and this event string alone identify the shutdown
			// trigger.
			return this.GetPayload(0, "OnChipmunkClose");
		}
	}
}
