using Chipmunk.Common;

namespace Chipmunk.Factory
{
	/// <summary>
	/// Event Command Tree Factory Item.
	/// </summary>
	internal abstract class ChipmunkEvent : ChipmunkPayload
	{
		/// <summary>
		/// Event Type.
		/// </summary>
		protected Chipmunk.Common.EventType eventType;

		/// <summary>
		/// Name.
		/// </summary>
		protected string name;

		/// <summary>
		/// Constructor.
		/// </summary>
		protected ChipmunkEvent()
		{
		}

		/// <summary>
		/// Gets EventType.
		/// </summary>
		public Chipmunk.Common.EventType EventType
		{
			// Both fields are set only by subclass constructors; a subclass that skips them
			// exposes the default enum value and a null name.
			get { return this.eventType; }
		}

		/// <summary>
		/// Gets Name.
		/// </summary>
		public string Name
		{
			get { return this.name; }
		}
	}
}
