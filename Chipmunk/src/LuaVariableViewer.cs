/*
 * Shows a snapshot of the scripting engine's variables in a fixed-size dialog, sorted into string,
 * number and boolean tabs. The constructor builds the controls and then fetches the shared
 * ScriptingHost instance. When the form loads, its handler reads the host's variable table and
 * routes each entry, by the runtime type of its value, into one list view through
 * AddListViewEntry. The OK button carries DialogResult.OK, so clicking it closes a modally shown
 * dialog.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Chipmunk.Properties;
using NLua;

namespace Chipmunk
{
    /// <summary>
    /// Dialog listing the script engine's variables, one tab per value type.
    /// </summary>
    internal class LuaVariableViewer : Form
    {
        private IContainer components;

        /// <summary>
        /// Set in the constructor, before the form can be shown, so it is ready when the Load
        /// handler runs.
        /// </summary>
        private ScriptingHost sh;

        private ListView listViewStrings;

        private ColumnHeader columnHeaderName;

        private ColumnHeader columnHeaderValue;

        private Label label2;

        private ListView listViewNumbers;

        private ColumnHeader columnHeader1;

        private ColumnHeader columnHeader2;

        private ListView listViewBooleans;

        private ColumnHeader columnHeader3;

        private ColumnHeader columnHeader4;

        private Button buttonOK;

        private TabControl tabControlVariables;

        private TabPage tabPageStrings;

        private TabPage tabPageNumbers;

        private TabPage tabPageBooleanVariables;

        protected override void Dispose(bool disposing)
        {
            // The disposing check keeps managed components from being touched when running from a
            // finalizer, and the null check covers the case where no container exists.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Suspend and resume layout wrap the property setup so layout runs once at the end; each
        /// list view is docked to fill its tab page.
        /// </summary>
        private void InitializeComponent()
        {
            this.listViewStrings = new ListView();
            this.columnHeaderName = new ColumnHeader();
            this.columnHeaderValue = new ColumnHeader();
            this.label2 = new Label();
            this.listViewNumbers = new ListView();
            this.columnHeader1 = new ColumnHeader();
            this.columnHeader2 = new ColumnHeader();
            this.listViewBooleans = new ListView();
            this.columnHeader3 = new ColumnHeader();
            this.columnHeader4 = new ColumnHeader();
            this.buttonOK = new Button();
            this.tabControlVariables = new TabControl();
            this.tabPageStrings = new TabPage();
            this.tabPageNumbers = new TabPage();
            this.tabPageBooleanVariables = new TabPage();
            this.tabControlVariables.SuspendLayout();
            this.tabPageStrings.SuspendLayout();
            this.tabPageNumbers.SuspendLayout();
            this.tabPageBooleanVariables.SuspendLayout();
            base.SuspendLayout();
            this.listViewStrings.Columns.AddRange(new ColumnHeader[]
            {
                this.columnHeaderName,
                this.columnHeaderValue
            });
            this.listViewStrings.Dock = DockStyle.Fill;
            this.listViewStrings.GridLines = true;
            this.listViewStrings.Location = new Point(3, 3);
            this.listViewStrings.Name = "listViewStrings";
            this.listViewStrings.Size = new Size(414, 328);
            this.listViewStrings.TabIndex = 1;
            this.listViewStrings.UseCompatibleStateImageBehavior = false;
            this.listViewStrings.View = View.Details;
            this.columnHeaderName.Text = "String Name";
            this.columnHeaderName.Width = 100;
            this.columnHeaderValue.Text = "String Value";
            this.columnHeaderValue.Width = 280;
            this.label2.AutoSize = true;
            this.label2.Location = new Point(6, 6);
            this.label2.Name = "label2";
            this.label2.Size = new Size(90, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Number Variables";
            this.listViewNumbers.Columns.AddRange(new ColumnHeader[]
            {
                this.columnHeader1,
                this.columnHeader2
            });
            this.listViewNumbers.Dock = DockStyle.Fill;
            this.listViewNumbers.GridLines = true;
            this.listViewNumbers.Location = new Point(3, 3);
            this.listViewNumbers.Name = "listViewNumbers";
            this.listViewNumbers.Size = new Size(414, 328);
            this.listViewNumbers.TabIndex = 3;
            this.listViewNumbers.UseCompatibleStateImageBehavior = false;
            this.listViewNumbers.View = View.Details;
            this.columnHeader1.Text = "Number Name";
            this.columnHeader1.Width = 100;
            this.columnHeader2.Text = "Number Value";
            this.columnHeader2.Width = 280;
            this.listViewBooleans.Columns.AddRange(new ColumnHeader[]
            {
                this.columnHeader3,
                this.columnHeader4
            });
            this.listViewBooleans.Dock = DockStyle.Fill;
            this.listViewBooleans.GridLines = true;
            this.listViewBooleans.Location = new Point(3, 3);
            this.listViewBooleans.Name = "listViewBooleans";
            this.listViewBooleans.Size = new Size(414, 328);
            this.listViewBooleans.TabIndex = 5;
            this.listViewBooleans.UseCompatibleStateImageBehavior = false;
            this.listViewBooleans.View = View.Details;
            this.columnHeader3.Text = "Boolean Name";
            this.columnHeader3.Width = 100;
            this.columnHeader4.Text = "Boolean Value";
            this.columnHeader4.Width = 280;
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Location = new Point(189, 380);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.TabIndex = 6;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.tabControlVariables.Controls.Add(this.tabPageStrings);
            this.tabControlVariables.Controls.Add(this.tabPageNumbers);
            this.tabControlVariables.Controls.Add(this.tabPageBooleanVariables);
            this.tabControlVariables.Location = new Point(12, 12);
            this.tabControlVariables.Name = "tabControlVariables";
            this.tabControlVariables.SelectedIndex = 0;
            this.tabControlVariables.Size = new Size(428, 360);
            this.tabControlVariables.TabIndex = 7;
            this.tabPageStrings.Controls.Add(this.listViewStrings);
            this.tabPageStrings.Location = new Point(4, 22);
            this.tabPageStrings.Name = "tabPageStrings";
            this.tabPageStrings.Padding = new Padding(3);
            this.tabPageStrings.Size = new Size(420, 334);
            this.tabPageStrings.TabIndex = 0;
            this.tabPageStrings.Text = "String Variables";
            this.tabPageStrings.UseVisualStyleBackColor = true;
            this.tabPageNumbers.Controls.Add(this.listViewNumbers);
            this.tabPageNumbers.Controls.Add(this.label2);
            this.tabPageNumbers.Location = new Point(4, 22);
            this.tabPageNumbers.Name = "tabPageNumbers";
            this.tabPageNumbers.Padding = new Padding(3);
            this.tabPageNumbers.Size = new Size(420, 334);
            this.tabPageNumbers.TabIndex = 1;
            this.tabPageNumbers.Text = "Number Variables";
            this.tabPageNumbers.UseVisualStyleBackColor = true;
            this.tabPageBooleanVariables.Controls.Add(this.listViewBooleans);
            this.tabPageBooleanVariables.Location = new Point(4, 22);
            this.tabPageBooleanVariables.Name = "tabPageBooleanVariables";
            this.tabPageBooleanVariables.Padding = new Padding(3);
            this.tabPageBooleanVariables.Size = new Size(420, 334);
            this.tabPageBooleanVariables.TabIndex = 2;
            this.tabPageBooleanVariables.Text = "Boolean Variables";
            this.tabPageBooleanVariables.UseVisualStyleBackColor = true;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(453, 413);
            base.Controls.Add(this.tabControlVariables);
            base.Controls.Add(this.buttonOK);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "LuaVariableViewer";
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Lua Variable Viewer";
            base.Load += new System.EventHandler(this.LuaVariableViewer_Load);
            this.tabControlVariables.ResumeLayout(false);
            this.tabPageStrings.ResumeLayout(false);
            this.tabPageNumbers.ResumeLayout(false);
            this.tabPageNumbers.PerformLayout();
            this.tabPageBooleanVariables.ResumeLayout(false);
            base.ResumeLayout(false);
        }

        internal LuaVariableViewer()
        {
            this.InitializeComponent();
            this.sh = ScriptingHost.GetInstance();
            base.Icon = Resources.AppIcon;
        }

        private void LuaVariableViewer_Load(object sender, System.EventArgs e)
        {
            // Filled once on Load, so the lists are a snapshot and miss later changes.
            LuaTable variables = this.sh.GetVariables();
            // Rows are added in this dictionary's enumeration order; no sorting is done here.
            System.Collections.IDictionary t = this.sh.Lua.GetTableDict(variables);
            foreach (System.Collections.DictionaryEntry entry in t)
            {
                // NLua hands over Lua strings, numbers and booleans as System.String, System.Int64
                // (integers) or System.Double, and System.Boolean. Values of any other type match
                // no case and are not listed.
                string vartype = entry.Value.GetType().ToString();
                switch (vartype)
                {
                case "System.String":
                    // entry.Value is non-null here, since GetType already succeeded on it, which
                    // meets AddListViewEntry's rule.
                    this.AddListViewEntry(this.listViewStrings, entry.Key.ToString(), entry.Value);
                    break;

                case "System.Double":
                case "System.Int64":
                    this.AddListViewEntry(this.listViewNumbers, entry.Key.ToString(), entry.Value);
                    break;

                case "System.Boolean":
                    // Boolean.ToString gives "True"/"False"; lowering it shows Lua's own spelling,
                    // "true"/"false".
                    this.AddListViewEntry(this.listViewBooleans, entry.Key.ToString(), entry.Value.ToString().ToLower());
                    break;
                }
            }
        }

        /// <summary>
        /// Adds one name/value row; value must not be null.
        /// </summary>
        private void AddListViewEntry(ListView listview, string name, object value)
        {
            // The array fills the columns in order: the name goes to the first column and the
            // value to the second.
            listview.Items.Add(new ListViewItem(new string[]
            {
                name,
                value.ToString()
            }));
        }
    }
}
