using Chipmunk.Common;

namespace Chipmunk.Factory
{
	/// <summary>
	/// "On Scripting Engine Reset" Command Tree Factory Event Item.
	/// </summary>
	internal class ScriptingEngineReset : ChipmunkEvent
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public ScriptingEngineReset()
		{
			this.eventType = Chipmunk.Common.EventType.OnScriptingEngineReset;
			this.name = "On Scripting Engine Reset";
		}

		internal override Chipmunk.CommandTree.Payload GetPayload()
		{
			// No variables are stored; device 0 and this event string alone identify the scripting
			// engine reset.
			return this.GetPayload(0, "OnScriptingEngineReset");
		}
	}
}
