namespace Chipmunk
{
    internal class LuaEnvironmentViewer : System.Windows.Forms.Form
    {

        /// <summary>
        /// The synchronization root
        /// </summary>
        private static readonly object syncLock = new object();

        //Delegates
        private delegate void SetBrainchildHandler(string script);
        private delegate void SetListViewHandler(System.Windows.Forms.ListView listView, string name, object value);

        ScriptingHost sh;
        private static LuaEnvironmentViewer luaEnvironmentViewer;

        System.ComponentModel.IContainer components;
        System.Windows.Forms.ListView listViewStrings;
        System.Windows.Forms.ColumnHeader columnHeaderName;
        System.Windows.Forms.ColumnHeader columnHeaderValue;
        System.Windows.Forms.Label label2;
        System.Windows.Forms.ListView listViewNumbers;
        System.Windows.Forms.ColumnHeader columnHeader1;
        System.Windows.Forms.ColumnHeader columnHeader2;
        System.Windows.Forms.ListView listViewBooleans;
        System.Windows.Forms.ColumnHeader columnHeader3;
        System.Windows.Forms.ColumnHeader columnHeader4;
        System.Windows.Forms.Button buttonOK;
        System.Windows.Forms.TabControl tabControlVariables;
        System.Windows.Forms.TabPage tabPageStrings;
        System.Windows.Forms.TabPage tabPageNumbers;
        System.Windows.Forms.TabPage tabPageBooleanVariables;
        AxChipmunk.Brainchild.AxBrainchild luaEditor;
        System.Windows.Forms.SplitContainer splitContainer1;
        System.Windows.Forms.Button buttonRefresh;

        private LuaEnvironmentViewer()
        {
            InitializeComponent();
            sh = ScriptingHost.GetInstance();
            this.Icon = global::Chipmunk.Properties.Resources.AppIcon;
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <returns></returns>
        internal static LuaEnvironmentViewer GetInstance()
        {
            if (luaEnvironmentViewer == null)
                lock (syncLock)
                    if (luaEnvironmentViewer == null)
                        luaEnvironmentViewer = new LuaEnvironmentViewer();

            return luaEnvironmentViewer;
        }

        //events

        private void LuaVariableViewer_Load(object sender, System.EventArgs e)
        {
            // Started once the form is made: under Mono, Load runs while its handle is made, and InvokeRequired is false until then.
            BeginInvoke(new System.Windows.Forms.MethodInvoker(BeginGetEnvironment));
        }

        private void buttonRefresh_Click(object sender, System.EventArgs e)
        {
            buttonRefresh.Enabled = false;
            BeginRefreshEnvironment();
        }

        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        private void LuaEnvironmentViewer_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            this.Dispose();
        }

        //implementation

        private void BeginGetEnvironment()
        {
            System.Windows.Forms.MethodInvoker mi = new System.Windows.Forms.MethodInvoker(GetEnvironment);
            mi.BeginInvoke(new System.AsyncCallback(EndGetEnvironment), null);
        }

        private void BeginRefreshEnvironment()
        {
            System.Windows.Forms.MethodInvoker mi = new System.Windows.Forms.MethodInvoker(RefreshEnvironment);
            mi.BeginInvoke(new System.AsyncCallback(EndGetEnvironment), null);
        }

        private void EndGetEnvironment(System.IAsyncResult result)
        {
            System.Runtime.Remoting.Messaging.AsyncResult ar = (System.Runtime.Remoting.Messaging.AsyncResult)result;
            System.Windows.Forms.MethodInvoker mi = (System.Windows.Forms.MethodInvoker)ar.AsyncDelegate;
            try
            {
                mi.EndInvoke(result);
            }
            catch (System.Exception ex)
            {
                LoggingService.AddLogEntry("Lua Environment Viewer", ex.ToString(), Chipmunk.Common.LogEntryType.Error);
            }
        }


        private void GetEnvironment()
        {
            string script = "Environment unavailable ";
            ScriptingHostEventArgs arguments = sh.DoStringInternal("return Chipmunk.ShowTable(_G, \"_G\")");
            if (arguments.ScriptingHostResult == Chipmunk.Common.ScriptingHostResult.OK && arguments.ReturnValues.Length == 1)
                script = arguments.ReturnValues[0].ToString();
            FillBrainChild(script);
            FillListViews();
            EnableRefreshButton();
        }

