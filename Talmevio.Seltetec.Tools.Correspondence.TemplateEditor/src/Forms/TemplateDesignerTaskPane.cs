/*
 * Hosts a Word task pane that lists merge fields in a tree and inserts the chosen field, region or
 * barcode into the active document through MergeFieldUtility. Assigning CurrentTemplate builds two
 * top-level folders: fixed generic entries, and a template-data folder that starts with a blank
 * placeholder child so it can be expanded. Expanding that folder the first time, the Load Data
 * button, or Preview when no database is cached replaces the placeholder by loading the template's
 * merge database and listing each table and its columns. Each node's Tag holds either a bare Guid
 * or a TreeTagData, and the insert handlers pick their action by comparing that tag against the
 * Guid fields. Close detaches the pane from the template's Updated event.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Talmevio.Seltetec.Common.Logging;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Utility;
using System.Drawing;
using System.Threading.Tasks;
// ReSharper disable LocalizableElement

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Forms
{
    /// <summary>
    /// Task Pane that allows selection of pre-defined merge fields
    /// as well as AutoInsert specific fields.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ProgId("SeltetecTemplateEditorWord2007.TemplateDesignerTaskPane")]
    public partial class TemplateDesignerTaskPane : UserControl, ITemplateTaskPane
    {
        #region ITemplateTaskPane Members

        /// <summary>
        /// Product of every factor passed to ScaleControl, starting at 1 by 1; for example a 1.25
        /// scale followed by a 1.2 scale leaves 1.5 in each direction.
        /// </summary>
        public SizeF EffectiveScaleFactor { get; internal set; } = new SizeF(1, 1);

        public ITemplateRecord CurrentTemplate
        {
            get
            {
                return currentTemplate;
            }
            set
            {
                currentTemplate = value;
                // Expects a non-null record; from now on each Updated event from the template
                // rebuilds the tree through UpdateDisplay, and Close removes this handler again.
                currentTemplate.Updated += new EventHandler(OnTemplateUpdated);
                UpdateDisplay();
            }
        }

        public TemplateEditor TemplateEditor { get; set; }

        #endregion
        #region Variables
        private ITemplateRecord currentTemplate;


        /// <summary>
        /// Guid of things in generic folder
        /// </summary>
        readonly Guid genericFolderID = new Guid("27F4D3E7-2BF2-4915-8053-F9F4B4D1322A");
        /// <summary>
        /// These Guids mark node kinds: the generic IDs tag the three generic entries, dummyID tags
        /// the placeholder child, and tableNodeID and fieldNodeID sit inside the TreeTagData of
        /// loaded table and column nodes.
        /// </summary>
        readonly Guid genericRegionID = new Guid("63B4A9E3-8C05-47E3-B884-0919EDDFFFB0");
        readonly Guid genericFieldID = new Guid("F59FA074-4738-4893-8F7F-506F71DA54AC");
        readonly Guid genericBarCodeID = new Guid("E0F3EE04-58E1-459D-83FD-2388C068AFFF");
        readonly Guid dummyID = new Guid("896A20E7-094A-4D8B-9524-0AE33F15BD5F");
        readonly Guid tableNodeID = new Guid("387C625C-CA93-4601-A4AA-2AE20BBCE6AE");
        readonly Guid fieldNodeID = new Guid("4AD7D50C-DFCA-4733-8663-86A7F6BB8176");
        #endregion
        #region Constructors
        public TemplateDesignerTaskPane()
        {
            InitializeComponent();
        }
        #endregion
        #region Event Handlers
        private void OnTemplateUpdated(object sender, EventArgs e)
        {
            UpdateDisplay();
        }
        #endregion

        /// <summary>
        /// Does nothing when no template has been assigned; otherwise later template updates stop
        /// redrawing this pane.
        /// </summary>
        public void Close()
        {
            if (currentTemplate != null)
            {
                currentTemplate.Updated -= OnTemplateUpdated;
            }
        }

        /// <summary>
        /// Each call multiplies the running factor instead of replacing it, so the value reflects
        /// all scaling applied since construction.
        /// </summary>
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            // Resize internal members
            base.ScaleControl(factor, specified);

            // Save this here in case the current image list already has biggervalues
            EffectiveScaleFactor = new SizeF(EffectiveScaleFactor.Width * factor.Width,
                                             EffectiveScaleFactor.Height * factor.Height);
        }

        #region Methods

        /// <summary>
        /// Rebuilds the tree from scratch, so any loaded table and column nodes are dropped and the
        /// data folder returns to its unloaded state; with no template assigned the tree is left as
        /// it is.
        /// </summary>
        private void UpdateDisplay()
        {
            if (currentTemplate != null)
            {
                // Fill Data Elements
                fieldsTreeView.Nodes.Clear();

                //
                // Generic Folder
                //
                TreeNode genericDataFields = fieldsTreeView.Nodes.Add("GenericDataFields", "Generic Data Fields", "Folder", "Folder");
                genericDataFields.Tag = genericFolderID;

                TreeNode barCode = genericDataFields.Nodes.Add("GenericBarCode", "Bar Code", "Barcode", "Barcode");
                barCode.Tag = genericBarCodeID;
                // The three generic entries share builtinContextMenu, whose Click handler tells
                // them apart by the node's Guid tag.
                barCode.ContextMenuStrip = builtinContextMenu;

                TreeNode field = genericDataFields.Nodes.Add("GenericField", "Field", "Field", "Field");
                field.Tag = genericFieldID;
                field.ContextMenuStrip = builtinContextMenu;

                TreeNode genericRegion = genericDataFields.Nodes.Add("GenericRegion", "Region", "Table", "Table");
                genericRegion.Tag = genericRegionID;
                genericRegion.ContextMenuStrip = builtinContextMenu;


                //
                // USER DETERMINED Folder
                //
                TreeNode userDefinedFields = fieldsTreeView.Nodes.Add("AvailableFields", "Template Data Fields", "Folder", "Folder");
                // A blank child gives the folder an expand glyph before any data exists;
                // OnBeforeNodeExpand looks for this key to decide whether to load.
                TreeNode loadNode = userDefinedFields.Nodes.Add("dummy", "");
                loadNode.Tag = dummyID;
            }
        }

        /// <summary>
        /// Loads only for the template-data folder and only while its placeholder is still there,
        /// so later expansions keep the loaded tree. Being async void, the handler does not hold
        /// back the expansion: the folder opens on the loading node and fills in when loading
        /// completes.
        /// </summary>
        private async void OnBeforeNodeExpand(object sender, TreeViewCancelEventArgs e)
        {
            await ClickGuard.GuardAsync(sender, async () =>
            {
                if (e.Node == fieldsTreeView.Nodes.Find("AvailableFields", true).FirstOrDefault())
                {
                    if (e.Node.Nodes.Find("dummy", false).FirstOrDefault() != null)
                    {
                        await ReloadDataContractAsync();
                    }
                }
            });
        }

        /// <summary>
        /// Shared by first expansion, Load Data and Preview. Throws when the data folder is
        /// missing, as it is before any template has been assigned. The merge database is fetched
        /// only when a data contract is named and none is cached yet; otherwise the tree is rebuilt
        /// from what is already there.
        /// </summary>
        private async Task ReloadDataContractAsync()
        {
            TreeNode availableNode = fieldsTreeView.Nodes.Find("AvailableFields", true).FirstOrDefault();
            if (availableNode == null)
            {
                throw new InvalidOperationException("Unable to locate the AvailableFields node");
            }
            availableNode.Nodes.Clear();
            // Shown while the fetch is awaited; LoadAvailableFields clears it.
            availableNode.Nodes.Add("LoadingData", "Loading Data...", "Hourglass", "Hourglass");

            if (!string.IsNullOrEmpty(currentTemplate.DataContract))
            {
                if (currentTemplate.MergeDatabase == null)
                {
                    await MergeDataRetriever.LoadDataForTemplateAsync(currentTemplate, TemplateEditor, true);
                }
            }
            LoadAvailableFields(availableNode);
        }

        /// <summary>
        /// Fills the given folder with one node per merge table and one child per column, both
        /// sorted by name, or with a single warning node when there is no data contract or when a
        /// contract is named but no database exists after loading.
        /// </summary>
        private void LoadAvailableFields(TreeNode treeNode)
        {
            // for multi-threaded updates
            if (InvokeRequired)
            {
                // looks like we're on a background thread load the controls on the main thread
                BeginInvoke(new Action<TreeNode>(LoadAvailableFields), new object[] { treeNode });
                // Returns without touching the tree here; the queued call does the work on the UI
                // thread.
                return;
            }

            treeNode.Nodes.Clear();
            if (string.IsNullOrEmpty(currentTemplate.DataContract))
            {
                treeNode.Nodes.Add("NoContract", "No Data Contract Defined for this Template", "Warning", "Warning");
            }
            else
            {
                if (currentTemplate.MergeDatabase != null)
                {

                    // Tables are ordered by name, e.g. Orders before Payments, and a table named
                    // MergeWithoutRegions in any letter case is left out of the tree.
                    foreach (DataTable table in
                            (from table in currentTemplate.MergeDatabase.Tables.Cast<DataTable>()
                             orderby table.TableName
                             select table))
                    {
                        // This TableName hack is a little sketchy, but needs to be preserved for compatibility with past hacks.
                        if (string.Compare(table.TableName, "MergeWithoutRegions", true) != 0)
                        {
                            TreeNode tableNode = treeNode.Nodes.Add("Table_" + table.TableName, table.TableName, "Table", "Table");
                            // Table tags hold the table name as both Info and Context; Info
                            // becomes the region name on insert.
                            tableNode.Tag = new TreeTagData(tableNodeID, table.TableName, table.TableName);
                            tableNode.ContextMenuStrip = tableContextMenu;

                            foreach (DataColumn col in
                                (from col in table.Columns.Cast<DataColumn>()
                                 orderby col.ColumnName
                                 select col))
                            {
                                TreeNode colNode = tableNode.Nodes.Add(col.ColumnName, col.ColumnName, "Field", "Field");
                                // Column tags keep the column in Info and the owning table in
                                // Context, which InsertMergeFieldAuto receives along with the
                                // field name.
                                colNode.Tag = new TreeTagData(fieldNodeID, col.ColumnName, table.TableName);
                                colNode.ContextMenuStrip = fieldContextMenu;
                            }
                            // Expanding raises OnAfterExpand, whose table-tag check keeps the
                            // table icon instead of switching to the open-folder icon.
                            tableNode.Expand();
                        }
                    }
                }
                else
                {
                    // Reached when a contract is named but the database is still null after the
                    // load attempt.
                    treeNode.Nodes.Add("NoContract", "An error occured loading fields.", "Warning", "Warning");

                }
            }
            treeNode.EnsureVisible();
        }

        /// <summary>
        /// Switches to the open-folder icon for every expanded node except tables; column nodes
        /// have no children, so in practice this applies to the two folders.
        /// </summary>
        private void OnAfterExpand(object sender, TreeViewEventArgs e)
        {
            if (e.Node.Tag == null || !e.Node.Tag.Equals(tableNodeID))
            {
                e.Node.ImageKey = "Folder_Open";
                e.Node.SelectedImageKey = "Folder_Open";
            }
        }

        /// <summary>
        /// Mirror of OnAfterExpand, restoring the closed-folder icon.
        /// </summary>
        private void OnAfterCollapse(object sender, TreeViewEventArgs e)
        {
            if (e.Node.Tag == null || !e.Node.Tag.Equals(tableNodeID))
            {
                e.Node.ImageKey = "Folder";
                e.Node.SelectedImageKey = "Folder";
            }
        }

        /// <summary>
        /// Wired to the builtin menu's own Click rather than its item's, and acts on SelectedNode,
        /// which OnNodeMouseClick sets on right-click before the menu opens.
        /// </summary>
        private void OnGenericInsertClick(object sender, EventArgs e)
        {
            TreeNode selectedNode = fieldsTreeView.SelectedNode;
            if (selectedNode != null && selectedNode.Tag != null)
            {
                if (selectedNode.Tag.Equals(genericBarCodeID)) InsertBarCode();
                else if (selectedNode.Tag.Equals(genericRegionID)) InsertGenericRegion();
                else if (selectedNode.Tag.Equals(genericFieldID)) InsertGenericField();
            }
        }

        /// <summary>
        /// Double-click inserts at once. Column names ending in Date, e.g. InvoiceDate, get the
        /// short month-day-four-digit-year format code appended unless Shift is held, so Shift plus
        /// double-click inserts the raw field.
        /// </summary>
        private void OnNodeDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Node.Tag != null)
            {
                if (e.Node.Tag.Equals(fieldNodeID))
                {
                    TreeTagData tagData = (TreeTagData)e.Node.Tag;
                    string mergeFieldText = tagData.Info;

                    if ((ModifierKeys & Keys.Shift) != Keys.Shift && mergeFieldText.EndsWith("Date", StringComparison.InvariantCultureIgnoreCase))
                        mergeFieldText += MergeFieldUtility.GetFormatCode(MergeFieldFormatType.ShortMonthDay4Year);

                    MergeFieldUtility.InsertMergeFieldAuto(Connect.applicationObject, mergeFieldText, tagData.Context);

                    // Returns keyboard focus to the document window after the insert, as every
                    // insert path here does.
                    Connect.applicationObject.ActiveWindow.SetFocus();
                }
                else if (e.Node.Tag.Equals(genericBarCodeID)) InsertBarCode();
                else if (e.Node.Tag.Equals(genericFieldID)) InsertGenericField();
                else if (e.Node.Tag.Equals(genericRegionID)) InsertGenericRegion();
            }
        }

        /// <summary>
        /// Prompts for a name and inserts a whole region; a cancelled dialog inserts nothing, and a
        /// blank or whitespace-only entry becomes REGIONNAME. Non-blank input is passed as typed,
        /// without trimming.
        /// </summary>
        private void InsertGenericRegion()
        {
            using (TextInputBoxForm inputForm = new TextInputBoxForm("Merge Region Name", "Input a name for the merge region."))
            {
                if (inputForm.ShowDialog(this) == DialogResult.OK)
                {
                    string regionName = inputForm.TextInput;
                    if (string.IsNullOrEmpty(regionName.Trim())) regionName = "REGIONNAME";

                    MergeFieldUtility.InsertMergeRegion(Connect.applicationObject, regionName);

                    Connect.applicationObject.ActiveWindow.SetFocus();
                }
            }
        }

        /// <summary>
        /// Same prompt pattern as InsertGenericRegion, defaulting to FIELDNAME.
        /// </summary>
        private void InsertGenericField()
        {
            using (TextInputBoxForm inputForm = new TextInputBoxForm("Merge Field Name", "Input a name for the merge field."))
            {
                if (inputForm.ShowDialog(this) == DialogResult.OK)
                {

                    string fieldName = inputForm.TextInput;
                    if (string.IsNullOrEmpty(fieldName.Trim())) fieldName = "FIELDNAME";

                    MergeFieldUtility.InsertMergeField(Connect.applicationObject, fieldName);
                    Connect.applicationObject.ActiveWindow.SetFocus();
                }
            }
        }

        /// <summary>
        /// Inserts a plain merge field under a fixed barcode name and needs no instance state.
        /// </summary>
        private static void InsertBarCode()
        {
            MergeFieldUtility.InsertMergeField(Connect.applicationObject, "seltetec:Barcode");
            Connect.applicationObject.ActiveWindow.SetFocus();
        }

        /// <summary>
        /// Shared by the Insert item on both the table and field menus: a column inserts as a field
        /// with its table context, a table inserts as a complete region named after the table.
        /// Unlike double-click, no date format is added.
        /// </summary>
        private void OnInsertMergeFieldClick(object sender, EventArgs e)
        {
            TreeNode selNode = fieldsTreeView.SelectedNode;
            if (selNode != null)
            {
                if (selNode.Tag.Equals(fieldNodeID))
                {
                    TreeTagData tagData = (TreeTagData)selNode.Tag;
                    MergeFieldUtility.InsertMergeFieldAuto(Connect.applicationObject, tagData.Info, tagData.Context);
                }
                else if (selNode.Tag.Equals(tableNodeID))
                {
                    TreeTagData tagData = (TreeTagData)selNode.Tag;
                    MergeFieldUtility.InsertMergeRegion(Connect.applicationObject, tagData.Info);
                }

                Connect.applicationObject.ActiveWindow.SetFocus();
            }
        }

        private void OnNodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // Selecting on right-click lets the context-menu handlers, which read
                // SelectedNode, act on the node that was clicked.
                fieldsTreeView.SelectedNode = e.Node;
            }
        }

        /// <summary>
        /// Only reachable from the table menu, so the selected tag is a TreeTagData whose Info is
        /// the table name.
        /// </summary>
        private void OnInsertRegionStartClick(object sender, EventArgs e)
        {
            TreeNode selNode = fieldsTreeView.SelectedNode;
            if (selNode != null)
            {
                TreeTagData tagData = (TreeTagData)selNode.Tag;
                MergeFieldUtility.InsertMergeRegionStart(Connect.applicationObject, tagData.Info);
                Connect.applicationObject.ActiveWindow.SetFocus();
            }
        }

        private void OnInsertRegionEndClick(object sender, EventArgs e)
        {
            TreeNode selNode = fieldsTreeView.SelectedNode;
            if (selNode != null)
            {
                TreeTagData tagData = (TreeTagData)selNode.Tag;
                MergeFieldUtility.InsertMergeRegionEnd(Connect.applicationObject, tagData.Info);
                Connect.applicationObject.ActiveWindow.SetFocus();
            }
        }

        /// <summary>
        /// Writes the region start, one field per column in tree order, and the region end, each
        /// followed by a new line; for table Orders with columns Amount and Id the document gets
        /// start Orders, Amount, Id, end Orders on four lines. Fields are inserted by name only,
        /// without table context.
        /// </summary>
        private void OnInsertWithFieldsClick(object sender, EventArgs e)
        {
            TreeNode selNode = fieldsTreeView.SelectedNode;
            if (selNode != null)
            {
                TreeTagData tagData = (TreeTagData)selNode.Tag;
                MergeFieldUtility.InsertMergeRegionStart(Connect.applicationObject, tagData.Info);
                Connect.applicationObject.Selection.TypeText(Environment.NewLine);

                foreach (TreeNode fieldNode in selNode.Nodes)
                {
                    TreeTagData fieldTagData = (TreeTagData)fieldNode.Tag;
                    MergeFieldUtility.InsertMergeField(Connect.applicationObject, fieldTagData.Info);
                    Connect.applicationObject.Selection.TypeText(Environment.NewLine);
                }

                MergeFieldUtility.InsertMergeRegionEnd(Connect.applicationObject, tagData.Info);
                Connect.applicationObject.Selection.TypeText(Environment.NewLine);

                Connect.applicationObject.ActiveWindow.SetFocus();
            }
        }

        /// <summary>
        /// Inserts the selected column with its table context; any other selection is ignored.
        /// </summary>
        private void OnAutoInsertClick(object sender, EventArgs e)
        {
            TreeNode selNode = fieldsTreeView.SelectedNode;
            if (selNode != null)
            {
                if (selNode.Tag.Equals(fieldNodeID))
                {
                    TreeTagData tagData = (TreeTagData)selNode.Tag;
                    MergeFieldUtility.InsertMergeFieldAuto(Connect.applicationObject, tagData.Info, tagData.Context);
                    Connect.applicationObject.ActiveWindow.SetFocus();
                }
            }
        }

        /// <summary>
        /// Forces the field list to rebuild, fetching data only when none is cached.
        /// </summary>
        private async void OnLoadDataClick(object sender, EventArgs e)
        {
            await ClickGuard.GuardAsync(sender, async () =>
            {
                await ReloadDataContractAsync();
            });
        }

        /// <summary>
        /// Loads data first when none is cached, and previews only if a database is then present;
        /// preview failures are reported through Connect.ShowError instead of escaping the handler.
        /// </summary>
        private async void OnPreviewClick(object sender, EventArgs e)
        {
            await ClickGuard.GuardAsync(sender, async () =>
            {
                if (currentTemplate.MergeDatabase == null)
                {
                    await ReloadDataContractAsync();
                }

                if (currentTemplate.MergeDatabase != null)
                {
                    try
                    {
                        await TemplateEditor.PreviewCurrentDocumentAsLetterAsync();
                    }
                    catch (Exception exception)
                    {
                        Connect.ShowError(exception, (ILogger)null);
                    }
                }
            });
        }

        /// <summary>
        /// Tag payload for table and column nodes. Its Equals override also accepts a Guid and
        /// compares it with TypeID, which lets handlers test node kind with one call whether the
        /// tag is a bare Guid or this struct.
        /// </summary>
        private struct TreeTagData
        {

            public TreeTagData(Guid nodeType, String data, String context)
            {
                TypeID = nodeType;
                Info = data;
                Context = context;
            }

            /// <summary>
            /// Kind-only tag with empty Info and Context.
            /// </summary>
            public TreeTagData(Guid nodeType) : this(nodeType, "", "") { }

            public Guid TypeID;
            public String Context;
            public String Info;

            public override bool Equals(object obj)
            {
                if (obj is Guid) return ((Guid)obj) == TypeID;
                return base.Equals(obj);
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

        }
        #endregion

        /// <summary>
        /// Disposes the designer's container, which holds the image list and the three context
        /// menus, before the base control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
