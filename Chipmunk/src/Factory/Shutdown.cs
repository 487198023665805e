/*
 * The Shutdown command: it builds payloads holding one RestartOption variable, edits them through
 * ShutdownDialog, describes them in two info lines and supplies the event service's shutdown
 * function as its delegate.
 */
using System.Windows.Forms;

using Chipmunk.Common;
using Chipmunk.CommandTree;

namespace Chipmunk.Factory
{
	/// <summary>
	/// "Shutdown" Command Tree Factory Command Item.
	/// </summary>
	internal class Shutdown : ChipmunkCommand
	{
		public Shutdown()
		{
			this.commandType = Chipmunk.Common.CommandType.Shutdown;
			this.name = "Shutdown (Log off, Restart or Shut down Windows)";
			this.imageIndex = 6;
		}

		public override Chipmunk.CommandTree.Payload GetPayload(string value)
		{
			// Empty text becomes the first option of the dialog, so the payload always names a
			// RestartOption.
			string val = (value == string.Empty) ? RestartOption.LogOff.ToString() : value;
			Chipmunk.CommandTree.Payload payload = base.GetPayload(0, Chipmunk.Common.CommandType.Shutdown.ToString());

			payload.Add(GetVariable("RestartOption", val));

			return payload;
		}

		public override CommandDelegate GetCommandDelegate(EventService eventService)
		{
			// The delegate is made on the first call and reused, so later calls return it even
			// when a different eventService is passed.
			if (this.commandDelegate == null)
			{
				this.commandDelegate = new CommandDelegate(eventService.ShutdownWindowsDelegateFunction);
			}

			return this.commandDelegate;
		}

		public override Chipmunk.CommandTree.Payload Launch(Chipmunk.CommandTree.Command c)
		{
			using (ShutdownDialog d = new ShutdownDialog(c.GetPayload()))
			{
				// Cancelling the dialog returns null instead of a payload.
				if (d.ShowDialog() == DialogResult.OK)
				{
					return GetPayload(d.RestartOption.ToString());
				}
			}

			return null;
		}

		public override void GetInfo(Chipmunk.CommandTree.Payload payload, out string line1, out string line2)
		{
			if (payload != null)
			{
				foreach (CommandTreeComponent comp in payload.CommandTreeComponents)
				{
					Variable v = comp as Variable;

					// The first Variable named RestartOption is used; e.g. a value of LogOff gives
					// line1 "Shutdown LogOff".
					if (v != null && v.Name == "RestartOption")
					{
						line1 = string.Format("{0} {1}", this.commandType, v.Value);
						line2 = v.ToString();
						return;
					}
				}
			}

			// A null payload, or one without a RestartOption variable, gives two empty lines.
			line1 = string.Empty;
			line2 = string.Empty;
		}
	}
}
