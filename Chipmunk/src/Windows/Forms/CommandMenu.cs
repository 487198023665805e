/*
 * Builds the tree view's context menu as one flat list of ToolStripItems and turns each item on or
 * off for the selected node. The constructor fills the list once through CreateMenus, which binds
 * each item to a handler method on the CommandTreeView it was given. DisplayMenu then reads the
 * selection, the tree's node count, the license mode and the view's temporary copy node, and sets
 * each item's Enabled flag by fixed index. Those indices depend on the exact order in CreateMenus,
 * separators included, so inserting or moving an item shifts every index after it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Chipmunk.Common;
using Chipmunk.Interfaces;

namespace Chipmunk.Windows.Forms
{
    /// <summary>
    /// Summary description for CommandMenu.
    /// </summary>
    internal class CommandMenu : System.Collections.IEnumerable
    {
        #region Declarations

        /// <summary>
        /// Top-level items in creation order are 0 Cut, 1 Copy, 2 Paste, 4 Delete, 5 Rename, 7 to
        /// 10 Add Folder, Macro, Command and Event, 12 to 14 Expand, Collapse and Collapse All, 16
        /// Toggle Setting, 17 Test Run and 18 Visualize. Indices 3, 6, 11 and 15 are separators.
        /// </summary>
        private MenuItemCollection items;


        private CommandTreeView treeview;

        #endregion

        #region Constructors

        internal CommandMenu(CommandTreeView treeview)
        {
            items = new MenuItemCollection();
            this.treeview = treeview;
            // Must follow the treeview assignment, because CreateMenus binds its handlers to
            // methods of treeview.
            CreateMenus();
        }
        #endregion

        internal MenuItemCollection MenuItemCollection
        {
            get { return items; }
        }

        internal ToolStripItem[] MenuItemArray
        {
            // Returns a new array on each call, so changing the array does not touch the
            // collection.
            get { return this.MenuItemCollection.ToArray(); }
        }

        #region Methods
        internal void DisplayMenu(NodeType selectedNodeType)
        {
            // SelectedNode is dereferenced without a check, so a node must be selected before this
            // is called. The root has no parent, so it cannot be cut.
            items[0].Enabled = treeview.SelectedNode.Parent == null ? false : true;

            // Check if we are in Trial mode, then also check if we have max nodes is in effect...
            if (StateService.LicenseMode != LicenseMode.Activated)
            {
                // In trial mode, Copy is blocked once the selected node's descendants plus all
                // nodes in the tree reach the limit. For example, with a limit of 50, 40 nodes in
                // the tree and 10 below the selection, 50 >= 50 turns Copy off.
                if (treeview.SelectedNode.GetNodeCount(true) + treeview.GetNodeCount(true) >= StateService.TrialItemLimit)
                    items[1].Enabled = false;
                else
                    items[1].Enabled = treeview.SelectedNode.Parent == null ? false : true;
            }
            else 
                items[1].Enabled = treeview.SelectedNode.Parent == null ? false : true;
            
            //Paste Temporary Copy
            //  Disable if a parent node copy is trying to be pasted into one of it's children nodes.
            //  Disable if the Temporary node copy is not valid for the selected CommandTreeNode.IsValidTargetOf
            items[2].Enabled = false;
            // Paste is allowed only when there is both a selection and a stored copy. The copy
            // must also not be an ancestor of the selection, which would paste a node into its own
            // subtree, and the selection must accept the copy as a valid target.
            items[2].Enabled =
                (treeview.SelectedNode == null ||
                 treeview.TemporaryCopyNode == null ||
                 treeview.TemporaryCopyNode.IsAncestorOf(((CommandTreeNode)treeview.SelectedNode)) ||
                 !((CommandTreeNode)treeview.SelectedNode).IsValidTargetOf(treeview.TemporaryCopyNode)) ? false : true;

            // Maps the node type to the MenuGroup member of the same name. For example,
            // NodeType.Macro becomes MenuGroup.Macro, which is Command | Event | Delete | Rename.
            // Payload and Variable have no MenuGroup member, so Enum.Parse throws
            // ArgumentException for them.
            MenuItemType menuItemType = (MenuItemType)Enum.Parse(typeof(MenuGroup), selectedNodeType.ToString());

            // Enable or disable menu items based on the selected node type.
            items[4].Enabled = ((menuItemType & MenuItemType.Delete) == MenuItemType.Delete);
            // The Root group is Folder alone, so Delete and Rename are both off for the root.
            items[5].Enabled = ((menuItemType & MenuItemType.Rename) == MenuItemType.Rename);

            // Check if in trial, then check max nodes is in effect...
            if (StateService.LicenseMode != LicenseMode.Activated && treeview.GetNodeCount(true) >= StateService.TrialItemLimit)
            {
                // In trial mode, all four Add items go off once the tree's total node count
                // reaches the limit, whatever the node type.
                items[7].Enabled = false;
                items[8].Enabled = false;
                items[9].Enabled = false;
                items[10].Enabled = false;
            }
            else
            {
                // Each Add item follows its flag in the group. For example, a selected Command has
                // Event | Delete | Rename, so only Add Event stays on.
                items[7].Enabled = ((menuItemType & MenuItemType.Folder) == MenuItemType.Folder);
                items[8].Enabled = ((menuItemType & MenuItemType.Macro) == MenuItemType.Macro);
                items[9].Enabled = ((menuItemType & MenuItemType.Command) == MenuItemType.Command);
                items[10].Enabled = ((menuItemType & MenuItemType.Event) == MenuItemType.Event);
            }
            // Toggle Setting and Test Run are on only for Macro and Command nodes. Visualize and
            // the Expand and Collapse items are never changed here.
            items[16].Enabled = ((selectedNodeType & (NodeType.Macro | NodeType.Command)) != 0);
            items[17].Enabled = ((selectedNodeType & (NodeType.Macro | NodeType.Command)) != 0);


        }

        private void CreateMenus()

        {
            CommandMenuItem item;

            // Cut, Copy and Paste carry MenuItemType.Other. Their Enabled state comes from the
            // selection checks in DisplayMenu, not from menu groups.
            item = new CommandMenuItem();
            item.Text = "C&ut";
            item.ShortcutKeys = Keys.Control | Keys.X;
            item.ShowShortcutKeys = true;
            item.EventHandler = new EventHandler(treeview.Cut);
            item.Image = Properties.Resources.Cut;
            item.MenuItemType = MenuItemType.Other;
            this.MenuItemCollection.Add(item as ToolStripItem);

            item = new CommandMenuItem();
            item.Text = "&Copy";
            item.ShortcutKeys = Keys.Control | Keys.C;
            item.ShowShortcutKeys = true;
            item.Image = Properties.Resources.Copy;
            item.MenuItemType = MenuItemType.Other;
            item.EventHandler = new EventHandler(treeview.Copy);
            this.MenuItemCollection.Add(item as ToolStripItem);

            item = new CommandMenuItem();
            item.Text = "&Paste";
            item.ShortcutKeys = Keys.Control | Keys.V;
            item.ShowShortcutKeys = true;
            item.Image = Properties.Resources.Paste;
            item.MenuItemType = MenuItemType.Other;
            item.EventHandler = new EventHandler(treeview.Paste);
            this.MenuItemCollection.Add(item as ToolStripItem);

            // Separators take an index too, which is why Delete sits at 4 rather than 3.
            this.MenuItemCollection.Add(new CommandMenuSeparator(MenuItemType.Other));

            item = new CommandMenuItem();
            item.Text = "&Delete";
            // These key codes OR together to 0x2E, which is the value of Keys.Delete, so the
            // shortcut is Ctrl+Delete.
            item.ShortcutKeys = Keys.RButton | Keys.MButton | Keys.Back | Keys.Space | Keys.Control;
            item.ShowShortcutKeys = true;
            item.Image = Properties.Resources.Delete;
            item.MenuItemType = MenuItemType.Delete;
            item.EventHandler = new EventHandler(treeview.Delete);
            this.MenuItemCollection.Add(item as ToolStripItem);

            item = new CommandMenuItem();
            item.Text = "&Rename";
            item.ShortcutKeys = Keys.R | Keys.Control;
            item.ShowShortcutKeys = true;
            item.MenuItemType = MenuItemType.Rename;
            item.EventHandler = new EventHandler(treeview.Rename);
            this.MenuItemCollection.Add(item as ToolStripItem);


            this.MenuItemCollection.Add(new CommandMenuSeparator(MenuItemType.Other));

            item = new CommandMenuItem();
            item.Text = "Add &Folder";
            item.Image = Properties.Resources.Library;
            item.ImageTransparentColor = System.Drawing.Color.Magenta;
            item.ShortcutKeys = Keys.Shift | Keys.Control | Keys.F;
            item.ShowShortcutKeys = true;
            item.MenuItemType = MenuItemType.Folder;
            // All four Add items share treeview.Add and differ only in text, image, shortcut and
            // MenuItemType.
            item.EventHandler = new EventHandler(treeview.Add);
            this.MenuItemCollection.Add(item as ToolStripItem);

            item = new CommandMenuItem();
            item.Text = "Add &Macro";
            item.Image = Properties.Resources.Macro;
            item.ImageTransparentColor = System.Drawing.Color.Magenta;
            item.ShortcutKeys = Keys.Shift | Keys.Control | Keys.M;
            item.ShowShortcutKeys = true;
            item.MenuItemType = MenuItemType.Macro;
            item.EventHandler = new EventHandler(treeview.Add);
            this.MenuItemCollection.Add(item as ToolStripItem);

            item = new CommandMenuItem();
            item.Text = "&Add Command";
            item.Image = Properties.Resources.Command;
            item.ImageTransparentColor = System.Drawing.Color.Magenta;
            item.ShortcutKeys = Keys.Shift | Keys.Control | Keys.C;
            item.ShowShortcutKeys = true;
            item.MenuItemType = MenuItemType.Command;
            item.EventHandler = new EventHandler(treeview.Add);
            this.MenuItemCollection.Add(item as ToolStripItem);

            item = new CommandMenuItem();
            item.Text = "Add &Event";
            item.Image = Properties.Resources.Event;
            item.ImageTransparentColor = System.Drawing.Color.Magenta;
            item.ShortcutKeys = Keys.Shift | Keys.Control | Keys.E;
            item.ShowShortcutKeys = true;
            item.MenuItemType = MenuItemType.Event;
            item.EventHandler = new EventHandler(treeview.Add);
            this.MenuItemCollection.Add(item as ToolStripItem);

            this.MenuItemCollection.Add(new CommandMenuSeparator(MenuItemType.Other));

            item = new CommandMenuItem();
            item.Text = "Expand";
            item.Image = Properties.Resources.Expand;
            item.ImageTransparentColor = System.Drawing.Color.Magenta;
            item.MenuItemType = MenuItemType.Other;
            item.EventHandler = new EventHandler(treeview.Expand);
            this.MenuItemCollection.Add(item as ToolStripItem);

            item = new CommandMenuItem();
            item.Text = "Collapse";
            item.Image = Properties.Resources.Collapse;
            item.ImageTransparentColor = System.Drawing.Color.Magenta;
            item.MenuItemType = MenuItemType.Other;
            item.EventHandler = new EventHandler(treeview.Collapse);
            this.MenuItemCollection.Add(item as ToolStripItem);

            item = new CommandMenuItem();
            item.Text = "Collapse All";
            item.MenuItemType = MenuItemType.Other;
            item.EventHandler = new EventHandler(treeview.CollapseAll);
            this.MenuItemCollection.Add(item as ToolStripItem);

            this.MenuItemCollection.Add(new CommandMenuSeparator(MenuItemType.Other));

            item = new CommandMenuItem();
            item.Text = "Toggle Setting";
            item.Image = Properties.Resources.Toggle;
            item.ShortcutKeys = Keys.Control | Keys.T;
            item.ShowShortcutKeys = true;
            item.MenuItemType = MenuItemType.Other;
            item.EventHandler = new EventHandler(treeview.ToggleSetting);
            this.MenuItemCollection.Add(item as ToolStripItem);

            item = new CommandMenuItem();
            item.Text = "Test Run";
            item.ShortcutKeys = Keys.F5;
            item.Image = Properties.Resources.Run;
            item.ShowShortcutKeys = true;
            item.MenuItemType = MenuItemType.Other;
            item.EventHandler = new EventHandler(treeview.TestRun);
            this.MenuItemCollection.Add(item as ToolStripItem);

            item = new CommandMenuItem();
            item.Text = "Visualize";
            item.Image = Properties.Resources.Visualize;
            item.MenuItemType = MenuItemType.Other;
            // Xml and Lua live in DropDownItems, not in the top-level collection. They have no
            // index in DisplayMenu and GetEnumerator does not return them.
            CommandMenuItem xml = new CommandMenuItem("Xml", Properties.Resources.Internet, MenuItemType.Other);
            xml.EventHandler = new EventHandler(treeview.VisualizeXml);
            item.DropDownItems.Add(xml);
            CommandMenuItem lua = new CommandMenuItem("Lua", Properties.Resources.Lua, MenuItemType.Other);
            lua.EventHandler = new EventHandler(treeview.VisualizeLua);
            item.DropDownItems.Add(lua);
            this.MenuItemCollection.Add(item as ToolStripItem);
        }
        #endregion

        #region IEnumerable Members

        public System.Collections.IEnumerator GetEnumerator()
        {
            // Yields the top-level items only, separators included.
            return items.GetEnumerator();
        }
        #endregion
    }
}
