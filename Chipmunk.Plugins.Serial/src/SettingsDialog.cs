/*
 * Edits the shared Program.Ports list in place: adding, removing, opening and closing act on the
 * live ports at once, and nothing is undone when the dialog closes. The list box is rebuilt from
 * Program.Ports after each change, so a row index is also an index into Program.Ports, and
 * selecting a row shows that port's Settings in the property grid.
 */
using System;
using System.Windows.Forms;

namespace Chipmunk.Plugins.Serial
{
	/// <summary>
	/// Adds and removes ports, edits a port's settings and opens or closes it.
	/// </summary>
	internal class SettingsDialog : Form
	{
		#region Fields
		private ListBox listBoxPorts;
		private PropertyGrid propertyGrid;
		private TextBox textBoxPortName;
		private Button buttonAdd;
		private Button buttonRemove;
		private Button buttonOpen;
		private Button buttonClose;
		private Button buttonDone;
		#endregion
		#region Constructors
		internal SettingsDialog()
		{
			InitializeComponent();
			// Reads Program.Ports, so LoadSettings must have run first, or the loop meets a null
			// list.
			FillList(0);
		}
		#endregion
		#region Implementation
		private SerializablePort SelectedPort
		{
			get { return listBoxPorts.SelectedIndex < 0 ? null : Program.Ports[listBoxPorts.SelectedIndex]; }
		}
		/// <summary>
		/// Selecting an index in range raises SelectedIndexChanged, which fills the grid; an index
		/// past the end, such as 0 on an empty list, empties the grid instead.
		/// </summary>
		private void FillList(int selected)
		{
			listBoxPorts.Items.Clear();
			foreach (SerializablePort port in Program.Ports)
				listBoxPorts.Items.Add(string.Format("{0} {1}{2}", port.Settings.PortName, port.Settings.DeviceName, port.IsOpen ? " (open)" : string.Empty));
			if (selected < listBoxPorts.Items.Count)
				listBoxPorts.SelectedIndex = selected;
			else
				propertyGrid.SelectedObject = null;
			propertyGrid.Refresh();
		}
		private void listBoxPorts_SelectedIndexChanged(object sender, EventArgs e)
		{
			propertyGrid.SelectedObject = SelectedPort == null ? null : SelectedPort.Settings;
		}
		/// <summary>
		/// A new port takes the typed name (Transmit sends only to names starting with "COM").
		/// </summary>
		private void buttonAdd_Click(object sender, EventArgs e)
		{
			string name = textBoxPortName.Text.Trim();
			// Blank names and names that Program.Ports already contains are refused.
			if (name.Length == 0 || Program.Ports.Contains(name))
			{
				MessageBox.Show(this, "Enter a port name that is not in the list.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			SerializablePort port = new SerializablePort();
			port.Settings.PortName = name;
			port.Settings.DeviceName = name;
			Program.Ports.Add(port);
			// Selects the new port, which is always last in the list.
			FillList(Program.Ports.Count - 1);
		}
		private void buttonRemove_Click(object sender, EventArgs e)
		{
			SerializablePort port = SelectedPort;
			if (port == null)
				return;
			// Disposes the port first, so it is released before it leaves the shared list.
			port.Dispose();
			Program.Ports.Remove(port);
			FillList(0);
		}
		/// <summary>
		/// Opens with the settings shown; the port opens again at start while it stays connected.
		/// </summary>
		private void buttonOpen_Click(object sender, EventArgs e)
		{
			SerializablePort port = SelectedPort;
			if (port == null)
				return;
			try
			{
				port.Open();
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, string.Format("Open {0} port", port.Settings.PortName), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			// Rebuilds the list so the row gains or keeps its (open) mark.
			FillList(listBoxPorts.SelectedIndex);
		}
		private void buttonClose_Click(object sender, EventArgs e)
		{
			SerializablePort port = SelectedPort;
			if (port == null || !port.IsOpen)
				return;
			try
			{
				port.Close();
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, string.Format("Close port {0}", port.Settings.PortName), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			FillList(listBoxPorts.SelectedIndex);
		}
		#endregion
		#region Designer
		private void InitializeComponent()
		{
			this.listBoxPorts = new ListBox();
			this.propertyGrid = new PropertyGrid();
			this.textBoxPortName = new TextBox();
			this.buttonAdd = new Button();
			this.buttonRemove = new Button();
			this.buttonOpen = new Button();
			this.buttonClose = new Button();
			this.buttonDone = new Button();
			this.SuspendLayout();
			// 
			// listBoxPorts
			// 
			this.listBoxPorts.Location = new System.Drawing.Point(12, 12);
			this.listBoxPorts.Name = "listBoxPorts";
			this.listBoxPorts.Size = new System.Drawing.Size(160, 290);
			this.listBoxPorts.SelectedIndexChanged += new EventHandler(this.listBoxPorts_SelectedIndexChanged);
			// 
			// textBoxPortName
			// 
			this.textBoxPortName.Location = new System.Drawing.Point(12, 310);
			this.textBoxPortName.Name = "textBoxPortName";
			this.textBoxPortName.Size = new System.Drawing.Size(79, 20);
			this.textBoxPortName.Text = "COM1";
			// 
			// buttonAdd
			// 
			this.buttonAdd.Location = new System.Drawing.Point(97, 308);
			this.buttonAdd.Name = "buttonAdd";
			this.buttonAdd.Size = new System.Drawing.Size(75, 23);
			this.buttonAdd.Text = "Add";
			this.buttonAdd.Click += new EventHandler(this.buttonAdd_Click);
			// 
			// buttonRemove
			// 
			this.buttonRemove.Location = new System.Drawing.Point(12, 337);
			this.buttonRemove.Name = "buttonRemove";
			this.buttonRemove.Size = new System.Drawing.Size(75, 23);
			this.buttonRemove.Text = "Remove";
			this.buttonRemove.Click += new EventHandler(this.buttonRemove_Click);
			// 
			// propertyGrid
			// 
			this.propertyGrid.Location = new System.Drawing.Point(180, 12);
			this.propertyGrid.Name = "propertyGrid";
			this.propertyGrid.Size = new System.Drawing.Size(300, 318);
			// 
			// buttonOpen
			// 
			this.buttonOpen.Location = new System.Drawing.Point(180, 337);
			this.buttonOpen.Name = "buttonOpen";
			this.buttonOpen.Size = new System.Drawing.Size(75, 23);
			this.buttonOpen.Text = "Open";
			this.buttonOpen.Click += new EventHandler(this.buttonOpen_Click);
			// 
			// buttonClose
			// 
			this.buttonClose.Location = new System.Drawing.Point(261, 337);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new System.Drawing.Size(75, 23);
			this.buttonClose.Text = "Close";
			this.buttonClose.Click += new EventHandler(this.buttonClose_Click);
			// 
			// buttonDone
			// 
			this.buttonDone.DialogResult = DialogResult.OK;
			this.buttonDone.Location = new System.Drawing.Point(405, 337);
			this.buttonDone.Name = "buttonDone";
			this.buttonDone.Size = new System.Drawing.Size(75, 23);
			this.buttonDone.Text = "Done";
			// 
			// SettingsDialog
			// 
			this.CancelButton = this.buttonDone;
			this.ClientSize = new System.Drawing.Size(492, 372);
			this.Controls.Add(this.listBoxPorts);
			this.Controls.Add(this.textBoxPortName);
			this.Controls.Add(this.buttonAdd);
			this.Controls.Add(this.buttonRemove);
			this.Controls.Add(this.propertyGrid);
			this.Controls.Add(this.buttonOpen);
			this.Controls.Add(this.buttonClose);
			this.Controls.Add(this.buttonDone);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SettingsDialog";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "RS232 Serial Ports";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
