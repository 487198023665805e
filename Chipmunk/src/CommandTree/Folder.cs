/*
 * Represents a folder node that groups other tree nodes. Clone copies it recursively with a new
 * ID, and ToXml nests every child's XML inside a Folder element. ToJson writes every child into a
 * Nodes array, so each child type must support JSON.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Text;
using System.Runtime.Serialization.Formatters.Binary;

using Chipmunk.Common;

namespace Chipmunk.CommandTree
{
    [Serializable]
    [XmlRoot(Namespace="http://www.quarotra.com/commandtree.xsd")]
    public sealed class Folder : CommandTreeBranch
    {
        public Folder()
        {
            NodeType = NodeType.Folder;

            Name				= "New Folder";

            ImageIndex			    = 1;
            SelectedImageIndex	    = 1;
        }

        /// <summary>
        /// Deep copy: common fields are copied, the ID is taken from StateService, and each child
        /// is cloned through its own Clone in order.
        /// </summary>
        public override Chipmunk.Interfaces.ICommandTreeComponent Clone()
        {
            Folder folder					= new Folder();

            folder.NodeType					= this.NodeType;

            folder.TreeNode					= this.TreeNode;
            folder.Name						= this.Name;
            folder.Notes					= this.Notes;
            folder.ImageIndex				= this.ImageIndex;
            folder.SelectedImageIndex		= this.SelectedImageIndex;
            folder.ID						= StateService.GetNextID();
            folder.Enabled					= this.Enabled;

            foreach (CommandTreeComponent comp in commandTreeComponents)
            {
                folder.Add(comp.Clone());
            }

            return folder;
        }

        public override void ToXml(XmlWriter xtw)
        {
            xtw.WriteStartElement("Folder");

            xtw.WriteAttributeString("Name", this.Name);
            xtw.WriteAttributeString("ID", this.ID.ToString());
            xtw.WriteAttributeString("Enabled", this.Enabled.ToString());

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
        /// Emits Type, Name, ID, Enabled and optional Notes, then a Nodes array only when there are
        /// children; an empty folder has no Nodes key.
        /// </summary>
        public override void ToJson(StringBuilder sb)
        {
            sb.Append("{");

            sb.AppendFormat("\"Type\":\"{0}\",", this.NodeType);
            sb.AppendFormat("\"Name\":\"{0}\",", Utilities.EscapeJsonString(this.Name));
            sb.AppendFormat("\"ID\":{0},", this.ID);
            sb.AppendFormat("\"Enabled\":{0}", this.Enabled.ToString().ToLower());

            if (this.Notes != null && this.Notes != String.Empty)
            {
                sb.AppendFormat(",\"Notes\":\"{0}\"", Utilities.EscapeJsonString(this.Notes));
            }

            if (this.commandTreeComponents.Count > 0)
            {
                sb.Append(",\"Nodes\":[");

                // first suppresses the comma before the first element, so three children produce
                // {a},{b},{c} with two commas.
                bool first = true;

                foreach (CommandTreeComponent comp in this.CommandTreeComponents)
                {
                    if (!first)
                    {
                        sb.Append(",");
                    }
                    first = false;

                    // Each child appends its own object. Folder, Command and Macro support this,
                    // while Event, Payload and Variable throw NotSupportedException.
                    comp.ToJson(sb);
                }

                sb.Append("]");
            }
        
            sb.Append("}");
        }
    }
}
