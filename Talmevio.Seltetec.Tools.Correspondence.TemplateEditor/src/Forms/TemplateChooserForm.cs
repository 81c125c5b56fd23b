/*
 * Drives an Open Template dialog against the editor's adapter. A search fills the list with rows
 * whose Tag holds the TemplateSearchResult and selects the first row. SelectedResult reads back
 * the single selected row, and every action starts from it. Open and Download load the full record
 * first and treat one that no longer loads as deleted. Delete rechecks Author for that template
 * and asks the adapter whether deletion is allowed before removing the template and its row.
 * Button visibility is fixed in the constructor, while enabled state follows the selection.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Talmevio.Seltetec.Client.Profiles;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.Models;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Promotion;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Security;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Forms
{
    /// <summary>
    /// The "Open Template" dialog of the active environment: searches templates by name, lists them
    /// with creator and date, and loads the chosen one into SelectedTemplate (OK). Delete needs
    /// Author on the template and a template nothing refers to; Download copies the template into
    /// Pending Promotions and needs PromoteDownload.
    /// </summary>
    public class TemplateChooserForm : Form
    {
        private readonly TemplateEditor templateEditor;
        private readonly PromotionManager promotionManager;
        private readonly SecurityService securityService;

        public TemplateChooserForm(TemplateEditor templateEditor, PromotionManager promotionManager, ISeltetecConnectionProfileService profileService, SecurityService securityService)
        {
            this.templateEditor = templateEditor ?? throw new ArgumentNullException(nameof(templateEditor));
            this.promotionManager = promotionManager;
            this.securityService = securityService ?? throw new ArgumentNullException(nameof(securityService));
            InitializeComponent();
            // The combo holds boxed enum values, so SearchAsync can cast SelectedItem straight
            // back to TemplateSearchType.
            searchTypeComboBox.Items.AddRange(Enum.GetValues(typeof(TemplateSearchType)).Cast<object>().ToArray());
            searchTypeComboBox.SelectedItem = TemplateSearchType.Contains;
            if (profileService?.ActiveProfile != null)
                Text += " - " + profileService.ActiveProfile.Name;
            // Visibility is decided once, from the general Author right. OnDeleteClick checks the
            // right again for the chosen template.
            deleteButton.Visible = securityService.Authorized(TemplateEditorPermission.Author);
            // With no promotion manager the button stays hidden. OnDownloadClick, which is reached
            // only from this button, calls promotionManager without a null check.
            downloadButton.Visible = promotionManager != null && securityService.Authorized(TemplateEditorPermission.PromoteDownload);
            // The list is empty at this point, so this call starts Open, Delete and Download
            // disabled.
            OnSelectedTemplateChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// The chosen template, loaded for update with its document data.
        /// </summary>
        public TemplateRecord SelectedTemplate { get; private set; }

        /// <summary>
        /// MultiSelect is off, so at most one row is selected, and FirstOrDefault gives null when
        /// none is.
        /// </summary>
        private TemplateSearchResult SelectedResult =>
            resultsListView.SelectedItems.Cast<ListViewItem>().Select(item => (TemplateSearchResult)item.Tag).FirstOrDefault();

        private async Task SearchAsync()
        {
            Cursor = Cursors.WaitCursor;
            try
            {
                // Results are awaited before the list is cleared, so a failed search leaves the
                // previous rows in place.
                var results = await templateEditor.GetAdapter().SearchTemplatesAsync(searchTextBox.Text, (TemplateSearchType)searchTypeComboBox.SelectedItem);
                resultsListView.Items.Clear();
                foreach (var result in results)
                {
                    resultsListView.Items.Add(new ListViewItem(new[] { result.Name, result.UserName, result.CreationDate.ToString("g") }) { Tag = result });
                }
                // Selecting the first row raises SelectedIndexChanged, which enables the action
                // buttons.
                if (resultsListView.Items.Count > 0)
                    resultsListView.Items[0].Selected = true;
            }
            catch (Exception ex)
            {
                ErrorMessageBox.Show(ex, this);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Null, after an error has been shown, when the template cannot be loaded.
        /// </summary>
        private async Task<TemplateRecord> LoadSelectedTemplateAsync(bool forUpdate)
        {
            var result = SelectedResult;
            if (result == null)
                return null;
            // A record with Loaded false means the template was removed after the search. The
            // error is shown here, so callers only need to test for null.
            var template = await templateEditor.GetTemplateRecordAsync(result.TemplateId, forUpdate);
            if (template.Loaded)
                return template;
            ErrorMessageBox.Show("The template '" + result.Name + "' no longer exists.", this);
            return null;
        }

        private async void OnSearchClick(object sender, EventArgs e)
        {
            await ClickGuard.GuardAsync(sender, SearchAsync);
        }

        private async void OnSearchTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                // SuppressKeyPress keeps the Return key from being passed on to the text box.
                // searchButton is passed as the sender, so Return and a click go through
                // ClickGuard with the same control.
                e.SuppressKeyPress = true;
                await ClickGuard.GuardAsync(searchButton, SearchAsync);
            }
        }

        private void OnSelectedTemplateChanged(object sender, EventArgs e)
        {
            openButton.Enabled = deleteButton.Enabled = downloadButton.Enabled = SelectedResult != null;
        }

        private async void OnOpenClick(object sender, EventArgs e)
        {
            // openButton is passed instead of sender because a double-click on the list also lands
            // here. Both routes then share one guard.
            await ClickGuard.GuardAsync(openButton, async () =>
            {
                try
                {
                    // SelectedTemplate becomes null when loading fails. Setting DialogResult
                    // closes the dialog only on success.
                    SelectedTemplate = await LoadSelectedTemplateAsync(true);
                    if (SelectedTemplate != null)
                        DialogResult = DialogResult.OK;
                }
                catch (Exception ex)
                {
                    ErrorMessageBox.Show(ex, this);
                }
            });
        }

        private async void OnDeleteClick(object sender, EventArgs e)
        {
            await ClickGuard.GuardAsync(sender, async () =>
            {
                var result = SelectedResult;
                // Nothing is done without a selection and an explicit Yes.
                if (result == null || MessageBox.Show(this, "Delete the template '" + result.Name + "'?", "PensionGold - Delete Template",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                    return;
                try
                {
                    // This is checked against the template itself, since the visible Delete button
                    // reflects only the general right.
                    if (!await securityService.AuthorizedAsync(result.TemplateId, TemplateEditorPermission.Author))
                        ErrorMessageBox.Show("You have insufficient privileges to delete this template.", this);
                    else if (!await templateEditor.GetAdapter().CanDeleteTemplateAsync(result.TemplateId))
                        ErrorMessageBox.Show("The template cannot be deleted because correspondence, events or packages refer to it.", this);
                    else
                    {
                        await templateEditor.GetAdapter().DeleteTemplateAsync(result.TemplateId);
                        // The row is dropped from the list without running a new search.
                        resultsListView.SelectedItems[0].Remove();
                    }
                }
                catch (Exception ex)
                {
                    ErrorMessageBox.Show(ex, this);
                }
            });
        }

        private async void OnDownloadClick(object sender, EventArgs e)
        {
            await ClickGuard.GuardAsync(sender, async () =>
            {
                try
                {
                    // Loaded without the update flag, unlike Open, since the record is only
                    // copied.
                    var template = await LoadSelectedTemplateAsync(false);
                    if (template == null)
                        return;
                    await promotionManager.DownloadAsync(template);
                    // Ticking the notice's box stores DownloadNoticeIgnore under
                    // Connect.RegistryRoot, and later downloads then finish silently.
                    NoticeForm.Show(this, Connect.RegistryRoot, "Template Download", "The template has been downloaded into your Pending Promotions.", "DownloadNoticeIgnore");
                }
                catch (Exception ex)
                {
                    ErrorMessageBox.Show(ex, this);
                }
            });
        }

        #region Windows Form Designer generated code

        private Label searchLabel;
        private TextBox searchTextBox;
        private ComboBox searchTypeComboBox;
        private Button searchButton;
        private ListView resultsListView;
        private ColumnHeader nameColumnHeader;
        private ColumnHeader userColumnHeader;
        private ColumnHeader dateColumnHeader;
        private Button deleteButton;
        private Button downloadButton;
        private Button openButton;
        private Button cancelButton;

        private void InitializeComponent()
        {
            this.searchLabel = new System.Windows.Forms.Label();
            this.searchTextBox = new System.Windows.Forms.TextBox();
            this.searchTypeComboBox = new System.Windows.Forms.ComboBox();
            this.searchButton = new System.Windows.Forms.Button();
            this.resultsListView = new System.Windows.Forms.ListView();
            this.nameColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.userColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.dateColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.deleteButton = new System.Windows.Forms.Button();
            this.downloadButton = new System.Windows.Forms.Button();
            this.openButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // searchLabel
            // 
            this.searchLabel.AutoSize = true;
            this.searchLabel.Location = new System.Drawing.Point(9, 15);
            this.searchLabel.Name = "searchLabel";
            this.searchLabel.Text = "Template Name:";
            // 
            // searchTextBox
            // 
            this.searchTextBox.Location = new System.Drawing.Point(100, 12);
            this.searchTextBox.Name = "searchTextBox";
            this.searchTextBox.Size = new System.Drawing.Size(240, 20);
            this.searchTextBox.TabIndex = 0;
            this.searchTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnSearchTextBoxKeyDown);
            // 
            // searchTypeComboBox
            // 
            this.searchTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.searchTypeComboBox.Location = new System.Drawing.Point(346, 12);
            this.searchTypeComboBox.Name = "searchTypeComboBox";
            this.searchTypeComboBox.Size = new System.Drawing.Size(100, 21);
            this.searchTypeComboBox.TabIndex = 1;
            // 
            // searchButton
            // 
            this.searchButton.Location = new System.Drawing.Point(452, 10);
            this.searchButton.Name = "searchButton";
            this.searchButton.Size = new System.Drawing.Size(75, 23);
            this.searchButton.TabIndex = 2;
            this.searchButton.Text = "&Search";
            this.searchButton.UseVisualStyleBackColor = true;
            this.searchButton.Click += new System.EventHandler(this.OnSearchClick);
            // 
            // resultsListView
            // 
            this.resultsListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.resultsListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.nameColumnHeader,
            this.userColumnHeader,
            this.dateColumnHeader});
            this.resultsListView.FullRowSelect = true;
            this.resultsListView.HideSelection = false;
            this.resultsListView.Location = new System.Drawing.Point(12, 42);
            this.resultsListView.MultiSelect = false;
            this.resultsListView.Name = "resultsListView";
            this.resultsListView.Size = new System.Drawing.Size(515, 260);
            this.resultsListView.TabIndex = 3;
            this.resultsListView.UseCompatibleStateImageBehavior = false;
            this.resultsListView.View = System.Windows.Forms.View.Details;
            this.resultsListView.SelectedIndexChanged += new System.EventHandler(this.OnSelectedTemplateChanged);
            this.resultsListView.DoubleClick += new System.EventHandler(this.OnOpenClick);
            this.nameColumnHeader.Text = "Name";
            this.nameColumnHeader.Width = 270;
            this.userColumnHeader.Text = "Created By";
            this.userColumnHeader.Width = 120;
            this.dateColumnHeader.Text = "Created";
            this.dateColumnHeader.Width = 115;
            // 
            // deleteButton
            // 
            this.deleteButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.deleteButton.Location = new System.Drawing.Point(12, 312);
            this.deleteButton.Name = "deleteButton";
            this.deleteButton.Size = new System.Drawing.Size(75, 23);
            this.deleteButton.TabIndex = 4;
            this.deleteButton.Text = "&Delete";
            this.deleteButton.UseVisualStyleBackColor = true;
            this.deleteButton.Click += new System.EventHandler(this.OnDeleteClick);
            // 
            // downloadButton
            // 
            this.downloadButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.downloadButton.Location = new System.Drawing.Point(93, 312);
            this.downloadButton.Name = "downloadButton";
            this.downloadButton.Size = new System.Drawing.Size(150, 23);
            this.downloadButton.TabIndex = 5;
            this.downloadButton.Text = "Download for &Promotion";
            this.downloadButton.UseVisualStyleBackColor = true;
            this.downloadButton.Click += new System.EventHandler(this.OnDownloadClick);
            // 
            // openButton
            // 
            this.openButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.openButton.Location = new System.Drawing.Point(371, 312);
            this.openButton.Name = "openButton";
            this.openButton.Size = new System.Drawing.Size(75, 23);
            this.openButton.TabIndex = 6;
            this.openButton.Text = "&Open";
            this.openButton.UseVisualStyleBackColor = true;
            this.openButton.Click += new System.EventHandler(this.OnOpenClick);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(452, 312);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 7;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // TemplateChooserForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(539, 347);
            this.Controls.Add(this.searchLabel);
            this.Controls.Add(this.searchTextBox);
            this.Controls.Add(this.searchTypeComboBox);
            this.Controls.Add(this.searchButton);
            this.Controls.Add(this.resultsListView);
            this.Controls.Add(this.deleteButton);
            this.Controls.Add(this.downloadButton);
            this.Controls.Add(this.openButton);
            this.Controls.Add(this.cancelButton);
            this.MinimizeBox = false;
            this.Name = "TemplateChooserForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Open Template";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