        private void RefreshEnvironment()
        {
            string script = "Environment unavailable ";
            ScriptingHostEventArgs arguments = sh.DoStringInternal("return Chipmunk.ShowTable(_G, \"_G\")");
            if (arguments.ScriptingHostResult == Chipmunk.Common.ScriptingHostResult.OK && arguments.ReturnValues.Length == 1)
                script = arguments.ReturnValues[0].ToString();
            RefreshBrainChild(script);
            ClearListViews();
            FillListViews();
            EnableRefreshButton();
        }

        private void FillBrainChild(string script)
        {
            if (!this.IsDisposed && !this.Disposing)
            {
                if (this.InvokeRequired)
                {
                    SetBrainchildHandler sbh = new SetBrainchildHandler(FillBrainChild);
                    this.Invoke(sbh, new object[] { script });
                }
                else
                {
                    //hack
                    string path = System.IO.Path.Combine(System.Windows.Forms.Application.UserAppDataPath, "lua.bcp");
                    if (!System.IO.File.Exists(path))
                    {
                        using (System.IO.FileStream fs = new System.IO.FileStream(path, System.IO.FileMode.CreateNew, System.IO.FileAccess.Write))
                            fs.Write(global::Chipmunk.Properties.Resources.LuaBCP, 0, global::Chipmunk.Properties.Resources.LuaBCP.Length);
                    }
                    luaEditor.LoadParser(path);
                    //end hack
                    luaEditor.SyntaxColoring(true, true);
                    luaEditor.SetFileName("GlobalEnvironment.lua");
                    luaEditor.SetText(true, script);
                    luaEditor.Select();
                    luaEditor.Readonly = true;
                    luaEditor.SetColor(2, 0xFFFFFF);
                }
            }
        }

        private void RefreshBrainChild(string script)
        {
            if (!this.IsDisposed && !this.Disposing)
            {
                if (this.InvokeRequired)
                {
                    SetBrainchildHandler sbh = new SetBrainchildHandler(RefreshBrainChild);
                    this.Invoke(sbh, new object[] { script });
                }
                else
                {
                    luaEditor.SetText(true, script);
                    luaEditor.Select();
                    luaEditor.Readonly = true;
                    luaEditor.SetColor(2, 0xFFFFFF);
                }
            }
        }

        private void FillListViews()
        {
            NLua.LuaTable tbl;
            System.Collections.IDictionary ltbl = null;
            string typeName;

            lock (sh.SyncRoot) // Lock down the environment while we are copying it.
            {
                tbl = sh.Lua.GetTable("_G");
                if (tbl != null)
                {
                    ltbl = sh.Lua.GetTableDict(tbl);

                    foreach (System.Collections.DictionaryEntry entry in ltbl)
                    {
                        // Add to the correct view
                        typeName = entry.Value.GetType().ToString();
                        switch (typeName)
                        {
                            case ("System.String"):
                                AddListViewEntry(listViewStrings, entry.Key.ToString(), entry.Value);
                                break;

                            case ("System.Double"):
                            case ("System.Int64"):
                                AddListViewEntry(listViewNumbers, entry.Key.ToString(), entry.Value);
                                break;

                            case ("System.Boolean"):
                                AddListViewEntry(listViewBooleans, entry.Key.ToString(), entry.Value.ToString().ToLower());
                                break;
                        }
                    }
                }
            }
        }

        private void AddListViewEntry(System.Windows.Forms.ListView listview, string name, object value)
        {
            if (!this.IsDisposed && !this.Disposing)
            {
                if (this.InvokeRequired)
                {
                    SetListViewHandler h = new SetListViewHandler(AddListViewEntry);
                    this.Invoke(h, new object[] { listview, name, value });
                }
                else
                    listview.Items.Add(new System.Windows.Forms.ListViewItem(new string[] { name, value.ToString() }));
            }
        }

