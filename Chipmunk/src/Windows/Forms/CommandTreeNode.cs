using System;
using System.Drawing;
using System.Windows.Forms;

using Chipmunk.Common;
using Chipmunk.Interfaces;

namespace Chipmunk.Windows.Forms
{
	internal class CommandTreeNode : TreeNode, ICommandTreeNode
	{
		private NodeType nodeType;
		private int id;

		private ICommandTreeComponent commandTreeComponent;

		internal CommandTreeNode(int id, NodeType nodeType, string name,
			int imageIndex, int selectedImageIndex, bool enabled)
		{
			this.NodeType = nodeType;
			this.ID = id;
			Text = name;
			ImageIndex = imageIndex;
			SelectedImageIndex = selectedImageIndex;
			BackColor = (enabled ? Color.White : Color.LightGray);
			ForeColor = (enabled ? Color.Black : Color.DarkGray);
		}

		internal CommandTreeNode(ICommandTreeComponent commandTreeComponent)
		{
			this.CommandTreeComponent = commandTreeComponent;

			// An ID of 0 means none has been assigned yet, so a fresh one is taken and written
			// back to the component.
			if (this.CommandTreeComponent.ID == 0)
			{
				this.CommandTreeComponent.ID = StateService.GetNextID();
			}

			this.ID = this.CommandTreeComponent.ID;
			this.NodeType = this.CommandTreeComponent.NodeType;
			Text = this.CommandTreeComponent.Name;
			ImageIndex = this.CommandTreeComponent.ImageIndex;
			SelectedImageIndex = this.CommandTreeComponent.SelectedImageIndex;
			BackColor = (this.CommandTreeComponent.Enabled ? Color.White : Color.LightGray);
			ForeColor = (this.CommandTreeComponent.Enabled ? Color.Black : Color.DarkGray);
		}

		internal int ID
		{
			get
			{
				return id;
			}
			set
			{
				id = value;
			}
		}

		internal NodeType NodeType
		{
			get
			{
				return nodeType;
			}
			set
			{
				nodeType = value;
			}
		}

		internal ICommandTreeComponent CommandTreeComponent
		{
			get
			{
				return commandTreeComponent;
			}
			set
			{
				commandTreeComponent = value;
			}
		}

		internal void RemoveCommandTreeItem()
		{
			// remove the item from the parent's CommandTreeComponent collection
			((CommandTreeNode)this.Parent).CommandTreeComponent.Remove(this.CommandTreeComponent);

			// remove the item from the parent's nodes
			Parent.Nodes.Remove(this);

			// set the dirty bit to true
			StateService.CommandTreeChanged = true;
		}

		/// <summary>
		/// The new node goes right after the last sibling of the same NodeType, or at the end if
		/// there is none, so nodes stay grouped by type.
		/// </summary>
		internal void AddCommandTreeComponent(ICommandTreeComponent commandTreeComponent)
		{
			// set the count to the number of nodes in the current parent node
			int index = Nodes.Count;

			// search for existing nodes of the same class
			foreach (CommandTreeNode item in this.Nodes)
			{
				if (item.NodeType == commandTreeComponent.NodeType)
				{
					// set the index to the item we found + 1
					index = item.Index + 1;
				}
			}

			// get the treeView
			TreeView treeView = TreeView;

			// need to Invoke since the Insert can cause the ItemHeight to get retrieved
			InsertDelegate invoker = new InsertDelegate(Nodes.Insert);

			// insert the node at the proper index
			treeView.Invoke(invoker, new object[]{index,
				new CommandTreeNode(commandTreeComponent)});

			// update the commandTreeComponent with the new node
			commandTreeComponent.TreeNode = (CommandTreeNode)Nodes[index];

			// expand the node
			Expand();

			// The same index is used in the component list so the tree and the model stay in the
			// same order.
			this.CommandTreeComponent.Insert(index, commandTreeComponent);

			// select the new node
			this.TreeView.SelectedNode = Nodes[index];

			// set the dirty bit to true
			StateService.CommandTreeChanged = true;
		}

