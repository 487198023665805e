/*
 * Represents an event node: a branch hidden in the view-only tree, with an anti-repeat value, an
 * unserialized Status and a Payload child. Clone deep-copies it with a new ID, ToXml writes only
 * its first Payload child, and ToLuaScript turns that payload into a script ending in SendEvent.
 * ToJson is not supported and throws.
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
    [Serializable]
    public sealed class Event : CommandTreeBranch, IEvent, IScriptable
    {
        /// <summary>
        /// antiRepeat is written by ToXml as an attribute. status is marked XmlIgnore, is not
        /// written by ToXml, and starts as Status.Any.
        /// </summary>
        private int             antiRepeat;
        private Status          status;

        public Event()
        {
            NodeType					= NodeType.Event;

            Name						= "New Event";

            ImageIndex					= 4;
            SelectedImageIndex			= 4;

            // Only the view-only tree hides events; visibility in the editable tree stays as the
            // base sets it.
            visibleInViewOnlyTree       = false;

            Status                      = Status.Any;
        }

        [XmlAttribute]
        public int AntiRepeat
        {
            get { return antiRepeat; }
            set { antiRepeat = value; }
        }

        [XmlIgnore]
        public Status Status
        {
            get { return status; }
            set { status = value; }
        }

        /// <summary>
        /// Copies the same common fields as Command.Clone and recursively clones the children.
        /// AntiRepeat and Status are not copied, so the clone has AntiRepeat 0 and Status.Any.
        /// </summary>
        public override ICommandTreeComponent Clone()
        {
            Event evt					    = new Event();

            evt.NodeType					= this.NodeType;

            evt.TreeNode					= this.TreeNode;
            evt.Name						= this.Name;
            evt.Notes						= this.Notes;
            evt.ImageIndex					= this.ImageIndex;
            evt.SelectedImageIndex			= this.SelectedImageIndex;
            evt.ID						    = StateService.GetNextID();
            evt.Enabled						= this.Enabled;

            foreach (CommandTreeComponent comp in commandTreeComponents)
            {
                evt.Add(comp.Clone());
            }

            return evt;
        }

        /// <summary>
        /// Writes an Event element with Name, ID, Enabled and AntiRepeat attributes and optional
        /// Notes. Status is not included.
        /// </summary>
        public override void ToXml(XmlWriter xtw)
        {
            xtw.WriteStartElement("Event");

            xtw.WriteAttributeString("Name", Name);
            xtw.WriteAttributeString("ID", ID.ToString());
            xtw.WriteAttributeString("Enabled", Enabled.ToString());
            xtw.WriteAttributeString("AntiRepeat", AntiRepeat.ToString());

            if (this.Notes != null && this.Notes != String.Empty)
            {
                xtw.WriteElementString("Notes", this.Notes);
            }

            // Only the first Payload child is written: the break ends the loop there, and children
            // of other types are never written.
            foreach (CommandTreeComponent comp in this.CommandTreeComponents)
            {
                if (comp.NodeType == NodeType.Payload)
                {
                    comp.ToXml(xtw);
                    break;
                }
            }

            xtw.WriteEndElement();
        }

        /// <summary>
        /// Command.ToJson does not recurse and Macro.ToJson skips non-Command children, so neither
        /// reaches this method. Folder.ToJson writes every child, so an Event placed directly in a
        /// folder would throw.
        /// </summary>
        public override void ToJson(StringBuilder sb)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns the first Payload child or null, walking the public CommandTreeComponents rather
        /// than the field.
        /// </summary>
        public Payload GetPayload()
        {
            foreach (CommandTreeComponent comp in CommandTreeComponents)
            {
                if (comp.NodeType == NodeType.Payload)
                {
                    return comp as Payload;
                }
            }

            return null;
        }

        #region IScriptable Members

        /// <summary>
        /// Produces the same script as Command.ToLuaScript, but without the execute-by-ID header
        /// and ending in SendEvent instead of SendCommand. Returns an empty string when there is no
        /// payload.
        /// </summary>
        public string ToLuaScript()
        {
            Payload payload = GetPayload();

            if (payload != null)
            {
                StringBuilder sb = new StringBuilder();

                bool multiline = payload.EventString.Contains("\r");

                sb.Append("local payload = Chipmunk.Payload()\r\n");
                sb.AppendFormat("payload.DeviceID = {0}\r\n", payload.DeviceID);
                sb.AppendFormat("payload.EventString = {0}\r\n", multiline? Utilities.QuoteLuaString(payload.EventString) : Utilities.EscapeLuaString(payload.EventString));

                // Every payload child is cast to Variable here as well.
                foreach (Variable variable in payload.CommandTreeComponents)
                {
                    multiline = variable.Value.Contains("\r");
                    sb.AppendFormat("payload.Variables:Add(Chipmunk.Variable(\"{0}\", {1}))\r\n", variable.Name, multiline ? Utilities.QuoteLuaString(variable.Value) : Utilities.EscapeLuaString(variable.Value));
                }
                sb.Append("Chipmunk.Controller:SendEvent(payload)\r\n");

                return sb.ToString();
            }

            return String.Empty;
        }

        #endregion
    }
}
