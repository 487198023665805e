using System.Windows.Forms;

using Chipmunk.Common;
using Chipmunk.CommandTree;

namespace Chipmunk.Factory
{
	/// <summary>
	/// Command Command Tree Factory Item.
	/// </summary>
	internal abstract class ChipmunkCommand : ChipmunkPayload
	{
		/// <summary>
		/// Command Delegate.
		/// </summary>
		protected CommandDelegate commandDelegate;

		/// <summary>
		/// Command Type.
		/// </summary>
		protected Chipmunk.Common.CommandType commandType;

		/// <summary>
		/// Name.
		/// </summary>
		protected string name;

		/// <summary>
		/// Image Index.
		/// </summary>
		protected int imageIndex;

		/// <summary>
		/// Constructor.
		/// </summary>
		protected ChipmunkCommand()
		{
		}

		/// <summary>
		/// Gets CommandType.
		/// </summary>
		public Chipmunk.Common.CommandType CommandType
		{
			get { return this.commandType; }
		}

		/// <summary>
		/// Gets Name.
		/// </summary>
		public string Name
		{
			get { return this.name; }
		}

		/// <summary>
		/// Gets ImageIndex.
		/// </summary>
		public int ImageIndex
		{
			get { return this.imageIndex; }
		}

		/// <summary>
		/// Abstract method filling delegates based on EventService.
		/// </summary>
		/// <param name="eventService">EventService.</param>
		/// <returns>Delegates.</returns>
		public abstract CommandDelegate GetCommandDelegate(EventService eventService);

		/// <summary>
		/// Gets Variable.
		/// </summary>
		/// <param name="name">Name.</param>
		/// <param name="value">Value.</param>
		/// <returns>Name-Value pair.</returns>
		protected Chipmunk.CommandTree.Variable GetVariable(string name, string value)
		{
			return new Chipmunk.CommandTree.Variable(name, value);
		}

		/// <summary>
		/// Commands build their default payload from an empty value, so Enable, Disable and GoTo
		/// store an empty ID, and Wait stores "0".
		/// </summary>
		internal override Chipmunk.CommandTree.Payload GetPayload()
		{
			return this.GetPayload(string.Empty);
		}

		/// <summary>
		/// Abstract method returning Payload with Name-Value pair for this Script.
		/// </summary>
		/// <param name="value">Value.</param>
		/// <returns>Payload.</returns>
		public abstract Chipmunk.CommandTree.Payload GetPayload(string value);

		/// <summary>
		/// Launch Editing Dialog.
		/// </summary>
		/// <param name="c">Command to be edited.</param>
		/// <returns>Edited Payload.</returns>
		/// <remarks>Used from Options Dialog.</remarks>
		public virtual Chipmunk.CommandTree.Payload Launch(Chipmunk.CommandTree.Command c)
		{
			int commandID = 0;

			// Only the first Payload branch is searched, and only its first ID variable counts;
			// without one the dialog opens with ID 0.
			foreach (CommandTreeBranch branch in c.CommandTreeComponents)
			{
				if (branch.NodeType == NodeType.Payload)
				{
					foreach (Variable v in branch.CommandTreeComponents)
					{
						if (v.Name == "ID")
						{
							commandID = Utilities.TryParse(v.Value);
							break;
						}
					}
					break;
				}
			}

			// The chosen ID is stored back as text, so the payload keeps its single ID variable.
			using (Chipmunk.Browse b = new Chipmunk.Browse(StateService.CommandTreeProvider, commandID))
			{
				if (b.ShowDialog() == DialogResult.OK)
				{
					return GetPayload(b.ID.ToString());
				}
			}

			// Null means the dialog was cancelled, as distinct from an empty payload.
			return null;
		}

		/// <summary>
		/// Get Payload Information.
		/// </summary>
		/// <param name="payload">Payload.</param>
		/// <param name="line1">Display Information.</param>
		/// <param name="line2">Format Information.</param>
		public virtual void GetInfo(Chipmunk.CommandTree.Payload payload, out string line1, out string line2)
		{
			line1 = "[Item Not Found]";
			line2 = string.Empty;

			// Only the first component is checked, so an ID variable at any other position reads
			// as not found.
			if (payload.CommandTreeComponents.Count > 0)
			{
				Chipmunk.CommandTree.Variable v = payload[0] as Chipmunk.CommandTree.Variable;

				if (v != null && v.Name == "ID")
				{
					int id = Utilities.TryParse(v.Value);

					// IDs of zero or below skip the lookup and keep the not-found label.
					if (id > 0)
					{
						Utilities.GetNameFromID(id, out line1, out line2);
					}
				}
			}

			// The command type always prefixes line1, e.g. "Enable [Item Not Found]" when no ID
			// resolves.
			line1 = this.CommandType.ToString() + " " + line1;
		}
	}
}
