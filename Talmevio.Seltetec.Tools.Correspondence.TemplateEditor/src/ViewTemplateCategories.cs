/*
 * Lets the user pick template categories from a checkable tree and, when the schema may be edited,
 * add, rename and delete categories through the editor's adapter. CreateAsync builds the form and
 * awaits InitializeAsync, which loads every category, sets aside selected ones outside the two
 * correspondence roots, and has LoadParentCategories and LoadSubCategories build the tree
 * recursively, checking each node whose ID is already selected. Add and delete call the adapter
 * first and change the tree only when that call returns without error, while renames are saved
 * from AfterLabelEdit. On OK the caller's dictionary is rebuilt in place from the set-aside
 * categories and the checked nodes, each given a backslash path built from its ancestors' texts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Forms;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor
{
   /// <summary>
   /// Dialog that lists template categories as a checkable tree and, on OK, rebuilds
   /// SelectedCategories from the checked nodes plus any selected categories kept outside the shown
   /// roots.
   /// </summary>
   public class ViewTemplateCategories : Form
   {
      /// <summary>
      /// Every category keyed by its ID, filled once by InitializeAsync; the tree builders and the
      /// add handler read it, but categories created in this dialog are never added to it.
      /// </summary>
      private IReadOnlyDictionary<Guid, TemplateCategory> allCategories;
      /// <summary>
      /// The caller's own dictionary; nodes are checked from it while the tree is built, and
      /// OnOkButtonClick clears and refills it.
      /// </summary>
      private Dictionary<Guid, TemplateCategory> selectedCategories;
      /// <summary>
      /// Selected categories whose path lies under neither correspondence root; they have no node,
      /// so OK re-adds them to keep them selected.
      /// </summary>
      private List<TemplateCategory> hiddenCategories = new List<TemplateCategory>();
      /// <summary>
      /// Read by OnOkButtonClick to decide whether paths already start at a root node or need the
      /// Individual prefix added; set only in LoadParentCategories.
      /// </summary>
      private bool showingIndividualCorrespondence;
      /// <summary>
      /// Besides hiding the add and delete buttons, this flag makes OnCategoryTreeBeforeLabelEdit
      /// cancel every rename.
      /// </summary>
      private bool canEditCategorySchema;
      private TemplateEditor templateEditor;

      private IContainer components = null;
      private TreeView categoryTreeView;
      private Button okButton;
      private Button cancelButton;
      private ToolStrip toolStrip;
      private ToolStripButton expandToolStripButton;
      private ToolStripButton collapseToolStripButton;
      private ToolStripButton deleteToolStripButton;
      private ToolStripButton addToolStripButton;

      public Dictionary<Guid, TemplateCategory> SelectedCategories
      {
         get { return selectedCategories; }
      }
      /// <summary>
      /// Loads no categories; only InitializeAsync fills the tree, and this constructor never calls
      /// it.
      /// </summary>
      public ViewTemplateCategories(TemplateEditor templateEditor, bool canEditCategorySchema)
      {
         InitializeComponent();

         this.templateEditor = templateEditor
            ?? throw new ArgumentNullException(nameof(templateEditor));
         this.canEditCategorySchema = canEditCategorySchema;

         // Hidden buttons cannot be clicked, so without edit rights the adapter's create and
         // delete calls are never reached from this dialog.
         if (!canEditCategorySchema)
         {
            deleteToolStripButton.Visible = false;
            addToolStripButton.Visible = false;
         }
      }
      /// <summary>
      /// Used by CreateAsync; the tree stays empty until InitializeAsync has loaded the categories.
      /// </summary>
      private ViewTemplateCategories(TemplateEditor templateEditor,
         Dictionary<Guid, TemplateCategory> selectedCategories, bool canEditCategorySchema)
      {
         InitializeComponent();

         this.templateEditor = templateEditor
            ?? throw new ArgumentNullException(nameof(templateEditor));
         this.canEditCategorySchema = canEditCategorySchema;
         this.selectedCategories = selectedCategories;

         if (!canEditCategorySchema)
         {
            deleteToolStripButton.Visible = false;
            addToolStripButton.Visible = false;
         }
      }

      /// <summary>
      /// Callers get a form with the tree already built, since loading the categories needs an
      /// await the constructor cannot do.
      /// </summary>
      public static async Task<ViewTemplateCategories> CreateAsync(TemplateEditor templateEditor,
         Dictionary<Guid, TemplateCategory> selectedCategories, bool canEditCategorySchema)
      {
         var form = new ViewTemplateCategories(templateEditor, selectedCategories, canEditCategorySchema);
         await form.InitializeAsync();
         return form;
      }

      private async Task InitializeAsync()
      {
         // The whole set is loaded before anything else, since the hidden-category check and every
         // tree-building step look categories up in it.
         allCategories = await templateEditor.GetAdapter()
            .GetTemplateCategoryLoader().GetAllCategoriesAsync();

         // First throws if a selected category is missing from the loaded set, so every selected
         // ID must exist in allCategories.
         foreach (var category in selectedCategories.Values)
         {
            var matchedCategory = allCategories.Values.First(c => c.CategoryID == category.CategoryID);
            // The prefix test ignores case under the invariant culture, so a selected category
            // with the path "Archive\Old" is set aside, while "group correspondence\Letters" is
            // not.
            if (!matchedCategory.Path.StartsWith("Individual Correspondence",
               StringComparison.InvariantCultureIgnoreCase)
               && !matchedCategory.Path.StartsWith("Group Correspondence",
               StringComparison.InvariantCultureIgnoreCase))
            {
               // The caller's instance is kept rather than the loaded match, so OK puts back
               // exactly what was passed in.
               hiddenCategories.Add(category);
            }
         }

         // Hidden categories are gathered before the tree is built; ExpandAll then opens every
         // level once the nodes exist.
         LoadParentCategories();
         categoryTreeView.ExpandAll();
      }
      private void LoadParentCategories()
      {
         categoryTreeView.BeginUpdate();

         try
         {
            // True when any category's text starts with "Group Correspondence"; this decides
            // whether both roots are shown or only the Individual root's children at top level.
            bool showingIndividualCorrespondence = allCategories.Values.Any(
               c => c.ToString().StartsWith("Group Correspondence", StringComparison.InvariantCultureIgnoreCase));

            // The root must match the name without regard to case and have a parent ID equal to
            // new Guid(); a same-named category deeper in the tree is not taken as the root.
            TemplateCategory rootCategory = allCategories.Values.FirstOrDefault(c =>
               string.Compare(c.Name, "Individual Correspondence", true) == 0
               && c.ParentCategoryID ==  new Guid());

            if (rootCategory != null)
            {
               if (showingIndividualCorrespondence)
               {
                  this.showingIndividualCorrespondence = true;
                  var categoryNode = new TreeNode(rootCategory.Name);
                  categoryNode.Tag = rootCategory.CategoryID;
                  categoryNode.Checked = selectedCategories.Values.Any(c => c.CategoryID == rootCategory.CategoryID);
                  categoryTreeView.Nodes.Add(categoryNode);
                  LoadSubCategories(categoryNode.Nodes, rootCategory.CategoryID);
               }
               else
               {
                  // Without group categories the Individual root gets no node and its children sit
                  // at top level; OK then prefixes their paths with the root name.
                  LoadSubCategories(categoryTreeView.Nodes, rootCategory.CategoryID);
               }

            }
            else
            {
               // A missing Individual root shows an error but does not stop the method, so the
               // Group root can still be loaded below.
               ErrorMessageBox.Show("Unable to locate the Individual Correspondence category.", this);
            }
            // Tests the local flag, so the Group root is looked for whenever group categories
            // exist, even if the Individual root was missing and the field stayed false.
            if (showingIndividualCorrespondence)
            {
               rootCategory = allCategories.Values.FirstOrDefault(c =>
                  string.Compare(c.Name, "Group Correspondence", true) == 0
                  && c.ParentCategoryID == new Guid());

               if (rootCategory != null)
               {
                  var categoryNode = new TreeNode(rootCategory.Name);
                  categoryNode.Tag = rootCategory.CategoryID;
                  categoryNode.Checked = selectedCategories.Values.Any(c => c.CategoryID == rootCategory.CategoryID);
                  categoryTreeView.Nodes.Add(categoryNode);
                  LoadSubCategories(categoryNode.Nodes, rootCategory.CategoryID);
               }
               else
               {
                  ErrorMessageBox.Show("Unable to locate the Group Correspondence category.", this);
               }
            }
         }
         finally
         {
            categoryTreeView.EndUpdate();
         }
      }
      /// <summary>
      /// Tags hold each category's ID and Checked comes from selectedCategories, so a node starts
      /// checked exactly when its ID was passed in; recursion goes as deep as the category tree.
      /// </summary>
      private void LoadSubCategories(TreeNodeCollection parentNodesCollection, Guid? parentCategoryKey)
      {
         // Child lists are sorted by name; each child's whole subtree is loaded before the next
         // child is added.
         var childCategories = allCategories.Values.Where(c => c.ParentCategoryID == parentCategoryKey).OrderBy(c => c.Name);
         foreach (TemplateCategory childCategory in childCategories)
         {
            var categoryNode = new TreeNode(childCategory.Name);
            categoryNode.Tag = childCategory.CategoryID;
            categoryNode.Checked = selectedCategories.Values.Any(c => c.CategoryID == childCategory.CategoryID);
            parentNodesCollection.Add(categoryNode);
            LoadSubCategories(categoryNode.Nodes, childCategory.CategoryID);
            // Also runs for every subtree before InitializeAsync expands the whole tree, so nodes
            // are open however the tree was built.
            categoryNode.ExpandAll();
         }
      }

      /// <summary>
      /// Deletes the selected leaf category in the store first and removes its node only
      /// afterwards; a removed node can no longer be checked, so OK leaves that category out of the
      /// rebuilt selection.
      /// </summary>
      private async void OnRemoveCategoryButtonClick(object sender, EventArgs e)
      {
         // ClickGuard wraps the handler, so an exception here does not escape the async void
         // method.
         await ClickGuard.GuardAsync(sender, async () =>
         {
            if (categoryTreeView.SelectedNode != null)
            {
               // Expand runs before the child check; only nodes with no children can be deleted.
               categoryTreeView.SelectedNode.Expand();
               if (categoryTreeView.SelectedNode.Nodes.Count > 0)
               {
                  ErrorMessageBox.Show("Categories with existing sub-categories cannot be deleted until all sub-categories have been deleted.", this);
               }
               else
               {
                  object tagData = categoryTreeView.SelectedNode.Tag;
                  // A node whose Tag is not a Guid is passed over without a message.
                  if (tagData is Guid)
                  {
                     Guid categoryKey = (Guid)tagData;
                     try
                     {
                        bool couldDelete = await templateEditor.GetAdapter().CanDeleteTemplateCategoryAsync(categoryKey);
                        if (!couldDelete)
                        {
                           // Returns before any delete call, so the node stays in the tree when
                           // the category is still in use.
                           ErrorMessageBox.Show("Unable to delete category since other templates depend on it.");
                           return;
                        }
                        await templateEditor.GetAdapter().DeleteTemplateCategoryAsync(categoryKey);
                        // The node is removed only after the delete call succeeds; on failure the
                        // tree still matches the store.
                        categoryTreeView.SelectedNode.Remove();
                     }
                     catch (Exception x)
                     {
                        ErrorMessageBox.Show(x, this);
                     }
                  }
               }
            }
         });
      }
      /// <summary>
      /// Creates a category named "[New Category]" under the selected node, or at the top level
      /// when nothing is selected, then opens its label for editing.
      /// </summary>
      private async void OnAddSubCategoryButtonClick(object sender, EventArgs e)
      {
         await ClickGuard.GuardAsync(sender, async () =>
         {
            TreeNode parentNode = categoryTreeView.SelectedNode;


            // This lookup checks only the name, unlike LoadParentCategories, which also requires a
            // root parent ID.
            TemplateCategory individualCorrespondence = allCategories.Values
               .FirstOrDefault(c => string.Compare("Individual Correspondence", c.Name, true) == 0);
            Guid? parentKey;
            // With nothing selected the new category goes under the Individual root, or under
            // Guid.Empty when that root is absent.
            if (parentNode == null)
               parentKey = individualCorrespondence == null ? Guid.Empty : individualCorrespondence.CategoryID;
            else
               parentKey = (Guid?)parentNode.Tag;
            Guid newCategoryKey = Guid.Empty;

            string newNodeDescription = "[New Category]";
            try
            {
               // The placeholder is sent as both name and description; the rename saved later by
               // AfterLabelEdit replaces both.
               newCategoryKey = await templateEditor.GetAdapter().CreateTemplateCategoryAsync(
               parentKey, newNodeDescription,
               newNodeDescription, null);
            }
            catch (Exception x)
            {
               ErrorMessageBox.Show(x, this);
            }
            // Guid.Empty here means creation failed and the error has been shown, so no node is
            // added.
            if (newCategoryKey != Guid.Empty)
            {
               var newNode = new TreeNode(newNodeDescription);
               newNode.Tag = newCategoryKey;
               // The new node starts unchecked and exists only in the tree, so it joins the
               // selection only if the user checks it before pressing OK.
               if (parentNode != null) parentNode.Nodes.Add(newNode);
               else categoryTreeView.Nodes.Add(newNode);
               newNode.EnsureVisible();
               // Opens the label editor at once so the placeholder name can be replaced;
               // AfterLabelEdit saves the new name.
               newNode.BeginEdit();
            }
         });
      }

      /// <summary>
      /// Runs before any label can be edited and cancels the edit when the schema is locked or the
      /// node is the first top-level one.
      /// </summary>
      private void OnCategoryTreeBeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
      {
         if (!canEditCategorySchema)
         {
            e.CancelEdit = true;
            return;
         }
         // The first top-level node cannot be renamed.
         if (e.Node == categoryTreeView.Nodes[0])
         {
            e.CancelEdit = true;
            return;
         }
      }

      /// <summary>
      /// Saves a renamed node by sending the new label as both name and description to the adapter.
      /// </summary>
      private async void OnCategoryTreeAfterLabelEdit(object sender, NodeLabelEditEventArgs e)
      {
         // A null label means the edit was cancelled or left unchanged, so nothing is saved.
         if (!string.IsNullOrEmpty(e.Label))
         {
            try
            {
               Guid categoryKey;
               // A boxed Guid passes this test too, so either branch yields the same ID; a Tag
               // that is not a Guid throws and lands in the catch below.
               if (e.Node.Tag is Guid?)
               {
                  Guid? nullableGuid = (Guid?)e.Node.Tag;
                  categoryKey = nullableGuid.Value;
               }
               else
               {
                  categoryKey = (Guid)e.Node.Tag;
               }
               await templateEditor.GetAdapter().UpdateTemplateCategoryAsync(
                  categoryKey, e.Label, e.Label, null);
            }
            catch (Exception x)
            {
               ErrorMessageBox.Show(x, this);
               // Cancelling the edit puts the old label back when the save fails.
               e.CancelEdit = true;
            }
         }
      }

      /// <summary>
      /// Rebuilds the caller's selection from the tree and closes the dialog with OK; nothing in
      /// the store changes here.
      /// </summary>
      private void OnOkButtonClick(object sender, EventArgs e)
      {
         this.Cursor = Cursors.WaitCursor;
         var categotyNodes = new List<TreeNode>();
         // Walks the whole tree in pre-order, so a checked child is collected even when its parent
         // is unchecked.
         GetCheckedNodes(categoryTreeView.Nodes, categotyNodes);
         // The dictionary passed in by the caller is cleared and refilled here, so the caller sees
         // the change through the same instance.
         selectedCategories.Clear();

         // Hidden categories go in first so categories outside the shown roots stay selected.
         hiddenCategories.ForEach(c => selectedCategories.Add(c.CategoryID, c));

         foreach (var categoryNode in categotyNodes)
         {
            if (categoryNode.Checked)
            {
               Guid? templateCategoryID = (Guid?)categoryNode.Tag;
               if (templateCategoryID.HasValue)
               {
                  string path = categoryNode.Text;
                  TreeNode parentNode = categoryNode.Parent;
                  // Builds the path up to the top node, stopping at a parent with no Tag or a
                  // Guid.Empty tag; for example, checking C under A\B gives "A\B\C".
                  while (parentNode != null && parentNode.Tag != null && ((Guid?)parentNode.Tag).Value != Guid.Empty)
                  {
                     path = parentNode.Text + @"\" + path;
                     parentNode = parentNode.Parent;
                  }
                  // Top-level nodes get a null parent ID.
                  var parentCategoryID = categoryNode.Parent != null ? (Guid?)categoryNode.Parent.Tag : null;
                  // The name is taken from the node text, so renames made in this dialog show up
                  // in the returned categories.
                  var category = new TemplateCategory((Guid)categoryNode.Tag, categoryNode.Text, parentCategoryID);
                  if (showingIndividualCorrespondence)
                  {
                     category.Path = path;
                  }
                  else
                  {
                     // Without the Group root the top nodes are the Individual root's children, so
                     // checking Letters gives "Individual Correspondence\Letters", the same path
                     // it gets when the root node is shown.
                     category.Path = string.Format(@"Individual Correspondence\{0}", path);
                  }
                  selectedCategories.Add(category.CategoryID, category);
               }
            }
         }

         // Setting DialogResult on a modal form closes it; the OK button has no DialogResult of
         // its own, so this line is what ends the dialog.
         DialogResult = DialogResult.OK;
         this.Cursor = Cursors.Default;
      }
      /// <summary>
      /// Closes the dialog without touching selectedCategories, so the caller's dictionary keeps
      /// what it held when the dialog opened.
      /// </summary>
      private void OnCancelButtonClick(object sender, EventArgs e)
      {
         DialogResult = DialogResult.Cancel;
      }

      /// <summary>
      /// Adds each checked node in parent-before-child order, recursing into every node's children
      /// whether or not the node itself is checked.
      /// </summary>
      private void GetCheckedNodes(TreeNodeCollection treeNodes, List<TreeNode> checkedNodes)
      {
         foreach (TreeNode n in treeNodes)
         {
            if (n.Checked) checkedNodes.Add(n);
            GetCheckedNodes(n.Nodes, checkedNodes);
         }
      }

      /// <summary>
      /// Expand and collapse only change what is shown; the check state and selection stay as they
      /// were.
      /// </summary>
      private void OnExpandButtonClick(object sender, EventArgs e)
      {
         categoryTreeView.ExpandAll();
      }
      private void OnCollapseButtonClick(object sender, EventArgs e)
      {
         categoryTreeView.CollapseAll();
      }

      private void OnCategoryTreeViewBeforeCheck(object sender, TreeViewCancelEventArgs e)
      {
      }

      private void OnTreeClick(object sender, EventArgs e)
      {
      }

      /// <summary>
      /// Clicking empty space clears the selection, then calls the selection handler directly so
      /// the add and delete buttons are disabled.
      /// </summary>
      private void OnMouseDown(object sender, MouseEventArgs e)
      {
         var hitObject = categoryTreeView.GetNodeAt(e.Location);
         if (hitObject == null)
         {
            categoryTreeView.SelectedNode = null;
            OnTreeSelectionChanged(this, new TreeViewEventArgs(null));
         }
      }

      /// <summary>
      /// Add is enabled for any selected node; delete is enabled for every selected node except the
      /// top-level ones.
      /// </summary>
      private void OnTreeSelectionChanged(object sender, TreeViewEventArgs e)
      {
         if (categoryTreeView.SelectedNode == null)
         {
            addToolStripButton.Enabled = false;
            deleteToolStripButton.Enabled = false;
         }
         else
         {
            addToolStripButton.Enabled = true;
            // Top-level nodes cannot be deleted; any selected node can take a new child.
            deleteToolStripButton.Enabled = !categoryTreeView.Nodes.Contains(e.Node);
         }
      }

      /// <summary>
      /// Disposes the designer component container when there is one, then lets the base form
      /// release its controls.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      /// <summary>
      /// Builds the controls: a tree with checkboxes and label editing, OK and Cancel bound to
      /// Enter and Escape, and a toolbar whose images are read from the form's resources.
      /// </summary>
      private void InitializeComponent()
      {
         ComponentResourceManager resources = new ComponentResourceManager(typeof(ViewTemplateCategories));
         this.categoryTreeView = new TreeView();
         this.okButton = new Button();
         this.cancelButton = new Button();
         this.toolStrip = new ToolStrip();
         this.expandToolStripButton = new ToolStripButton();
         this.collapseToolStripButton = new ToolStripButton();
         this.addToolStripButton = new ToolStripButton();
         this.deleteToolStripButton = new ToolStripButton();
         this.toolStrip.SuspendLayout();
         this.SuspendLayout();
         //
         // categoryTreeView
         //
         this.categoryTreeView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom
            | AnchorStyles.Left | AnchorStyles.Right;
         this.categoryTreeView.CheckBoxes = true;
         this.categoryTreeView.HideSelection = false;
         this.categoryTreeView.LabelEdit = true;
         this.categoryTreeView.Location = new Point(12, 28);
         this.categoryTreeView.Name = "categoryTreeView";
         this.categoryTreeView.Size = new Size(335, 250);
         this.categoryTreeView.TabIndex = 0;
         this.categoryTreeView.BeforeLabelEdit += new NodeLabelEditEventHandler(this.OnCategoryTreeBeforeLabelEdit);
         this.categoryTreeView.AfterLabelEdit += new NodeLabelEditEventHandler(this.OnCategoryTreeAfterLabelEdit);
         this.categoryTreeView.BeforeCheck += new TreeViewCancelEventHandler(this.OnCategoryTreeViewBeforeCheck);
         this.categoryTreeView.AfterSelect += new TreeViewEventHandler(this.OnTreeSelectionChanged);
         this.categoryTreeView.Click += new EventHandler(this.OnTreeClick);
         this.categoryTreeView.MouseDown += new MouseEventHandler(this.OnMouseDown);
         //
         // okButton
         //
         this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
         this.okButton.Location = new Point(191, 284);
         this.okButton.Name = "okButton";
         this.okButton.Size = new Size(75, 23);
         this.okButton.TabIndex = 1;
         this.okButton.Text = "&OK";
         this.okButton.UseVisualStyleBackColor = true;
         this.okButton.Click += new EventHandler(this.OnOkButtonClick);
         //
         // cancelButton
         //
         this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
         this.cancelButton.DialogResult = DialogResult.Cancel;
         this.cancelButton.Location = new Point(272, 284);
         this.cancelButton.Name = "cancelButton";
         this.cancelButton.Size = new Size(75, 23);
         this.cancelButton.TabIndex = 4;
         this.cancelButton.Text = "Cancel";
         this.cancelButton.UseVisualStyleBackColor = true;
         this.cancelButton.Click += new EventHandler(this.OnCancelButtonClick);
         //
         // toolStrip
         //
         this.toolStrip.Items.AddRange(new ToolStripItem[] {
            this.expandToolStripButton,
            this.collapseToolStripButton,
            this.addToolStripButton,
            this.deleteToolStripButton});
         this.toolStrip.Location = new Point(0, 0);
         this.toolStrip.Name = "toolStrip";
         this.toolStrip.Size = new Size(359, 25);
         this.toolStrip.TabIndex = 6;
         //
         // expandToolStripButton
         //
         this.expandToolStripButton.Alignment = ToolStripItemAlignment.Right;
         this.expandToolStripButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
         this.expandToolStripButton.Image = (Image)resources.GetObject("expandToolStripButton.Image");
         this.expandToolStripButton.ImageTransparentColor = Color.Magenta;
         this.expandToolStripButton.Name = "expandToolStripButton";
         this.expandToolStripButton.Size = new Size(23, 22);
         this.expandToolStripButton.Text = "Expand";
         this.expandToolStripButton.Click += new EventHandler(this.OnExpandButtonClick);
         //
         // collapseToolStripButton
         //
         this.collapseToolStripButton.Alignment = ToolStripItemAlignment.Right;
         this.collapseToolStripButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
         this.collapseToolStripButton.Image = (Image)resources.GetObject("collapseToolStripButton.Image");
         this.collapseToolStripButton.ImageTransparentColor = Color.Magenta;
         this.collapseToolStripButton.Name = "collapseToolStripButton";
         this.collapseToolStripButton.Size = new Size(23, 22);
         this.collapseToolStripButton.Text = "Collapse";
         this.collapseToolStripButton.Click += new EventHandler(this.OnCollapseButtonClick);
         //
         // addToolStripButton
         //
         this.addToolStripButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
         this.addToolStripButton.Image = (Image)resources.GetObject("addToolStripButton.Image");
         this.addToolStripButton.ImageTransparentColor = Color.Magenta;
         this.addToolStripButton.Name = "addToolStripButton";
         this.addToolStripButton.Size = new Size(23, 22);
         this.addToolStripButton.Text = "Add Category";
         this.addToolStripButton.Click += new EventHandler(this.OnAddSubCategoryButtonClick);
         //
         // deleteToolStripButton
         //
         this.deleteToolStripButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
         this.deleteToolStripButton.Image = (Image)resources.GetObject("deleteToolStripButton.Image");
         this.deleteToolStripButton.ImageTransparentColor = Color.Magenta;
         this.deleteToolStripButton.Name = "deleteToolStripButton";
         this.deleteToolStripButton.Size = new Size(23, 22);
         this.deleteToolStripButton.Text = "Delete Category";
         this.deleteToolStripButton.Click += new EventHandler(this.OnRemoveCategoryButtonClick);
         //
         // ViewTemplateCategories
         //
         this.AcceptButton = this.okButton;
         this.AutoScaleDimensions = new SizeF(6F, 13F);
         this.AutoScaleMode = AutoScaleMode.Font;
         this.CancelButton = this.cancelButton;
         this.ClientSize = new Size(359, 319);
         this.Controls.Add(this.toolStrip);
         this.Controls.Add(this.categoryTreeView);
         this.Controls.Add(this.cancelButton);
         this.Controls.Add(this.okButton);
         this.Icon = (Icon)resources.GetObject("$this.Icon");
         this.MaximizeBox = false;
         this.MinimizeBox = false;
         this.Name = "ViewTemplateCategories";
         this.StartPosition = FormStartPosition.CenterParent;
         this.Text = "Select Template Categories";
         this.toolStrip.ResumeLayout(false);
         this.toolStrip.PerformLayout();
         this.ResumeLayout(false);
         this.PerformLayout();
      }
   }
}