		internal void AddCommandTreeComponent(CommandTreeNode commandTreeNode)
		{
			// set the count to the number of nodes in the current parent node
			int index = Nodes.Count;

			// iterate through nodes in the current parent
			foreach (CommandTreeNode item in this.Nodes)
			{
				if (item.NodeType == commandTreeNode.nodeType)
				{
					// set the index to the item we found + 1
					index = item.Index + 1;
				}
			}

			// insert the node at the proper index
			Nodes.Insert(index, commandTreeNode);

			// expand the node
			Expand();

			this.CommandTreeComponent.Insert(index, commandTreeNode.CommandTreeComponent);

			// select the new node
			this.TreeView.SelectedNode = Nodes[index];

			// set the dirty bit to true
			StateService.CommandTreeChanged = true;
		}

		internal void InsertCommandTreeComponent(CommandTreeNode commandTreeNode)
		{
			// Inserting at this node's own index places the new node just before it and pushes
			// this node down by one.
			int index = Index;

			Parent.Nodes.Insert(index, commandTreeNode);

			// expand the node
			Expand();

			((CommandTreeNode)Parent).CommandTreeComponent.Insert(index, commandTreeNode.CommandTreeComponent);

			// select the new node
			this.TreeView.SelectedNode = Parent.Nodes[index];

			// set the dirty bit to true
			StateService.CommandTreeChanged = true;
		}

		internal void RenameCommandTreeComponent(string name)
		{
			this.CommandTreeComponent.RenameCommandTreeComponent(name);

			// set the dirty bit to true
			StateService.CommandTreeChanged = true;
		}

		internal bool IsAncestorOf(CommandTreeNode dragNode)
		{
			// Walks up from dragNode's parent. It returns true when this node is a strict
			// ancestor, and false at the root.
			while((dragNode = (CommandTreeNode)dragNode.Parent) != null)
			{
				if(dragNode == this)
				{
					return true;
				}
			}

			return false;
		}

		internal bool IsSiblingOf(CommandTreeNode dragNode)
		{
			CommandTreeNode currentSibling = (CommandTreeNode)dragNode.Parent.FirstNode;

			// Checking starts at the second child, so the first child is never reported as a
			// sibling.
			while((currentSibling = (CommandTreeNode)currentSibling.NextNode) != null)
			{
				if(currentSibling == this)
				{
					return true;
				}
			}

			return false;
		}

		internal bool IsValidTargetOf(CommandTreeNode dragNode)
		{
			// The node type's name is parsed as a MenuGroup value, whose bits say which node types
			// may be dropped here. An unmatched name throws.
			MenuItemType flags = (MenuItemType)Enum.Parse(typeof(MenuGroup),
				nodeType.ToString());

			if(((int)dragNode.NodeType & (int)flags) == 0)
				return false;
			else
				return true;
		}

		internal CommandTreeNode Clone()
		{
			// deep-clone the node
			ICommandTreeComponent clonedCommandTreeComponent =
				this.CommandTreeComponent.Clone();

			// retrieve the parent node tree
			TreeNodeCollection treeNodeCollection =
				new TreeNode().Nodes;

			// populate a parent node with the child
			((CommandTreeView)TreeView).DataSource.PopulateClonedNodes(
				clonedCommandTreeComponent, treeNodeCollection);

			// return clone
			return (CommandTreeNode)treeNodeCollection[0];
		}

		#region ICommandTreeNode

		public void Add(ICommandTreeNode node)
		{
			base.Nodes.Add((CommandTreeNode)node);
		}

		TreeNodeCollection ICommandTreeNode.Nodes
		{
			get
			{
				return base.Nodes;
			}
		}

		#endregion

		private delegate void InsertDelegate(int index, TreeNode node);
	}
}
