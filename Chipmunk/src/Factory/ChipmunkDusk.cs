using Chipmunk.Common;

namespace Chipmunk.Factory
{
	/// <summary>
	/// "On Chipmunk Dusk" Command Tree Factory Event Item.
	/// </summary>
	internal class ChipmunkDusk : ChipmunkEvent
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public ChipmunkDusk()
		{
			this.eventType = Chipmunk.Common.EventType.OnChipmunkDusk;
			this.name = "On Chipmunk Dusk";
		}

		internal override Chipmunk.CommandTree.Payload GetPayload()
		{
			// No variables are stored; device 0 and this string alone identify the dusk trigger.
			return this.GetPayload(0, "OnChipmunkDusk");
		}
	}
}
