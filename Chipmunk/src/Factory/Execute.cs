/*
 * Defines the factory item for a command that runs an executable, with its settings stored as
 * named variables in a payload. The parameterless GetPayload builds a template of seven variables,
 * and Launch relies on their positions both when it reads an existing payload into the
 * ShellExecute dialog and when it writes the edited values back. Launch only preloads the dialog
 * from a payload that has the Execute event string and exactly seven components.
 * GetCommandDelegate binds execution to the EventService shell function, and GetInfo produces the
 * display text.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

using Chipmunk.Common;
using Chipmunk.CommandTree;

namespace Chipmunk.Factory
{
    /// <summary>
    /// "Execute" Command Tree Factory Command Item.
    /// </summary>
    internal class Execute : ChipmunkCommand
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public Execute()
        {
            this.commandType = Chipmunk.Common.CommandType.Execute;
            this.name = "Run an executable (with optional arguments)";
            this.imageIndex = 5;
        }

        /// <summary>
        /// Returns Payload with Name-Value pair for this Script.
        /// </summary>
        /// <param name="value">Value.</param>
        /// <returns>Payload.</returns>
        public override Chipmunk.CommandTree.Payload GetPayload(string value)
        {
            Chipmunk.CommandTree.Payload payload = base.GetPayload(0, Chipmunk.Common.CommandType.Execute.ToString());
            // This overload yields a single-variable payload, so Launch's seven-component check
            // will not preload the dialog from it.
            Chipmunk.CommandTree.Variable variable = GetVariable("Executable", value);

            payload.Add(variable);

            return payload;
        }

        internal override Chipmunk.CommandTree.Payload GetPayload()
        {
            Chipmunk.CommandTree.Payload payload = base.GetPayload(0, Chipmunk.Common.CommandType.Execute.ToString());

            // The order here is a contract: Launch reads p[0] to p[6] and writes payload[0] to
            // payload[6] by position, so reordering or inserting entries misassigns fields.
            payload.Add(GetVariable("Executable", string.Empty));
            payload.Add(GetVariable("Parameters", string.Empty));
            payload.Add(GetVariable("Windowless", string.Empty));
            // WindowState gets a real enum name so that Enum.Parse in Launch has a valid value;
            // for example, "Normal" parses back to ProcessWindowStyle.Normal.
            payload.Add(GetVariable("WindowState", ProcessWindowStyle.Normal.ToString()));
            payload.Add(GetVariable("Wait", string.Empty));
            payload.Add(GetVariable("Timeout", string.Empty));
            payload.Add(GetVariable("SuppressErrors", string.Empty));

            return payload;
        }

        /// <summary>
        /// Gets delegates based on EventService.
        /// </summary>
        /// <param name="eventService">EventService.</param>
        /// <returns>Delegates.</returns>
        public override CommandDelegate GetCommandDelegate(EventService eventService)
        {
            // The delegate is created once and cached, so later calls return the one bound to the
            // first EventService passed in.
            if (this.commandDelegate == null)
            {
                this.commandDelegate = new CommandDelegate(eventService.ExecuteShellDelegateFunction);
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
            using (Chipmunk.ShellExecute s = new Chipmunk.ShellExecute())
            {
                Chipmunk.CommandTree.Payload p = c.GetPayload();

                // Any other shape of payload is ignored, and the dialog then opens with its own
                // defaults.
                if (p != null && p.EventString == "Execute" && p.CommandTreeComponents.Count == 7)
                {
                    s.Executable = ((Variable)p[0]).Value;
                    s.Args = ((Variable)p[1]).Value;
                    // Only the exact string "True" counts as true, so "true" or an empty value
                    // gives false; bool.ToString writes "True", which keeps the round trip
                    // consistent.
                    s.Windowless = ((Variable)p[2]).Value == "True" ? true : false;
                    // An empty or unrecognized name makes Enum.Parse throw here.
                    s.WindowStyle = (System.Diagnostics.ProcessWindowStyle)Enum.Parse(typeof(System.Diagnostics.ProcessWindowStyle), ((Variable)p[3]).Value);
                    s.Wait = ((Variable)p[4]).Value == "True" ? true : false;
                    s.Timeout = Utilities.TryParse(((Variable)p[5]).Value);
                    s.SuppressErrors = ((Variable)p[6]).Value == "True" ? true : false;
                }

                if (s.ShowDialog() == DialogResult.OK)
                {
                    // The values are filled into a fresh template rather than into p, so the
                    // result always carries all seven variables in the expected order.
                    Chipmunk.CommandTree.Payload payload = GetPayload();

                    ((Variable)payload[0]).Value = s.Executable;
                    ((Variable)payload[1]).Value = s.Args;
                    ((Variable)payload[2]).Value = s.Windowless.ToString();
                    ((Variable)payload[3]).Value = s.WindowStyle.ToString();
                    ((Variable)payload[4]).Value = s.Wait.ToString();
                    ((Variable)payload[5]).Value = s.Timeout.ToString();
                    ((Variable)payload[6]).Value = s.SuppressErrors.ToString();

                    return payload;
                }
            }

            // A cancelled dialog returns null.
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
            // Unlike the base GetInfo, the command type is not prefixed, and line2 is the whole
            // payload's string form.
            if (payload != null)
            {
                line1 = "Run Executable";
                line2 = payload.ToString();
            }
            else
            {
                line1 = string.Empty;
                line2 = string.Empty;
            }
        }
    }
}
