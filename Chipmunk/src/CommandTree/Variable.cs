/*
 * Represents a named string value stored under a Payload; as a leaf it has no children. It
 * implements both the tree and plugin IVariable interfaces, writes a Variable element with Name
 * and Value, and bases equality and hashing on its ToString text. JSON is not supported.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Text;
using System.Runtime.Serialization.Formatters.Binary;
using Chipmunk.Common;

using Chipmunk.Interfaces;
using Chipmunk.Plugins.Interfaces;

namespace Chipmunk.CommandTree
{
    [Serializable]
    public sealed class Variable : CommandTreeLeaf, Chipmunk.Interfaces.IVariable, Chipmunk.Plugins.Interfaces.IVariable
    {
        private string value;

        public Variable()
        {
            NodeType						= NodeType.Variable;

            // Unlike Payload, NameSpecified is not cleared here; only the Enabled, ID and Notes
            // flags are.
            EnabledSpecified                = false;
            IDSpecified                     = false;
            NotesSpecified                  = false;

            value                           = String.Empty;
        }

        public Variable(string name, string value)
            : this()
        {
            this.Name = name;
            this.Value = value;
        }

        public override string ToString()
        {
            return String.Format("[Variable Name={0}; Value={1}]", this.Name, this.Value);
        }

        public override void ToXml(XmlWriter xtw)
        {
            xtw.WriteStartElement("Variable");
            xtw.WriteAttributeString("Name", this.Name);
            xtw.WriteAttributeString("Value", this.Value);
            xtw.WriteEndElement();
        }

        public override void ToJson(StringBuilder sb)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Equality and the hash both come from ToString, so two variables match only when name and
        /// value are identical under ordinal string comparison.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj != null)
            {
                if (obj is Variable)
                {
                    if (this.ToString() == obj.ToString())
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        [XmlAttribute]
        public string Value
        {
            get { return value; }
            // Null is stored as String.Empty, so callers such as ToLuaScript can call Contains on
            // Value without a null check.
            set { this.value = value != null ? value : String.Empty; }
        }

        /// <summary>
        /// Copies only NodeType, Name and Value. This override replaces CommandTreeLeaf.Clone,
        /// which returns null, so branch clones receive a real copy.
        /// </summary>
        public override ICommandTreeComponent Clone()
        {
            Variable variable				= new Variable();

            variable.NodeType					= this.NodeType;

            variable.Name						= this.Name;
            variable.Value						= this.Value;

            return variable;
        }
    }
}
