using Chipmunk.Common;

namespace Chipmunk.Factory
{
	/// <summary>
	/// "On Chipmunk Dawn" Command Tree Factory Event Item.
	/// </summary>
	internal class ChipmunkDawn : ChipmunkEvent
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public ChipmunkDawn()
		{
			this.eventType = Chipmunk.Common.EventType.OnChipmunkDawn;
			this.name = "On Chipmunk Dawn";
		}

		internal override Chipmunk.CommandTree.Payload GetPayload()
		{
			// No variables are stored; device 0 and this string alone identify the dawn trigger.
			return this.GetPayload(0, "OnChipmunkDawn");
		}
	}
}