        private void ClearListViews()
        {
            if (!this.IsDisposed && !this.Disposing)
            {
                if (this.InvokeRequired)
                {
                    System.Windows.Forms.MethodInvoker mi = new System.Windows.Forms.MethodInvoker(ClearListViews);
                    this.Invoke(mi);
                }
                else
                {
                    listViewStrings.Items.Clear();
                    listViewNumbers.Items.Clear();
                    listViewBooleans.Items.Clear();
                }
            }
        }

        private void EnableRefreshButton()
        {
            if (!this.IsDisposed && !this.Disposing)
            {
                if (this.InvokeRequired)
                {
                    System.Windows.Forms.MethodInvoker mi = new System.Windows.Forms.MethodInvoker(EnableRefreshButton);
                    this.Invoke(mi);
                }
                else
                    buttonRefresh.Enabled = true;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();

            base.Dispose(disposing);
            luaEnvironmentViewer = null;
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LuaEnvironmentViewer));
            this.listViewStrings = new System.Windows.Forms.ListView();
            this.columnHeaderName = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderValue = new System.Windows.Forms.ColumnHeader();
            this.label2 = new System.Windows.Forms.Label();
            this.listViewNumbers = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.listViewBooleans = new System.Windows.Forms.ListView();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.buttonOK = new System.Windows.Forms.Button();
            this.tabControlVariables = new System.Windows.Forms.TabControl();
            this.tabPageStrings = new System.Windows.Forms.TabPage();
            this.tabPageNumbers = new System.Windows.Forms.TabPage();
            this.tabPageBooleanVariables = new System.Windows.Forms.TabPage();
            this.luaEditor = new AxChipmunk.Brainchild.AxBrainchild();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.buttonRefresh = new System.Windows.Forms.Button();
            this.tabControlVariables.SuspendLayout();
            this.tabPageStrings.SuspendLayout();
            this.tabPageNumbers.SuspendLayout();
            this.tabPageBooleanVariables.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.luaEditor)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // listViewStrings
            // 
            this.listViewStrings.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderName,
            this.columnHeaderValue});
            this.listViewStrings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewStrings.GridLines = true;
            this.listViewStrings.Location = new System.Drawing.Point(3, 3);
            this.listViewStrings.Name = "listViewStrings";
            this.listViewStrings.Size = new System.Drawing.Size(535, 123);
            this.listViewStrings.TabIndex = 1;
            this.listViewStrings.UseCompatibleStateImageBehavior = false;
            this.listViewStrings.View = System.Windows.Forms.View.Details;
            // 
            // columnHeaderName
            // 
            this.columnHeaderName.Text = "String Name";
            this.columnHeaderName.Width = 139;
            // 
            // columnHeaderValue
            // 
            this.columnHeaderValue.Text = "String Value";
            this.columnHeaderValue.Width = 361;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 6);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(90, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Number Variables";
            // 
            // listViewNumbers
            // 
            this.listViewNumbers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            this.listViewNumbers.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewNumbers.GridLines = true;
            this.listViewNumbers.Location = new System.Drawing.Point(3, 3);
            this.listViewNumbers.Name = "listViewNumbers";
            this.listViewNumbers.Size = new System.Drawing.Size(535, 123);
            this.listViewNumbers.TabIndex = 3;
            this.listViewNumbers.UseCompatibleStateImageBehavior = false;
            this.listViewNumbers.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Number Name";
            this.columnHeader1.Width = 139;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Number Value";
            this.columnHeader2.Width = 361;
            // 
            // listViewBooleans
            // 
            this.listViewBooleans.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader3,
            this.columnHeader4});
            this.listViewBooleans.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewBooleans.GridLines = true;
            this.listViewBooleans.Location = new System.Drawing.Point(3, 3);
            this.listViewBooleans.Name = "listViewBooleans";
            this.listViewBooleans.Size = new System.Drawing.Size(535, 123);
            this.listViewBooleans.TabIndex = 5;
            this.listViewBooleans.UseCompatibleStateImageBehavior = false;
            this.listViewBooleans.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Boolean Name";
            this.columnHeader3.Width = 139;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Boolean Value";
            this.columnHeader4.Width = 361;
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(489, 528);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 6;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // tabControlVariables
            // 
            this.tabControlVariables.Controls.Add(this.tabPageStrings);
            this.tabControlVariables.Controls.Add(this.tabPageNumbers);
            this.tabControlVariables.Controls.Add(this.tabPageBooleanVariables);
            this.tabControlVariables.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlVariables.Location = new System.Drawing.Point(0, 0);
            this.tabControlVariables.Name = "tabControlVariables";
            this.tabControlVariables.SelectedIndex = 0;
            this.tabControlVariables.Size = new System.Drawing.Size(549, 155);
            this.tabControlVariables.TabIndex = 7;
            // 
            // tabPageStrings
            // 
            this.tabPageStrings.Controls.Add(this.listViewStrings);
            this.tabPageStrings.Location = new System.Drawing.Point(4, 22);
            this.tabPageStrings.Name = "tabPageStrings";
            this.tabPageStrings.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageStrings.Size = new System.Drawing.Size(541, 129);
            this.tabPageStrings.TabIndex = 0;
            this.tabPageStrings.Text = "String Variables";
            this.tabPageStrings.UseVisualStyleBackColor = true;
            // 
            // tabPageNumbers
            // 
            this.tabPageNumbers.Controls.Add(this.listViewNumbers);
            this.tabPageNumbers.Controls.Add(this.label2);
            this.tabPageNumbers.Location = new System.Drawing.Point(4, 22);
            this.tabPageNumbers.Name = "tabPageNumbers";
            this.tabPageNumbers.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageNumbers.Size = new System.Drawing.Size(541, 129);
            this.tabPageNumbers.TabIndex = 1;
            this.tabPageNumbers.Text = "Number Variables";
            this.tabPageNumbers.UseVisualStyleBackColor = true;
            // 
            // tabPageBooleanVariables
            // 
            this.tabPageBooleanVariables.Controls.Add(this.listViewBooleans);
            this.tabPageBooleanVariables.Location = new System.Drawing.Point(4, 22);
            this.tabPageBooleanVariables.Name = "tabPageBooleanVariables";
            this.tabPageBooleanVariables.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageBooleanVariables.Size = new System.Drawing.Size(541, 129);
            this.tabPageBooleanVariables.TabIndex = 2;
            this.tabPageBooleanVariables.Text = "Boolean Variables";
            this.tabPageBooleanVariables.UseVisualStyleBackColor = true;
            // 
            // luaEditor
            // 
            this.luaEditor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.luaEditor.Enabled = true;
            this.luaEditor.Location = new System.Drawing.Point(0, 0);
            this.luaEditor.Name = "luaEditor";
            this.luaEditor.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("luaEditor.OcxState")));
            this.luaEditor.Size = new System.Drawing.Size(549, 343);
            this.luaEditor.TabIndex = 8;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.splitContainer1.Location = new System.Drawing.Point(12, 12);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.luaEditor);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.tabControlVariables);
            this.splitContainer1.Size = new System.Drawing.Size(553, 510);
            this.splitContainer1.SplitterDistance = 347;
            this.splitContainer1.TabIndex = 8;
            // 
            // buttonRefresh
            // 
            this.buttonRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonRefresh.Enabled = false;
            this.buttonRefresh.Location = new System.Drawing.Point(408, 528);
            this.buttonRefresh.Name = "buttonRefresh";
            this.buttonRefresh.Size = new System.Drawing.Size(75, 23);
            this.buttonRefresh.TabIndex = 9;
            this.buttonRefresh.Text = "Refresh";
            this.buttonRefresh.UseVisualStyleBackColor = true;
            this.buttonRefresh.Click += new System.EventHandler(this.buttonRefresh_Click);
            // 
            // LuaEnvironmentViewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(577, 558);
            this.Controls.Add(this.buttonRefresh);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.buttonOK);
            this.MinimumSize = new System.Drawing.Size(585, 585);
            this.Name = "LuaEnvironmentViewer";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Lua Environment Viewer";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.LuaEnvironmentViewer_FormClosed);
            this.Load += new System.EventHandler(this.LuaVariableViewer_Load);
            this.tabControlVariables.ResumeLayout(false);
            this.tabPageStrings.ResumeLayout(false);
            this.tabPageNumbers.ResumeLayout(false);
            this.tabPageNumbers.PerformLayout();
            this.tabPageBooleanVariables.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.luaEditor)).EndInit();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
