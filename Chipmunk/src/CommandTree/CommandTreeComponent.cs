using System;
using System.Text;
using System.Xml;
using System.Collections;
using System.Xml.Serialization;
using Chipmunk.Common;
using Chipmunk.Interfaces;

namespace Chipmunk.CommandTree
{
    /// <summary>
    /// Defines the valid types of a CommandTree component object. It is an abstract class, therefore, only its derived classes may be instantiated.
    /// Implements the Composite pattern for Leaves and Composites.
    /// </summary>
    /// <remarks>
    /// Every concrete class must implement certain types of abstract methods.
    /// </remarks>
    [Serializable()]
    public abstract class CommandTreeComponent : ICommandTreeComponent
    {
        private string name = string.Empty;
        private string notes = string.Empty;
        /// <summary>
        /// Format string for the base-class operations below; {0} receives the operation name, so
        /// "Add" yields "The Add operation is not supported on the base class".
        /// </summary>
        private string text = "The {0} operation is not supported on the base class";
        private NodeType nodeType;
        /// <summary>
        /// Image indexes are XmlIgnore'd on their properties but still kept by binary
        /// serialization, since these fields are not marked NonSerialized.
        /// </summary>
        private int imageIndex;
        private int selectedImageIndex;
        /// <summary>
        /// Left out of binary serialization, so after deserialization the parent link is null and
        /// must be restored by whoever rebuilds the tree.
        /// </summary>
        [NonSerialized()]
        private ICommandTreeComponent parent;
        /// <summary>
        /// The tree node is excluded as well; a deserialized component has no tree node until one
        /// is assigned again.
        /// </summary>
        [NonSerialized()]
        private ICommandTreeNode treeNode;
        private int id;
        private bool enabled = true;

        /// <summary>
        /// Indicates whether the node is visible in the editable CommandTree
        /// </summary>
        protected bool visibleInEditableTree = true;
        /// <summary>
        /// Indicates whether the node is visible in the view only CommandTree
        /// </summary>
        protected bool visibleInViewOnlyTree = true;

        #region Components
        /// <summary>
        /// Specifies if the Notes element should be rendered in the serialized xml
        /// </summary>
        [XmlIgnore()]
        public bool NotesSpecified = true;
        /// <summary>
        /// Specifies if the Name attribute should be rendered in the serialized xml
        /// </summary>
        [XmlIgnore()]
        public bool NameSpecified = true;
        /// <summary>
        /// Specifies if the ID attribute should be rendered in the serialized xml
        /// </summary>
        [XmlIgnore()]
        public bool IDSpecified = true;
        /// <summary>
        /// Specifies if the Enabled attribute should be rendered in the serialized xml
        /// </summary>
        [XmlIgnore()]
        public bool EnabledSpecified = true;
        #endregion

        /// <summary>
        /// Allows derived classes to perform initialization
        /// </summary>
        protected CommandTreeComponent()
        {
        }

        #region Abstract methods
        /// <summary>
        /// Returns an enumerator object
        /// </summary>
        /// <returns></returns>
        public abstract IEnumerator GetEnumerator();

        /// <summary>
        /// CommandTreeComponents must support cloning
        /// </summary>
        /// <returns></returns>
        public abstract ICommandTreeComponent Clone();

        /// <summary>
        /// All components know how to marshal themselves
        /// </summary>
        /// <param name="xtw"></param>
        public abstract void ToXml(XmlWriter xtw);

        /// <summary>
        /// All components know how to marshal themselves as JSON
        /// </summary>
        /// <param name="sb"></param>
        public abstract void ToJson(StringBuilder sb);
        #endregion

