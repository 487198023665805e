/*
 * Represents a command node in the tree: a branch whose children can include an Event and a
 * Payload, with three toggle counters and output as XML, JSON or a Lua script. Clone deep-copies
 * the node and its children, and the copy gets a new ID from StateService. ToXml writes the
 * children recursively, while ToJson writes only this node's own fields. ToLuaScript finds the
 * child Payload through GetPayload and turns its device ID, event string and variables into script
 * lines that build and send that payload.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Text;
using System.Runtime.Serialization.Formatters.Binary;

using Chipmunk.Common;
using Chipmunk.Interfaces;

namespace Chipmunk.CommandTree
{
    /// <summary>
    /// Sealed branch node that exposes its toggle counters through IToggle and its script text
    /// through IScriptable.
    /// </summary>
    [Serializable]
    public sealed class Command : CommandTreeBranch, IToggle, IScriptable
    {
        /// <summary>
        /// Backing fields for the IToggle properties. The setters accept any int without checking,
        /// so no range is enforced here.
        /// </summary>
        private int toggleCount;
        private int toggleStart;
        private int toggleCurrent;

        public Command()
        {
            // GetEvent, GetPayload and the JSON filter in Macro test NodeType, so it must be set
            // before the node is used.
            NodeType = NodeType.Command;

            Name                = "New Command";

            ImageIndex          = 3;
            SelectedImageIndex  = 3;

            // All three toggle values start at 1. ToggleStart is set through its property, which
            // stores the same field, so the result is the same.
            toggleCount         = 1;
            ToggleStart         = 1;
            toggleCurrent       = 1;
        }

        /// <summary>
        /// Builds a deep copy. Scalar fields are copied, the ID comes from StateService.GetNextID()
        /// instead of the source, and each child is cloned recursively and added in the same order.
        /// </summary>
        public override ICommandTreeComponent Clone()
        {
            Command command                 = new Command();

            command.NodeType                = this.NodeType;

            command.TreeNode                = this.TreeNode;
            command.Name                    = this.Name;
            command.Notes                   = this.Notes;
            command.ImageIndex              = this.ImageIndex;
            command.SelectedImageIndex      = this.SelectedImageIndex;
            command.ID                      = StateService.GetNextID();
            command.Enabled                 = this.Enabled;

            command.ToggleCount             = this.ToggleCount;
            command.ToggleStart             = this.ToggleStart;
            command.ToggleCurrent           = this.ToggleCurrent;

            // Relies on each child's own Clone. A leaf type that keeps CommandTreeLeaf.Clone would
            // add null here.
            foreach (CommandTreeComponent comp in commandTreeComponents)
            {
                command.Add(comp.Clone());
            }

            return command;
        }

        /// <summary>
        /// Writes a Command element: Name, ID, Enabled and the toggle values as attributes, then an
        /// optional Notes element, then each child's XML nested inside before the element is
        /// closed.
        /// </summary>
        public override void ToXml(XmlWriter xtw)
        {
            xtw.WriteStartElement("Command");

            xtw.WriteAttributeString("Name", Name);
            xtw.WriteAttributeString("ID", ID.ToString());
            // bool.ToString gives "True" or "False", so this attribute is capitalized, unlike the
            // JSON form.
            xtw.WriteAttributeString("Enabled", this.Enabled.ToString());

            xtw.WriteAttributeString("ToggleCount", this.ToggleCount.ToString());
            xtw.WriteAttributeString("ToggleStart", this.ToggleStart.ToString());
            xtw.WriteAttributeString("ToggleCurrent", this.ToggleCurrent.ToString());

            // Notes is written only when it has text, so a node without notes produces no Notes
            // element.
            if (this.Notes != null && this.Notes != String.Empty)
            {
                xtw.WriteElementString("Notes", Notes);
            }

            foreach (CommandTreeComponent comp in this.CommandTreeComponents)
            {
                comp.ToXml(xtw);
            }

            xtw.WriteEndElement();
        }

        /// <summary>
        /// Appends one JSON object for this command and none of its children. Name and Notes go
        /// through EscapeJsonString, while the NodeType enum name and the numbers are written as
        /// they are.
        /// </summary>
        public override void ToJson(StringBuilder sb)
        {
            sb.Append("{");

            sb.AppendFormat("\"Type\":\"{0}\",", this.NodeType);
            sb.AppendFormat("\"Name\":\"{0}\",", Utilities.EscapeJsonString(Name));
            sb.AppendFormat("\"ID\":{0},", ID);
            // Lowercasing turns "True"/"False" into the JSON literals: Enabled = true gives
            // "Enabled":true.
            sb.AppendFormat("\"Enabled\":{0},", this.Enabled.ToString().ToLower());
            sb.AppendFormat("\"ToggleCount\":{0},", this.ToggleCount);
            sb.AppendFormat("\"ToggleStart\":{0},", this.ToggleStart);
            // The last fixed field has no trailing comma, so the optional Notes field brings its
            // own leading comma and the object is valid JSON either way.
            sb.AppendFormat("\"ToggleCurrent\":{0}", this.ToggleCurrent);

            if (this.Notes != null && this.Notes != String.Empty)
            {
                sb.AppendFormat(",\"Notes\":\"{0}\"", Utilities.EscapeJsonString(this.Notes));
            }

            sb.Append("}");
        }

        /// <summary>
        /// Returns the first child whose NodeType is Event, or null when there is none. Any later
        /// Event children are ignored.
        /// </summary>
        public Event GetEvent()
        {
            foreach (CommandTreeComponent comp in commandTreeComponents)
            {
                if (comp.NodeType == NodeType.Event)
                {
                    return comp as Event;
                }
            }

            return null;
        }

        /// <summary>
        /// Same search as GetEvent, but for the first Payload child. ToLuaScript returns an empty
        /// string when this yields null.
        /// </summary>
        public Payload GetPayload()
        {
            foreach (CommandTreeComponent comp in commandTreeComponents)
            {
                if (comp.NodeType == NodeType.Payload)
                {
                    return comp as Payload;
                }
            }

            return null;
        }

        #region IToggle Members

        [XmlAttribute]
        public int ToggleCount
        {
            get { return toggleCount; }
            set { toggleCount = value; }
        }

        [XmlAttribute]
        public int ToggleStart
        {
            get { return toggleStart; }
            set { toggleStart = value; }
        }

        [XmlAttribute]
        public int ToggleCurrent
        {
            get { return toggleCurrent; }
            set { toggleCurrent = value; }
        }

        #endregion

        #region IScriptable Members

        /// <summary>
        /// Builds a script that recreates the child payload and sends it with SendCommand. Every
        /// child of the payload is cast to Variable, so a payload holding any other node type would
        /// throw here.
        /// </summary>
        public string ToLuaScript()
        {
            Payload payload = GetPayload();

            if (payload != null)
            {
                StringBuilder sb = new StringBuilder();

                // A carriage return in the event string selects QuoteLuaString instead of
                // EscapeLuaString. The same choice is made again for each variable value below.
                bool multiline = payload.EventString.Contains("\r");

                // With DeviceID 0, the script first shows, as Lua comments, how to run this
                // command by its ID; for ID 42 the second line ends in ExecuteByID(42). A nonzero
                // DeviceID skips this header.
                if (payload.DeviceID == 0)
                {
                    sb.Append("-- To execute a command by id uncomment the following line:\r\n");
                    sb.AppendFormat("-- Chipmunk.Controller:ExecuteByID({0})\r\n\r\n", ID);
                    sb.Append("-- To send a new Command:\r\n");
                }
                sb.Append("local payload = Chipmunk.Payload()\r\n");
                sb.AppendFormat("payload.DeviceID = {0}\r\n", payload.DeviceID);
                sb.AppendFormat("payload.EventString = {0}\r\n", multiline? Utilities.QuoteLuaString(payload.EventString) : Utilities.EscapeLuaString(payload.EventString));

                foreach (Variable variable in payload.CommandTreeComponents)
                {
                    // Value is never null, because the Variable setter stores String.Empty for
                    // null, so Contains cannot fail here.
                    multiline = variable.Value.Contains("\r");
                    // The variable name is placed between literal double quotes as it is; only the
                    // value goes through the Lua helper chosen above.
                    sb.AppendFormat("payload.Variables:Add(Chipmunk.Variable(\"{0}\", {1}))\r\n", variable.Name, multiline ? Utilities.QuoteLuaString(variable.Value) : Utilities.EscapeLuaString(variable.Value));
                }
                sb.Append("Chipmunk.Controller:SendCommand(payload)\r\n");

                return sb.ToString();
            }

            return String.Empty;
        }

        #endregion
    }
}
