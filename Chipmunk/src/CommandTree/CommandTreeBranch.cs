using System;
using System.Collections;
using System.Xml.Serialization;

using Chipmunk.Interfaces;

namespace Chipmunk.CommandTree
{
    /// <summary>
    /// Base for nodes that hold other nodes. Add and Insert make this branch the child's Parent.
    /// </summary>
    [Serializable]
    public abstract class CommandTreeBranch : CommandTreeComponent, ICommandTreeBranch
    {
        /// <summary>
        /// The children, in tree order.
        /// </summary>
        protected ArrayList commandTreeComponents = new ArrayList();

        protected CommandTreeBranch()
        {
        }

        [XmlElement("Folder", typeof(Folder))]
        [XmlElement("Macro", typeof(Macro))]
        [XmlElement("Command", typeof(Command))]
        [XmlElement("Event", typeof(Event))]
        [XmlElement("Payload", typeof(Payload))]
        [XmlElement("Variable", typeof(Variable))]
        public ArrayList CommandTreeComponents
        {
            get { return commandTreeComponents; }
            set { commandTreeComponents = value; }
        }

        public override int Add(ICommandTreeComponent commandTreeComponent)
        {
            commandTreeComponent.Parent = this;
            return commandTreeComponents.Add(commandTreeComponent);
        }

        public override void Remove(ICommandTreeComponent commandTreeComponent)
        {
            commandTreeComponents.Remove(commandTreeComponent);
        }

        public override void Insert(int i, ICommandTreeComponent commandTreeComponent)
        {
            commandTreeComponent.Parent = this;
            commandTreeComponents.Insert(i, commandTreeComponent);
        }

        [XmlIgnore()]
        public override ICommandTreeComponent this[int i]
        {
            get { return (ICommandTreeComponent)commandTreeComponents[i]; }
            set
            {
                value.Parent = this;
                commandTreeComponents[i] = value;
            }
        }

        public override IEnumerator GetEnumerator()
        {
            return commandTreeComponents.GetEnumerator();
        }

        /// <summary>
        /// Sets the Parent of every node below this one. Parent links are not saved in files, so a
        /// loaded tree gets them here.
        /// </summary>
        internal void LinkParents()
        {
            foreach (ICommandTreeComponent component in commandTreeComponents)
            {
                component.Parent = this;

                if (component is CommandTreeBranch)
                {
                    ((CommandTreeBranch)component).LinkParents();
                }
            }
        }
    }
}
