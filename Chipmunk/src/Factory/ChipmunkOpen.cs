using Chipmunk.Common;

namespace Chipmunk.Factory
{
	/// <summary>
	/// "On Chipmunk Startup" Command Tree Factory Event Item.
	/// </summary>
	internal class ChipmunkOpen : ChipmunkEvent
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public ChipmunkOpen()
		{
			this.eventType = Chipmunk.Common.EventType.OnChipmunkOpen;
			this.name = "On Chipmunk Startup";
		}

		internal override Chipmunk.CommandTree.Payload GetPayload()
		{
			// Events carry no variables; device 0 and this event string alone identify the startup
			// trigger.
			return this.GetPayload(0, "OnChipmunkOpen");
		}
	}
}
