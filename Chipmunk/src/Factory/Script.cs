using System.Windows.Forms;

using Chipmunk;
using Chipmunk.Common;
using Chipmunk.CommandTree;

namespace Chipmunk.Factory
{
	/// <summary>
	/// "Script" Command Tree Factory Command Item.
	/// </summary>
	internal class Script : ChipmunkCommand
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public Script()
		{
			this.commandType = Chipmunk.Common.CommandType.Script;
			this.name = "Script (Executes Lua Script)";
			this.imageIndex = 4;
		}

		/// <summary>
		/// Returns Payload with Name-Value pair for this Script.
		/// </summary>
		/// <param name="value">Value.</param>
		/// <returns>Payload.</returns>
		public override Chipmunk.CommandTree.Payload GetPayload(string value)
		{
			Chipmunk.CommandTree.Payload payload = base.GetPayload(0, Chipmunk.Common.CommandType.Script.ToString());
			// The whole Lua source is stored as the value of a single variable named Lua.
			Chipmunk.CommandTree.Variable variable = GetVariable("Lua", value);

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
				this.commandDelegate = new CommandDelegate(eventService.ScriptDelegateFunction);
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
			string script = string.Empty;

			// Only the first Payload branch is read; if it has no Lua variable, the editor opens
			// with an empty script.
			foreach (CommandTreeBranch branch in c.CommandTreeComponents)
			{
				if (branch.NodeType == NodeType.Payload)
				{
					foreach (Variable v in branch.CommandTreeComponents)
					{
						if (v.Name == "Lua")
						{
							script = v.Value;
							break;
						}
					}
					break;
				}
			}

			// The editor's text replaces the stored script outright; a cancelled edit returns
			// null.
			using (Chipmunk.LuaScriptEditor l = new Chipmunk.LuaScriptEditor(ScriptingHost.GetInstance(), script))
			{
				if (l.ShowDialog() == DialogResult.OK)
				{
					return GetPayload(l.Script);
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
			// Every variable is searched, not just the first, so the Lua variable may sit anywhere
			// in the payload.
			if (payload != null)
			{
				foreach (CommandTreeComponent comp in payload.CommandTreeComponents)
				{
					if (comp.NodeType == NodeType.Variable)
					{
						Variable v = comp as Variable;

						if (v.Name == "Lua")
						{
							line1 = "Run Lua Script";
							// The script source itself becomes the second line.
							line2 = v.Value;
							return;
						}
					}
				}
			}

			// A null payload, or one with no Lua variable, yields two empty lines.
			line1 = string.Empty;
			line2 = string.Empty;
		}
	}
}
