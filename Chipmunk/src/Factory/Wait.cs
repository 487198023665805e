using System.Windows.Forms;

using Chipmunk.Common;
using Chipmunk.CommandTree;

namespace Chipmunk.Factory
{
	/// <summary>
	/// "Wait" Command Tree Factory Command Item.
	/// </summary>
	internal class Wait : ChipmunkCommand
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public Wait()
		{
			this.commandType = Chipmunk.Common.CommandType.Wait;
			this.name = "Wait (Pauses Command Execution)";
			this.imageIndex = 3;
		}

		/// <summary>
		/// Returns Payload with Name-Value pair for this Script.
		/// </summary>
		/// <param name="value">Value.</param>
		/// <returns>Payload.</returns>
		public override Chipmunk.CommandTree.Payload GetPayload(string value)
		{
			// Empty text becomes "0", so the default payload stores a zero wait rather than an
			// empty value.
			string val = (value == string.Empty) ? "0" : value;
			Chipmunk.CommandTree.Payload payload = base.GetPayload(0, Chipmunk.Common.CommandType.Wait.ToString());
			Chipmunk.CommandTree.Variable variable = GetVariable("Duration", val);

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
				this.commandDelegate = new CommandDelegate(eventService.SleepDelegateFunction);
			}

			return this.commandDelegate;
		}

		/// <summary>
		/// Launch Editing Dialog.
		/// </summary>
		/// <param name="c">Command to be edited.</param>
		/// <returns>Edited Payload.</returns>
		/// <remarks>Used from Options Dialog.</remarks>
		public override Chipmunk.CommandTree.Payload Launch(Chipmunk.CommandTree.Command c)
		{
			int millis = 0;

			// Only the first Payload branch is read; if Duration is missing, the dialog opens at 0
			// ms.
			foreach (CommandTreeBranch branch in c.CommandTreeComponents)
			{
				if (branch.NodeType == NodeType.Payload)
				{
					foreach (Variable v in branch.CommandTreeComponents)
					{
						if (v.Name == "Duration")
						{
							millis = Utilities.TryParse(v.Value);
							break;
						}
					}
					break;
				}
			}

			using (Chipmunk.Wait w = new Chipmunk.Wait(millis))
			{
				if (w.ShowDialog() == DialogResult.OK)
				{
					// The dialog's duration is stored as text, e.g. 1500 becomes "1500".
					return GetPayload(w.Duration.ToString());
				}
			}

			return null;
		}

		/// <summary>
		/// Get Payload Information.
		/// </summary>
		/// <param name="payload">Payload.</param>
		/// <param name="line1">Display Information.</param>
		/// <param name="line2">Format Information.</param>
		public override void GetInfo(Chipmunk.CommandTree.Payload payload, out string line1, out string line2)
		{
			if (payload != null)
			{
				// Any variable named Duration is used, wherever it sits in the payload.
				foreach (CommandTreeComponent comp in payload.CommandTreeComponents)
				{
					if (comp.NodeType == NodeType.Variable)
					{
						Variable v = comp as Variable;

						if (v.Name == "Duration")
						{
							// The value is shown as milliseconds, e.g. a Duration of 1500 displays
							// as "Wait 1500 ms".
							line1 = string.Format("{0} {1} ms", this.commandType, v.Value);
							line2 = v.ToString();
							return;
						}
					}
				}
			}

			// A null payload, or one with no Duration variable, yields two empty lines.
			line1 = string.Empty;
			line2 = string.Empty;
		}
	}
}
