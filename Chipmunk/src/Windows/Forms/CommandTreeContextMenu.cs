/*
 * Builds the right-click menu of the command tree view. It holds the CommandMenu items, then a
 * separator, then Import Folder and Export Folder. ConfigureMenuItemsToDisplay lets CommandMenu
 * set up its items for the selected node type, then enables import and export from that node and
 * the trial limit. The indexed properties find items only by position.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Chipmunk.Common;

namespace Chipmunk.Windows.Forms
{
	internal class CommandTreeContextMenu : ContextMenuStrip
	{
		#region Constructors

		internal CommandTreeContextMenu(CommandTreeView commandTreeView)
		{
			this.commandMenu = new CommandMenu(commandTreeView);
			this.commandTreeView = commandTreeView;
			InitializeCustomMenuComponent();
		}

		#endregion
		#region Properties

		/// <summary>
		/// Index 16, like the other fixed indices, depends on how many entries
		/// CommandMenu.MenuItemArray supplies. Changing that count shifts every item.
		/// </summary>
		internal CommandMenuItem ToggleSettingMenuItem
		{
			get
			{
				return (CommandMenuItem) this.Items[16];
			}
		}

		internal CommandMenuItem TestRunMenuItem
		{
			get
			{
				return (CommandMenuItem) this.Items[17];
			}
		}

		internal CommandMenuItem Visualize
		{
			get
			{
				return (CommandMenuItem) this.Items[18];
			}
		}

		internal CommandMenuItem ImportFolderMenuItem
		{
			get
			{
				return (CommandMenuItem) this.Items[20];
			}
		}

		internal CommandMenuItem ExportFolderMenuItem
		{
			get
			{
				return (CommandMenuItem) this.Items[21];
			}
		}

		#endregion
		#region Methods

		internal void ConfigureMenuItemsToDisplay(NodeType selectedNodeType)
		{
			commandMenu.DisplayMenu(selectedNodeType);

			CommandTreeNode ct_node = (CommandTreeNode) this.commandTreeView.SelectedNode;

			// A type passes when all its flags lie within the mask. For example, Folder & (Root |
			// Folder) equals Folder, so Folder passes, and Root passes the same way.
			const NodeType folder = Common.NodeType.Root | Common.NodeType.Folder;
			bool folderNodeSelected = (folder & ct_node.NodeType) == ct_node.NodeType;

			// Outside Activated mode, import stays disabled once the tree holds the trial limit of
			// items, whatever is selected.
			if (Common.StateService.LicenseMode != Common.LicenseMode.Activated &&
			    this.commandTreeView.GetNodeCount(true) >= Common.StateService.TrialItemLimit)
			{
				this.Items[20].Enabled = false;
			}
			else
			{
				this.Items[20].Enabled = ct_node != null &&
					folderNodeSelected == true;
			}

			// Export applies to Folder nodes only, so the Root node cannot be exported.
			this.Items[21].Enabled = ct_node != null &&
				ct_node.NodeType == NodeType.Folder;
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}

			base.Dispose(disposing);
		}
		#region Generated Code

		private System.ComponentModel.IContainer components;
		private CommandMenu commandMenu;
		private CommandTreeView commandTreeView;

		private void InitializeCustomMenuComponent()
		{
			// The separator and the two folder items must follow the command menu items, so that
			// they land at the indices the properties use.
			this.Items.AddRange(commandMenu.MenuItemArray);
			this.Items.Add(new CommandMenuSeparator(MenuItemType.Other));
            var menuItem = new CommandMenuItem
            {
                Text = @"&Import Folder", 
                Image = Chipmunk.Properties.Resources.ImportFolder, 
                ImageTransparentColor = Color.Magenta,
                ShortcutKeys = Keys.I | Keys.Control, 
                ShowShortcutKeys = true, 
                MenuItemType = MenuItemType.Other,
                EventHandler = new System.EventHandler(commandTreeView.ImportFolder)
            };
            Items.Add(menuItem);
			menuItem = new CommandMenuItem();
			menuItem.Text = @"&Export Folder";
			menuItem.Image = Chipmunk.Properties.Resources.ExportFolder;
			menuItem.ImageTransparentColor = Color.Magenta;
			menuItem.ShortcutKeys = Keys.E | Keys.Control;
			menuItem.ShowShortcutKeys = true;
			menuItem.MenuItemType = Common.MenuItemType.Other;
			menuItem.EventHandler = new System.EventHandler(commandTreeView.ExportFolder);
			this.Items.Add(menuItem);
		}

		#endregion
	}
}
