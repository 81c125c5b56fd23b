/*
 * Edits a correspondence template's settings in a modal dialog and saves them to the store
 * together with the bytes of the active Word document. The settings are name, description, merge
 * data source, categories, option flags, imaging indexes and legacy options. CreateAsync runs the
 * private constructor and then InitializeAsync, which loads contracts, stored categories, imaging
 * indexes, business attributes and flags into fields and controls. The category adapter shares the
 * selectedCategories dictionary, and checkbox states are read from and written back through it. On
 * Save, ValidateFormAsync runs first; SaveFormWithoutDataIntegrityAsync then copies control values
 * into the record, serializes the document, calls SaveTemplateAsync and updates OpenTemplates.
 */
using Aspose.Words;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Forms;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Security;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Utility;
using Talmevio.Seltetec.Document.OfficeInteroperability;
using Microsoft.Office.Interop.Word;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Application = Microsoft.Office.Interop.Word.Application;
using CheckBox = System.Windows.Forms.CheckBox;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor
{
    /// <summary>
    /// The constructor is private, so outside code gets an instance only through CreateAsync, which
    /// awaits all loading before returning the form. A null template means a new template is being
    /// created.
    /// </summary>
    public class EditTemplateForm : Form
    {
        /// <summary>
        /// Word application whose ActiveDocument is scanned for barcodes, serialized into the
        /// template data and renamed on save.
        /// </summary>
        private readonly Microsoft.Office.Interop.Word.Application applicationObject;
        private readonly TemplateEditor templateEditor;
        /// <summary>
        /// Null for a new template until a save passes validation, when a fresh TemplateRecord is
        /// assigned, so the field is non-null after that point.
        /// </summary>
        private TemplateRecord template;
        private SecurityService securityService;

        /// <summary>
        /// Used only when template is null: it picks the title in InitializeAsync and the stub file
        /// format on save, where null falls back to the default Word format.
        /// </summary>
        private Microsoft.Office.Interop.Word.WdSaveFormat? newTemplateFormat;
        /// <summary>
        /// When true, a new template gets no stub file, and after the record is saved the active
        /// document is written under the template name.
        /// </summary>
        private bool saveAsMode = false;
        /// <summary>
        /// Name at load time, compared case-insensitively with the trimmed name box to detect a
        /// rename. It stays null for a new template.
        /// </summary>
        private string originalName;
        private TemplateCategoryLoader categoryLoader;
        private CategoryAliasAdapter categoryAdapter;
        /// <summary>
        /// Filled in place by LoadTemplateBusinessAttributesAsync for existing templates and passed
        /// unchanged to SaveTemplateAsync. Its DocumentKey and Populated state are read during
        /// initialization.
        /// </summary>
        private TemplateBusinessAttributes businessAttributes = new TemplateBusinessAttributes();
        /// <summary>
        /// Categories as stored when the form opened. They are passed to SaveTemplateAsync beside
        /// selectedCategories, so the call receives both the stored and the edited sets.
        /// </summary>
        private IDictionary<Guid, TemplateCategory> persistedCategories = new Dictionary<Guid, TemplateCategory>();
        /// <summary>
        /// Current category selection. The same instance is given to the adapter at initialization
        /// and is replaced after the categories dialog returns OK.
        /// </summary>
        private Dictionary<Guid, TemplateCategory> selectedCategories = new Dictionary<Guid, TemplateCategory>();
        /// <summary>
        /// Null until loaded or chosen in the imaging dialog. Validation and the imaging labels
        /// treat null as no imaging configuration.
        /// </summary>
        private EdmIndexes selectedEDMIndexes = null;
        /// <summary>
        /// Created in LoadLegacyOptions and edited in place by the Advanced dialog. Save copies its
        /// System and SpoolRetainHours values into the record.
        /// </summary>
        private TemplateLegacyOptions selectedLegacyOptions = null;
        /// <summary>
        /// Set to the active document during save, just before serialization, so it is non-null
        /// even when the store call then fails.
        /// </summary>
        private Microsoft.Office.Interop.Word.Document newDocument;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Read on save, so callers set it before the dialog is shown.
        /// </summary>
        public bool SaveAsMode
        {
            get { return saveAsMode; }
            set { saveAsMode = value; }
        }
        /// <summary>
        /// Null until a save has reached the serialization step.
        /// </summary>
        public Microsoft.Office.Interop.Word.Document NewDocument
        {
            get { return newDocument; }
        }

        /// <summary>
        /// Only stores the arguments, sets the Save button state and fetches the category loader.
        /// Every awaited load is left to InitializeAsync.
        /// </summary>
        private EditTemplateForm(Microsoft.Office.Interop.Word.Application applicationObject, TemplateEditor templateEditor, TemplateRecord template, SecurityService securityService, Microsoft.Office.Interop.Word.WdSaveFormat? newTemplateFormat)
        {
            InitializeComponent();
            this.applicationObject = applicationObject;
            this.template = template;
            this.templateEditor = templateEditor;
            this.securityService = securityService;
            this.newTemplateFormat = newTemplateFormat;
            // This runs before the name is loaded, so Save starts disabled. Save becomes enabled
            // later through TextChanged when the name text is set.
            OnValidateNameTextBox(nameTextBox, null);
            // The loader is needed by RetrievePersistedCategoriesAsync, which InitializeAsync
            // calls later.
            this.categoryLoader = templateEditor.GetAdapter().GetTemplateCategoryLoader();
        }

        /// <summary>
        /// Awaiting this ensures the controls are filled before the caller shows the form. Omitting
        /// the format gives null, which a new template later treats as the default Word format.
        /// </summary>
        public static async Task<EditTemplateForm> CreateAsync(
            Microsoft.Office.Interop.Word.Application applicationObject,
            TemplateEditor templateEditor,
            TemplateRecord template,
            SecurityService securityService,
            Microsoft.Office.Interop.Word.WdSaveFormat? newTemplateFormat = null)
        {
            EditTemplateForm form = new EditTemplateForm(applicationObject, templateEditor, template, securityService, newTemplateFormat);
            await form.InitializeAsync();
            return form;
        }
        /// <summary>
        /// The order matters: the adapter needs the shared dictionary, FindDataContract needs the
        /// contract list, and the imaging checkboxes and flags need the adapter's loaded
        /// categories.
        /// </summary>
        private async Task InitializeAsync()
        {
            // Without Configure permission, the option, category and imaging groups are disabled.
            // Name, description and data source stay editable.
            if (!await securityService.AuthorizedAsync(this.template, TemplateEditorPermission.Configure))
            {
                optionsGroupBox.Enabled = false;
                categoriesGroupBox.Enabled = false;
                imagingGroupBox.Enabled = false;
            }

            this.Cursor = Cursors.WaitCursor;
            categoryAdapter = new CategoryAliasAdapter();
            // The adapter receives selectedCategories while it is still empty, and
            // RetrievePersistedCategoriesAsync fills that same instance later.
            await categoryAdapter.InitializeAsync(selectedCategories, templateEditor);

            //load combo box
            await this.LoadBapContractsAsync();

            if (template != null)
            {
                Text = "Template Settings";
                nameTextBox.Text = template.Name;
                originalName = template.Name;
                descriptionTextBox.Text = template.Description;

                // A stored contract missing from the loaded list is added only if it still exists.
                // Otherwise SelectedIndex becomes -1.
                if (FindDataContract(template.DataContract) == -1)
                    await AddDataContractIfExistsAsync(template.DataContract);
                // With the list "", "Alpha" and a stored "Gamma" that no longer exists, both
                // lookups return -1 and no entry is selected.
                dataContractComboBox.SelectedIndex = FindDataContract(template.DataContract);

                await RetrievePersistedCategoriesAsync();
                LoadCategoryList();

                await RetrievePersistedEDMIndexesAsync();
                // These checkbox values come from the category adapter, so categories must be
                // retrieved first.
                imagingCheckBox.Checked = categoryAdapter["Imaging"];
                barcodedCheckBox.Checked = categoryAdapter["Barcoded"];
                // Right-aligns the Barcoded box with the Imaging box: if Imaging ends at 124 and
                // Barcoded is 75 wide, Left becomes 49.
                barcodedCheckBox.Left = imagingCheckBox.Right - barcodedCheckBox.Width;
            }
            else
            {
                // Only the title differs between the two new-template cases, and the format itself
                // is used again on save.
                if (newTemplateFormat == Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatDocument)
                    this.Text = "New .Doc Template";
                else
                    this.Text = "New Template";
            }

            if (template != null)
            {
                // Only existing templates have stored attributes. For a new template,
                // businessAttributes stays as constructed and Populated is not relied on.
                await templateEditor.GetAdapter().LoadTemplateBusinessAttributesAsync(template.TemplateID, businessAttributes, true);
                // The business attributes are loaded before LoadLegacyOptions, which reads their
                // Populated state.
                template.DocumentKey = this.businessAttributes.DocumentKey;
            }

            // Runs for new templates too. There template is null, so the labels show "<not set>"
            // and the form number row is hidden.
            await LoadImagingDisplayAsync();

            LoadLegacyOptions();
            // Runs last, so the generated flag checkboxes take their states from the fully loaded
            // adapter.
            LoadTemplateFlags();

            Cursor = Cursors.Default;
        }
        /// <summary>
        /// Always builds a fresh options object. A new template keeps every default, and the three
        /// business fields are copied only when the attributes were actually loaded.
        /// </summary>
        private void LoadLegacyOptions()
        {
            this.selectedLegacyOptions = new TemplateLegacyOptions();
            if (template != null)
            {
                this.selectedLegacyOptions.System = template.SystemFlag;
                this.selectedLegacyOptions.SpoolRetainHours = template.RetainHours;
                if (this.businessAttributes.Populated)
                {
                    this.selectedLegacyOptions.ExternalDocument = this.businessAttributes.ExternalFlag;
                    this.selectedLegacyOptions.ReturnExpected = this.businessAttributes.ReturnExpectedFlag;
                    this.selectedLegacyOptions.ReturnDays = this.businessAttributes.ReturnDays;
                }
            }
        }
        /// <summary>
        /// Called at initialization and again after the imaging dialog returns OK. It is the only
        /// place that sets the imaging labels.
        /// </summary>
        private async Task LoadImagingDisplayAsync()
        {
            String docTypeText = "<not set>";
            String docNameText = "<not set>";
            String formNumber = String.Empty;

            // The labels are always reset in finally, even when fetching the details throws. In
            // that case the "<not set>" defaults are shown.
            try
            {
                // Because template is also checked, a new template keeps showing "<not set>" even
                // after indexes are chosen in the imaging dialog.
                if (template != null && selectedEDMIndexes != null)
                {
                    EdmDocumentDetails edmDocumentDetails = await selectedEDMIndexes.GetDetailsAsync();

                    docTypeText = edmDocumentDetails.DocumentTypeName;
                    docNameText = edmDocumentDetails.DocumentName;
                    formNumber = edmDocumentDetails.FormNumber;
                }
            }
            finally
            {
                documentTypeLabel.Text = docTypeText;
                documentNameLabel.Text = docNameText;

                // The form number and its caption are shown or hidden together, so an empty number
                // leaves no orphan caption.
                if (String.IsNullOrEmpty(formNumber))
                {
                    this.formNumberLabel.Visible = false;
                    this.formNumberDescription.Visible = false;
                }
                else
                {
                    this.formNumberLabel.Text = formNumber;
                    this.formNumberLabel.Visible = true;
                    this.formNumberDescription.Visible = true;
                }
            }
        }
        /// <summary>
        /// Runs during save, after validation and before SaveTemplateAsync, so flag edits reach the
        /// adapter before the categories are stored.
        /// </summary>
        private void CaptureTemplateFlags()
        {
            // Every control in the panel is assumed to be a CheckBox whose Tag holds the flag ID,
            // as created in LoadTemplateFlags.
            foreach (CheckBox check in flagsLayoutPanel.Controls)
            {
                var name = check.Tag as String;
                categoryAdapter[name] = check.Checked;
            }
        }
        /// <summary>
        /// Builds one right-docked checkbox per available flag, sorted by display name, and then
        /// adjusts panel padding and form height to fit them.
        /// </summary>
        private void LoadTemplateFlags()
        {
            // Barcoded and Imaging have their own checkboxes in the imaging group, so they are
            // left out of the generated flag list. Leaving them in would give each flag two
            // editors.
            String[] skipFields = { "Barcoded", "Imaging" };
            var fields = categoryAdapter.AvailableFlags
                .Where(c => ! skipFields.Contains(c.ID, StringComparer.InvariantCultureIgnoreCase))
                .OrderBy(c => c.DisplayName);

            foreach (var category in fields)
            {
                // The ID in Tag is the adapter key that CaptureTemplateFlags reads back, and the
                // displayed text is only a label.
                var checkBox = new CheckBox()
                {
                    Tag = category.ID,
                    Text = category.DisplayName + ":",
                    CheckAlign = ContentAlignment.MiddleRight,
                    Checked = categoryAdapter[category.ID],
                    AutoSize = true,
                    Dock = DockStyle.Right,
                    Margin = new Padding(2),
                };

                this.flagsLayoutPanel.Controls.Add(checkBox);
            }

            // The panel is shifted right, so the right-docked checkboxes end about a quarter of
            // the panel width from its right edge. The shift is applied only when it comes out
            // positive.
            if (flagsLayoutPanel.Controls.Count > 0)
            {
                // Example: panel width 274 and first checkbox right edge 200 give shiftLeft = 274
                // - 200 - 68 = 6, which replaces the designer's left padding of 15. With a result
                // of zero or less, the padding of 15 is kept.
                int hardRight = flagsLayoutPanel.Controls[0].Right;
                int shiftLeft = flagsLayoutPanel.Width - hardRight - flagsLayoutPanel.Width / 4;
                if (shiftLeft > 0)
                {
                    flagsLayoutPanel.Padding = new Padding(shiftLeft, 0, 0, 0);
                }
            }
            // If the flag list reaches within 5 pixels of the Advanced button, the form and both
            // lower group boxes grow by the overlap, so they stay aligned.
            if (flagsLayoutPanel.Bottom + 5 > advancedOptionsButton.Top)
            {
                // Example: a panel bottom of 160 and a button top of 157 give 160 + 5 - 157 = 8
                // extra pixels for the form and both group boxes.
                int extraHeight = flagsLayoutPanel.Bottom + 5 - advancedOptionsButton.Top;
                this.Height += extraHeight;
                this.optionsGroupBox.Height += extraHeight;
                this.imagingGroupBox.Height += extraHeight;
            }

        }
        /// <summary>
        /// Returns the index of the first case-insensitive match, or -1. DataSource must already be
        /// the List&lt;String&gt; set by LoadBapContractsAsync, and a null name matches no item.
        /// </summary>
        private int FindDataContract(string contractName)
        {
            var itemList = dataContractComboBox.DataSource as List<String>;
            int index = -1;
            // List.Find stops at the first case-insensitive match, so the counter incremented on
            // each visited item ends at that item's index. If nothing matches, every item was
            // visited and -1 is returned instead. For example, with items "", "Alpha", "Beta" and
            // the name "beta", index ends at 2.
            if (itemList.Find(a => {
                index++;
                return a.Equals(contractName, StringComparison.OrdinalIgnoreCase);
            }) == null) return -1;
            return index;
        }
        /// <summary>
        /// Looks up a stored contract missing from the loaded list. A contract that still exists is
        /// inserted into the sorted list, and the empty entry stays first.
        /// </summary>
        private async Task AddDataContractIfExistsAsync(String contractName)
        {
            bool exists = await templateEditor.GetAdapter().BapContractExistsAsync(contractName);
            if (exists)
            {
                var itemList = (List<string>)dataContractComboBox.DataSource;
                itemList.Add(contractName);
                itemList.Sort();
                // Setting DataSource to null and back forces the combo box to rebind to the same
                // list after it is modified.
                dataContractComboBox.DataSource = null;
                dataContractComboBox.DataSource = itemList;
            }
        }
        private async Task RetrievePersistedCategoriesAsync()
        {
            // selectedCategories was already handed to the adapter, so it is filled in place
            // rather than replaced. Add throws if a category ID is already present.
            persistedCategories = await this.categoryLoader.GetTemplateCategoriesAsync(template.TemplateID, false);
            foreach (var category in this.persistedCategories.Values)
                selectedCategories.Add(category.CategoryID, category);

        }
        /// <summary>
        /// On failure the error is shown and selectedEDMIndexes stays null, so the rest of the form
        /// treats imaging as unconfigured.
        /// </summary>
        private async Task RetrievePersistedEDMIndexesAsync()
        {
            try
            {
                selectedEDMIndexes = await templateEditor.GetAdapter().GetEdmIndexesAsync(template.TemplateID);
            }
            catch (Exception exception)
            {
                ErrorMessageBox.Show(exception, Connect.WordCurrentWindow);
            }
        }
        /// <summary>
        /// Rebuilds the display list from the adapter's user categories, ordered by their full
        /// text. The items are text only and are not read back.
        /// </summary>
        private void LoadCategoryList()
        {
            categoryList.Items.Clear();
            // The count tests for categories starting with "Group Correspondence", although the
            // variable is named for the individual kind. When none exist, the "Individual
            // Correspondence\" prefix is trimmed from every item below, so the list shows the
            // shorter names.
            int individualCount = this.categoryAdapter.UserCategories.Count(c => c.ToString().StartsWith("Group Correspondence", StringComparison.InvariantCultureIgnoreCase));
            foreach (TemplateCategory category in this.categoryAdapter.UserCategories.OrderBy(c => c.ToString()))
            {
                String itemText = category.ToString();
                if (individualCount == 0)
                {
                    // Example: "Individual Correspondence\Letters" is shown as "Letters" when no
                    // Group categories exist.
                    String parentName = "Individual Correspondence\\";
                    if (itemText.StartsWith(parentName, StringComparison.InvariantCultureIgnoreCase))
                        itemText = itemText.Substring(parentName.Length);
                }
                categoryList.Items.Add(itemText);
            }
        }
        /// <summary>
        /// Errors are shown and swallowed, so initialization continues past a failed contract load.
        /// </summary>
        private async Task LoadBapContractsAsync()
        {
            try
            {
                // An empty entry is prepended, so "no data source" can be selected. Sorting puts
                // it first.
                var contracts = (await templateEditor.GetAdapter().GetCorrespondenceBapContractsAsync()).Prepend("").OrderBy(a => a).ToList();                
                dataContractComboBox.DataSource = contracts;

            }
            catch (Exception exception)
            {
                ErrorMessageBox.Show(exception, Connect.WordCurrentWindow);
            }
        }
        /// <summary>
        /// DialogResult is set to OK only when the save succeeds, which closes the modal form.
        /// Otherwise the dialog stays open for correction.
        /// </summary>
        private async void OnSaveClick(object sender, EventArgs e)
        {
            await ClickGuard.GuardAsync(sender, async () =>
            {
                Cursor = Cursors.WaitCursor;
                if (await this.SaveFormWithoutDataIntegrityAsync())
                {
                    this.DialogResult = DialogResult.OK;
                }
                Cursor = Cursors.Default;
            });
        }
        /// <summary>
        /// The document is read and the template fields are assigned before SaveTemplateAsync runs,
        /// so if that call throws, the in-memory template already holds the new name, description,
        /// contract and data. The catch only reports the error, and the method returns false.
        /// </summary>
        private async Task<bool> SaveFormWithoutDataIntegrityAsync()
        {
            // Validation can still change the Barcoded checkbox, so every control value is read
            // only after it passes.
            if (await this.ValidateFormAsync())
            {
                String oldFileName = null;
                // The old document name is captured before any save, because
                // SaveNewDocumentTemplateFile can change the active document's name. For a rename or
                // save-as of that document, the old name is later removed from OpenTemplates.
                if (applicationObject.Documents.Count > 0)
                    oldFileName = applicationObject.ActiveDocument.Name;

                // Checkbox states are written into the adapter here and not earlier, so the
                // validation prompt's change to Barcoded is included.
                this.categoryAdapter["Imaging"] = imagingCheckBox.Checked;
                this.categoryAdapter["Barcoded"] = barcodedCheckBox.Checked;
                this.CaptureTemplateFlags();

                bool newTemplateStub = false;
                bool nameChange = false;
                bool dataContractChanged = false;

                // Reaching this with template null means a new record is created. A later click on
                // the same form would then be treated as an edit.
                if (template == null)
                {
                    template = new TemplateRecord(applicationObject);
                    // A stub file is created only for a brand-new template outside save-as mode.
                    // In save-as mode the current document is written under the new name after the
                    // record is saved.
                    newTemplateStub = !this.SaveAsMode;
                }
                else if (String.Compare(originalName, nameTextBox.Text.Trim(), true) != 0)
                {
                    // Example: "Letter A" renamed to "letter a " is not a change, because the
                    // trimmed comparison ignores case.
                    nameChange = true;
                }
                // This comparison is case-sensitive and runs before template.DataContract is
                // overwritten below. It must keep that order, or the change would never be
                // detected and MergeDatabase would not be cleared.
                if (!dataContractComboBox.SelectedValue.ToString().Equals(template.DataContract))
                    dataContractChanged = true;

                // Filled by GetInMemoryDocumentData and stored only as Base64 text in
                // TemplateData.
                byte[] documentBytes;

                // The stub is created under the name box text before the record fields are set, so
                // the active document used below may be the new stub.
                if (newTemplateStub)
                {
                    // For a new stub, a null format falls back to the default Word format.
                    templateEditor.SaveNewDocumentTemplateFile(null, nameTextBox.Text, newTemplateFormat ?? WdSaveFormat.wdFormatDocumentDefault);
                }

                // The untrimmed text is stored here, although the rename check above compared
                // trimmed text.
                template.Name = nameTextBox.Text;
                template.Description = descriptionTextBox.Text;
                template.SystemFlag = this.selectedLegacyOptions.System;
                template.DataContract = dataContractComboBox.SelectedValue.ToString();
                template.RetainHours = this.selectedLegacyOptions.SpoolRetainHours;

                // NewDocument exposes this document after the form closes, and it is set even if
                // the store call below fails.
                newDocument = this.applicationObject.ActiveDocument;
                newDocument.MailMerge.MainDocumentType = WdMailMergeMainDocType.wdNotAMergeDocument;

                // The document is serialized in its own current save format, so the stored bytes
                // match what is on disk. Mail merge is switched off first, so the stored copy is
                // not bound to a merge data source.
                documentBytes = DocumentUtility.GetInMemoryDocumentData(applicationObject, applicationObject.ActiveDocument, (WdSaveFormat)this.applicationObject.ActiveDocument.SaveFormat);

                // The record carries the document as Base64 text, so it travels with the other
                // fields in one SaveTemplateAsync call.
                template.TemplateData = Convert.ToBase64String(documentBytes);

                try
                {
                    // The returned key is copied to the record only after the later file steps
                    // have succeeded.
                    Guid documentKey = await templateEditor.SaveTemplateAsync(template, businessAttributes, selectedLegacyOptions, persistedCategories.Values, selectedCategories.Values, selectedEDMIndexes, newTemplateStub);
                    securityService.ForgetTemplateCategories(template.TemplateID);

                    // A rename or save-as writes the document under the new name in its current
                    // format, after the record is stored.
                    if (nameChange || this.saveAsMode)
                        templateEditor.SaveNewDocumentTemplateFile(applicationObject.ActiveDocument, template.Name, (WdSaveFormat)this.applicationObject.ActiveDocument.SaveFormat);

                    // Runs after the store call, so the cleared MergeDatabase affects only the
                    // in-memory record.
                    if (dataContractChanged)
                        template.MergeDatabase = null;

                    // Marks the Word document as unchanged, since its content was just stored as
                    // template data.
                    applicationObject.ActiveDocument.Saved = true;
                    template.DocumentKey = documentKey;

                    // OpenTemplates is keyed by the normalized file name. The old key is removed
                    // before the new one is added, unless a new stub was made beside the old
                    // document. If the old document had no OpenTemplates entry, Remove simply
                    // returns false.
                    String newFileName = templateEditor.NormalizeFileName(template.Name);
                    if (oldFileName != null && !newTemplateStub)
                        templateEditor.OpenTemplates.Remove(oldFileName);
                    templateEditor.OpenTemplates.Add(newFileName, template);

                    // Notification comes last, so listeners see the final name, key and
                    // OpenTemplates entry.
                    template.NotifyUpdated();

                    return true;
                }
                catch (Exception ex)
                {
                    ErrorMessageBox.Show("Possible data integrity issue has been caused by: " + ex.Message, ex, Connect.WordCurrentWindow);
                }
            }
            // Reached when validation fails or the save throws. In both cases the dialog stays
            // open.
            return false;
        }
        /// <summary>
        /// Returns false on a name conflict, a Cancel in an imaging prompt or any exception. As a
        /// side effect it may check the Barcoded box.
        /// </summary>
        private async Task<bool> ValidateFormAsync()
        {
            List<string> messages = new List<string>();
            try
            {
                // The current template ID, or null for a new template, is passed along with the
                // name for the availability check.
                bool available = await templateEditor.GetAdapter().IsTemplateNameAvailableAsync(nameTextBox.Text, template?.TemplateID);
                if (!available)
                    messages.Add("Template name already in use. Please choose a different, unique name.");


                // The barcode prompt can only turn Barcoded on. It runs before the imaging checks
                // below, so those checks see the updated checkbox.
                if (! barcodedCheckBox.Checked && this.CurrentDocumentContainsBarcode()
                    && MessageBox.Show(this, "The Template contains barcodes, but Barcoded is not selected.  Do you want this enabled?", "Barcoding", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                    barcodedCheckBox.Checked = true;


                if (imagingCheckBox.Checked || barcodedCheckBox.Checked)
                {
                    // Imaging counts as incomplete when there are no indexes, or when either the
                    // info key or the type code is missing. OK continues the save anyway, and only
                    // Cancel aborts it.
                    if (selectedEDMIndexes == null || (!selectedEDMIndexes.EdmDocumentInfoKey.HasValue || !selectedEDMIndexes.EdmDocumentTypeCd.HasValue))
                        if (MessageBox.Show(this, "The Template has Imaging Export or Barcoding selected, but Imaging configuration is incomplete.", "Imaging Configuration",
                            MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.Cancel)
                            return false;
                }

                // This is the opposite mismatch: a configured info key while both checkboxes are
                // off. Here too, only Cancel stops the save.
                if (selectedEDMIndexes != null)
                    if (selectedEDMIndexes.EdmDocumentInfoKey.HasValue && ! imagingCheckBox.Checked && !barcodedCheckBox.Checked
                        && MessageBox.Show(this, "The Template has Imaging configured, but neither Imaging Export nor Barcoded is selected.", "Imaging Configuration", 
                        MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.Cancel)
                       return false;
                
                // Name conflicts are gathered into the messages list and shown only after the
                // imaging prompts. Because of this, a Cancel from an imaging prompt returns before
                // any name error is shown.
                if (messages.Count > 0)
                {
                    // The collected messages are joined one per line into a single error box.
                    ErrorMessageBox.Show("PensionGold - Validation Failed", String.Join(Environment.NewLine, messages.ToArray()), null, this);
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any exception from the name lookup or the prompts ends up here and blocks the
                // save.
                ErrorMessageBox.Show("PensionGold - Validation Failed", "", ex, this);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns false when no document is open, and otherwise true at the first merge field
        /// whose result matches a barcode field.
        /// </summary>
        private bool CurrentDocumentContainsBarcode()
        {
            if (applicationObject.Documents.Count > 0)
            {
                foreach (Field field in applicationObject.ActiveDocument.Fields)
                {
                    // Only merge fields are checked. The displayed result is compared with spaces
                    // removed and case ignored, against both the colon and the dot form of the
                    // barcode field.
                    if (field.Type == WdFieldType.wdFieldMergeField)
                        if (field.Result.Text != null)
                            if (String.Compare(field.Result.Text.Replace(" ", ""), "«seltetec:Barcode»", true) == 0 || String.Compare(field.Result.Text.Replace(" ", ""), "«seltetec.Barcode»", true) == 0)
                                return true;
                }
            }
            return false;
        }
        /// <summary>
        /// The categories dialog receives the current selection and whether the ManageCategories
        /// permission allows editing. Cancel leaves the selection untouched.
        /// </summary>
        private async void OnSelectCategoriesClick(object sender, EventArgs e)
        {
            await ClickGuard.GuardAsync(sender, async () =>
            {
                bool canEditPermissions = await securityService.AuthorizedAsync(this.template, TemplateEditorPermission.ManageCategories);
                using (ViewTemplateCategories viewTemplateCategories = await ViewTemplateCategories.CreateAsync(templateEditor, selectedCategories, canEditPermissions))
                {
                    if (viewTemplateCategories.ShowDialog() == DialogResult.OK)
                    {
                        // Here the dictionary is replaced rather than mutated, so the adapter is
                        // handed the new instance.
                        selectedCategories = viewTemplateCategories.SelectedCategories;
                        categoryAdapter.SetCategories(selectedCategories);
                        LoadCategoryList();
                    }
                }
            });
        }
        /// <summary>
        /// Only OK replaces the indexes and refreshes the labels, so Cancel keeps the previous
        /// imaging configuration.
        /// </summary>
        private async void imagingButton_Click(object sender, EventArgs e)
        {
            await ClickGuard.GuardAsync(sender, async () =>
            {
                using (DocumentImagingForm imagingForm = await DocumentImagingForm.CreateAsync(templateEditor, this.selectedEDMIndexes))
                {
                    if (imagingForm.ShowDialog() == DialogResult.OK)
                    {
                        selectedEDMIndexes = imagingForm.EdmIndexes;
                        await LoadImagingDisplayAsync();
                    }
                }
            });
        }
        /// <summary>
        /// Called from the constructor with the name box as sender and from TextChanged. Any
        /// non-empty text enables Save, including spaces.
        /// </summary>
        private void OnValidateNameTextBox(object sender, EventArgs e)
        {
            TextBox txtBox = sender as TextBox;
            if (txtBox != null && !String.IsNullOrEmpty(txtBox.Text))
                saveButton.Enabled = true;
            else
                saveButton.Enabled = false;
        }
        private void OnAdvancedClick(object sender, EventArgs e)
        {
            // The legacy options form edits the shared options object directly. The dialog result
            // is not checked.
            using (var form = new Forms.LegacyOptionsForm(this.selectedLegacyOptions))
                form.ShowDialog(this);
        }


        /// <summary>
        /// components owns the image list. The base call disposes the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer-built layout. It wires TextChanged to OnValidateNameTextBox and the buttons to
        /// their handlers, makes Enter trigger Save through AcceptButton, and lets Cancel close
        /// with DialogResult.Cancel without saving.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditTemplateForm));
            this.nameLabel = new System.Windows.Forms.Label();
            this.contractLabel = new System.Windows.Forms.Label();
            this.descriptionLabel = new System.Windows.Forms.Label();
            this.nameTextBox = new System.Windows.Forms.TextBox();
            this.descriptionTextBox = new System.Windows.Forms.TextBox();
            this.dataContractComboBox = new System.Windows.Forms.ComboBox();
            this.saveButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.buttonImageList = new System.Windows.Forms.ImageList(this.components);
            this.categoriesGroupBox = new System.Windows.Forms.GroupBox();
            this.selectCategoriesButton = new System.Windows.Forms.Button();
            this.categoryList = new System.Windows.Forms.ListBox();
            this.imagingGroupBox = new System.Windows.Forms.GroupBox();
            this.formNumberLabel = new System.Windows.Forms.Label();
            this.formNumberDescription = new System.Windows.Forms.Label();
            this.documentNameLabel = new System.Windows.Forms.Label();
            this.documentTypeLabel = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.barcodedCheckBox = new System.Windows.Forms.CheckBox();
            this.imagingCheckBox = new System.Windows.Forms.CheckBox();
            this.imagingButton = new System.Windows.Forms.Button();
            this.optionsGroupBox = new System.Windows.Forms.GroupBox();
            this.flagsLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.advancedOptionsButton = new System.Windows.Forms.Button();
            this.categoriesGroupBox.SuspendLayout();
            this.imagingGroupBox.SuspendLayout();
            this.optionsGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // nameLabel
            // 
            this.nameLabel.AutoSize = true;
            this.nameLabel.Location = new System.Drawing.Point(9, 10);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Size = new System.Drawing.Size(38, 13);
            this.nameLabel.TabIndex = 9;
            this.nameLabel.Text = "Name:";
            // 
            // contractLabel
            // 
            this.contractLabel.AutoSize = true;
            this.contractLabel.Location = new System.Drawing.Point(9, 118);
            this.contractLabel.Name = "contractLabel";
            this.contractLabel.Size = new System.Drawing.Size(128, 13);
            this.contractLabel.TabIndex = 11;
            this.contractLabel.Text = "Merge Field Data Source:";
            // 
            // descriptionLabel
            // 
            this.descriptionLabel.AutoSize = true;
            this.descriptionLabel.Location = new System.Drawing.Point(9, 56);
            this.descriptionLabel.Name = "descriptionLabel";
            this.descriptionLabel.Size = new System.Drawing.Size(63, 13);
            this.descriptionLabel.TabIndex = 10;
            this.descriptionLabel.Text = "Description:";
            // 
            // nameTextBox
            // 
            this.nameTextBox.Location = new System.Drawing.Point(12, 26);
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.Size = new System.Drawing.Size(316, 20);
            this.nameTextBox.TabIndex = 0;
            this.nameTextBox.TextChanged += new System.EventHandler(this.OnValidateNameTextBox);
            // 
            // descriptionTextBox
            // 
            this.descriptionTextBox.Location = new System.Drawing.Point(12, 71);
            this.descriptionTextBox.Multiline = true;
            this.descriptionTextBox.Name = "descriptionTextBox";
            this.descriptionTextBox.Size = new System.Drawing.Size(316, 41);
            this.descriptionTextBox.TabIndex = 1;
            // 
            // dataContractComboBox
            // 
            this.dataContractComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.dataContractComboBox.FormattingEnabled = true;
            this.dataContractComboBox.Items.AddRange(new object[] {
            ""});
            this.dataContractComboBox.Location = new System.Drawing.Point(12, 133);
            this.dataContractComboBox.Name = "dataContractComboBox";
            this.dataContractComboBox.Size = new System.Drawing.Size(316, 21);
            this.dataContractComboBox.TabIndex = 2;
            // 
            // saveButton
            // 
            this.saveButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.saveButton.Location = new System.Drawing.Point(483, 357);
            this.saveButton.Name = "saveButton";
            this.saveButton.Size = new System.Drawing.Size(75, 23);
            this.saveButton.TabIndex = 7;
            this.saveButton.Text = "Save";
            this.saveButton.UseVisualStyleBackColor = true;
            this.saveButton.Click += new System.EventHandler(this.OnSaveClick);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(564, 357);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 8;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // buttonImageList
            // 
            this.buttonImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("buttonImageList.ImageStream")));
            this.buttonImageList.TransparentColor = System.Drawing.Color.Olive;
            this.buttonImageList.Images.SetKeyName(0, "");
            this.buttonImageList.Images.SetKeyName(1, "");
            this.buttonImageList.Images.SetKeyName(2, "delete_.bmp");
            this.buttonImageList.Images.SetKeyName(3, "add_.bmp");
            // 
            // categoriesGroupBox
            // 
            this.categoriesGroupBox.Controls.Add(this.selectCategoriesButton);
            this.categoriesGroupBox.Controls.Add(this.categoryList);
            this.categoriesGroupBox.Location = new System.Drawing.Point(347, 12);
            this.categoriesGroupBox.Name = "categoriesGroupBox";
            this.categoriesGroupBox.Size = new System.Drawing.Size(290, 147);
            this.categoriesGroupBox.TabIndex = 28;
            this.categoriesGroupBox.TabStop = false;
            this.categoriesGroupBox.Text = "Categories";
            // 
            // selectCategoriesButton
            // 
            this.selectCategoriesButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.selectCategoriesButton.Location = new System.Drawing.Point(206, 119);
            this.selectCategoriesButton.Name = "selectCategoriesButton";
            this.selectCategoriesButton.Size = new System.Drawing.Size(75, 23);
            this.selectCategoriesButton.TabIndex = 13;
            this.selectCategoriesButton.Text = "Edit...";
            this.selectCategoriesButton.UseVisualStyleBackColor = true;
            this.selectCategoriesButton.Click += new System.EventHandler(this.OnSelectCategoriesClick);
            // 
            // categoryList
            // 
            this.categoryList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.categoryList.FormattingEnabled = true;
            this.categoryList.Location = new System.Drawing.Point(7, 19);
            this.categoryList.Name = "categoryList";
            this.categoryList.Size = new System.Drawing.Size(274, 95);
            this.categoryList.TabIndex = 11;
            // 
            // imagingGroupBox
            // 
            this.imagingGroupBox.Controls.Add(this.formNumberLabel);
            this.imagingGroupBox.Controls.Add(this.formNumberDescription);
            this.imagingGroupBox.Controls.Add(this.documentNameLabel);
            this.imagingGroupBox.Controls.Add(this.documentTypeLabel);
            this.imagingGroupBox.Controls.Add(this.label3);
            this.imagingGroupBox.Controls.Add(this.label2);
            this.imagingGroupBox.Controls.Add(this.barcodedCheckBox);
            this.imagingGroupBox.Controls.Add(this.imagingCheckBox);
            this.imagingGroupBox.Controls.Add(this.imagingButton);
            this.imagingGroupBox.Location = new System.Drawing.Point(12, 165);
            this.imagingGroupBox.Name = "imagingGroupBox";
            this.imagingGroupBox.Size = new System.Drawing.Size(316, 186);
            this.imagingGroupBox.TabIndex = 33;
            this.imagingGroupBox.TabStop = false;
            this.imagingGroupBox.Text = "Imaging Properties";
            // 
            // formNumberLabel
            // 
            this.formNumberLabel.AutoSize = true;
            this.formNumberLabel.Location = new System.Drawing.Point(112, 124);
            this.formNumberLabel.Name = "formNumberLabel";
            this.formNumberLabel.Size = new System.Drawing.Size(95, 13);
            this.formNumberLabel.TabIndex = 43;
            this.formNumberLabel.Text = "<document name>";
            // 
            // formNumberDescription
            // 
            this.formNumberDescription.AutoSize = true;
            this.formNumberDescription.Location = new System.Drawing.Point(33, 124);
            this.formNumberDescription.Name = "formNumberDescription";
            this.formNumberDescription.Size = new System.Drawing.Size(73, 13);
            this.formNumberDescription.TabIndex = 42;
            this.formNumberDescription.Text = "Form Number:";
            // 
            // documentNameLabel
            // 
            this.documentNameLabel.AutoSize = true;
            this.documentNameLabel.Location = new System.Drawing.Point(112, 102);
            this.documentNameLabel.Name = "documentNameLabel";
            this.documentNameLabel.Size = new System.Drawing.Size(95, 13);
            this.documentNameLabel.TabIndex = 41;
            this.documentNameLabel.Text = "<document name>";
            // 
            // documentTypeLabel
            // 
            this.documentTypeLabel.AutoSize = true;
            this.documentTypeLabel.Location = new System.Drawing.Point(112, 80);
            this.documentTypeLabel.Name = "documentTypeLabel";
            this.documentTypeLabel.Size = new System.Drawing.Size(89, 13);
            this.documentTypeLabel.TabIndex = 40;
            this.documentTypeLabel.Text = "<document type>";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(16, 102);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(90, 13);
            this.label3.TabIndex = 36;
            this.label3.Text = "Document Name:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(20, 80);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(86, 13);
            this.label2.TabIndex = 36;
            this.label2.Text = "Document Type:";
            // 
            // barcodedCheckBox
            // 
            this.barcodedCheckBox.AutoSize = true;
            this.barcodedCheckBox.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.barcodedCheckBox.Location = new System.Drawing.Point(49, 54);
            this.barcodedCheckBox.Name = "barcodedCheckBox";
            this.barcodedCheckBox.Size = new System.Drawing.Size(75, 17);
            this.barcodedCheckBox.TabIndex = 36;
            this.barcodedCheckBox.Text = "Barcoded:";
            this.barcodedCheckBox.UseVisualStyleBackColor = true;
            // 
            // imagingCheckBox
            // 
            this.imagingCheckBox.AutoSize = true;
            this.imagingCheckBox.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.imagingCheckBox.Location = new System.Drawing.Point(25, 28);
            this.imagingCheckBox.Name = "imagingCheckBox";
            this.imagingCheckBox.Size = new System.Drawing.Size(99, 17);
            this.imagingCheckBox.TabIndex = 36;
            this.imagingCheckBox.Text = "Imaging Export:";
            this.imagingCheckBox.UseVisualStyleBackColor = true;
            // 
            // imagingButton
            // 
            this.imagingButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.imagingButton.Location = new System.Drawing.Point(234, 157);
            this.imagingButton.Name = "imagingButton";
            this.imagingButton.Size = new System.Drawing.Size(75, 23);
            this.imagingButton.TabIndex = 39;
            this.imagingButton.Text = "Edit...";
            this.imagingButton.UseVisualStyleBackColor = true;
            this.imagingButton.Click += new System.EventHandler(this.imagingButton_Click);
            // 
            // optionsGroupBox
            // 
            this.optionsGroupBox.Controls.Add(this.flagsLayoutPanel);
            this.optionsGroupBox.Controls.Add(this.advancedOptionsButton);
            this.optionsGroupBox.Location = new System.Drawing.Point(347, 165);
            this.optionsGroupBox.Name = "optionsGroupBox";
            this.optionsGroupBox.Size = new System.Drawing.Size(290, 186);
            this.optionsGroupBox.TabIndex = 33;
            this.optionsGroupBox.TabStop = false;
            this.optionsGroupBox.Text = "Document Options";
            // 
            // flagsLayoutPanel
            // 
            this.flagsLayoutPanel.AutoSize = true;
            this.flagsLayoutPanel.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
            this.flagsLayoutPanel.Location = new System.Drawing.Point(7, 20);
            this.flagsLayoutPanel.Name = "flagsLayoutPanel";
            this.flagsLayoutPanel.Padding = new System.Windows.Forms.Padding(15, 0, 0, 0);
            this.flagsLayoutPanel.Size = new System.Drawing.Size(274, 131);
            this.flagsLayoutPanel.TabIndex = 35;
            // 
            // advancedOptionsButton
            // 
            this.advancedOptionsButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.advancedOptionsButton.Location = new System.Drawing.Point(209, 157);
            this.advancedOptionsButton.Name = "advancedOptionsButton";
            this.advancedOptionsButton.Size = new System.Drawing.Size(75, 23);
            this.advancedOptionsButton.TabIndex = 34;
            this.advancedOptionsButton.Text = "&Advanced...";
            this.advancedOptionsButton.UseVisualStyleBackColor = true;
            this.advancedOptionsButton.Click += new System.EventHandler(this.OnAdvancedClick);
            // 
            // EditTemplateForm
            // 
            this.AcceptButton = this.saveButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(651, 392);
            this.Controls.Add(this.imagingGroupBox);
            this.Controls.Add(this.categoriesGroupBox);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.saveButton);
            this.Controls.Add(this.dataContractComboBox);
            this.Controls.Add(this.descriptionTextBox);
            this.Controls.Add(this.nameTextBox);
            this.Controls.Add(this.descriptionLabel);
            this.Controls.Add(this.contractLabel);
            this.Controls.Add(this.nameLabel);
            this.Controls.Add(this.optionsGroupBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditTemplateForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Template Settings";
            this.categoriesGroupBox.ResumeLayout(false);
            this.imagingGroupBox.ResumeLayout(false);
            this.imagingGroupBox.PerformLayout();
            this.optionsGroupBox.ResumeLayout(false);
            this.optionsGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.Label nameLabel;
        private System.Windows.Forms.Label contractLabel;
        private System.Windows.Forms.Label descriptionLabel;
        private System.Windows.Forms.TextBox nameTextBox;
        private System.Windows.Forms.TextBox descriptionTextBox;
        /// <summary>
        /// Its designer item list is replaced when LoadBapContractsAsync sets DataSource.
        /// SelectedValue supplies the stored contract text on save.
        /// </summary>
        private System.Windows.Forms.ComboBox dataContractComboBox;
        private System.Windows.Forms.Button saveButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.ImageList buttonImageList;
        private System.Windows.Forms.GroupBox categoriesGroupBox;
        private System.Windows.Forms.Button selectCategoriesButton;
        /// <summary>
        /// Display only. LoadCategoryList rebuilds it, and the save path reads selectedCategories
        /// instead.
        /// </summary>
        private System.Windows.Forms.ListBox categoryList;
        private System.Windows.Forms.GroupBox imagingGroupBox;
        private System.Windows.Forms.GroupBox optionsGroupBox;
        private System.Windows.Forms.Button imagingButton;
        private System.Windows.Forms.Button advancedOptionsButton;
        /// <summary>
        /// Holds only the generated flag CheckBoxes, which CaptureTemplateFlags relies on when it
        /// casts every child.
        /// </summary>
        private System.Windows.Forms.FlowLayoutPanel flagsLayoutPanel;
        private System.Windows.Forms.Label documentNameLabel;
        private System.Windows.Forms.Label documentTypeLabel;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        /// <summary>
        /// The barcode prompt in ValidateFormAsync can check this box, and it is never unchecked
        /// there.
        /// </summary>
        private System.Windows.Forms.CheckBox barcodedCheckBox;
        private System.Windows.Forms.CheckBox imagingCheckBox;
        /// <summary>
        /// Hidden together with its caption when the imaging details give no form number.
        /// </summary>
        private System.Windows.Forms.Label formNumberLabel;
        private System.Windows.Forms.Label formNumberDescription;
    }
}
