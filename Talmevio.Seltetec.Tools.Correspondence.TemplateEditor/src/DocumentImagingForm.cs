/*
 * Shows a modal dialog where the user picks an EDM document type and document name for imaging,
 * and shows the chosen name's form number. CreateAsync builds the form and then awaits
 * InitializeAsync, which loads the types through the template editor's adapter and restores any
 * saved pick from EdmIndexes. A shared loading flag mutes both SelectedIndexChanged handlers
 * during that restore. Afterwards, a type change reloads the name list and a name change updates
 * the form number. OK writes the picks into a fresh EdmIndexes from the adapter, storing null for
 * no pick, and Cancel only sets the dialog result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Threading.Tasks;
using Talmevio.Seltetec.Facade.Interface.Client.Async;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor
{
    public class DocumentImagingForm : Form
    {
        #region Private Fields
        /// <summary>
        /// True only while InitializeAsync runs; both selection handlers do nothing while it is
        /// set.
        /// </summary>
        private bool loading;
        /// <summary>
        /// Supplies the adapter for code values, document infos and new index objects; the
        /// constructor rejects null.
        /// </summary>
        private TemplateEditor templateEditor;
        #endregion

        #region Designer Fields
        private System.ComponentModel.IContainer components;
        private Button okButton;
        private Button cancelButton;
        private GroupBox groupBox1;
        private ComboBox documentNameComboBox;
        private ComboBox documentTypeComboBox;
        private Label formNumberValueLabel;
        private Label formNumberLabel;
        private Label documentNameLabel;
        private Label documentTypeLabel;
        private Label noteLabel;
        #endregion

        #region Public Properties
        /// <summary>
        /// On OK this holds a new object from the adapter, not the one passed in.
        /// </summary>
        public EdmIndexes? EdmIndexes { get; set; }
        #endregion

        #region Constructors
        // Use CreateAsync to also run the asynchronous initialization of the form
        public DocumentImagingForm(
                TemplateEditor templateEditor,
                EdmIndexes? indexes)
        {
            InitializeComponent();

            this.templateEditor = templateEditor ?? throw new ArgumentNullException(nameof(templateEditor));

            // Kept as passed so InitializeAsync can restore the saved type and name from it.
            this.EdmIndexes = indexes;
        }

        // Public method to support async compatibility as we can't make constructor calls asynchronous
        public static async Task<DocumentImagingForm> CreateAsync(
               TemplateEditor templateEditor,
               EdmIndexes? indexes)
        {
            // The form comes back with its lists bound and any saved pick selected, so the caller
            // can show it at once.
            var form = new DocumentImagingForm(templateEditor, indexes);

            await form.InitializeAsync();

            return form;
        }
        #endregion
        
        #region Private Methods
        /// <summary>
        /// The loading flag holds for the whole restore so the SelectedIndexChanged handlers do not
        /// clear the name list or the form number while the saved selection is put back.
        /// </summary>
        private async Task InitializeAsync()
        {
            try
            {
                loading = true;

                // Clears the designer's placeholder text so no form number shows until a name is
                // chosen.
                formNumberValueLabel.Text = String.Empty;

                // Awaited first because the restore below searches the bound items; if the load
                // fails the type list has no items and nothing is restored.
                await LoadEDMDocumentTypes();

                // The name list is loaded only when the saved type is found in the list; a saved
                // info key with no matching type is ignored.
                if (this.EdmIndexes?.EdmDocumentTypeCd is int documentTypeCd)
                {
                    // The saved key's position is unknown, so the items are scanned by Key; for
                    // example, a saved type 12 found at position 3 sets SelectedIndex to 3 and
                    // then loads the names for 12.
                    for (int i = 0; i < documentTypeComboBox.Items.Count; i++)
                    {
                        if (documentTypeComboBox.Items[i] is EdmDocumentType item && item.Key == documentTypeCd)
                        {
                            // This raises the type handler, which skips its work while loading, so
                            // the names are loaded explicitly next.
                            documentTypeComboBox.SelectedIndex = i;

                            await LoadEDMDocumentNamesAsync(documentTypeCd);

                            if (this.EdmIndexes.EdmDocumentInfoKey is int documentInfoKey)
                            {
                                for (int j = 0; j < documentNameComboBox.Items.Count; j++)
                                {
                                    if (documentNameComboBox.Items[j] is EdmDocumentInfo info &&
                                        info.EDMDocumentInfoKey == documentInfoKey)
                                    {
                                        documentNameComboBox.SelectedIndex = j;
                                        // Set directly because the name handler is skipped while
                                        // loading.
                                        formNumberValueLabel.Text = info.FormNumber;

                                        break;
                                    }
                                }
                            }
                            // Stops at the first type whose key matches.
                            break;
                        }
                    }
                }
            }
            finally
            {
                // Reset in finally so a failed load does not leave the handlers disabled.
                loading = false;
            }
        }

        private async Task LoadEDMDocumentTypes()
        {
            try
            {
                // A blank entry with key -1 is put first so index 0 means "no type"; the handlers
                // and OK treat only index above 0 as a real pick.
                var edmDocumentTypes = (await templateEditor.GetAdapter().GetCodeValuesAsync("EDM Document Type"))
                                .Select(code => new EdmDocumentType(code.Key, code.Value))
                                .Prepend(new EdmDocumentType(-1, ""))
                                .ToList();

                // Binding replaces the items; the blank first entry shows as an empty row.
                documentTypeComboBox.DataSource = edmDocumentTypes;
                documentTypeComboBox.DisplayMember = "Value";
                documentTypeComboBox.ValueMember = "Key";
                // Nothing is selected after binding, so the combo starts empty until a saved value
                // is restored.
                documentTypeComboBox.SelectedIndex = -1;
            }
            catch (Exception e)
            {
                // Errors are shown and swallowed, leaving the list unbound and the form still
                // usable.
                Forms.ErrorMessageBox.Show(e, Connect.WordCurrentWindow);
            }
        }
        
        /// <summary>
        /// Replaces the name list with the infos for one type code.
        /// </summary>
        private async Task LoadEDMDocumentNamesAsync(int edmDocumentTypeCd)
        {
            try
            {
                // A default EdmDocumentInfo (key -1) is put first as the "no name" entry at index
                // 0.
                var edmDocumentNames = 
                    (await templateEditor.GetAdapter().GetEdmDocumentInfoAsync(edmDocumentTypeCd))
                            .Prepend(new EdmDocumentInfo())
                            .ToList();

                // The new data source replaces the designer's single blank item.
                documentNameComboBox.DataSource = edmDocumentNames;
                documentNameComboBox.DisplayMember = "DocumentName";
                documentNameComboBox.ValueMember = "EDMDocumentInfoKey";
                documentNameComboBox.SelectedIndex = -1;
            }
            catch (Exception e)
            {
                // On failure the name list keeps what it held before and the form number is not
                // set.
                Forms.ErrorMessageBox.Show(e, Connect.WordCurrentWindow);
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// async void since it is an event handler; exceptions from the load are caught inside
        /// LoadEDMDocumentNamesAsync.
        /// </summary>
        private async void OnDocumentTypeSelectedIndexChanged(object sender, EventArgs e)
        {
            // Also skipped during the restore, where InitializeAsync loads the names itself.
            if (!loading)
            {
                // Changing the type always drops the old names and form number, even when the
                // blank type is picked.
                documentNameComboBox.DataSource = null;
                formNumberValueLabel.Text = String.Empty;

                // Index 0 is the blank entry and -1 is nothing; neither loads names.
                if (documentTypeComboBox.SelectedIndex > 0)
                {
                    if (documentTypeComboBox.SelectedItem is EdmDocumentType type)
                    {
                        // Awaited so the names are bound before the handler returns control to the
                        // message loop.
                        await LoadEDMDocumentNamesAsync(type.Key);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the form number of the picked name.
        /// </summary>
        private void documentNameComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!loading)
            {
                // Cleared first so a blank or unmatched pick never shows a stale number.
                formNumberValueLabel.Text = String.Empty;

                // Index 0 is the blank name; it leaves the form number empty.
                if (documentNameComboBox.SelectedIndex > 0)
                {
                    if (documentNameComboBox.SelectedItem is EdmDocumentInfo info)
                    {
                        formNumberValueLabel.Text = info.FormNumber;
                    }
                }
            }
        }

        private void OnOkClick(object sender, EventArgs e)
        {
            // A new index object is built each time, so values not set here, such as
            // EdmIndexTemplateLinkKey, are not carried over from the one passed in.
            this.EdmIndexes = templateEditor.GetAdapter().CreateEdmIndexes();

            // For example, index 0 (blank) or -1 (none) stores null, while a real type at index 2
            // stores that entry's Key.
            if (documentTypeComboBox.SelectedIndex > 0)
            {
                if (documentTypeComboBox.SelectedItem is EdmDocumentType type)
                {
                    this.EdmIndexes.EdmDocumentTypeCd = type.Key;
                }
            }
            else
            {
                this.EdmIndexes.EdmDocumentTypeCd = null;
            }

            // A name is saved even if the type was cleared; the names list is emptied when the
            // type changes, so this is normally unselected then.
            if (documentNameComboBox.SelectedIndex > 0)
            {
                if (documentNameComboBox.SelectedItem is EdmDocumentInfo info)
                {
                    // The info key, not the displayed name, is what is stored.
                    this.EdmIndexes.EdmDocumentInfoKey = info.EDMDocumentInfoKey;
                }
            }
            else
            {
                this.EdmIndexes.EdmDocumentInfoKey = null;
            }

            // Setting DialogResult closes a modal dialog.
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// The designer also gives this button a Cancel dialog result and makes it the form's
        /// CancelButton, so Esc ends the dialog the same way.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }
        #endregion // Event Handlers

        #region Windows Form Designer generated code
        /// <summary>
        /// Frees the designer container when disposing, then lets the base form release its
        /// controls.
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
        /// Both combos are drop-down lists, so only listed entries can be chosen; OK is the
        /// AcceptButton, so Enter runs OnOkClick.
        /// </summary>
        private void InitializeComponent()
        {
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.documentNameComboBox = new System.Windows.Forms.ComboBox();
            this.documentTypeComboBox = new System.Windows.Forms.ComboBox();
            this.formNumberValueLabel = new System.Windows.Forms.Label();
            this.formNumberLabel = new System.Windows.Forms.Label();
            this.documentNameLabel = new System.Windows.Forms.Label();
            this.documentTypeLabel = new System.Windows.Forms.Label();
            this.noteLabel = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(291, 171);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 3;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.OnOkClick);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(372, 171);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 4;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.documentNameComboBox);
            this.groupBox1.Controls.Add(this.documentTypeComboBox);
            this.groupBox1.Controls.Add(this.formNumberValueLabel);
            this.groupBox1.Controls.Add(this.formNumberLabel);
            this.groupBox1.Controls.Add(this.documentNameLabel);
            this.groupBox1.Controls.Add(this.documentTypeLabel);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(435, 121);
            this.groupBox1.TabIndex = 6;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Select the Index Values used to image documents rendered from this template";
            // 
            // documentNameComboBox
            // 
            this.documentNameComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.documentNameComboBox.FormattingEnabled = true;
            this.documentNameComboBox.Items.AddRange(new object[] {
            ""});
            this.documentNameComboBox.Location = new System.Drawing.Point(102, 59);
            this.documentNameComboBox.Name = "documentNameComboBox";
            this.documentNameComboBox.Size = new System.Drawing.Size(273, 21);
            this.documentNameComboBox.Sorted = false;
            this.documentNameComboBox.TabIndex = 2;
            this.documentNameComboBox.SelectedIndexChanged += new System.EventHandler(this.documentNameComboBox_SelectedIndexChanged);
            // 
            // documentTypeComboBox
            // 
            this.documentTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.documentTypeComboBox.FormattingEnabled = true;
            this.documentTypeComboBox.Location = new System.Drawing.Point(102, 29);
            this.documentTypeComboBox.Name = "documentTypeComboBox";
            this.documentTypeComboBox.Size = new System.Drawing.Size(273, 21);
            this.documentTypeComboBox.Sorted = true;
            this.documentTypeComboBox.TabIndex = 1;
            this.documentTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.OnDocumentTypeSelectedIndexChanged);
            // 
            // formNumberValueLabel
            // 
            this.formNumberValueLabel.AutoSize = true;
            this.formNumberValueLabel.Location = new System.Drawing.Point(99, 90);
            this.formNumberValueLabel.Name = "formNumberValueLabel";
            this.formNumberValueLabel.Size = new System.Drawing.Size(117, 13);
            this.formNumberValueLabel.TabIndex = 3;
            this.formNumberValueLabel.Text = "formNumberValueLabel";
            // 
            // formNumberLabel
            // 
            this.formNumberLabel.AutoSize = true;
            this.formNumberLabel.Location = new System.Drawing.Point(23, 90);
            this.formNumberLabel.Name = "formNumberLabel";
            this.formNumberLabel.Size = new System.Drawing.Size(73, 13);
            this.formNumberLabel.TabIndex = 2;
            this.formNumberLabel.Text = "Form Number:";
            // 
            // documentNameLabel
            // 
            this.documentNameLabel.AutoSize = true;
            this.documentNameLabel.Location = new System.Drawing.Point(6, 62);
            this.documentNameLabel.Name = "documentNameLabel";
            this.documentNameLabel.Size = new System.Drawing.Size(90, 13);
            this.documentNameLabel.TabIndex = 1;
            this.documentNameLabel.Text = "Document Name:";
            // 
            // documentTypeLabel
            // 
            this.documentTypeLabel.AutoSize = true;
            this.documentTypeLabel.Location = new System.Drawing.Point(10, 32);
            this.documentTypeLabel.Name = "documentTypeLabel";
            this.documentTypeLabel.Size = new System.Drawing.Size(86, 13);
            this.documentTypeLabel.TabIndex = 0;
            this.documentTypeLabel.Text = "Document Type:";
            // 
            // noteLabel
            // 
            this.noteLabel.AutoSize = true;
            this.noteLabel.Location = new System.Drawing.Point(9, 145);
            this.noteLabel.Name = "noteLabel";
            this.noteLabel.Size = new System.Drawing.Size(424, 13);
            this.noteLabel.TabIndex = 7;
            this.noteLabel.Text = "Note: Templates must be assigned the 'Imaging' category to activate Document Imaging.";
            // 
            // DocumentImagingForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(459, 206);
            this.Controls.Add(this.noteLabel);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DocumentImagingForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Document Imaging";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
