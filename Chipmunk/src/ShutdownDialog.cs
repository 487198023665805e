/*
 * Shows a fixed list of restart options in a dialog and reports the one the user picks. The
 * constructor builds the controls, fills a private collection and binds it to the list box,
 * showing each item's Name and using its RestartOption as the value. When the form loads, a
 * Variable node in the supplied payload whose value names an option preselects it, and each change
 * of selection copies that item's description into the read-only text box. Apply and Cancel set
 * the dialog result, and the caller then reads the choice through RestartOption.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Chipmunk.CommandTree;
using Chipmunk.Common;
using Chipmunk.Properties;

namespace Chipmunk
{
    internal class ShutdownDialog : Form
    {
        private class RestartOptionItem
        {
            private string name;
            private string description;
            private RestartOption option = RestartOption.Hibernate;

            public RestartOptionItem(string name, string description, RestartOption option)
            {
                this.name = name;
                this.description = description;
                this.option = option;
            }

            public string Name
            {
                get { return this.name; }
                set { this.name = value; }
            }
            public string Description
            {
                get { return this.description; }
                set { this.description = value; }
            }
            public RestartOption RestartOption
            {
                get { return this.option; }
                set { this.option = value; }
            }
        }
        private class RestartOptionsCollection : System.Collections.ObjectModel.Collection<RestartOptionItem>
        {
            /// <summary>
            /// Looks items up by option rather than position; an option with no item makes Find
            /// return -1, which the base indexer rejects with ArgumentOutOfRangeException.
            /// </summary>
            public RestartOptionItem this[RestartOption restartOption]
            {
                get { return this[Find(restartOption)]; }
                set { this[Find(restartOption)] = value; }
            }

            /// <summary>
            /// Scans in insertion order and returns the index of the first item whose option
            /// matches.
            /// </summary>
            private int Find(RestartOption restartOption)
            {
                foreach (RestartOptionItem roi in this)
                {
                    if ( roi.RestartOption == restartOption)
                    {
                        return IndexOf(roi);
                    }
                }
                return -1;
            }
        }

        private IContainer components;
        private GroupBox groupBoxRestartOptions;
        private ListBox listBox1;
        private Button buttonCancel;
        private Button buttonApply;
        private TextBox textBoxDescription;
        private RestartOptionsCollection optionsCollection;
        private Payload payload;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.groupBoxRestartOptions = new GroupBox();
            this.textBoxDescription = new TextBox();
            this.listBox1 = new ListBox();
            this.buttonCancel = new Button();
            this.buttonApply = new Button();

            this.groupBoxRestartOptions.SuspendLayout();

            this.SuspendLayout();
            // groupBoxRestartOptions
            this.groupBoxRestartOptions.Controls.Add(this.textBoxDescription);
            this.groupBoxRestartOptions.Controls.Add(this.listBox1);
            this.groupBoxRestartOptions.Location = new System.Drawing.Point(12, 9);
            this.groupBoxRestartOptions.Name = "groupBoxRestartOptions";
            this.groupBoxRestartOptions.Size = new System.Drawing.Size(268, 186);
            this.groupBoxRestartOptions.TabIndex = 0;
            this.groupBoxRestartOptions.TabStop = false;
            this.groupBoxRestartOptions.Text = "Restart Options";
            // textBoxDescription
            this.textBoxDescription.Location = new System.Drawing.Point(12, 113);
            this.textBoxDescription.Multiline = true;
            this.textBoxDescription.Name = "textBoxDescription";
            this.textBoxDescription.ReadOnly = true;
            this.textBoxDescription.ScrollBars = ScrollBars.Vertical;
            this.textBoxDescription.Size = new System.Drawing.Size(243, 59);
            this.textBoxDescription.TabIndex = 1;
            // listBox1
            this.listBox1.FormattingEnabled = true;
            this.listBox1.Location = new System.Drawing.Point(12, 19);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new System.Drawing.Size(243, 82);
            this.listBox1.TabIndex = 0;
            this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
            // buttonCancel
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(150, 204);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 4;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // buttonApply
            this.buttonApply.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonApply.Location = new System.Drawing.Point(68, 204);
            this.buttonApply.Name = "buttonApply";
            this.buttonApply.Size = new System.Drawing.Size(75, 23);
            this.buttonApply.TabIndex = 3;
            this.buttonApply.Text = "Apply";
            this.buttonApply.UseVisualStyleBackColor = true;

            // ShutdownDialog
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 235);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonApply);
            this.Controls.Add(this.groupBoxRestartOptions);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ShutdownDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Shutdown Windows";
            this.Load += new EventHandler(ShutdownWindows_Load);
            
            this.groupBoxRestartOptions.ResumeLayout(false);
            this.groupBoxRestartOptions.PerformLayout();
            this.ResumeLayout(false);
	    }
        internal ShutdownDialog(Payload payload)
        {
            // The controls must exist before binding, and the collection must be filled before it
            // becomes the DataSource, so these steps keep this order.
            InitializeComponent();
            this.payload = payload;
            Icon = Resources.AppIcon;
            PopulateRestartOptionsCollection();
            listBox1.DataSource = optionsCollection;
            listBox1.DisplayMember = "Name";
            listBox1.ValueMember = "RestartOption";
        }

    	
	    internal RestartOption RestartOption
	    {
		    get 
		    {
                // Because ValueMember is RestartOption, SelectedValue is the bound item's enum
                // value and the cast unboxes it.
                return (RestartOption)listBox1.SelectedValue;
            }
	    }

    	
	
	    private void ShutdownWindows_Load(object sender, EventArgs e)
	    {
            if (payload != null)
            {
                foreach (CommandTreeComponent ctc in payload.CommandTreeComponents)
                {
                    if (ctc.NodeType == NodeType.Variable)
                    {
                        Chipmunk.CommandTree.Variable variable = ctc as Variable;
                        // Enum.IsDefined on a string needs an exact, case-sensitive member name,
                        // so a value of Reboot selects that item while reboot is ignored; if
                        // several Variable nodes match, the last one wins.
                        if (Enum.IsDefined(typeof(RestartOption), variable.Value))
                        {
                            RestartOption option = (RestartOption)Enum.Parse(typeof(RestartOption), variable.Value);
                            listBox1.SelectedItem = optionsCollection[option];
                        }
                    }
                }

            }
	    }
	    private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
	    {
            // Every bound item is a RestartOptionItem, so the cast holds for any selection.
            textBoxDescription.Text = ((RestartOptionItem)this.listBox1.SelectedItem).Description;
	    }
    	
	    private void PopulateRestartOptionsCollection()
	    {
		    // The collection is created only once, but a second call would still append all six
		    // items again.
		    if (optionsCollection == null)
		    {
			    optionsCollection = new RestartOptionsCollection();
		    }
            // The list shows the options in the order they are added here.
            optionsCollection.Add(new RestartOptionItem("Log off", "This option shuts down all processes then logs the user off.", RestartOption.LogOff));
            optionsCollection.Add(new RestartOptionItem("Power off", "This option shuts down the system and turns off the power. The system must support the power-off feature.", RestartOption.PowerOff));
            optionsCollection.Add(new RestartOptionItem("Reboot", "This option shuts down and then restarts the system. ", RestartOption.Reboot));
            optionsCollection.Add(new RestartOptionItem("Shutdown", "This option shuts down the system to a point at which it is safe to turn off the power. If the system supports the power-off feature, the power is also turned off.", RestartOption.ShutDown));
            optionsCollection.Add(new RestartOptionItem("Suspend", "This option suspends the system.", RestartOption.Suspend));
            optionsCollection.Add(new RestartOptionItem("Hibernate", "This option hibernates the system.", RestartOption.Hibernate));
	    }
    }
}
