/*
 * Edits one GC-100 device on a WinForms panel. On load it copies the live device object's name, IP
 * address, product name, location and description into text boxes. It also binds the device's
 * serial, relay and IR connector lists to three grids, each showing a single Name column. Save
 * pushes the edited text into the live object and mirrors it, plus each connector's friendly name
 * matched by address, into the settings object. Delete and Reconnect detach the program's event
 * handlers from the device before disposing it. Reconnect then builds a fresh device from the IP
 * box, rewires it, connects it, re-registers it and restores saved settings before rebinding the
 * grids.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Chipmunk.Plugins;
using Chipmunk.Plugins.Interfaces;

namespace Chipmunk.Plugins.GC100
{
   using NorsaVio;

   // User control that displays the GC-100 settings
   internal class GC100UserControl : System.Windows.Forms.UserControl
   {

      // Gets/Sets the GC-100 control we are currently orking on
      private GC100 gc;

      // Gets/Sets the GC-100 scettings we are currently working on
      private GC100 gcs;

      // Reference to the program object
      private Program program;

      #region Constructor

      // Default user control constructor
      internal GC100UserControl(GC100 gc, GC100 gcs, Program program)
      {
         // gc is the live device and gcs its settings record; Load, Save and the dialogs
         // dereference both without null checks, so neither may be null.
         this.program = program;
         this.gc = gc;
         this.gcs = gcs;
         //
         // Required for Windows Form Designer support
         //
         InitializeComponent();
      }
      #endregion

      #region Component Designer generated code
      /// <summary>
      /// Required designer variable.
      /// </summary>
      private System.ComponentModel.Container components = null;
      private System.Windows.Forms.Label labelName;
      private System.Windows.Forms.TextBox textBoxFriendlyName;
      private System.Windows.Forms.Label label1;
      private System.Windows.Forms.TextBox textBoxProductName;
      private System.Windows.Forms.Label labelLocation;
      private System.Windows.Forms.TextBox textBoxLocation;
      private System.Windows.Forms.Label labelDescription;
      private System.Windows.Forms.TextBox textBoxDescription;
      private System.Windows.Forms.DataGrid dataGridSerial;
      private System.Windows.Forms.DataGrid dataGridRelay;
      private System.Windows.Forms.DataGrid dataGridIR;
      private System.Windows.Forms.Button buttonDelete;
      private System.Windows.Forms.Button buttonSave;
      private System.Windows.Forms.Label labelIPAddress;
      private System.Windows.Forms.TextBox textBoxIP;
      private System.Windows.Forms.Button buttonReconnect;
      private System.Windows.Forms.Button buttonStatus;
      private System.Windows.Forms.Button buttonSerial;

      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         // Designer components are released only on an explicit Dispose, not from a finalizer; the
         // base class is disposed in both cases.
         if (disposing)
         {
            if (components != null) 
            {
               components.Dispose();
            }
         }

         base.Dispose(disposing);
      }

      /// <summary>
      /// Required method for Designer support - do not modify
      /// the contents of this method with the code editor.
      /// </summary>

      #region InitializeComponent
      private void InitializeComponent()
      {
         this.labelName = new System.Windows.Forms.Label();
         this.textBoxFriendlyName = new System.Windows.Forms.TextBox();
         this.label1 = new System.Windows.Forms.Label();
         this.textBoxProductName = new System.Windows.Forms.TextBox();
         this.labelLocation = new System.Windows.Forms.Label();
         this.textBoxLocation = new System.Windows.Forms.TextBox();
         this.labelDescription = new System.Windows.Forms.Label();
         this.textBoxDescription = new System.Windows.Forms.TextBox();
         this.dataGridSerial = new System.Windows.Forms.DataGrid();
         this.dataGridRelay = new System.Windows.Forms.DataGrid();
         this.dataGridIR = new System.Windows.Forms.DataGrid();
         this.buttonDelete = new System.Windows.Forms.Button();
         this.buttonSave = new System.Windows.Forms.Button();
         this.labelIPAddress = new System.Windows.Forms.Label();
         this.textBoxIP = new System.Windows.Forms.TextBox();
         this.buttonReconnect = new System.Windows.Forms.Button();
         this.buttonStatus = new System.Windows.Forms.Button();
         this.buttonSerial = new System.Windows.Forms.Button();
         ((System.ComponentModel.ISupportInitialize)(this.dataGridSerial)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.dataGridRelay)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.dataGridIR)).BeginInit();
         this.SuspendLayout();
         // 
         // labelName
         // 
         this.labelName.Location = new System.Drawing.Point(48, 20);
         this.labelName.Name = "labelName";
         this.labelName.Size = new System.Drawing.Size(40, 16);
         this.labelName.TabIndex = 0;
         this.labelName.Text = "Name";
         // 
         // textBoxFriendlyName
         // 
         this.textBoxFriendlyName.Location = new System.Drawing.Point(88, 16);
         this.textBoxFriendlyName.Name = "textBoxFriendlyName";
         this.textBoxFriendlyName.Size = new System.Drawing.Size(192, 20);
         this.textBoxFriendlyName.TabIndex = 0;
         this.textBoxFriendlyName.Text = "";
         // 
         // label1
         // 
         this.label1.Location = new System.Drawing.Point(8, 52);
         this.label1.Name = "label1";
         this.label1.Size = new System.Drawing.Size(80, 16);
         this.label1.TabIndex = 5;
         this.label1.Text = "Product Name";
         // 
         // textBoxProductName
         // 
         this.textBoxProductName.Location = new System.Drawing.Point(88, 48);
         this.textBoxProductName.Name = "textBoxProductName";
         this.textBoxProductName.Size = new System.Drawing.Size(192, 20);
         this.textBoxProductName.TabIndex = 1;
         this.textBoxProductName.Text = "";
         // 
         // labelLocation
         // 
         this.labelLocation.Location = new System.Drawing.Point(296, 52);
         this.labelLocation.Name = "labelLocation";
         this.labelLocation.Size = new System.Drawing.Size(48, 16);
         this.labelLocation.TabIndex = 7;
         this.labelLocation.Text = "Location";
         // 
         // textBoxLocation
         // 
         this.textBoxLocation.Location = new System.Drawing.Point(352, 48);
         this.textBoxLocation.Name = "textBoxLocation";
         this.textBoxLocation.Size = new System.Drawing.Size(176, 20);
         this.textBoxLocation.TabIndex = 2;
         this.textBoxLocation.Text = "";
         // 
         // labelDescription
         // 
         this.labelDescription.Location = new System.Drawing.Point(24, 84);
         this.labelDescription.Name = "labelDescription";
         this.labelDescription.Size = new System.Drawing.Size(64, 16);
         this.labelDescription.TabIndex = 9;
         this.labelDescription.Text = "Description";
         // 
         // textBoxDescription
         // 
         this.textBoxDescription.Location = new System.Drawing.Point(88, 80);
         this.textBoxDescription.Name = "textBoxDescription";
         this.textBoxDescription.Size = new System.Drawing.Size(440, 20);
         this.textBoxDescription.TabIndex = 3;
         this.textBoxDescription.Text = "";
         // 
         // dataGridSerial
         // 
         this.dataGridSerial.CaptionText = "Serial Connectors";
         this.dataGridSerial.DataMember = "";
         this.dataGridSerial.HeaderForeColor = System.Drawing.SystemColors.ControlText;
         this.dataGridSerial.Location = new System.Drawing.Point(8, 112);
         this.dataGridSerial.Name = "dataGridSerial";
         this.dataGridSerial.Size = new System.Drawing.Size(168, 272);
         this.dataGridSerial.TabIndex = 4;
         // 
         // dataGridRelay
         // 
         this.dataGridRelay.CaptionText = "Relay Connectors";
         this.dataGridRelay.DataMember = "";
         this.dataGridRelay.HeaderForeColor = System.Drawing.SystemColors.ControlText;
         this.dataGridRelay.Location = new System.Drawing.Point(184, 112);
         this.dataGridRelay.Name = "dataGridRelay";
         this.dataGridRelay.Size = new System.Drawing.Size(168, 272);
         this.dataGridRelay.TabIndex = 5;
         // 
         // dataGridIR
         // 
         this.dataGridIR.CaptionText = "IR Connectors";
         this.dataGridIR.DataMember = "";
         this.dataGridIR.HeaderForeColor = System.Drawing.SystemColors.ControlText;
         this.dataGridIR.Location = new System.Drawing.Point(360, 112);
         this.dataGridIR.Name = "dataGridIR";
         this.dataGridIR.Size = new System.Drawing.Size(168, 272);
         this.dataGridIR.TabIndex = 6;
         // 
         // buttonDelete
         // 
         this.buttonDelete.Location = new System.Drawing.Point(315, 392);
         this.buttonDelete.Name = "buttonDelete";
         this.buttonDelete.TabIndex = 8;
         this.buttonDelete.Text = "Delete";
         this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
         // 
         // buttonSave
         // 
         this.buttonSave.Location = new System.Drawing.Point(393, 392);
         this.buttonSave.Name = "buttonSave";
         this.buttonSave.TabIndex = 7;
         this.buttonSave.Text = "Save";
         this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
         // 
         // labelIPAddress
         // 
         this.labelIPAddress.Location = new System.Drawing.Point(288, 20);
         this.labelIPAddress.Name = "labelIPAddress";
         this.labelIPAddress.Size = new System.Drawing.Size(64, 16);
         this.labelIPAddress.TabIndex = 16;
         this.labelIPAddress.Text = "IP Address";
         // 
         // textBoxIP
         // 
         this.textBoxIP.Location = new System.Drawing.Point(352, 16);
         this.textBoxIP.Name = "textBoxIP";
         this.textBoxIP.ReadOnly = true;
         this.textBoxIP.Size = new System.Drawing.Size(176, 20);
         this.textBoxIP.TabIndex = 17;
         this.textBoxIP.Text = "";
         // 
         // buttonReconnect
         // 
         this.buttonReconnect.Location = new System.Drawing.Point(237, 392);
         this.buttonReconnect.Name = "buttonReconnect";
         this.buttonReconnect.TabIndex = 18;
         this.buttonReconnect.Text = "Reconnect";
         this.buttonReconnect.Click += new System.EventHandler(this.buttonReconnect_Click);
         // 
         // buttonStatus
         // 
         this.buttonStatus.Location = new System.Drawing.Point(159, 392);
         this.buttonStatus.Name = "buttonStatus";
         this.buttonStatus.TabIndex = 19;
         this.buttonStatus.Text = "Status";
         this.buttonStatus.Click += new System.EventHandler(this.buttonStatus_Click);
         // 
         // buttonSerial
         // 
         this.buttonSerial.Location = new System.Drawing.Point(68, 392);
         this.buttonSerial.Name = "buttonSerial";
         this.buttonSerial.Size = new System.Drawing.Size(88, 23);
         this.buttonSerial.TabIndex = 20;
         this.buttonSerial.Text = "Serial Settings";
         this.buttonSerial.Click += new System.EventHandler(this.buttonSerial_Click);
         // 
         // GC100UserControl
         // 
         this.Controls.Add(this.buttonSerial);
         this.Controls.Add(this.buttonStatus);
         this.Controls.Add(this.buttonReconnect);
         this.Controls.Add(this.textBoxIP);
         this.Controls.Add(this.labelIPAddress);
         this.Controls.Add(this.buttonSave);
         this.Controls.Add(this.buttonDelete);
         this.Controls.Add(this.textBoxDescription);
         this.Controls.Add(this.labelDescription);
         this.Controls.Add(this.textBoxLocation);
         this.Controls.Add(this.labelLocation);
         this.Controls.Add(this.textBoxProductName);
         this.Controls.Add(this.label1);
         this.Controls.Add(this.textBoxFriendlyName);
         this.Controls.Add(this.labelName);
         this.Controls.Add(this.dataGridRelay);
         this.Controls.Add(this.dataGridIR);
         this.Controls.Add(this.dataGridSerial);
         this.Name = "GC100UserControl";
         this.Size = new System.Drawing.Size(536, 424);
         this.Load += new System.EventHandler(this.GC100UserControl_Load);
         ((System.ComponentModel.ISupportInitialize)(this.dataGridSerial)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.dataGridRelay)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.dataGridIR)).EndInit();
         this.ResumeLayout(false);

      }
      #endregion
      #endregion

      #region EventHandling
      // User control has finished loading
      private void GC100UserControl_Load(object sender, System.EventArgs e)
      {
         // Fields are filled from the live device, not from gcs; gc.IPAddress must be non-null
         // because ToString is called on it.
         textBoxFriendlyName.Text = gc.FriendlyName;
         textBoxIP.Text = gc.IPAddress.ToString();
         textBoxProductName.Text = gc.ProductName;
         textBoxLocation.Text = gc.Location;
         textBoxDescription.Text = gc.Description;

         // The same three Bind calls are reused by Reconnect, so they must work when called again
         // on an already bound grid.
         BindSerialPorts();
         BindRelayPorts();
         BindIRPorts();
      }

      // Save button has been clicked, save configuration to the gc100's and settings
      private void buttonSave_Click(object sender, System.EventArgs e)
      {
         // Update Adapter Settings
         UpdateAdapterSettings();

         // If there is text in the friendly name field then use it for the tab title
         if (textBoxFriendlyName.Text.Trim().Length > 0)
         {
            // A name that is not blank after trimming becomes the parent tab's title exactly as
            // typed, untrimmed.
            this.Parent.Text = textBoxFriendlyName.Text;
         }
         // If there is not text in the friendly name field then fill it with the tab title
         else
         {
            // A blank or whitespace-only name such as "  " is replaced by the tab title; this runs
            // after UpdateAdapterSettings, so gc and gcs keep the blank value until Save is
            // clicked again.
            this.textBoxFriendlyName.Text = this.Parent.Text;
         }
      }

      // Delete button has been clicked, remove device from application and remove from settings file
      private void buttonDelete_Click(object sender, System.EventArgs e)
      {
         // Disconnect device
         gc.Dispose();

         // Unwire events
         UnwireEvents();

         // Remove gc settings from collection
         Program.gc100Settings.GC100Collection.Remove(gcs);

         // Remove controls from collection
         Program.gc100Collection.Remove(gc);

         // Remove device
         this.Parent.Parent.Controls.Remove(this.Parent);
      }

      // Reconnect button has been clicked, attempt to connect to GC-100 with user specified IP address
      private void buttonReconnect_Click(object sender, System.EventArgs e)
      {
         // Handlers are detached from the old device before it is disposed and removed; the new
         // device is wired before Connect so events raised during connection reach program, and
         // IPAddress.Parse throws on text that is not an address, landing in the catch.
         try
         {
            // Unwire Events
            UnwireEvents();

            // Dispose current gc100
            gc.Dispose();

            // Remove from collection
            Program.gc100Collection.Remove(gc);
            
            // Create new gc100
            this.gc = new GC100(System.Net.IPAddress.Parse(textBoxIP.Text));
			
            // Wire up GC100 events
            WireUpEvents();
			
            // Attempt Connection
            gc.Connect();
			
            // Add to collection
            Program.gc100Collection.Add(gc);

            // Restore settings
            gc.RestoreSettings(gcs);

            // Bind Ports
            BindSerialPorts();
            // Rebinding is needed because the grids still point at the old device's connector
            // collections.
            BindRelayPorts();
            BindIRPorts();		

            MessageBox.Show(this.ParentForm, "GC-100 Successfully Reconnected", "Reconnection", MessageBoxButtons.OK, MessageBoxIcon.Information);
         }
         catch (System.Exception ex)
         {
            // On any failure the catch disposes and unwires whatever gc now refers to, passes the
            // saved IP to the owning SettingsDialog (the cast requires ParentForm to be one) and
            // removes the hosting tab.
            gc.Dispose();
            UnwireEvents();
            ((SettingsDialog)this.ParentForm).UpdateAfterReconnectFailure(gcs.IPAddress);
            this.Parent.Parent.Controls.Remove(this.Parent);
            MessageBox.Show(this.ParentForm, ex.Message, "Reconnection Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
         }
      }

      // Status button has been clicked, load GC-100 status form
      private void buttonStatus_Click(object sender, System.EventArgs e)
      {
         // ShowDialog does not dispose the form when it closes, so the using block releases it
         // after the modal dialog returns.
         using (Status statusForm = new Status(gc))
         {
            statusForm.ShowDialog();
         }
      }
		
      // Serial Settings button has been clicked, load GC-100 serial settings form
      private void buttonSerial_Click(object sender, System.EventArgs e)
      {
         // The serial dialog gets both the live device and its settings record, so it can act on
         // either.
         using (SerialSettings serialForm = new SerialSettings(gc, gcs))
         {
            serialForm.ShowDialog();
         }
      }

      #endregion

      #region Private Methods
      // Bind Serial Ports to data grid
      private void BindSerialPorts()
      {
         // For a list data source, the grid applies a table style only when its MappingName equals
         // the list's type name; otherwise it falls back to default columns for every public
         // property.
         dataGridSerial.DataSource = gc.SerialConnectors;
         DataGridTableStyle tableStyle = new DataGridTableStyle();
         tableStyle.MappingName = gc.SerialConnectors.GetType().Name;

         // The single column fills the visible width: e.g. a client width of 164, row header 35
         // and scroll bar 17 gives 164 - 35 - 17 - 5 = 107 pixels, leaving room for a scroll bar
         // even when none is shown.
         int width = dataGridSerial.ClientSize.Width;
         int scrollBarWidth = SystemInformation.VerticalScrollBarWidth;
         int headerWidth = tableStyle.RowHeaderWidth;
         int contentWidth = width - headerWidth - scrollBarWidth - 5;

         DataGridTextBoxColumn colFriendlyName = new DataGridTextBoxColumn();
         colFriendlyName.MappingName = "FriendlyName";
         colFriendlyName.HeaderText = "Name";
         colFriendlyName.Format = "f4";
         colFriendlyName.Width = contentWidth;
         tableStyle.GridColumnStyles.Add(colFriendlyName);

         // Clearing first matters on rebinding: the table style collection throws if a second
         // style with the same MappingName is added.
         dataGridSerial.TableStyles.Clear();
         dataGridSerial.TableStyles.Add(tableStyle);
      }

      // Bind Relay Ports to data grid
      private void BindRelayPorts()
      {
         // Same binding and width scheme as the serial grid, applied to the relay connectors.
         dataGridRelay.DataSource = gc.RelayConnectors;
         DataGridTableStyle tableStyle = new DataGridTableStyle();
         tableStyle.MappingName = gc.RelayConnectors.GetType().Name;

         int width = dataGridRelay.ClientSize.Width;
         int scrollBarWidth = SystemInformation.VerticalScrollBarWidth;
         int headerWidth = tableStyle.RowHeaderWidth;
         int contentWidth = width - headerWidth - scrollBarWidth - 5;

         DataGridTextBoxColumn colFriendlyName = new DataGridTextBoxColumn();
         colFriendlyName.MappingName = "FriendlyName";
         colFriendlyName.HeaderText = "Name";
         colFriendlyName.Format = "f4";
         colFriendlyName.Width = contentWidth;
         tableStyle.GridColumnStyles.Add(colFriendlyName);

         dataGridRelay.TableStyles.Clear();
         dataGridRelay.TableStyles.Add(tableStyle);
      }
		
      // Bind IR Ports to data grid
      private void BindIRPorts()
      {
         // Same binding and width scheme as the serial grid, applied to the IR connectors.
         dataGridIR.DataSource = gc.IRConnectors;
         DataGridTableStyle tableStyle = new DataGridTableStyle();
         tableStyle.MappingName = gc.IRConnectors.GetType().Name;

         int width = dataGridIR.ClientSize.Width;
         int scrollBarWidth = SystemInformation.VerticalScrollBarWidth;
         int headerWidth = tableStyle.RowHeaderWidth;
         int contentWidth = width - headerWidth - scrollBarWidth - 5;

         DataGridTextBoxColumn colFriendlyName = new DataGridTextBoxColumn();
         colFriendlyName.MappingName = "FriendlyName";
         colFriendlyName.HeaderText = "Name";
         colFriendlyName.Format = "f4";
         colFriendlyName.Width = contentWidth;
         tableStyle.GridColumnStyles.Add(colFriendlyName);

         dataGridIR.TableStyles.Clear();
         dataGridIR.TableStyles.Add(tableStyle);
      }

      /// <summary>
      /// Each text box value is written to gc first and gcs then copies it from gc, so both objects
      /// hold identical values; the IP address is stored in gcs as a string.
      /// </summary>
      private void UpdateAdapterSettings()
      {
         //Update gc setting
         gcs.IPAddress = gc.IPAddress.ToString();

         //Update Friendly Name
         gc.FriendlyName = textBoxFriendlyName.Text;
         gcs.FriendlyName = gc.FriendlyName;

         //Update Product Name
         gc.ProductName = textBoxProductName.Text;
         gcs.ProductName = gc.ProductName;

         //Update Location
         gc.Location = textBoxLocation.Text;
         gcs.Location = gc.Location;

         //Update Description
         gc.Description = textBoxDescription.Text;
         gcs.Description = gc.Description;
			
         // Names edited in the grid live on gc's connector objects; each is matched to the
         // settings connector with the same Address, and a null result is skipped, so no settings
         // entry is ever created here.
         foreach (SerialConnector connector in gc.SerialConnectors)
         {
            SerialConnector tmpConnector = gcs.SerialConnectors[connector.Address];
            if (tmpConnector != null)
            {
               tmpConnector.FriendlyName = connector.FriendlyName;
            }
         }

         // Same address-matched copy for relay connectors.
         foreach (RelayConnector connector in gc.RelayConnectors)
         {
            RelayConnector tmpConnector = gcs.RelayConnectors[connector.Address];
            if (tmpConnector != null)
            {
               tmpConnector.FriendlyName = connector.FriendlyName;
            }
         }

         // Same address-matched copy for IR connectors.
         foreach (IRConnector connector in gc.IRConnectors)
         {
            IRConnector tmpConnector = gcs.IRConnectors[connector.Address];
            if (tmpConnector != null)
            {
               tmpConnector.FriendlyName = connector.FriendlyName;
            }
         }
      }

      #region Event Wiring / Unwiring Methods
      /// <summary>
      /// These five subscriptions must be removed from the same gc instance by UnwireEvents; that
      /// is why Delete and Reconnect unwire before disposing or replacing gc.
      /// </summary>
      private void WireUpEvents()
      {
         gc.Disconnected			+= program.OnDisconnected;
         gc.Loaded				+= program.OnLoaded;
         gc.InputChange			+= program.OnInputChange;
         gc.UnknownCommand		+= program.OnUnknownCommand;
         gc.SerialReceive		+= program.OnSerialReceive;
      }

      private void UnwireEvents()
      {
         gc.Disconnected			-= program.OnDisconnected;
         gc.Loaded				-= program.OnLoaded;
         gc.InputChange			-= program.OnInputChange;
         gc.UnknownCommand		-= program.OnUnknownCommand;
         gc.SerialReceive		-= program.OnSerialReceive;
      }
      #endregion
      #endregion
   }
}
