using Chipmunk.Common;
using Chipmunk.CommandTree;

namespace Chipmunk.Factory
{
	/// <summary>
	/// "GoTo" Command Tree Factory Command Item.
	/// </summary>
	internal class GoTo : ChipmunkCommand
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public GoTo()
		{
			this.commandType = Chipmunk.Common.CommandType.GoTo;
			this.name = "GoTo (Jump to Another Command Tree Item)";
			this.imageIndex = 2;
		}

		/// <summary>
		/// Returns Payload with Name-Value pair for this Script.
		/// </summary>
		/// <param name="value">Value.</param>
		/// <returns>Payload.</returns>
		public override Chipmunk.CommandTree.Payload GetPayload(string value)
		{
			// The event string is the enum member name, e.g. "GoTo", so renaming that member
			// changes what gets stored.
			Chipmunk.CommandTree.Payload payload = base.GetPayload(0, Chipmunk.Common.CommandType.GoTo.ToString());
			Chipmunk.CommandTree.Variable variable = GetVariable("ID", value);

			payload.Add(variable);

			return payload;
		}

		/// <summary>
		/// Gets delegates based on EventService.
		/// </summary>
		/// <param name="eventService">EventService.</param>
		/// <returns>Delegates.</returns>
		public override CommandDelegate GetCommandDelegate(EventService eventService)
		{
			if (this.commandDelegate == null)
			{
				// The delegate is built once and cached, so later calls return it even when a
				// different EventService is passed in.
				this.commandDelegate = new CommandDelegate(eventService.GoToDelegateFunction);
			}

			return this.commandDelegate;
		}
	}
}
