/*
 * Turns a tree of ICommandTreeComponent objects into Windows Forms tree nodes and answers lookups
 * on it. CommandTree must be set first, because PopulateEditableTree(ICommandTreeView),
 * PopulateViewOnlyTree(TreeView) and GetCommandTreeItem(int) all read the root. The editable walk
 * links each component to its new node, sets Parent on branch children and writes
 * StateService.MaxID. The view-only walk builds nodes from copied values and leaves the components
 * untouched.
 */
using System.Windows.Forms;

using Chipmunk.CommandTree;
using Chipmunk.Common;
using Chipmunk.Interfaces;
using Chipmunk.Windows.Forms;

namespace Chipmunk.Data
{
    /// <summary>
    /// Represents the provider of data to an <see cref="Chipmunk.Windows.Forms.CommandTreeView"/>.
    /// </summary>
    internal class CommandTreeProvider : IDataProvider
    {

        /// <summary>
        /// Root of the tree. It is null until CommandTree is set, and the populate methods and
        /// GetCommandTreeItem(int) dereference it without a check.
        /// </summary>
        private ICommandTreeComponent commandTreeRoot;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Chipmunk.Data.CommandTreeProvider"/> class.
        /// </summary>
        internal CommandTreeProvider()
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// A Chipmunk <see cref="Chipmunk.CommandTree.CommandTreeBranch"/> containing the data used to populate the <see cref="Chipmunk.Windows.Forms.CommandTreeView"/>.
        /// </summary>
        public ICommandTreeComponent CommandTree
        {
            get
            {
                return this.commandTreeRoot;
            }
            set
            {
                this.commandTreeRoot = value;
            }
        }

        /// <summary>
        /// Set by PopulateEditableTree(ICommandTreeView). The as-cast leaves it null when the view
        /// is not a TreeView.
        /// </summary>
        private TreeView treeView;

        #endregion

        #region IDataProvider Members

        /// <summary>
        /// Fills an <see cref="Chipmunk.Interfaces.ICommandTreeView"/> with data from <see cref="Chipmunk.Data.CommandTreeProvider.CommandTree"/>.
        /// </summary>
        /// <param name="treeview"></param>
        public void PopulateEditableTree(ICommandTreeView treeview)
        {
            // Store as TreeView for later use...
            this.treeView = treeview as TreeView;

            PopulateEditableTree(this.CommandTree, treeview.Nodes);
        }        
        
        public void PopulateViewOnlyTree(TreeView treeview)
        {
            PopulateViewOnlyTree(this.CommandTree, treeview.Nodes);
        }
        
        public void PopulateClonedNodes(ICommandTreeComponent component, TreeNodeCollection nodes)
        {
            // Reuses the editable walk, so the given component and its branch descendants also get
            // Parent, TreeNode and MaxID updated, not just new nodes.
            PopulateEditableTree(component, nodes);
        }

        /// <summary>
        /// Counts the branch items of a component, payloads excluded.
        /// </summary>
        /// <param name="component">An <see cref="Chipmunk.Interfaces.ICommandTreeComponent"/>.</param>
        /// <returns>The number of items.</returns>
        public int GetTotalItems(ICommandTreeComponent component)
        {
            // Counts the component itself plus every branch below it, while a payload adds 0 and
            // its children are not visited. For example, a branch holding one childless
            // non-payload branch and one payload gives 1 + 1 + 0 = 2.
            return RecursiveCount(component);
        }

        /// <summary>
        /// Instantiates and returns an <see cref="Chipmunk.Interfaces.ICommandTreeComponent"/>.
        /// </summary>
        /// <param name="menuItemType">A <see cref="Chipmunk.Common.MenuItemType"/>.</param>
        /// <returns>An <see cref="Chipmunk.Interfaces.ICommandTreeComponent"/>.</returns>
        public ICommandTreeComponent GetCommandTreeItem(MenuItemType menuItemType)
        {
            // Matches single flag values only. Delete, Rename, Other or any combined value returns
            // null, so callers must check the result.
            switch (menuItemType)
            {
                case MenuItemType.Folder:
                    return new Folder();
                case MenuItemType.Macro:
                    return new Macro();
                case MenuItemType.Command:
                    return new Command();
                case MenuItemType.Event:
                    return new Event();
                default:
                    return null;
            }
        }
        
        /// <summary>
        /// Searches the <see cref="Chipmunk.Data.CommandTreeProvider.CommandTree"/> for a component with the given ID.
        /// </summary>
        /// <param name="nodeID"></param>
        /// <returns></returns>
        public ICommandTreeComponent GetCommandTreeItem(int nodeID)
        {
            if(this.CommandTree.ID == nodeID)
            {
                return this.CommandTree;
            }
            else

            {
                // The root was checked above. The first component the iterator yields with a
                // matching ID wins, so a duplicate ID hides any later item.
                CompositeIterator iterator = new CompositeIterator(this.CommandTree.GetEnumerator());

                while (iterator.MoveNext())
                {
                    // The cast throws if the iterator yields anything not derived from
                    // CommandTreeComponent.
                    CommandTreeComponent component = (CommandTreeComponent)iterator.Current;
                    if (component.ID == nodeID)
                    {
                        return component;
                    }
                }
            }
            return null;
        }
        #endregion
        #region Private Methods

        private void PopulateEditableTree(ICommandTreeComponent component, TreeNodeCollection nodes)
        {
            CommandTreeNode node = null;
            // An invisible component gets no node, but its branch children are still walked and
            // added to the same collection, so they appear one level up.
            if (component.VisibleInEditableTree) 
            {
                node = new CommandTreeNode(component);
                component.TreeNode = node;
                nodes.Add(node);
                // This is assigned once per visible component in pre-order, and what the MaxID
                // setter does with each ID decides the final value.
                StateService.MaxID = component.ID;
            }

            // The cast needs the component to implement ICommandTreeBranch, or it throws
            // InvalidCastException. Only children that are CommandTreeBranch are recursed, so
            // leaves get neither a node nor a Parent here.
            foreach (ICommandTreeComponent recursiveComponent in ((ICommandTreeBranch)component).CommandTreeComponents)
            {
                if (recursiveComponent is CommandTreeBranch)
                {
                    recursiveComponent.Parent = component;
                    PopulateEditableTree(recursiveComponent, node != null ? node.Nodes : nodes);
                }
            }




        }

        private void PopulateViewOnlyTree(ICommandTreeComponent component, TreeNodeCollection nodes)
        {
            // Unlike the editable walk, a hidden component drops its whole subtree.
            if (component.VisibleInViewOnlyTree)
            {
                // Built from copied values, so the node holds no component reference and the
                // component's TreeNode stays as it was.
                CommandTreeNode node = new CommandTreeNode(component.ID, component.NodeType, component.Name, component.ImageIndex, component.SelectedImageIndex, component.Enabled);
                nodes.Add(node);

                // Every child is recursed, so any visible component reached here must implement
                // ICommandTreeBranch or the cast throws.
                foreach (ICommandTreeComponent recursiveComponent in ((ICommandTreeBranch)component).CommandTreeComponents)
                {
                    PopulateViewOnlyTree(recursiveComponent, node.Nodes);
                }
            }
        }

        private int RecursiveCount(ICommandTreeComponent component)
        {
            if (component is CommandTreeBranch && component.NodeType != NodeType.Payload)
            {
                int count = 1;
                foreach (ICommandTreeComponent recursiveComponent in ((ICommandTreeBranch)component).CommandTreeComponents)
                {
                    count += RecursiveCount(recursiveComponent);
                }
                return count;
            }
            return 0;
        }
        #endregion
    }
}
