/*
 * Represents a macro node: a branch with the same toggle counters as Command. Clone and ToXml copy
 * or write every child recursively, but ToJson lists only Command children in its Nodes array. The
 * Lua script for a macro is a single call that executes it by its own ID.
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
	public sealed class Macro : CommandTreeBranch, IToggle, IScriptable
	{
        /// <summary>
        /// Toggle backing fields whose setters do no range checks. All three start at 1 in the
        /// constructor.
        /// </summary>
        private int toggleCount;
        private int toggleStart;
        private int toggleCurrent;

        public Macro()
        {
            NodeType = NodeType.Macro;

            Name				= "New Macro";

            ImageIndex			= 2;
            SelectedImageIndex	= 2;

            toggleCount = 1;
            ToggleStart = 1;
            toggleCurrent = 1;
        }

        /// <summary>
        /// Deep copy with a new ID from StateService. The toggle values are carried over and every
        /// child is cloned recursively in order.
        /// </summary>
        public override Chipmunk.Interfaces.ICommandTreeComponent Clone()
        {
            Macro macro						= new Macro();

            macro.NodeType					= this.NodeType;

            macro.TreeNode					= this.TreeNode;
            macro.Name						= this.Name;
            macro.Notes						= this.Notes;
            macro.ImageIndex				= this.ImageIndex;
            macro.SelectedImageIndex		= this.SelectedImageIndex;
            macro.ID						= StateService.GetNextID();
            macro.Enabled					= this.Enabled;

            macro.ToggleCount               = this.ToggleCount;
            macro.ToggleStart               = this.ToggleStart;
            macro.ToggleCurrent             = this.ToggleCurrent;

            foreach (CommandTreeComponent comp in commandTreeComponents)
            {
                macro.Add(comp.Clone());
            }

            return macro;
        }

        /// <summary>
        /// Same layout as Command.ToXml under a Macro element: attributes, optional Notes, then
        /// every child's XML nested inside.
        /// </summary>
        public override void ToXml(XmlWriter xtw)
        {
            xtw.WriteStartElement("Macro");

            xtw.WriteAttributeString("Name", this.Name);
            xtw.WriteAttributeString("ID", this.ID.ToString());
            xtw.WriteAttributeString("Enabled", this.Enabled.ToString());

            xtw.WriteAttributeString("ToggleCount", this.ToggleCount.ToString());
            xtw.WriteAttributeString("ToggleStart", this.ToggleStart.ToString());
            xtw.WriteAttributeString("ToggleCurrent", this.ToggleCurrent.ToString());

            if (this.Notes != null && this.Notes != String.Empty)
            {
                xtw.WriteElementString("Notes", this.Notes);
            }

            foreach (CommandTreeComponent comp in this.CommandTreeComponents)
            {
                comp.ToXml(xtw);
            }

            xtw.WriteEndElement();
        }

        /// <summary>
        /// Writes the macro's own fields in the same order as Command.ToJson, then a Nodes array of
        /// Command children only. Event and other children are skipped, which also keeps types
        /// whose ToJson throws from being called.
        /// </summary>
        public override void ToJson(StringBuilder sb)
        {
            sb.Append("{");

            sb.AppendFormat("\"Type\":\"{0}\",", this.NodeType);
            sb.AppendFormat("\"Name\":\"{0}\",", Utilities.EscapeJsonString(this.Name));
            sb.AppendFormat("\"ID\":{0},", this.ID);
            sb.AppendFormat("\"Enabled\":{0},", this.Enabled.ToString().ToLower());
            sb.AppendFormat("\"ToggleCount\":{0},", this.ToggleCount);
            sb.AppendFormat("\"ToggleStart\":{0},", this.ToggleStart);
            sb.AppendFormat("\"ToggleCurrent\":{0}", this.ToggleCurrent);

            if (this.Notes != null && this.Notes != String.Empty)
            {
                sb.AppendFormat(",\"Notes\":\"{0}\"", Utilities.EscapeJsonString(this.Notes));
            }

            // The check counts all children, so a macro whose children include no Command still
            // writes "Nodes":[].
            if (this.commandTreeComponents.Count > 0)
            {
                sb.Append(",\"Nodes\":[");

                // first is cleared only after a Command is written, so skipped children leave no
                // stray commas: children Event, A, B give "Nodes":[{A},{B}].
                bool first = true;

                foreach (CommandTreeComponent comp in this.CommandTreeComponents)
                {
                    if (comp.NodeType != NodeType.Command)
                    {
                        continue;
                    }

                    if (!first)
                    {
                        sb.Append(",");
                    }
                    first = false;

                    comp.ToJson(sb);
                }

                sb.Append("]");
            }
        
            sb.Append("}");
        }

        /// <summary>
        /// Returns the first Event child or null, the same search as Command.GetEvent.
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
        /// Emits only an ExecuteByID call with this macro's ID; for ID 7 the result ends in
        /// ExecuteByID(7) followed by CRLF. The children are not expanded into the script.
        /// </summary>
        public string ToLuaScript()
        {
            return "Chipmunk.Controller:ExecuteByID(" + this.ID + ")\r\n";
        }

        #endregion
    }
}
