/*
 * Shows a dialog that lets the user choose how an open Word document is saved and distributed
 * (review, print, email or history only), then writes that choice into the first request of a
 * caller-supplied FacadeMessage and sends it with the document attached. The constructor checks
 * the message, titles the form from the document name and pre-fills the print and email fields
 * from existing override parameters. The Load handler then fills the method list according to
 * permissions and fills the review status list from code values. Choosing a method shows one group
 * box and resizes the form using a scale factor collected in ScaleControl. OK runs
 * SaveToFacadeAsync, which edits the message, strips document variables, embeds the document as
 * Base64 and sends it, and the dialog closes only when that succeeds.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Talmevio.Seltetec.Document.OfficeInteroperability;
using Talmevio.Seltetec.Facade.Interface;
using Microsoft.Office.Interop.Word;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Security;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Utility;
using DocumentUtility = Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Utility.DocumentUtility;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Forms
{
    public class SendCorrespondenceFormV2 : Form
    {
        /// <summary>
        /// Supplies the adapter used both to read review status code values and to send the
        /// finished message.
        /// </summary>
        private TemplateEditor templateEditor = null;
        private Microsoft.Office.Interop.Word.Application applicationObject = null;
        private Microsoft.Office.Interop.Word.Document wordDocument = null;
        private SecurityService securityService = null;
        /// <summary>
        /// The message passed in by the caller; it is edited in place by SetFacadeParameter and is
        /// the object that gets sent, so the caller sees every change.
        /// </summary>
        private FacadeMessage message = null;
        private static Regex emailValidationRegEx = new Regex(@"^([0-9a-zA-Z]([-.\w]*[0-9a-zA-Z])*@([0-9a-zA-Z][-\w]*[0-9a-zA-Z]\.)+[a-zA-Z]{2,9})$");

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label titleLabel;
        private System.Windows.Forms.ComboBox distributionMethodComboBox;
        private System.Windows.Forms.GroupBox reviewGroupBox;
        private System.Windows.Forms.RichTextBox versionCommentsTextBox;
        private System.Windows.Forms.GroupBox printGroupBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox printerComboBox;
        private System.Windows.Forms.GroupBox emailGroupBox;
        private System.Windows.Forms.RichTextBox emailBodyTextBox;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox emailSubjectTextBox;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox emailCCAddressTextBox;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox emailAddressTextBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.ComboBox reviewStatusComboBox;
        private System.Windows.Forms.Label label6;

        #region Constructors and Destructors

        public SendCorrespondenceFormV2(TemplateEditor templateEditor, Microsoft.Office.Interop.Word.Application applicationObject, SecurityService securityService, Microsoft.Office.Interop.Word.Document wordDocument, IEnumerable<string> printers, FacadeMessage message)
        {
            // Only templateEditor is null-checked; the other arguments are used directly below.
            if (templateEditor == null)
            {
                throw new ArgumentNullException("templateEditor");
            }

            // Required designer support.
            this.templateEditor = templateEditor;
            // Must run before any control is touched, because every control field is null until
            // InitializeComponent creates it.
            this.InitializeComponent();

            this.securityService = securityService;
            // The designer lays the group boxes out side by side at 15, 470 and 920; moving the
            // print and email boxes to 15 stacks all three in one spot so that whichever is
            // visible fills the same area.
            this.printGroupBox.Left = 15;
            this.emailGroupBox.Left = 15;
            this.applicationObject = applicationObject;
            this.wordDocument = wordDocument;
            this.message = message;

            // Validate the facade document and populate the form fields
            this.ValidateFacadeMessage(message);
            this.SetFormTitle(wordDocument);
            // ToList gives the combo box a list it can bind to; a null printers sequence throws
            // ArgumentNullException here.
            this.printerComboBox.DataSource = printers.ToList();

            // Load form data
            this.LoadFormData();
        }

        #endregion Constructors and Destructors

        #region Methods from Control
        /// <summary>
        /// WinForms calls this while auto-scaling (AutoScaleMode is Font). Each call multiplies the
        /// stored factor, so the stored value is the product of all scalings so far, starting from
        /// 1 by 1.
        /// </summary>
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            base.ScaleControl(factor, specified);
            this.capturedScaleFactor = new SizeF(this.capturedScaleFactor.Width * factor.Width,
                                                 this.capturedScaleFactor.Height * factor.Height);
        }
        #endregion

        #region Event Handlers

        private async void OnFormLoaded(object sender, EventArgs e)
        {
            try
            {
                // The form stays disabled while the permission and code value lookups are awaited,
                // and the finally block turns it back on even if one of them throws.
                this.Enabled = false;
                await this.LoadDistributionMethodAsync(this.wordDocument);
                // This selects the review option when it is in the list. If the user lacks review
                // permission it matches nothing, and the first available option is used instead.
                // Changing SelectedIndex raises OnDistributionMethodSelectionChanged, which sets
                // group box visibility and the OK state.
                this.distributionMethodComboBox.Text = "Save and Review";
                if (this.distributionMethodComboBox.SelectedIndex < 0 && this.distributionMethodComboBox.Items.Count > 0)
                {
                    this.distributionMethodComboBox.SelectedIndex = 0;
                }
                await this.LoadReviewStatusAsync();
                this.SetFormSize();
            }
            finally
            {
                this.Enabled = true;
            }
        }

        private void OnCancelButtonClicked(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private async void OnOKButtonClicked(object sender, EventArgs e)
        {
            // The save runs inside ClickGuard.GuardAsync with the clicked button as sender. The
            // dialog result is set and the form closed only when SaveToFacadeAsync returns true;
            // on false the form stays open with the user's input.
            await ClickGuard.GuardAsync(sender, async () =>
            {
                try
                {
                    this.Cursor = Cursors.WaitCursor;
                    if (await this.SaveToFacadeAsync())
                    {
                        this.DialogResult = DialogResult.OK;
                        this.Close();
                    }
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }
            });
        }

        private void OnDistributionMethodSelectionChanged(object sender, EventArgs e)
        {
            // This returns early while no item is selected, for example when the list has just
            // been cleared or no options could be added.
            if (this.distributionMethodComboBox.SelectedItem == null)
            {
                return;
            }

            // Disable all fields
            this.reviewGroupBox.Visible = false;
            this.emailGroupBox.Visible = false;
            this.printGroupBox.Visible = false;

            switch (this.distributionMethodComboBox.SelectedItem.ToString())
            {
                case "Save and Review":
                    this.reviewGroupBox.Visible = true;
                    this.okButton.Enabled = true;
                    break;
                case "Save and Print":
                    this.printGroupBox.Visible = true;
                    this.okButton.Enabled = true;
                    break;
                // For email, OK starts disabled unless the primary address already matches the
                // pattern; the TextChanged handlers update it as the user types.
                case "Save and Email":
                    this.emailGroupBox.Visible = true;
                    this.okButton.Enabled = emailValidationRegEx.IsMatch(this.emailAddressTextBox.Text);
                    break;
                case "Save to History Only":
                    this.okButton.Enabled = true;
                    break;
            }

            this.SetFormSize();
        }

        private void OnEmailAddressTextBoxChanged(object sender, EventArgs e)
        {
            this.okButton.Enabled = emailValidationRegEx.IsMatch(this.emailAddressTextBox.Text);
        }

        /// <summary>
        /// CC is optional: an empty CC box is accepted, but a non-empty one must match the same
        /// single-address pattern as the primary address.
        /// </summary>
        private void OnEmailCCAddressTextBoxChanged(object sender, EventArgs e)
        {
            this.okButton.Enabled = emailValidationRegEx.IsMatch(this.emailAddressTextBox.Text)
                && (this.emailCCAddressTextBox.Text.Length == 0 || emailValidationRegEx.IsMatch(this.emailCCAddressTextBox.Text));
        }

        /// <summary>
        /// Pairs a review status code key with its display text. ToString returns Name so the combo
        /// box shows the text, while Key is what SaveToFacadeAsync sends as ReviewStatusCd.
        /// </summary>
        internal class ComboBoxItem
        {
            public int Key;
            public string Name;

            public ComboBoxItem(int key, string name)
            {
                this.Key = key;
                this.Name = name;
            }

            public override string ToString()
            {
                return this.Name;
            }
        }

        #endregion Event Handlers

        #region Form Logic

        /// <summary>
        /// Only the first request of the message is inspected, which matches every other accessor
        /// in this form.
        /// </summary>
        private void ValidateFacadeMessage(FacadeMessage message)
        {
            // Search for the DistributionMethod parameter
            if (!message.Requests[0].Parameters.Contains("DistributionMethod"))
            {
                throw new ArgumentException("Unable to locate the DistributionMethod parameter in the facade message");
            }
        }

        private void SetFormTitle(Microsoft.Office.Interop.Word.Document wordDocument)
        {
            string friendlyFileName = wordDocument.Name;
            DateTime now = DateTime.Now;
            // The date text has no zero padding, so month 3 and day 5 give "3_5_" followed by the
            // year. For "Annual_Letter_3_5_<year>.docx" the name is cut just before the date and
            // underscores become spaces, leaving "Annual Letter ". A match at index 0 or no match
            // keeps the full document name.
            int indexOf = friendlyFileName.IndexOf(now.Month + "_" + now.Day + "_" + now.Year);
            if (indexOf > 0)
            {
                friendlyFileName = friendlyFileName.Substring(0, indexOf);
                friendlyFileName = friendlyFileName.Replace("_", " ");
            }

            // The designer sets Text to a pattern containing {0}, so this fills that placeholder
            // once. A second call would find no placeholder.
            this.Text = string.Format(this.Text, friendlyFileName);
        }

        private async System.Threading.Tasks.Task LoadDistributionMethodAsync(Microsoft.Office.Interop.Word.Document document)
        {
            // Add Review option if user has review permission
            if (this.message.Requests[0].Parameters["DistributionMethod"].Value.ToString().Equals("Review", StringComparison.OrdinalIgnoreCase))
            {
                if (await this.securityService.AuthorizedAsync(document, TemplateEditorPermission.ReviewDocument))
                {
                    this.distributionMethodComboBox.Items.Add("Save and Review");
                }
            }
            else
            {
                if (await this.securityService.AuthorizedAsync(document, TemplateEditorPermission.ReviewDocument))
                {
                    this.distributionMethodComboBox.Items.Add("Save and Review");
                }

                if (await this.securityService.AuthorizedAsync(document, TemplateEditorPermission.SendDocument))
                {
                    this.distributionMethodComboBox.Items.Add("Save and Print");
                    this.distributionMethodComboBox.Items.Add("Save and Email");
                    this.distributionMethodComboBox.Items.Add("Save to History Only");
                }
            }
        }

        private async System.Threading.Tasks.Task LoadReviewStatusAsync()
        {
            List<ComboBoxItem> items = new List<ComboBoxItem>();
            // Codes named Distributed, Processing and Cancelled are left out of the choices. Each
            // remaining code keeps its numeric key for sending.
            foreach (var item in await this.templateEditor.GetAdapter().GetCodeValuesAsync("Review Status"))
            {
                if (item.Value != "Distributed" && item.Value != "Processing" && item.Value != "Cancelled")
                {
                    items.Add(new ComboBoxItem(item.Key, item.Value));
                }
            }
            this.reviewStatusComboBox.DataSource = items;
            this.reviewStatusComboBox.DisplayMember = "Name";
            // Select Default Code Value of ReviewStatus in comboBox
            var pendingReview = items.FindLast(code => code.Name == "Pending Review");
            if (pendingReview != null)
            {
                this.reviewStatusComboBox.SelectedItem = pendingReview;
            }
        }

        /// <summary>
        /// Pre-fills the print and email fields from override parameters already in the message, so
        /// values supplied by the caller appear as defaults. Setting the email text boxes here
        /// raises their TextChanged handlers, which update the OK button.
        /// </summary>
        private void LoadFormData()
        {
            // Load initial print parameters
            FacadeRequestParameter request = null;
            request = this.GetFacadeParameter(this.message, "DistributionOverrideParameters$PrinterID");
            {
                if (request != null && request.Value != null)
                {
                    this.printerComboBox.Text = request.Value.ToString();
                }
            }

            // Load initial email parameters
            request = this.GetFacadeParameter(this.message, "DistributionOverrideParameters$EmailAddress");
            {
                if (request != null && request.Value != null)
                {
                    this.emailAddressTextBox.Text = request.Value.ToString();
                }
            }

            request = this.GetFacadeParameter(this.message, "DistributionOverrideParameters$EmailCCAddress");
            {
                if (request != null && request.Value != null)
                {
                    this.emailCCAddressTextBox.Text = request.Value.ToString();
                }
            }

            request = this.GetFacadeParameter(this.message, "DistributionOverrideParameters$EmailSubject");
            {
                if (request != null && request.Value != null)
                {
                    this.emailSubjectTextBox.Text = request.Value.ToString();
                }
            }

            // This sets the initial layout to review mode before the Load handler fills and
            // selects the distribution list.
            this.distributionMethodComboBox.Text = "Save and Review";
            this.reviewGroupBox.Visible = true;
            this.printGroupBox.Visible = false;
            this.emailGroupBox.Visible = false;

            this.SetFormSize();
        }

        private async System.Threading.Tasks.Task<bool> SaveToFacadeAsync()
        {
            // A null selection means no option was added to the list, which
            // LoadDistributionMethodAsync allows only when the permission checks fail.
            if (this.distributionMethodComboBox.SelectedItem == null)
            {
                ErrorMessageBox.Show("You have insufficient privileges to Review or Send this document.", this);
                return false;
            }

            // Build a facade message based on the user selection
            switch (this.distributionMethodComboBox.SelectedItem.ToString())
            {
                case "Save and Review":
                    // A review status must be chosen from the list before the message is built.
                    ComboBoxItem reviewStatus = this.reviewStatusComboBox.SelectedItem as ComboBoxItem;
                    if (reviewStatus == null)
                    {
                        ErrorMessageBox.Show("Please select a review status from the list.", this);
                        return false;
                    }
                    // The values set here replace any existing values and add parameters that are
                    // absent. The comment is sent only when it is non-blank after trimming;
                    // otherwise any ReviewItemComment already in the message is left as it was.
                    this.SetFacadeParameter(this.message, "DistributionMethod", "Review");
                    this.SetFacadeParameter(this.message, "ReviewStatusCd", reviewStatus.Key);
                    if (this.versionCommentsTextBox.Text.Trim().Length > 0)
                    {
                        this.SetFacadeParameter(this.message, "ReviewItemComment", this.versionCommentsTextBox.Text.Trim());
                    }
                    break;

                case "Save and Print":
                    this.SetFacadeParameter(this.message, "DistributionMethod", "Print");
                    this.SetFacadeParameter(this.message, "DistributionOverrideParameters$PrinterID", this.printerComboBox.Text);
                    break;

                case "Save and Email":
                    this.SetFacadeParameter(this.message, "DistributionMethod", "Email");
                    this.SetFacadeParameter(this.message, "DistributionOverrideParameters$EmailAddress", this.emailAddressTextBox.Text);
                    // Passing true drops CC, subject and body from the message when they are
                    // empty, instead of sending empty strings. The primary address is always
                    // written.
                    this.SetFacadeParameter(this.message, "DistributionOverrideParameters$EmailCCAddress", this.emailCCAddressTextBox.Text, true);
                    this.SetFacadeParameter(this.message, "DistributionOverrideParameters$EmailSubject", this.emailSubjectTextBox.Text, true);
                    this.SetFacadeParameter(this.message, "DistributionOverrideParameters$EmailText", this.emailBodyTextBox.Text, true);
                    break;

                case "Save to History Only":
                    this.SetFacadeParameter(this.message, "DistributionMethod", "History");
                    break;
            }

            // Remove any custom document variables
            try
            {
                // These variables are removed from the Word document itself before it is
                // serialized, so the saved copy no longer contains them.
                OfficeDocumentUtility.Instance.RemoveFromDocument(this.wordDocument,"FacadeUrl");
                OfficeDocumentUtility.Instance.RemoveFromDocument(this.wordDocument,"PensionGoldUrl");
                OfficeDocumentUtility.Instance.RemoveFromDocument(this.wordDocument,"TemplateID");
                OfficeDocumentUtility.Instance.RemoveFromDocument(this.wordDocument,"DistributeCorrespondenceMessage");

                // The document is marked as not being a mail merge main document before its bytes
                // are captured.
                this.wordDocument.MailMerge.MainDocumentType = WdMailMergeMainDocType.wdNotAMergeDocument;

                // Get the document
                string base64Document = Convert.ToBase64String(DocumentUtility.GetInMemoryDocumentData(this.applicationObject, this.wordDocument, (WdSaveFormat)this.wordDocument.SaveFormat));
                this.SetFacadeParameter(this.message, "DocumentParameters$Data", base64Document);

                // Send the facade message
                await this.templateEditor.GetAdapter().SendRawFacadeMessageAsync(this.message);
            }
            catch (Exception ex)
            {
                ErrorMessageBox.Show(ex, this);
                return false;
            }

            return true;
        }

        #endregion Form Logic

        #region Facade Utility Methods

        /// <summary>
        /// Returns the named parameter of the first request, or null when it is absent, so callers
        /// can test for null instead of catching a lookup failure.
        /// </summary>
        private FacadeRequestParameter GetFacadeParameter(FacadeMessage message, string parameterName)
        {
            if (message.Requests[0].Parameters.Contains(parameterName))
            {
                return message.Requests[0].Parameters[parameterName];
            }
            return null;
        }

        private void SetFacadeParameter(FacadeMessage message, string parameterName, object value)
        {
            this.SetFacadeParameter(message, parameterName, value, false);
        }

        /// <summary>
        /// When removeNullOrEmpty is true, a null value or one whose ToString is empty removes any
        /// existing parameter and stores nothing. Otherwise an existing parameter is overwritten
        /// and a missing one is added, so empty strings are stored as they are.
        /// </summary>
        private void SetFacadeParameter(FacadeMessage message, string parameterName, object value, bool removeNullOrEmpty)
        {
            // Remove the parameter?
            if (removeNullOrEmpty)
            {
                if (value == null || string.IsNullOrEmpty(value.ToString()))
                {
                    if (message.Requests[0].Parameters.Contains(parameterName))
                    {
                        message.Requests[0].Parameters.Remove(message.Requests[0].Parameters[parameterName]);
                    }

                    return;
                }
            }

            // Set the parameter value
            if (message.Requests[0].Parameters.Contains(parameterName))
            {
                message.Requests[0].Parameters[parameterName].Value = value;
            } 
            else
            {
                message.Requests[0].Parameters.AddWithValue(parameterName, value);
            }
        }
        #endregion Facade Utility Methods


        #region Width/Height/Size Methods
        private Point ScalePoint(int x, int y)
        {
            // Multiplies design-time coordinates by the accumulated scale factor; Convert.ToInt32
            // rounds halves to even.
            return new Point(Convert.ToInt32(x * this.capturedScaleFactor.Width), Convert.ToInt32(y * this.capturedScaleFactor.Height));
        }

        /// <summary>
        /// This works from the combo box text, so an unmatched text leaves the height and button
        /// positions unchanged while the width is still set. At a 1.25 scale factor, review mode
        /// gives a height of 470 × 1.25 = 587.5, which rounds to 588. The buttons keep x positions
        /// of 285 and 370, and only their y position follows the visible group box.
        /// </summary>
        private void SetFormSize()
        {
            switch (this.distributionMethodComboBox.Text)
            {
                case "Save and Review":
                    this.Height = Convert.ToInt32(470 * this.capturedScaleFactor.Height);
                    this.okButton.Location = this.ScalePoint(285, 370);
                    this.cancelButton.Location = this.ScalePoint(370, 370);
                    break;

                case "Save and Print":
                    this.Height = Convert.ToInt32(315 * this.capturedScaleFactor.Height);
                    this.okButton.Location = this.ScalePoint(285, 215);
                    this.cancelButton.Location = this.ScalePoint(370, 215);
                    break;

                case "Save and Email":
                    this.Height = Convert.ToInt32(600 * this.capturedScaleFactor.Height);
                    this.okButton.Location = this.ScalePoint(285, 500);
                    this.cancelButton.Location = this.ScalePoint(370, 500);
                    break;

                case "Save to History Only":
                    this.Height = Convert.ToInt32(190 * this.capturedScaleFactor.Height);
                    this.okButton.Location = this.ScalePoint(285, 90);
                    this.cancelButton.Location = this.ScalePoint(370, 90);
                    break;
            }

            this.Width = Convert.ToInt32(480 * this.capturedScaleFactor.Width);
        }
        #endregion Points and Scale Methods

        #region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The designer lays the form out wide (1362 client width) with the three group boxes side
        /// by side, and the button positions match review mode. The constructor and SetFormSize
        /// then move the group boxes into one spot and resize the form.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleLabel = new System.Windows.Forms.Label();
            this.distributionMethodComboBox = new System.Windows.Forms.ComboBox();
            this.reviewGroupBox = new System.Windows.Forms.GroupBox();
            this.label6 = new System.Windows.Forms.Label();
            this.reviewStatusComboBox = new System.Windows.Forms.ComboBox();
            this.versionCommentsTextBox = new System.Windows.Forms.RichTextBox();
            this.printGroupBox = new System.Windows.Forms.GroupBox();
            this.printerComboBox = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.emailGroupBox = new System.Windows.Forms.GroupBox();
            this.emailBodyTextBox = new System.Windows.Forms.RichTextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.emailSubjectTextBox = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.emailCCAddressTextBox = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.emailAddressTextBox = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.reviewGroupBox.SuspendLayout();
            this.printGroupBox.SuspendLayout();
            this.emailGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // titleLabel
            // 
            this.titleLabel.AutoSize = true;
            this.titleLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.titleLabel.Location = new System.Drawing.Point(12, 20);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new System.Drawing.Size(271, 13);
            this.titleLabel.TabIndex = 5;
            this.titleLabel.Text = "Please select a save option from the list below:";
            // 
            // distributionMethodComboBox
            // 
            this.distributionMethodComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.distributionMethodComboBox.FormattingEnabled = true;
            this.distributionMethodComboBox.Location = new System.Drawing.Point(15, 45);
            this.distributionMethodComboBox.Name = "distributionMethodComboBox";
            this.distributionMethodComboBox.Size = new System.Drawing.Size(156, 21);
            this.distributionMethodComboBox.TabIndex = 6;
            this.distributionMethodComboBox.SelectedIndexChanged += new System.EventHandler(this.OnDistributionMethodSelectionChanged);
            // 
            // reviewGroupBox
            // 
            this.reviewGroupBox.Controls.Add(this.label6);
            this.reviewGroupBox.Controls.Add(this.reviewStatusComboBox);
            this.reviewGroupBox.Controls.Add(this.versionCommentsTextBox);
            this.reviewGroupBox.Location = new System.Drawing.Point(15, 90);
            this.reviewGroupBox.Name = "reviewGroupBox";
            this.reviewGroupBox.Size = new System.Drawing.Size(430, 255);
            this.reviewGroupBox.TabIndex = 7;
            this.reviewGroupBox.TabStop = false;
            this.reviewGroupBox.Text = "Version Comments";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(17, 33);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(76, 13);
            this.label6.TabIndex = 12;
            this.label6.Text = "Review Status";
            // 
            // reviewStatusComboBox
            // 
            this.reviewStatusComboBox.FormattingEnabled = true;
            this.reviewStatusComboBox.Location = new System.Drawing.Point(99, 30);
            this.reviewStatusComboBox.Name = "reviewStatusComboBox";
            this.reviewStatusComboBox.Size = new System.Drawing.Size(155, 21);
            this.reviewStatusComboBox.TabIndex = 13;
            // 
            // versionCommentsTextBox
            // 
            this.versionCommentsTextBox.Location = new System.Drawing.Point(20, 64);
            this.versionCommentsTextBox.Name = "versionCommentsTextBox";
            this.versionCommentsTextBox.Size = new System.Drawing.Size(394, 173);
            this.versionCommentsTextBox.TabIndex = 0;
            this.versionCommentsTextBox.Text = "";
            // 
            // printGroupBox
            // 
            this.printGroupBox.Controls.Add(this.printerComboBox);
            this.printGroupBox.Controls.Add(this.label1);
            this.printGroupBox.Location = new System.Drawing.Point(470, 90);
            this.printGroupBox.Name = "printGroupBox";
            this.printGroupBox.Size = new System.Drawing.Size(430, 100);
            this.printGroupBox.TabIndex = 8;
            this.printGroupBox.TabStop = false;
            this.printGroupBox.Text = "Distribution Options";
            // 
            // printerComboBox
            // 
            this.printerComboBox.FormattingEnabled = true;
            this.printerComboBox.Location = new System.Drawing.Point(22, 48);
            this.printerComboBox.Name = "printerComboBox";
            this.printerComboBox.Size = new System.Drawing.Size(388, 21);
            this.printerComboBox.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(19, 32);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(37, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Printer";
            // 
            // emailGroupBox
            // 
            this.emailGroupBox.Controls.Add(this.emailBodyTextBox);
            this.emailGroupBox.Controls.Add(this.label5);
            this.emailGroupBox.Controls.Add(this.emailSubjectTextBox);
            this.emailGroupBox.Controls.Add(this.label4);
            this.emailGroupBox.Controls.Add(this.emailCCAddressTextBox);
            this.emailGroupBox.Controls.Add(this.label3);
            this.emailGroupBox.Controls.Add(this.emailAddressTextBox);
            this.emailGroupBox.Controls.Add(this.label2);
            this.emailGroupBox.Location = new System.Drawing.Point(920, 90);
            this.emailGroupBox.Name = "emailGroupBox";
            this.emailGroupBox.Size = new System.Drawing.Size(430, 385);
            this.emailGroupBox.TabIndex = 9;
            this.emailGroupBox.TabStop = false;
            this.emailGroupBox.Text = "Distribution Options";
            // 
            // emailBodyTextBox
            // 
            this.emailBodyTextBox.Location = new System.Drawing.Point(17, 178);
            this.emailBodyTextBox.Name = "emailBodyTextBox";
            this.emailBodyTextBox.Size = new System.Drawing.Size(390, 184);
            this.emailBodyTextBox.TabIndex = 8;
            this.emailBodyTextBox.Text = "";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(14, 162);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(59, 13);
            this.label5.TabIndex = 7;
            this.label5.Text = "Email Body";
            // 
            // emailSubjectTextBox
            // 
            this.emailSubjectTextBox.Location = new System.Drawing.Point(17, 128);
            this.emailSubjectTextBox.Name = "emailSubjectTextBox";
            this.emailSubjectTextBox.Size = new System.Drawing.Size(390, 20);
            this.emailSubjectTextBox.TabIndex = 6;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(14, 112);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(71, 13);
            this.label4.TabIndex = 5;
            this.label4.Text = "Email Subject";
            // 
            // emailCCAddressTextBox
            // 
            this.emailCCAddressTextBox.Location = new System.Drawing.Point(17, 82);
            this.emailCCAddressTextBox.Name = "emailCCAddressTextBox";
            this.emailCCAddressTextBox.Size = new System.Drawing.Size(390, 20);
            this.emailCCAddressTextBox.TabIndex = 4;
            this.emailCCAddressTextBox.TextChanged += new System.EventHandler(this.OnEmailCCAddressTextBoxChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(14, 65);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(90, 13);
            this.label3.TabIndex = 3;
            this.label3.Text = "CC Email Address";
            // 
            // emailAddressTextBox
            // 
            this.emailAddressTextBox.Location = new System.Drawing.Point(17, 42);
            this.emailAddressTextBox.Name = "emailAddressTextBox";
            this.emailAddressTextBox.Size = new System.Drawing.Size(390, 20);
            this.emailAddressTextBox.TabIndex = 2;
            this.emailAddressTextBox.TextChanged += new System.EventHandler(this.OnEmailAddressTextBoxChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(14, 25);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(73, 13);
            this.label2.TabIndex = 1;
            this.label2.Text = "Email Address";
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(370, 370);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 25);
            this.cancelButton.TabIndex = 11;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.OnCancelButtonClicked);
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(285, 370);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 25);
            this.okButton.TabIndex = 10;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.OnOKButtonClicked);
            // 
            // SendCorrespondenceFormV2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(1362, 511);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.emailGroupBox);
            this.Controls.Add(this.printGroupBox);
            this.Controls.Add(this.reviewGroupBox);
            this.Controls.Add(this.distributionMethodComboBox);
            this.Controls.Add(this.titleLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SendCorrespondenceFormV2";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Save {0} (PensionGold)";
            this.Load += new System.EventHandler(this.OnFormLoaded);
            this.reviewGroupBox.ResumeLayout(false);
            this.reviewGroupBox.PerformLayout();
            this.printGroupBox.ResumeLayout(false);
            this.printGroupBox.PerformLayout();
            this.emailGroupBox.ResumeLayout(false);
            this.emailGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region Resizing Fix
        /// <summary>
        /// Starts at 1 by 1 and is multiplied by each ScaleControl call. Being a field initializer,
        /// it is set before any scaling the constructor triggers.
        /// </summary>
        private SizeF capturedScaleFactor = new SizeF(1, 1);
        #endregion
    }
}