        #region Virtual methods
        /// <summary>
        /// Only derived classes may add another CommandTree component
        /// </summary>
        /// <param name="commandTreeComponent"></param>
        /// <returns></returns>
        public virtual int Add(ICommandTreeComponent commandTreeComponent)
        {
            // Leaf components inherit this and reject children; only types that override Add,
            // Remove, Insert and the indexer accept them.
            throw new UnsupportedOperationException(string.Format(text, "Add"));
        }
        /// <summary>
        /// Only derived classes may remove Commandtree component
        /// </summary>
        /// <param name="commandTreeComponent"></param>
        public virtual void Remove(ICommandTreeComponent commandTreeComponent)
        {
            throw new UnsupportedOperationException(string.Format(text, "Remove"));
        }
        /// <summary>
        /// Only derived classes may insert another CommandTree component
        /// </summary>
        /// <param name="i"></param>
        /// <param name="commandTreeComponent"></param>
        public virtual void Insert(int i, ICommandTreeComponent commandTreeComponent)
        {
            throw new UnsupportedOperationException(string.Format(text, "Insert"));
        }
        /// <summary>
        /// Change the name of a component
        /// </summary>
        /// <param name="name"></param>
        public void RenameCommandTreeComponent(string name)
        {
            // Assigns the field directly, skipping the null-to-empty mapping of the Name setter,
            // so a null argument is stored as null.
            this.name = name;
        }
        #endregion

        #region ICommandTreeComponent implementations
        /// <summary>
        /// Gets a component based on its array index. Only collections support this operation
        /// </summary>
        [XmlIgnore()]
        public virtual ICommandTreeComponent this[int i]
        {
            // Both accessors throw here; only collection types that override the indexer support
            // positional access.
            get{ throw new UnsupportedOperationException(string.Format(text, "indexer"));}
            set{ throw new UnsupportedOperationException(string.Format(text, "indexer"));}
        }

        /// <summary>
        /// Gets or sets the parent component
        /// </summary>
        [XmlIgnore()]
        public ICommandTreeComponent Parent
        {
            get{ return parent;}
            set{ parent = value;}
        }

        /// <summary>
        /// Gets or sets the tree node for a component
        /// </summary>
        [XmlIgnore()]
        public ICommandTreeNode TreeNode
        {
            get{ return treeNode;}
            set{ treeNode = value;}
        }

        /// <summary>
        /// Gets or sets the node type for a component
        /// </summary>
        [XmlIgnore()]
        public NodeType NodeType
        {
            get{ return nodeType;}
            set{ nodeType = value;}
        }

        /// <summary>
        /// Gets or sets the imageindex for a component
        /// </summary>
        [XmlIgnore()]
        public int ImageIndex
        {
            get{ return imageIndex;}
            set{ imageIndex = value;}
        }

        /// <summary>
        /// Gets or sets the selected imageindex for a component
        /// </summary>
        [XmlIgnore()]
        public int SelectedImageIndex
        {
            get{ return selectedImageIndex;}
            set{ selectedImageIndex = value;}
        }

        /// <summary>
        /// Gets a value indicating whether the node is visible in the editable CommandTree
        /// </summary>
        [XmlIgnore()]
        public bool VisibleInEditableTree
        {
            // Read-only to callers; only derived classes change visibility, through the protected
            // fields.
            get { return visibleInEditableTree; }
        }
        /// <summary>
        /// Gets a value indicating whether the node is visible in the view only CommandTree
        /// </summary>
        [XmlIgnore()]
        public bool VisibleInViewOnlyTree
        {
            get { return visibleInViewOnlyTree; }
        }
        /// <summary>
        /// Gets or sets the notes for a component
        /// </summary>
        [XmlElement()]
        public virtual string Notes
        {
            get{ return this.notes;}
            // Null becomes an empty string, so in this class Notes never returns null.
            set{ this.notes=value == null ? string.Empty:value;}
        }

        /// <summary>
        /// Gets or sets the name for a component
        /// </summary>
        [XmlAttribute()]
        public virtual string Name
        {
            // Written as an XML attribute; XmlSerializer skips it when NameSpecified is false,
            // pairing the two by the Specified suffix, so renaming either side breaks that link.
            get{ return this.name;}
            set{ this.name=value == null ? string.Empty:value;}
        }
        /// <summary>
        /// Gets or sets the ID for a component
        /// </summary>
        [XmlAttribute()]
        public virtual int ID
        {
            get{ return id;}
            set{ id = value;}
        }

        /// <summary>
        /// Gets or sets the enabled flag for a component
        /// </summary>
        [XmlAttribute()]
        public virtual bool  Enabled
        {
            // Starts true; like the other attributes it is left out of the XML when its Specified
            // flag is false.
            get{ return enabled;}
            set{ this.enabled =value;}
        }
        #endregion
    }
}
