/*
 * Tests the command tree's saving, loading, schema, copying and cut-and-paste against the shared
 * Chipmunk program fixture, whose global StateService every test reads and overwrites. Trees are
 * built by hand or through the data provider and installed as
 * StateService.CommandTreeProvider.CommandTree. They are then saved and reloaded through FileIO,
 * run by sending a Chipmunk event, or edited through a CommandTreeView. Because each test replaces
 * the same provider tree, the tests depend on their collection running them one at a time.
 */
extern alias chipmunk;
using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using chipmunk::Chipmunk.CommandTree;
using chipmunk::Chipmunk.Common;
using chipmunk::Chipmunk.Interfaces;
using chipmunk::Chipmunk.Properties;
using chipmunk::Chipmunk.Windows.Forms;
using Xunit;

namespace Chipmunk.Tests.Core
{
	using chipmunk::Chipmunk;

	/// <summary>
	/// Joining this collection hands the class the single ChipmunkProgram fixture, so the command
	/// and event lists and the event service exist before any test runs.
	/// </summary>
	[Collection("Chipmunk program")]
	public class CommandTreeTests
	{
		/// <summary>
		/// Both extensions must load back with FileType.Old, as the assertion below checks for
		/// each.
		/// </summary>
		[Theory]
		[InlineData(".xml")]
		[InlineData(".dat")]
		public void SavedTreeOpensAgainWithItsItemsAndParentLinks(string extension)
		{
			// built as the context menu and the command editor build it
			IDataProvider provider = StateService.CommandTreeProvider;
			Root root = new Root();
			ICommandTreeComponent folder = provider.GetCommandTreeItem(MenuItemType.Folder);
			ICommandTreeComponent macro = provider.GetCommandTreeItem(MenuItemType.Macro);
			Event e = (Event)provider.GetCommandTreeItem(MenuItemType.Event);
			// This value and the macro ID set below are read back after the reload to prove they
			// were written.
			e.AntiRepeat = 500;
			e.Add(StateService.ChipmunkEvents[EventType.OnChipmunkDusk].GetPayload());
			Command command = (Command)provider.GetCommandTreeItem(MenuItemType.Command);
			command.Add(StateService.ChipmunkCommands[CommandType.Wait].GetPayload("250"));
			root.Add(folder);
			folder.Add(macro);
			macro.Add(e);
			macro.Add(command);
			macro.ID = 7;
			provider.CommandTree = root;

			// A Guid in the name keeps parallel or repeated runs from sharing a file; the finally
			// block removes it even when an assertion fails.
			string path = Path.Combine(Path.GetTempPath(), "chipmunk-tree-" + Guid.NewGuid() + extension);
			try
			{
				FileIO.SerializeCommandTree(path);
				// Clearing the tree ensures that the cast below sees a tree that GetCommandTree
				// has just installed, not the one that was saved.
				provider.CommandTree = null;
				FileIO.GetCommandTree(path);

				Root loaded = (Root)provider.CommandTree;
				Assert.Equal(FileType.Old, StateService.FileType);
				// The loaded tree has the shape it was built with: root, then folder, then macro.
				Macro loadedMacro = (Macro)loaded[0][0];
				Assert.Equal(7, loadedMacro.ID);
				Event loadedEvent = loadedMacro.GetEvent();
				Assert.Equal(500, loadedEvent.AntiRepeat);
				Payload eventPayload = loadedEvent.GetPayload();
				Assert.Equal("OnChipmunkDusk", eventPayload.EventString);
				// the event service walks up from the event's payload to the macro it runs
				Assert.Same(loadedMacro, eventPayload.Parent.Parent);
				// Index 1 is the command because the event was added to the macro first, so child
				// order survives the round trip.
				Payload wait = ((Command)loadedMacro[1]).GetPayload();
				Assert.Equal("Wait", wait.EventString);
				Assert.Equal("250", ((Variable)wait[0]).Value);
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void SavingUnderAnotherExtensionReportsTheErrorAndKeepsTheTreeUnsaved()
		{
			// The tree is marked changed beforehand so the assertion below can show that the
			// failed save leaves the flag set.
			StateService.CommandTreeProvider.CommandTree = new Root();
			StateService.CommandTreeChanged = true;
			string path = Path.Combine(Path.GetTempPath(), "chipmunk-tree-" + Guid.NewGuid() + ".txt");
			string shown = null;
			// The save shows a modal message box, so it runs on its own STA thread whose modal
			// loop also drives the WinForms timer that closes the box.
			System.Threading.Thread ui = new System.Threading.Thread(() =>
			{
				// closes the message box that the save shows
				System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
				timer.Interval = 300;
				timer.Tick += delegate
				{
					// The handler closes only the first open form and stops the timer; if no form
					// is open yet, the next tick tries again.
					foreach (System.Windows.Forms.Form form in System.Windows.Forms.Application.OpenForms)
					{
						shown = form.Text;
						form.Close();
						timer.Stop();
						return;
					}
				};
				timer.Start();
				FileIO.SerializeCommandTree(path);
				timer.Dispose();
			});
			ui.SetApartmentState(System.Threading.ApartmentState.STA);
			ui.Start();
			// A join longer than ten seconds means the message box never closed.
			Assert.True(ui.Join(10000));

			Assert.Equal("Save File Error", shown);
			Assert.True(StateService.CommandTreeChanged);
			Assert.NotEqual(path, IsolatedStorage.Settings.FilePath);
			Assert.False(File.Exists(path));
		}

		[Fact]
		public void ShippedSampleIsValidAndSchemaRejectsAForeignElement()
		{
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.ValidationType = ValidationType.Schema;
			// Passing null as the target namespace lets the schema supply its own.
			settings.Schemas.Add(null, XmlReader.Create(new StringReader(Resources.CommandTreeXsd)));

			using (XmlReader reader = XmlReader.Create(Path.Combine(Path.GetDirectoryName(typeof(ChipmunkProgram).Assembly.Location), "sample.xml"), settings))
			{
				// Reading to the end is what validates; any schema error throws from Read.
				while (reader.Read())
				{
				}
			}

			string bad = "<Root Name=\"Root\" ID=\"1\" Enabled=\"true\" xmlns=\"http://www.quarotra.com/commandtree.xsd\"><Folder Name=\"F\" ID=\"2\" Enabled=\"yes\" /></Root>";
			using (XmlReader reader = XmlReader.Create(new StringReader(bad), settings))
			{
				// The read sits inside the lambda because validation errors surface only while
				// reading.
				Assert.Throws<XmlSchemaValidationException>(() => { while (reader.Read()) { } });
			}
		}

		[Fact]
		public void CopiedMacroLeavesTheOriginalsEventRunningTheOriginal()
		{
			// The same counter object is handed to MacroOn, so the assertion reads how many times
			// the original macro's command ran.
			Command counter = ChipmunkProgram.Counter();
			Macro original = ChipmunkProgram.MacroOn(EventType.OnChipmunkDawn, counter);
			Folder folder = new Folder();
			folder.Add(original);
			Root root = new Root();
			root.Add(folder);
			ChipmunkProgram.Use(root);

			// Copy and Paste in the tree clone the node and add the copy beside it
			Macro copy = (Macro)original.Clone();
			// Disabling the copy means only the original macro may react to the event.
			copy.Enabled = false;
			folder.Add(copy);

			ChipmunkProgram.SendEvent(EventType.OnChipmunkDawn);
			ChipmunkProgram.WaitUntil(() => counter.ToggleCurrent == 2);
			// The clone must not have re-parented the original event's payload, or the event
			// service would walk up to the copy.
			Assert.Same(original, original.GetEvent().GetPayload().Parent.Parent);
		}

		[Fact]
		public void FolderCutAndPastedOntoItselfStaysWhereItWas()
		{
			IDataProvider provider = StateService.CommandTreeProvider;
			Root root = new Root();
			ICommandTreeComponent outer = provider.GetCommandTreeItem(MenuItemType.Folder);
			outer.Add(provider.GetCommandTreeItem(MenuItemType.Folder));
			root.Add(outer);
			provider.CommandTree = root;
			using (CommandTreeView view = new CommandTreeView())
			{
				view.DataSource = provider;
				view.Fill();
				// Nodes[0] is the root's node, so its first child is the outer folder.
				System.Windows.Forms.TreeNode outerNode = view.Nodes[0].Nodes[0];
				view.SelectedNode = outerNode;
				view.Cut(null, EventArgs.Empty);
				// a node pasted into itself made a loop that the tree walked without end
				System.Threading.Thread paste = new System.Threading.Thread(() => view.Paste(null, EventArgs.Empty));
				paste.IsBackground = true;
				paste.Start();
				Assert.True(paste.Join(5000), "Paste did not end");

				// Both the view node and the model item are expected to be the very same objects
				// in their original places.
				Assert.Same(outerNode, view.Nodes[0].Nodes[0]);
				Assert.Same(outer, root.CommandTreeComponents[0]);
			}
		}
	}
}
