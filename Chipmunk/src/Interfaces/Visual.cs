using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Chipmunk.Common;

namespace Chipmunk.Interfaces
{
    /// <summary>
    /// An item of the command tree.
    /// </summary>
    public interface ICommandTreeComponent
    {
        NodeType NodeType { get; set; }
        int ImageIndex { get; set; }
        int SelectedImageIndex { get; set; }
        string Name { get; set; }
        string Notes { get; set; }
        /// <summary>
        /// Lookups return the first component with a matching ID.
        /// </summary>
        int ID { get; set; }
        bool Enabled { get; set; }
        /// <summary>
        /// When false, the provider creates no node for the component, but its branch children are
        /// still visited.
        /// </summary>
        bool VisibleInEditableTree { get; }
        /// <summary>
        /// When false, the component and its whole subtree are left out of the view-only tree.
        /// </summary>
        bool VisibleInViewOnlyTree { get; }
        ICommandTreeComponent Parent { get; set; }
        /// <summary>
        /// Populating the editable tree sets this; view-only population never does.
        /// </summary>
        ICommandTreeNode TreeNode { get; set; }
        ICommandTreeComponent Clone();
        ICommandTreeComponent this[int i] { get; set; }
        int Add(ICommandTreeComponent commandTreeComponent);
        void Remove(ICommandTreeComponent commandTreeComponent);
        void Insert(int i, ICommandTreeComponent commandTreeComponent);
        void RenameCommandTreeComponent(string name);
        void ToXml(XmlWriter xtw);
        void ToJson(StringBuilder sb);
        IEnumerator GetEnumerator();
    }

    /// <summary>
    /// An item of the command tree which holds other items.
    /// </summary>
    public interface ICommandTreeBranch : ICommandTreeComponent
    {
        /// <summary>
        /// The list is untyped, yet the provider casts every entry to ICommandTreeComponent, so it
        /// must hold nothing else.
        /// </summary>
        ArrayList CommandTreeComponents { get; set; }
    }

    /// <summary>
    /// A node showing a command tree item.
    /// </summary>
    public interface ICommandTreeNode
    {
        void Add(ICommandTreeNode node);
        TreeNodeCollection Nodes { get; }
    }

    /// <summary>
    /// A view showing the command tree.
    /// </summary>
    public interface ICommandTreeView
    {
        IDataProvider DataSource { get; set; }
        void Fill();
        void Add(ICommandTreeNode node);
        TreeNodeCollection Nodes { get; }
    }

    /// <summary>
    /// Provides the command tree data to a view.
    /// </summary>
    public interface IDataProvider
    {
        ICommandTreeComponent CommandTree { get; set; }
        void PopulateEditableTree(ICommandTreeView treeview);
        void PopulateViewOnlyTree(TreeView treeview);
        void PopulateClonedNodes(ICommandTreeComponent component, TreeNodeCollection nodes);
        /// <summary>
        /// Returns null for types that are not Folder, Macro, Command or Event.
        /// </summary>
        ICommandTreeComponent GetCommandTreeItem(MenuItemType menuItemType);
        /// <summary>
        /// Returns null when no component has the given ID.
        /// </summary>
        ICommandTreeComponent GetCommandTreeItem(int nodeID);
        /// <summary>
        /// Payloads count 0 and so do their children; leaves count 0.
        /// </summary>
        int GetTotalItems(ICommandTreeComponent component);
    }

    public interface IEvent : ICommandTreeBranch, ICommandTreeComponent
    {
        int AntiRepeat { get; set; }
    }

    /// <summary>
    /// Although a payload is a branch, GetTotalItems neither counts it nor descends into it.
    /// </summary>
    public interface IPayload : ICommandTreeBranch, ICommandTreeComponent
    {
        string EventString { get; set; }
        int DeviceID { get; set; }
    }

    public interface IScriptable
    {
        string ToLuaScript();
    }

    /// <summary>
    /// An interface implementing an object which has Enabled State.
    /// </summary>
    public interface IToggle
    {
        /// <summary>
        /// Gets or sets the Toggle Count. A value of -1, or int.MaxValue means infinite.
        /// </summary>
        int ToggleCount { get; set; }
        /// <summary>
        /// Gets or sets the Toggle Start.
        /// </summary>
        int ToggleStart { get; set; }
        /// <summary>
        /// Gets or sets the Toggle Current.
        /// </summary>
        int ToggleCurrent { get; set; }


    }

    public interface IVariable : ICommandTreeLeaf, ICommandTreeComponent
    {
        string Value { get; set; }
    }
}
