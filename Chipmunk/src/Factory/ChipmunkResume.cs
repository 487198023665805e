using Chipmunk.Common;

namespace Chipmunk.Factory
{
	/// <summary>
	/// "On Chipmunk Resume" Command Tree Factory Event Item.
	/// </summary>
	internal class ChipmunkResume : ChipmunkEvent
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public ChipmunkResume()
		{
			this.eventType = Chipmunk.Common.EventType.OnChipmunkResume;
			this.name = "On Chipmunk Resume";
		}

		internal override Chipmunk.CommandTree.Payload GetPayload()
		{
			// No variables are stored; device 0 and this event string alone identify the resume
			// trigger.
			return this.GetPayload(0, "OnChipmunkResume");
		}
	}
}
