/*
 * Holds what a command or event carries: a device ID, an event string and a list of Variable
 * children. It converts to and from the plugin payload interface, writes itself as a Payload XML
 * element, and bases equality and hashing on its ToString text. After deserialization by a
 * serializer that honours OnDeserialized, a payload with device ID 0 is rejected unless its event
 * string names a CommandType or EventType member.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Text;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using Chipmunk.Common;
using Chipmunk.Interfaces;
using Chipmunk.Plugins.Interfaces;

namespace Chipmunk.CommandTree
{
    [Serializable]
    public sealed class Payload : CommandTreeBranch, Chipmunk.Interfaces.IPayload
    {
        /// <summary>
        /// A deviceID of 0 triggers the event-string check in OnDeserialized and the execute-by-ID
        /// header in Command.ToLuaScript.
        /// </summary>
        private int             deviceID;
        private string          eventString;

        public Payload()
        {
            NodeType					= NodeType.Payload;

            // Name, Enabled, ID and Notes are marked as not specified, and the node is hidden in
            // both tree views. eventString starts empty rather than null.
            NameSpecified                   = false;
            EnabledSpecified                = false;
            IDSpecified                     = false;
            NotesSpecified                  = false;
            visibleInEditableTree           = false;
            visibleInViewOnlyTree           = false;

            eventString               = String.Empty;
        }

        public Payload(int deviceID, string eventString)
            : this()
        {
            this.DeviceID = deviceID;
            this.EventString = eventString;
        }

        /// <summary>
        /// Copies the device ID, the event string and each non-null variable from a plugin payload.
        /// A null argument leaves an empty payload with DeviceID 0.
        /// </summary>
        public Payload(Chipmunk.Plugins.Interfaces.IPayload payload)
            : this()
        {
            if (payload != null)
            {
                this.DeviceID = payload.DeviceID;
                this.EventString = payload.EventString;
                
                foreach (Chipmunk.Plugins.Interfaces.IVariable variableInterface in payload.Variables)
                {
                    if (variableInterface != null)
                    {
                        Variable variableTreeComponent = new Variable();
                        variableTreeComponent.Name = variableInterface.Name;
                        variableTreeComponent.Value = variableInterface.Value;
                        Add(variableTreeComponent);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the plugin-side payload. Each child is cast to Variable, so a Payload holding any
        /// other child type would throw here.
        /// </summary>
        public Chipmunk.Plugins.Payload ToPluginPayload()
        {
            Chipmunk.Plugins.Payload payload = new Plugins.Payload(DeviceID, EventString);

            foreach (Variable variable in CommandTreeComponents)
            {
                payload.Variables.Add(new Plugins.Variable(variable.Name, variable.Value));
            }

            return payload;
        }

        /// <summary>
        /// Produces one header line with DeviceID and EventString, then one line per Variable child
        /// in child order. Equals and GetHashCode are built on this text.
        /// </summary>
        public override string ToString()
        {
            StringBuilder returnString = new System.Text.StringBuilder();

            returnString.AppendFormat("[Payload DeviceID={0}; EventString={1}]", this.DeviceID, this.EventString);
            returnString.Append(Environment.NewLine);
            foreach (CommandTreeComponent comp in this.CommandTreeComponents)
            {
                if (comp.NodeType == NodeType.Variable)
                {
                    returnString.Append((Variable)comp);
                    returnString.Append(Environment.NewLine);

                }
            }
            return returnString.ToString();
        }

        /// <summary>
        /// Writes DeviceID and EventString as attributes and nests only the Variable children.
        /// Name, ID, Enabled and Notes are not written.
        /// </summary>
        public override void ToXml(XmlWriter xtw)
        {
            xtw.WriteStartElement("Payload");
            xtw.WriteAttributeString("DeviceID", DeviceID.ToString());
            xtw.WriteAttributeString("EventString", EventString);

            foreach (CommandTreeComponent comp in CommandTreeComponents)
            {
                if (comp.NodeType == NodeType.Variable)
                {
                    comp.ToXml(xtw);
                }
            }

            xtw.WriteEndElement();
        }

        public override void ToJson(StringBuilder sb)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Two payloads are equal when their ToString texts match: same device ID, same event
        /// string, and the same variable names and values in the same order. Reordered variables
        /// make them unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj != null)
            {
                if (obj is Payload)
                {
                    if (ToString() == obj.ToString())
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

        /// <summary>
        /// Hashing the same text keeps GetHashCode consistent with Equals. The hash changes
        /// whenever a field or variable changes, so a payload should not be mutated while it is a
        /// dictionary key or set entry.
        /// </summary>
        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        [XmlAttribute]
        public string EventString
        {
            get { return eventString; }
            // Null is stored as String.Empty, so ToString, Contains and the XML writer always
            // receive a string.
            set { eventString = value != null ? value : String.Empty; }
        }

        [XmlAttribute]
        public int DeviceID
        {
            get { return deviceID; }
            set { deviceID = value; }
        }

        /// <summary>
        /// Copies the fields and clones every child. Unlike the branch types, it takes no new ID
        /// and does not copy Notes or TreeNode.
        /// </summary>
        public override ICommandTreeComponent Clone()
        {
            Payload payload					= new Payload();

            payload.NodeType					= this.NodeType;

            payload.Name						= this.Name;
            payload.ImageIndex					= this.ImageIndex;
            payload.SelectedImageIndex			= this.SelectedImageIndex;
            payload.EventString					= this.EventString;
            payload.DeviceID					= this.DeviceID;
            payload.Enabled						= this.Enabled;

            foreach (CommandTreeComponent comp in commandTreeComponents)
            {
                payload.Add(comp.Clone());
            }

            return payload;
        }

        //called after deserialization to do some extra type checking
        [OnDeserialized]
        internal void OnDeserialized(StreamingContext context)
        {
            //if DeviceID is 0, check if the EventString is a valid CommandType or EventType
            if (deviceID == 0)
            {
                // Enum.IsDefined with a string matches an exact, case-sensitive member name of
                // either enum.
                if (Enum.IsDefined(typeof(CommandType), eventString) || Enum.IsDefined(typeof(EventType), eventString))
                {
                    return;
                }
                else
                {
                    // Throwing here aborts deserialization, so a tree that holds such a payload
                    // fails to load.
                    throw new Exception("An invalid event string was detected.\nThe Command Tree cannot be loaded");
                }
            }
        }
    }
}
