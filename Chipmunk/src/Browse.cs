/*
 * Shows the command tree read-only in a dialog and lets the user pick one item. The constructor
 * fills the tree from the data provider and preselects the item whose ID was passed in. The OK
 * handler copies the chosen command node's ID into ID, while Cancel leaves ID at its starting
 * value.
 */
namespace Chipmunk
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    using Chipmunk.Interfaces;
    using Chipmunk.Properties;
    using Chipmunk.Windows.Forms;

    /// <summary>
    /// Picks an item of the command tree; ID is the chosen item's ID.
    /// </summary>
    internal class Browse : Form
    {
        private TreeView treeView = new TreeView();
        /// <summary>
        /// Starts as the ID passed in and changes only when OK is accepted, so after Cancel it
        /// still holds the original ID.
        /// </summary>
        private int id;

        internal Browse(IDataProvider dataProvider, int id)
        {
            this.id = id;
            Text = "Browse Command Tree";
            Icon = Resources.AppIcon;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = false;
            ClientSize = new Size(360, 420);

            treeView.SetBounds(8, 8, 344, 370);
            treeView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            // Keeps the selected node highlighted while focus is on the buttons.
            treeView.HideSelection = false;
            // Redrawing is suspended while the provider adds the nodes.
            treeView.BeginUpdate();
            dataProvider.PopulateViewOnlyTree(treeView);
            treeView.EndUpdate();
            // Find returns null when no node has this ID, which leaves nothing selected.
            treeView.SelectedNode = Find(treeView.Nodes, id);
            if (treeView.SelectedNode != null)
            {
                treeView.SelectedNode.EnsureVisible();
            }

            Button buttonOK = new Button();
            buttonOK.Text = "OK";
            // OK has no DialogResult of its own; its click handler decides whether the dialog
            // closes.
            buttonOK.SetBounds(196, 386, 75, 26);
            buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonOK.Click += new EventHandler(this.buttonOK_Click);
            Button buttonCancel = new Button();
            buttonCancel.Text = "Cancel";
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.SetBounds(277, 386, 75, 26);
            buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            Controls.AddRange(new Control[] { treeView, buttonOK, buttonCancel });
            CancelButton = buttonCancel;
        }

        /// <summary>
        /// The ID of the chosen command tree item.
        /// </summary>
        internal int ID
        {
            get { return this.id; }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            CommandTreeNode node = treeView.SelectedNode as CommandTreeNode;
            // No selection, or a selected node that is not a CommandTreeNode, leaves the dialog
            // open and ID unchanged.
            if (node != null)
            {
                this.id = node.ID;
                DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// Depth-first search in tree order: each node is checked before its children and the first
        /// match wins. Nodes that are not CommandTreeNode never match, but their children are still
        /// searched.
        /// </summary>
        private static TreeNode Find(TreeNodeCollection nodes, int id)
        {
            foreach (TreeNode node in nodes)
            {
                CommandTreeNode commandTreeNode = node as CommandTreeNode;
                if (commandTreeNode != null && commandTreeNode.ID == id)
                {
                    return node;
                }
                TreeNode found = Find(node.Nodes, id);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
