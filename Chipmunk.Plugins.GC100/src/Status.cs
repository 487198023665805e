/*
 * Shows a fixed-size modal dialog that, on Load, asks the supplied GC100 object for an XML status
 * report and lays it out in two list views. The top list gets one name/value row for each general
 * field, read from fixed /GC100 paths. The bottom list gets a row for each module, followed by one
 * row for each of that module's connectors, with the columns filled according to the module type.
 * The GC100 instance must come through the constructor, because the Load handler reads it, and the
 * lists are filled only once, when the form loads.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;

namespace Chipmunk.Plugins.GC100
{
	public class Status : System.Windows.Forms.Form
	{
		/// <summary>
		/// Device object given by the caller and read only in Status_Load to fetch the XML status
		/// report.
		/// </summary>
		private NorsaVio.GC100	gc;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.ColumnHeader columnName;
		private System.Windows.Forms.ColumnHeader columnValue;
		private System.Windows.Forms.ListView listViewGeneral;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.Windows.Forms.ListView listViewDetails;
		private System.Windows.Forms.ColumnHeader columnHeader5;
			
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Status(NorsaVio.GC100 gc)
		{
			InitializeComponent();
			this.gc = gc;
			// Overrides the icon that InitializeComponent sets from resources, so this must stay
			// after that call.
			this.Icon = Resources.GetIcon("App.ico");
		}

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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Status));
			this.buttonOK = new System.Windows.Forms.Button();
			this.listViewGeneral = new System.Windows.Forms.ListView();
			this.columnName = new System.Windows.Forms.ColumnHeader();
			this.columnValue = new System.Windows.Forms.ColumnHeader();
			this.listViewDetails = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			//
			// buttonOK
			//
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(232, 440);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 1;
			this.buttonOK.Text = "OK";
			//
			// listViewGeneral
			//
			this.listViewGeneral.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							   this.columnName,
																							   this.columnValue});
			this.listViewGeneral.GridLines = true;
			this.listViewGeneral.Location = new System.Drawing.Point(16, 16);
			this.listViewGeneral.Name = "listViewGeneral";
			this.listViewGeneral.Size = new System.Drawing.Size(504, 128);
			this.listViewGeneral.TabIndex = 4;
			this.listViewGeneral.UseCompatibleStateImageBehavior = false;
			this.listViewGeneral.View = System.Windows.Forms.View.Details;
			//
			// columnName
			//
			this.columnName.Text = "Property Name";
			this.columnName.Width = 88;
			//
			// columnValue
			//
			this.columnValue.Text = "Property Value";
			this.columnValue.Width = 384;
			//
			// listViewDetails
			//
			this.listViewDetails.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							   this.columnHeader1,
																							   this.columnHeader2,
																							   this.columnHeader3,
																							   this.columnHeader4,
																							   this.columnHeader5});
			this.listViewDetails.GridLines = true;
			this.listViewDetails.Location = new System.Drawing.Point(16, 160);
			this.listViewDetails.Name = "listViewDetails";
			this.listViewDetails.Size = new System.Drawing.Size(504, 264);
			this.listViewDetails.TabIndex = 5;
			this.listViewDetails.UseCompatibleStateImageBehavior = false;
			this.listViewDetails.View = System.Windows.Forms.View.Details;
			//
			// columnHeader1
			//
			this.columnHeader1.Text = "Module Address";
			this.columnHeader1.Width = 97;
			//
			// columnHeader2
			//
			this.columnHeader2.Text = "Connector Name";
			this.columnHeader2.Width = 133;
			//
			// columnHeader3
			//
			this.columnHeader3.Text = "Connector Type";
			this.columnHeader3.Width = 91;
			//
			// columnHeader4
			//
			this.columnHeader4.Text = "Connector Status";
			this.columnHeader4.Width = 97;
			//
			// columnHeader5
			//
			this.columnHeader5.Text = "Version";
			this.columnHeader5.Width = 55;
			//
			// Status
			//
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(538, 479);
			this.Controls.Add(this.listViewDetails);
			this.Controls.Add(this.listViewGeneral);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Status";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "GC-100 Status Summary";
			this.Load += new System.EventHandler(this.Status_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void Status_Load(object sender, System.EventArgs e)
		{
			XmlDocument doc = new XmlDocument();
			// Malformed XML from GetXMLStatusInfo throws here; below, a missing element makes
			// SelectSingleNode return null, so reading InnerText throws.
			doc.LoadXml(gc.GetXMLStatusInfo());

			// Pull out values
			string ipaddress = doc.SelectSingleNode("/GC100/IPAddress").InnerText;
			string friendlyname = doc.SelectSingleNode("/GC100/FriendlyName").InnerText;
			string laststarted = doc.SelectSingleNode("/GC100/LastStarted").InnerText;
			string connected = doc.SelectSingleNode("/GC100/Connected").InnerText;
			string productname = doc.SelectSingleNode("/GC100/ProductName").InnerText;
			string location = doc.SelectSingleNode("/GC100/Location").InnerText;
			string description = doc.SelectSingleNode("/GC100/Description").InnerText;

			// Load top box
			listViewGeneral.Items.Add(new ListViewItem(new string[] {"IP Address", ipaddress}));
			// Each string array fills the Property Name and Property Value columns in order.
			listViewGeneral.Items.Add(new ListViewItem(new string[] {"Name", friendlyname}));
			listViewGeneral.Items.Add(new ListViewItem(new string[] {"Last Started", laststarted}));
			listViewGeneral.Items.Add(new ListViewItem(new string[] {"Connected", connected}));
			listViewGeneral.Items.Add(new ListViewItem(new string[] {"Product Name", productname}));
			listViewGeneral.Items.Add(new ListViewItem(new string[] {"Location", location}));
			listViewGeneral.Items.Add(new ListViewItem(new string[] {"Description", description}));

			// First get all the nodes
			XmlNodeList nodes_modules = doc.SelectNodes("/GC100/Modules/Module");

			// Then iterate on each and pull out the stuff we want...
			ListViewItem lvi;
			// Each module adds one summary row, then one row per connector; e.g. a Relay module
			// with address 2 and two relay connectors gives a "Module 2" row with type and
			// version, then two rows holding only name and state.
			foreach (XmlNode node in nodes_modules)
			{
				string moduleaddress = "Module " + node.Attributes["ModuleAddress"].Value;
				string connectorname = string.Empty;
				// The module row is built from this value before the switch; only the IR case
				// reassigns it, per connector.
				string connectortype = node.Attributes["ModuleType"].Value;
				string connectorstatus = string.Empty;
				string version = node.Attributes["Version"].Value;

				// Throw in the main info
				lvi = new ListViewItem(new string[] {moduleaddress, "", connectortype, "", version});
				this.listViewDetails.Items.Add(lvi);

				// Now go off and do stuff within this one
				switch (node.Attributes["ModuleType"].Value)
				{
					// Module types other than Serial, Relay or IR add only the summary row. For
					// Serial, the status column shows the port, e.g. a Port element of 3 becomes
					// "Port 3".
					case "Serial":
						XmlNodeList nodes_serial = node.SelectNodes("SerialConnector");
						foreach (XmlNode node_serial in nodes_serial)
						{
							connectorname = node_serial.SelectSingleNode("FriendlyName").InnerText;
							connectorstatus = "Port " + node_serial.SelectSingleNode("Port").InnerText;

							lvi = new ListViewItem(new string[] {"", connectorname, "", connectorstatus, ""});
							this.listViewDetails.Items.Add(lvi);
						}
						break;
					case "Relay":
						XmlNodeList nodes_relay = node.SelectNodes("RelayConnector");
						foreach (XmlNode node_relay in nodes_relay)
						{
							connectorname = node_relay.SelectSingleNode("FriendlyName").InnerText;
							connectorstatus = node_relay.SelectSingleNode("State").InnerText;

							lvi = new ListViewItem(new string[] {"", connectorname, "", connectorstatus, ""});
							this.listViewDetails.Items.Add(lvi);
						}
						break;
					case "IR":
						XmlNodeList nodes_ir = node.SelectNodes("IRConnector");
						foreach (XmlNode node_ir in nodes_ir)
						{
							connectorname = node_ir.SelectSingleNode("FriendlyName").InnerText;
							// IR is the only case that fills the type column on connector rows,
							// taken from each connector's own ConnectorType element.
							connectortype = node_ir.SelectSingleNode("ConnectorType").InnerText;
							connectorstatus = node_ir.SelectSingleNode("State").InnerText;

							lvi = new ListViewItem(new string[] {"", connectorname, connectortype, connectorstatus, ""});
							this.listViewDetails.Items.Add(lvi);
						}
						break;
				}
			}
		}
	}
}
