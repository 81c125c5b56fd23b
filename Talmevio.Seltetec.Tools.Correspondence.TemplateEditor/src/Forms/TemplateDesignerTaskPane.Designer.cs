namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Forms
{
    partial class TemplateDesignerTaskPane
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStrip mainToolStrip;
        private System.Windows.Forms.ToolStripButton loadDataButton;
        private System.Windows.Forms.ToolStripButton toolStripButton2;
        private System.Windows.Forms.TreeView fieldsTreeView;
        private System.Windows.Forms.Label fieldsLabel;
        private System.Windows.Forms.ImageList treeImageList;
        private System.Windows.Forms.ContextMenuStrip tableContextMenu;
        private System.Windows.Forms.ContextMenuStrip fieldContextMenu;
        private System.Windows.Forms.ToolStripMenuItem insertToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem insertToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem insertTableStartToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem insertTableEndToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem insertWithAllFieldsToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip builtinContextMenu;
        private System.Windows.Forms.ToolStripMenuItem genericInsertMenuItem;

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TemplateDesignerTaskPane));
            this.mainToolStrip = new System.Windows.Forms.ToolStrip();
            this.loadDataButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
            this.fieldsTreeView = new System.Windows.Forms.TreeView();
            this.treeImageList = new System.Windows.Forms.ImageList(this.components);
            this.fieldsLabel = new System.Windows.Forms.Label();
            this.tableContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.insertToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.insertTableStartToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.insertTableEndToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.insertWithAllFieldsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.fieldContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.insertToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.builtinContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.genericInsertMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mainToolStrip.SuspendLayout();
            this.tableContextMenu.SuspendLayout();
            this.fieldContextMenu.SuspendLayout();
            this.builtinContextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainToolStrip
            // 
            this.mainToolStrip.AutoSize = false;
            this.mainToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.mainToolStrip.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.mainToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.loadDataButton,
            this.toolStripButton2});
            this.mainToolStrip.Location = new System.Drawing.Point(0, 0);
            this.mainToolStrip.Name = "mainToolStrip";
            this.mainToolStrip.Size = new System.Drawing.Size(293, 28);
            this.mainToolStrip.TabIndex = 1;
            // 
            // loadDataButton
            // 
            this.loadDataButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.loadDataButton.Image = ((System.Drawing.Image)(resources.GetObject("loadDataButton.Image")));
            this.loadDataButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.loadDataButton.Name = "loadDataButton";
            this.loadDataButton.Size = new System.Drawing.Size(28, 25);
            this.loadDataButton.Text = "Load Data";
            this.loadDataButton.Click += new System.EventHandler(this.OnLoadDataClick);
            // 
            // toolStripButton2
            // 
            this.toolStripButton2.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripButton2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton2.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton2.Image")));
            this.toolStripButton2.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton2.Name = "toolStripButton2";
            this.toolStripButton2.Size = new System.Drawing.Size(28, 25);
            this.toolStripButton2.Text = "Preview";
            this.toolStripButton2.Click += new System.EventHandler(this.OnPreviewClick);
            // 
            // fieldsTreeView
            // 
            this.fieldsTreeView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.fieldsTreeView.ImageIndex = 0;
            this.fieldsTreeView.ImageList = this.treeImageList;
            this.fieldsTreeView.Location = new System.Drawing.Point(0, 56);
            this.fieldsTreeView.Name = "fieldsTreeView";
            this.fieldsTreeView.SelectedImageIndex = 0;
            this.fieldsTreeView.Size = new System.Drawing.Size(293, 385);
            this.fieldsTreeView.TabIndex = 2;
            this.fieldsTreeView.AfterCollapse += new System.Windows.Forms.TreeViewEventHandler(this.OnAfterCollapse);
            this.fieldsTreeView.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.OnBeforeNodeExpand);
            this.fieldsTreeView.AfterExpand += new System.Windows.Forms.TreeViewEventHandler(this.OnAfterExpand);
            this.fieldsTreeView.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.OnNodeMouseClick);
            this.fieldsTreeView.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.OnNodeDoubleClick);
            // 
            // treeImageList
            // 
            this.treeImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("treeImageList.ImageStream")));
            this.treeImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.treeImageList.Images.SetKeyName(0, "Folder");
            this.treeImageList.Images.SetKeyName(1, "Folder_Open");
            this.treeImageList.Images.SetKeyName(2, "Table");
            this.treeImageList.Images.SetKeyName(3, "Tag");
            this.treeImageList.Images.SetKeyName(4, "Barcode");
            this.treeImageList.Images.SetKeyName(5, "Warning");
            this.treeImageList.Images.SetKeyName(6, "Hourglass");
            this.treeImageList.Images.SetKeyName(7, "Field");
            // 
            // fieldsLabel
            // 
            this.fieldsLabel.AutoSize = true;
            this.fieldsLabel.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.fieldsLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(25)))), ((int)(((byte)(74)))), ((int)(((byte)(138)))));
            this.fieldsLabel.Location = new System.Drawing.Point(-2, 28);
            this.fieldsLabel.Name = "fieldsLabel";
            this.fieldsLabel.Size = new System.Drawing.Size(99, 21);
            this.fieldsLabel.TabIndex = 3;
            this.fieldsLabel.Text = "Merge Fields";
            // 
            // tableContextMenu
            // 
            this.tableContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.insertToolStripMenuItem1,
            this.toolStripMenuItem1,
            this.insertTableStartToolStripMenuItem,
            this.insertTableEndToolStripMenuItem,
            this.toolStripMenuItem2,
            this.insertWithAllFieldsToolStripMenuItem});
            this.tableContextMenu.Name = "tableContextMenu";
            this.tableContextMenu.Size = new System.Drawing.Size(180, 104);
            // 
            // insertToolStripMenuItem1
            // 
            this.insertToolStripMenuItem1.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.insertToolStripMenuItem1.Name = "insertToolStripMenuItem1";
            this.insertToolStripMenuItem1.Size = new System.Drawing.Size(179, 22);
            this.insertToolStripMenuItem1.Text = "&Insert";
            this.insertToolStripMenuItem1.Click += new System.EventHandler(this.OnInsertMergeFieldClick);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(176, 6);
            // 
            // insertTableStartToolStripMenuItem
            // 
            this.insertTableStartToolStripMenuItem.Name = "insertTableStartToolStripMenuItem";
            this.insertTableStartToolStripMenuItem.Size = new System.Drawing.Size(179, 22);
            this.insertTableStartToolStripMenuItem.Text = "Insert Region Start";
            this.insertTableStartToolStripMenuItem.Click += new System.EventHandler(this.OnInsertRegionStartClick);
            // 
            // insertTableEndToolStripMenuItem
            // 
            this.insertTableEndToolStripMenuItem.Name = "insertTableEndToolStripMenuItem";
            this.insertTableEndToolStripMenuItem.Size = new System.Drawing.Size(179, 22);
            this.insertTableEndToolStripMenuItem.Text = "Insert Region End";
            this.insertTableEndToolStripMenuItem.Click += new System.EventHandler(this.OnInsertRegionEndClick);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(176, 6);
            // 
            // insertWithAllFieldsToolStripMenuItem
            // 
            this.insertWithAllFieldsToolStripMenuItem.Name = "insertWithAllFieldsToolStripMenuItem";
            this.insertWithAllFieldsToolStripMenuItem.Size = new System.Drawing.Size(179, 22);
            this.insertWithAllFieldsToolStripMenuItem.Text = "Insert with All Fields";
            this.insertWithAllFieldsToolStripMenuItem.Click += new System.EventHandler(this.OnInsertWithFieldsClick);
            // 
            // fieldContextMenu
            // 
            this.fieldContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.insertToolStripMenuItem});
            this.fieldContextMenu.Name = "fieldContextMenu";
            this.fieldContextMenu.Size = new System.Drawing.Size(108, 26);
            // 
            // insertToolStripMenuItem
            // 
            this.insertToolStripMenuItem.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.insertToolStripMenuItem.Name = "insertToolStripMenuItem";
            this.insertToolStripMenuItem.Size = new System.Drawing.Size(107, 22);
            this.insertToolStripMenuItem.Text = "&Insert";
            this.insertToolStripMenuItem.Click += new System.EventHandler(this.OnInsertMergeFieldClick);
            // 
            // builtinContextMenu
            // 
            this.builtinContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.genericInsertMenuItem});
            this.builtinContextMenu.Name = "fieldContextMenu";
            this.builtinContextMenu.Size = new System.Drawing.Size(108, 26);
            this.builtinContextMenu.Click += new System.EventHandler(this.OnGenericInsertClick);
            // 
            // genericInsertMenuItem
            // 
            this.genericInsertMenuItem.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.genericInsertMenuItem.Name = "genericInsertMenuItem";
            this.genericInsertMenuItem.Size = new System.Drawing.Size(107, 22);
            this.genericInsertMenuItem.Text = "&Insert";
            // 
            // TemplateDesignerTaskPane
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.WhiteSmoke;
            this.Controls.Add(this.fieldsLabel);
            this.Controls.Add(this.fieldsTreeView);
            this.Controls.Add(this.mainToolStrip);
            this.Name = "TemplateDesignerTaskPane";
            this.Size = new System.Drawing.Size(293, 444);
            this.mainToolStrip.ResumeLayout(false);
            this.mainToolStrip.PerformLayout();
            this.tableContextMenu.ResumeLayout(false);
            this.fieldContextMenu.ResumeLayout(false);
            this.builtinContextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
