/*
 * A TreeView for editing a command tree whose nodes are CommandTreeNode objects wrapping command
 * tree components. Fill asks the IDataProvider in DataSource to populate the view, which then
 * offers drag and drop, cut, copy and paste, rename, add, delete and payload editing through
 * internal methods shaped as event handlers. Most operations act on SelectedNode, which MouseDown,
 * DragOver and double-click keep in step with the pointer. Drag state lives in dragNode from
 * ItemDrag to DragDrop, and clipboard state lives in tempCopyNode and DeleteOnCopy from Cut or
 * Copy to Paste.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Chipmunk.Interfaces;
using Chipmunk.Windows.Forms;
using Chipmunk.Common;

namespace Chipmunk.Windows.Forms
{
	internal class CommandTreeView : TreeView, ICommandTreeView
	{
		private IContainer components;
		/// <summary>
		/// Node waiting for Paste: the selected node itself after Cut, a clone after Copy. Paste
		/// returns without clearing it when the target lies inside it, and clears it after any
		/// other attempt.
		/// </summary>
		private CommandTreeNode tempCopyNode;
		/// <summary>
		/// Compared with each DragOver target so that scrolling and reselection run only when the
		/// pointer reaches a different node.
		/// </summary>
		private CommandTreeNode tempDropNode;		// Keeps track of node being draged over
		/// <summary>
		/// DragOver and DragDrop both read this, so they expect a drag started by this view's
		/// ItemDrag.
		/// </summary>
		private CommandTreeNode dragNode;			// Remembers drag & drop source

		private CommandTreeContextMenu commandTreeContextMenu = null;
		/// <summary>
		/// The CommandTreeContextMenu setter keeps this in step, and MouseUp shows the menu only
		/// while it is true.
		/// </summary>
		private bool commandTreeContextMenuIsEnabled = false;

		// CutAndPaste flags
		private bool DeleteOnCopy;

		/// <summary>
		/// Backs DataSource; Fill and Add use it, so it must be set before either runs.
		/// </summary>
		private IDataProvider dataProvider;

        private System.Windows.Forms.ImageList imageList1;

		/// <summary>
		/// InitializeComponent creates imageList1, so it must run before FillImageList adds to it.
		/// </summary>
		internal CommandTreeView()
		{
			this.InitializeComponent();
			this.FillImageList();
		}

		/// <summary>
		/// Images get indexes in the order they are added: Computer 0, Library 1, Macro 2, Command
		/// 3, Event 4. Magenta is made transparent in all but the first, and index 0 is the view's
		/// default image.
		/// </summary>
		void FillImageList()
		{
			this.imageList1.Images.Add( Chipmunk.Properties.Resources.Computer );
			this.imageList1.Images.Add( Chipmunk.Properties.Resources.Library, Color.Magenta );
			this.imageList1.Images.Add( Chipmunk.Properties.Resources.Macro, Color.Magenta );
			this.imageList1.Images.Add( Chipmunk.Properties.Resources.Command, Color.Magenta );
			this.imageList1.Images.Add( Chipmunk.Properties.Resources.Event, Color.Magenta );
		}

		#region MouseDown Event Handler
		/// <summary>
		/// Selects the node under the pointer for any button, so a right-click menu and the
		/// handlers that act on SelectedNode target the clicked node. Over empty space GetNodeAt
		/// gives null and the selection stays.
		/// </summary>
		private void CommandTreeView_MouseDown( object sender, MouseEventArgs e )
		{
			if ( this.GetNodeAt( e.X, e.Y ) is CommandTreeNode )
			{
				this.SelectedNode = this.GetNodeAt( e.X, e.Y );
			}
		}
		#endregion

		#region MouseUp Event Handler
		private void CommandTreeView_MouseUp( object sender, MouseEventArgs e )
		{
			if ( e.Button == MouseButtons.Right && this.commandTreeContextMenuIsEnabled )
			{
				Point newPoint = new Point( e.X, e.Y );
				CommandTreeNode tempNode = this.GetNodeAt( newPoint ) as CommandTreeNode;
				if ( tempNode == null )
				{  // we don't want to do anything 
					return;
				}
				Point screenPoint = this.PointToScreen( newPoint );
				Point controlPoint = this.PointToClient( screenPoint );
				// Menu items are chosen for the clicked node's type before the menu is shown.
				this.CommandTreeContextMenu.ConfigureMenuItemsToDisplay( tempNode.NodeType );
                
                this.CommandTreeContextMenu.Show(this, controlPoint);
			}
		}
		#endregion

		#region DragOver Event Handler
		private void CommandTreeView_DragOver( object sender, DragEventArgs e )
		{
			// DragEventArgs coordinates are in screen space, so they are converted to client
			// coordinates before hit-testing.
			Point formP  = this.PointToClient( new System.Drawing.Point( e.X, e.Y ) );
			CommandTreeNode targetNode = ( CommandTreeNode ) this.GetNodeAt( this.PointToClient( new Point( e.X, e.Y ) ) );

			if ( targetNode == null )
			{
				e.Effect = DragDropEffects.None;;
				return;
			}
			e.Effect = DragDropEffects.Move;

			// Scroll the tree
			if( this.tempDropNode != targetNode )
			{
				// With a height of 400 and the pointer at Y 300, the distance from the bottom is
				// 100, under half, so the next visible node scrolls into view. At Y 50 the
				// distance is 350, over half, so the previous one does.
				int numPixelsFromBottom = this.Height - formP.Y;

				if( numPixelsFromBottom < this.Height / 2 && 
					numPixelsFromBottom > 0 && 
					targetNode.NextVisibleNode != null )
					targetNode.NextVisibleNode.EnsureVisible();

				if( numPixelsFromBottom > this.Height / 2 && 
					numPixelsFromBottom < this.Height && 
					targetNode.PrevVisibleNode != null )
					targetNode.PrevVisibleNode.EnsureVisible();

				this.SelectedNode = targetNode;
				this.tempDropNode = targetNode;
			}
			// Check that source is a valid target
			if( !targetNode.IsValidTargetOf( this.dragNode ) && 
				!(targetNode.NodeType == this.dragNode.NodeType) )
				e.Effect = DragDropEffects.None;
			// Forbids dropping a node onto its own descendants by walking the target's ancestors.
			// The loop overwrites targetNode, so it must stay last.
			while ( ( targetNode = ( CommandTreeNode ) targetNode.Parent ) != null )
			{
				if( targetNode == this.dragNode )
					e.Effect = DragDropEffects.None;
			}
		}
		#endregion

		#region DragEnter Event Handler
		/// <summary>
		/// Move is accepted on entry; DragOver narrows it for each target node.
		/// </summary>
		private void CommandTreeView_DragEnter( object sender, System.Windows.Forms.DragEventArgs e )
		{
			e.Effect = DragDropEffects.Move;
		}
		#endregion

		#region ItemDrag Event Handler
		private void CommandTreeView_ItemDrag( object sender, System.Windows.Forms.ItemDragEventArgs e )
		{
			// Remembers and selects the source before DoDragDrop, which returns only when the drag
			// ends, so DragOver and DragDrop already see dragNode.
			this.dragNode = (CommandTreeNode)e.Item;
			this.SelectedNode = this.dragNode;
			this.DoDragDrop( e.Item, DragDropEffects.Move );
		}
		#endregion

		#region DragDrop Event Handler
		private void CommandTreeView_DragDrop( object sender, DragEventArgs e )
		{
			Point formP = this.PointToClient( new Point( e.X, e.Y ) );
			CommandTreeNode targetNode = ( CommandTreeNode ) this.GetNodeAt( formP );
			// Dropping a node onto itself does nothing. A valid parent target receives the node
			// through AddCommandTreeComponent, and a node of the same type through
			// InsertCommandTreeComponent; in both cases the node is removed from its old place
			// first, and any other target leaves the tree as it was.
			if( this.dragNode != targetNode )
			{
				if( targetNode.IsValidTargetOf( this.dragNode ) )
				{
					this.dragNode.RemoveCommandTreeItem();
					targetNode.AddCommandTreeComponent( this.dragNode );
				}
				else if ( targetNode.NodeType == this.dragNode.NodeType )
				{
					this.dragNode.RemoveCommandTreeItem();
					targetNode.InsertCommandTreeComponent( this.dragNode );
				}

				this.dragNode = null;
			}
		}
		#endregion

		#region AfterLabelEdit Event Handler
		private void CommandTreeView_AfterLabelEdit( object sender, System.Windows.Forms.NodeLabelEditEventArgs e )
		{
			// A null label means the edit ended without a change. A blank label is refused and
			// editing restarts on the same node.
			if ( e.Label != null )
			{
				if ( e.Label.Length > 0 )
				{
					// update the ICommandTreeComponent Name property
					((CommandTreeNode)e.Node).RenameCommandTreeComponent( e.Label );
					e.Node.EndEdit( false );
				}
				else
				{
					e.CancelEdit = true;
					MessageBox.Show( "The label cannot be blank", "Node Label Edit" );
					e.Node.BeginEdit();
				}
			}
			// Label editing is switched off after every edit, and Rename switches it back on.
			this.LabelEdit = false;
		}
		#endregion

		#region Methods to Modify the CommandTreeIems
		/// <summary>
		/// After adding, Rename puts the selected node into label editing.
		/// </summary>
		private void AddCommandTreeItem( ICommandTreeComponent commandTreeItem )
		{
			((CommandTreeNode)this.SelectedNode).AddCommandTreeComponent( commandTreeItem );
			this.Rename( null, null );
		}

		private void RemoveCommandTreeItem()
		{
			((CommandTreeNode)this.SelectedNode).RemoveCommandTreeItem();

			// Raising AfterSelect for the node now selected lets listeners refresh after the
			// removal.
			TreeViewEventArgs e = new TreeViewEventArgs( this.SelectedNode, TreeViewAction.Unknown );
			this.OnAfterSelect( e );
		}
		#endregion

		#region Menu Implementation
		#region Properties
		/// <summary>
		/// Non-null while a cut or copied node waits for Paste.
		/// </summary>
		internal CommandTreeNode TemporaryCopyNode
		{
			get { return this.tempCopyNode; }
		}

		internal CommandTreeContextMenu CommandTreeContextMenu
		{
			get { return this.commandTreeContextMenu; }
			set 
			{ 
				this.commandTreeContextMenu = value;
				if ( this.CommandTreeContextMenu != null )
				{
					this.commandTreeContextMenuIsEnabled = true;
				}
				else
				{  
					this.commandTreeContextMenuIsEnabled = false;
				}
			}
		}
		#endregion

		#region Window Event Handlers
        /// <summary>
        /// Only a node with a parent is marked for removal on Paste; for a root the flag keeps
        /// whatever value it had.
        /// </summary>
        internal void Cut( object sender, EventArgs e ) 
		{	// this deletes the node from its parent, also
			if ( SelectedNode.Parent != null )
			{
				this.DeleteOnCopy = true; 
			}
			this.tempCopyNode = (CommandTreeNode)this.SelectedNode;
		}
        internal void Copy( object sender, EventArgs e ) 
		{	
			this.DeleteOnCopy = false;
			// A clone is held so the source stays where it is when the copy is pasted.
			this.tempCopyNode = ((CommandTreeNode)this.SelectedNode).Clone();

		}
        internal void Paste( object sender, EventArgs e ) 
		{
			// Handles cut and copy, and prevents pasting into an orphaned location
			if( this.tempCopyNode != null && this.SelectedNode != null )
			{
				CommandTreeNode targetNode = ( CommandTreeNode ) this.SelectedNode;
				// A node cannot be pasted onto itself or into its own subtree.
				for( TreeNode node = targetNode; node != null; node = node.Parent )
				{
					if( node == this.tempCopyNode )
						return;
				}
				// Same placement rules as DragDrop: a valid parent adds the node as a child, and a
				// node of the same type takes it through InsertCommandTreeComponent. After Cut the
				// node is first removed from its old place.
				if( targetNode.IsValidTargetOf( this.tempCopyNode ) )
				{
					if( this.DeleteOnCopy == true )
					{	// if previous call was cut, will delete
						this.tempCopyNode.RemoveCommandTreeItem();
					}
					targetNode.AddCommandTreeComponent( this.tempCopyNode );
				}
				else if ( targetNode.NodeType == this.tempCopyNode.NodeType )
				{
					if( this.DeleteOnCopy == true )
					{	// if previous call was cut, will delete
						this.tempCopyNode.RemoveCommandTreeItem();
					}
					targetNode.InsertCommandTreeComponent( this.tempCopyNode );
				}

				// alway clear the tempCopyNode
				this.tempCopyNode = null;
			}
		}
        internal void Delete( object sender, EventArgs e ) 
		{
			// A root node has no parent and cannot be deleted.
			if ( this.SelectedNode != null && this.SelectedNode.Parent != null ) 
			{
				this.RemoveCommandTreeItem();
			}
		}
        internal void Rename( object sender, EventArgs e ) 
		{
			if ( this.SelectedNode != null ) 
			{
				// LabelEdit must be true before BeginEdit, which otherwise throws
				// InvalidOperationException.
				this.LabelEdit = true;
				if ( !this.SelectedNode.IsEditing )
				{
					this.SelectedNode.BeginEdit();
				}
			}
		}
        internal void Add( object sender, EventArgs e ) 
		{
			if ( this.SelectedNode != null )
			{
				// Sender must be a CommandMenuItem; its MenuItemType picks the new item that
				// DataSource creates.
				MenuItemType menuItemType = ((CommandMenuItem)sender).MenuItemType;
				this.AddCommandTreeItem( this.DataSource.GetCommandTreeItem( menuItemType ) );
			}
		}
        internal void Expand( object sender, EventArgs e ) 
		{
			if ( this.SelectedNode != null ) 
			{
				// BeginUpdate and EndUpdate stop the view from repainting for each node while the
				// subtree expands.
				BeginUpdate();
				this.SelectedNode.ExpandAll();
				EndUpdate();
			}
		}
        internal void Collapse( object sender, EventArgs e ) 
		{
			if ( this.SelectedNode != null ) 
			{
				BeginUpdate();
				this.SelectedNode.Collapse();
				EndUpdate();
			}
		}
        internal void CollapseAll( object sender, EventArgs e ) 
		{
			// Expects at least one root. Everything collapses, the first root reopens if it has
			// children, and that root becomes the selection.
			base.BeginUpdate();
			base.CollapseAll();
			if( this.Nodes[0].Nodes.Count > 0 ) 
			{
				this.Nodes[0].Expand();
			}
			this.SelectedNode = this.Nodes[0];
			base.EndUpdate();
		}
        internal void ToggleSetting( object sender, EventArgs e )
		{
			EventService.GetInstance().ResetAllToggles();
		}
        internal void TestRun( object sender, EventArgs e )
		{
			CommandTreeNode node = this.SelectedNode as CommandTreeNode;
			// Only branch components can be test-run; a leaf or an empty selection is ignored.
			if ( node != null && node.CommandTreeComponent is ICommandTreeBranch )
			{
				EventService.GetInstance().TestRunAsync( (ICommandTreeBranch)node.CommandTreeComponent, null );
			}
		}
        internal void ImportFolder( object sender, EventArgs e )
		{
			FileIO.ImportFolder( this.SelectedNode );
		}
        internal void ExportFolder( object sender, EventArgs e )
		{
			CommandTreeNode node = this.SelectedNode as CommandTreeNode;
			if ( node != null )
			{
				// A leaf component gives null from the cast, and that null is what ExportFolder
				// receives.
				FileIO.ExportFolder( node.CommandTreeComponent as ICommandTreeBranch );
			}
		}
		/// <summary>
		/// Opens the editing dialog of a Chipmunk command for the selected Command node; the edited
		/// payload replaces the node's payload. Cancel leaves it as it was.
		/// </summary>
        internal void EditCommand( Chipmunk.Factory.ChipmunkCommand chipmunkCommand )
		{
			CommandTreeNode node = this.SelectedNode as CommandTreeNode;
			Chipmunk.CommandTree.Command command = node == null ? null : node.CommandTreeComponent as Chipmunk.CommandTree.Command;
			if ( command == null )
			{
				return;
			}

			// Launch gets the command itself, but SetCommandPayload reads SelectedNode again, so
			// the selection must not change while the dialog is open.
			this.SetCommandPayload( chipmunkCommand.Launch( command ) );
		}
		/// <summary>
		/// Makes payload the payload of the selected Command node, replacing the one it had; null
		/// (a cancelled dialog) leaves it as it was.
		/// </summary>
        internal void SetCommandPayload( Chipmunk.CommandTree.Payload payload )
		{
			CommandTreeNode node = this.SelectedNode as CommandTreeNode;
			Chipmunk.CommandTree.Command command = node == null ? null : node.CommandTreeComponent as Chipmunk.CommandTree.Command;
			if ( command == null || payload == null )
			{
				return;
			}

			// The old payload is removed before the new one is added, so the new one replaces it
			// rather than joining it.
			Chipmunk.CommandTree.Payload old = command.GetPayload();
			if ( old != null )
			{
				command.Remove( old );
			}
			command.Add( payload );
			StateService.CommandTreeChanged = true;
		}
		/// <summary>
		/// Makes payload the payload of the selected Event node, replacing the one it had.
		/// </summary>
        internal void SetEventPayload( Chipmunk.CommandTree.Payload payload )
		{
			CommandTreeNode node = this.SelectedNode as CommandTreeNode;
			Chipmunk.CommandTree.Event e = node == null ? null : node.CommandTreeComponent as Chipmunk.CommandTree.Event;
			if ( e == null )
			{
				return;
			}

			Chipmunk.CommandTree.Payload old = e.GetPayload();
			if ( old != null )
			{
				e.Remove( old );
			}
			e.Add( payload );
			StateService.CommandTreeChanged = true;
		}
		/// <summary>
		/// Writes the XML of the selected item as HTML through the XmlXsl style sheet that ships
		/// beside Chipmunk.exe, and opens it in the browser.
		/// </summary>
        internal void VisualizeXml( object sender, EventArgs e )
		{
			CommandTreeNode node = this.SelectedNode as CommandTreeNode;
			if ( node == null )
			{
				return;
			}

			System.IO.StringWriter xml = new System.IO.StringWriter();
			// The writer is disposed before xml is read, which flushes everything into the
			// StringWriter.
			using ( System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create( xml ) )
			{
				node.CommandTreeComponent.ToXml( writer );
			}

			System.Xml.Xsl.XslCompiledTransform transform = new System.Xml.Xsl.XslCompiledTransform();
			// The style sheet's file name comes from settings and is resolved against the
			// application's startup folder.
			transform.Load( System.IO.Path.Combine( Application.StartupPath, Chipmunk.Properties.Settings.Default.XmlXsl ) );

			// The name is fixed for each node ID, so a new visualization of a node overwrites the
			// last one. For ID 42 the file is Chipmunk-42.html in the temp folder, with the enum
			// name lowercased.
			string file = System.IO.Path.Combine( System.IO.Path.GetTempPath(), "Chipmunk-" + node.ID + "." + VisualizeFormat.Html.ToString().ToLower() );
			using ( System.Xml.XmlReader reader = System.Xml.XmlReader.Create( new System.IO.StringReader( xml.ToString() ) ) )
			using ( System.Xml.XmlWriter html = System.Xml.XmlWriter.Create( file, transform.OutputSettings ) )
			{
				transform.Transform( reader, html );
			}

			// Process.Start on a file path opens it with the program associated with its
			// extension.
			System.Diagnostics.Process.Start( file );
		}
		/// <summary>
		/// Shows the Lua form of the selected macro, command or event in the script editor.
		/// </summary>
        internal void VisualizeLua( object sender, EventArgs e )
		{
			CommandTreeNode node = this.SelectedNode as CommandTreeNode;
			IScriptable scriptable = node == null ? null : node.CommandTreeComponent as IScriptable;
			if ( scriptable != null )
			{
				PluginHost.GetInstance().LaunchLuaScriptEditor( scriptable.ToLuaScript() );
			}
		}
		private void CommandTreeView_NodeMouseDoubleClick( object sender, TreeNodeMouseClickEventArgs e )
		{
			// A command node holding a Chipmunk command payload opens that command's dialog.
			CommandTreeNode node = e.Node as CommandTreeNode;
			Chipmunk.CommandTree.Command command = node == null ? null : node.CommandTreeComponent as Chipmunk.CommandTree.Command;
			Chipmunk.CommandTree.Payload payload = command == null ? null : command.GetPayload();
			// A dialog opens only for a payload with DeviceID 0 whose EventString is exactly the
			// name of a CommandType member, and that name picks the ChipmunkCommand from
			// StateService. The node is selected first because EditCommand reads SelectedNode.
			if ( payload != null && payload.DeviceID == 0 && Enum.IsDefined( typeof( CommandType ), payload.EventString ) )
			{
				this.SelectedNode = node;
				this.EditCommand( StateService.ChipmunkCommands[ (CommandType)Enum.Parse( typeof( CommandType ), payload.EventString ) ] );
			}
		}
		#endregion
		#endregion

		#region Dispose
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // CommandTreeView
            // 
            this.HideSelection = false;
            this.ImageIndex = 0;
            this.ImageList = this.imageList1;
            this.Indent = 19;
            this.SelectedImageIndex = 0;
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.CommandTreeView_DragDrop);
            this.DragOver += new System.Windows.Forms.DragEventHandler(this.CommandTreeView_DragOver);
            this.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.CommandTreeView_AfterLabelEdit);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.CommandTreeView_MouseUp);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.CommandTreeView_DragEnter);
            this.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.CommandTreeView_ItemDrag);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.CommandTreeView_MouseDown);
            this.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.CommandTreeView_NodeMouseDoubleClick);
            this.ResumeLayout(false);

        }

		#endregion
		#region ICommandTreeView implementation
		public IDataProvider DataSource
		{
			get { return this.dataProvider; }
			set { this.dataProvider = value; }
		}

		public void Fill()
		{
            // The cursor is restored in finally even if population throws.
            Cursor.Current = Cursors.WaitCursor;
			
			try
			{
				BeginUpdate();
				this.Nodes.Clear();

				this.dataProvider.PopulateEditableTree( this );

				// Counting with subtrees gives more than zero exactly when there is a root, which
				// then becomes the selection.
				if ( this.GetNodeCount( true ) > 0 ) 
				{
					SelectedNode = Nodes[0];
				}

				EndUpdate();
			}
			finally{
                Cursor.Current = Cursors.Default;
			}
		}
		
		public void Add( ICommandTreeNode node )
		{
			// The data provider must pass CommandTreeNode objects; any other ICommandTreeNode
			// fails the cast.
			this.Nodes.Add( ( CommandTreeNode ) node );
		}

		TreeNodeCollection ICommandTreeView.Nodes
		{
			get { return Nodes; }
		}
		#endregion
	}
}
