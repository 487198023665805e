/*
 * The top node of the command tree: it clones itself with a fresh ID and writes itself and all its
 * children to XML or JSON, each child writing its own part through the same ToXml or ToJson call.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Text;

using Chipmunk.Common;

namespace Chipmunk.CommandTree
{
    /// <summary>
    /// The top of the command tree; FileIO saves and loads it as the whole tree. It holds folders
    /// and is written to XML and JSON with all its children.
    /// </summary>
    [Serializable]
    [XmlRoot(Namespace="http://www.quarotra.com/commandtree.xsd")]
    public sealed class Root : CommandTreeBranch
    {
        public Root()
        {
            NodeType = NodeType.Root;

            Name                = "Root";

            ImageIndex          = 0;
            SelectedImageIndex  = 0;
        }

        public override Chipmunk.Interfaces.ICommandTreeComponent Clone()
        {
            Root root                   = new Root();

            root.Name                   = this.Name;
            root.Notes                  = this.Notes;
            // The copy gets a new ID from StateService rather than this root's ID.
            root.ID                     = StateService.GetNextID();
            root.Enabled                = this.Enabled;

            foreach (CommandTreeComponent comp in commandTreeComponents)
            {
                // Children are cloned one by one, and Add sets each clone's Parent to the new
                // root.
                root.Add(comp.Clone());
            }

            return root;
        }

        public override void ToXml(XmlWriter xtw)
        {
            xtw.WriteStartElement("Root");

            xtw.WriteAttributeString("Name", this.Name);
            xtw.WriteAttributeString("ID", this.ID.ToString());
            // Enabled is written as bool.ToString gives it, True or False.
            xtw.WriteAttributeString("Enabled", this.Enabled.ToString());

            // Notes is written only when it has text; null and empty both leave the element out.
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

        public override void ToJson(StringBuilder sb)
        {
            sb.Append("{");

            sb.AppendFormat("\"Type\":\"{0}\",", this.NodeType);
            sb.AppendFormat("\"Name\":\"{0}\",", Utilities.EscapeJsonString(this.Name));
            sb.AppendFormat("\"ID\":{0},", this.ID);
            // Lowercased so the value is a JSON literal, true or false; ID above is written
            // unquoted as a number. Enabled has no trailing comma, so each optional field below
            // starts with its own comma.
            sb.AppendFormat("\"Enabled\":{0}", this.Enabled.ToString().ToLower());

            if (this.Notes != null && this.Notes != String.Empty)
            {
                sb.AppendFormat(",\"Notes\":\"{0}\"", Utilities.EscapeJsonString(this.Notes));
            }

            // With no children the Nodes key is left out. With two children the output ends like
            // ,"Nodes":[{...},{...}]}.
            if (this.commandTreeComponents.Count > 0)
            {
                sb.Append(",\"Nodes\":[");

                bool first = true;

                foreach (CommandTreeComponent comp in this.CommandTreeComponents)
                {
                    // A comma goes before every child but the first.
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
    }
}
