/*
 * A dialog that fills its controls from a shared DistributionParameters object and lets the user
 * pick print, e-mail or save. The selection handler and the address TextChanged handler decide
 * which option controls show and whether Send is enabled. On Send, the choice is written back into
 * that same object. The document's mail merge setting is cleared, the document is encoded as
 * Base64, and the values are copied into the first request of a FacadeMessage taken from the
 * document. The message goes out through the editor's adapter, and the form closes whether the
 * send succeeds or fails.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Talmevio.Seltetec.Client;
using Talmevio.Seltetec.Document.OfficeInteroperability;
using Talmevio.Seltetec.Facade.Interface;
using Microsoft.Office.Interop.Word;
using Word=Microsoft.Office.Interop.Word;
using System.Collections;
using System.Collections.Generic;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Utility;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Forms
{
    /// <summary>
    /// Dialog that records the user's distribution choice into the caller's DistributionParameters,
    /// embeds the current Word document as Base64 in a facade request and submits it; DialogResult
    /// is OK on success, No on a failed send, Cancel on cancel.
    /// </summary>
    public class SendCorrespondenceForm : Form
    {
        /// <summary>
        /// Supplies the adapter that sends the finished facade message.
        /// </summary>
        private TemplateEditor templateEditor;
        private Word.Application applicationObject;
        /// <summary>
        /// The document whose mail merge type is reset and whose contents are sent; the dialog
        /// changes this live Word document.
        /// </summary>
        private Word.Document wordDocument;
        /// <summary>
        /// The caller's object, changed in place on Send, so the caller reads the user's choices
        /// from it after the dialog closes.
        /// </summary>
        private DistributionParameters distributionParameters;
        private System.ComponentModel.IContainer components;
        private Button sendButton;
        private Button cancelButton;
        private Label titleLabel;
        private TextBox emailSubjectTextBox;
        private ComboBox distributionMethodComboBox;
        private Label emailLabel;
        private Label emailBodyLabel;
        private TextBox emailBodyTextBox;
        private Label printerLabel;
        private ComboBox printerComboBox;
        private GroupBox optionsComboBox;
        private TextBox emailAddressTextBox;
        private Label emailAddressLabel;
        private static Regex emailValidationRegEx = new Regex(@"^([0-9a-zA-Z]([-.\w]*[0-9a-zA-Z])*@([0-9a-zA-Z][-\w]*[0-9a-zA-Z]\.)+[a-zA-Z]{2,9})$");

        /// <summary>
        /// Only templateEditor is checked explicitly; a null printers sequence fails in the List
        /// constructor, and a null document or parameters object fails where it is first read.
        /// </summary>
        public SendCorrespondenceForm(TemplateEditor templateEditor, Word.Application applicationObject,
            Word.Document wordDocument, IEnumerable<string> printers, DistributionParameters distributionParameters,
            bool allowNoDistribution)
        {
            // The check runs before InitializeComponent so that no controls are built for an
            // unusable dialog.
            this.templateEditor = templateEditor ?? throw new ArgumentNullException("templateEditor");
            this.InitializeComponent();

            // The printers are copied once because the list serves both as the combo's data source
            // and for the IndexOf lookup below.
            List<string> printersList = new List<string>(printers);

            string documentName = wordDocument.Name;
            // The stamp is built from today's date, so a name stamped on another day, e.g.
            // "Letter_3_6_2024.docx" opened on 3/7/2024, keeps its full name in the title.
            DateTime now = DateTime.Now;

            // Looks for the date stamp in the document name as month_day_year without zero
            // padding, e.g. "Letter_3_7_2024.docx" contains "3_7_2024", giving the title "Letter
            // ".
            int length = documentName.IndexOf(now.Month + "_" + now.Day + "_" + now.Year);

            // Only a match after the first character trims the name; a name that starts with the
            // stamp or lacks it is shown unchanged.
            if (length > 0)
            {
                documentName = documentName.Substring(0, length);
                // Remaining underscores become spaces, so "Notice_Of_Change_3_7_2024.docx" becomes
                // "Notice Of Change ".
                documentName = documentName.Replace("_", " ");
            }


            // The designer title holds a {0} placeholder, so this must run after
            // InitializeComponent.
            this.Text = string.Format(this.Text, documentName);

            this.applicationObject = applicationObject;
            this.wordDocument = wordDocument;
            // The reference is kept, not copied, so Send writes straight into the caller's
            // instance.
            this.distributionParameters = distributionParameters;

            // Populate the printers combobox
            this.printerComboBox.DataSource = printersList;

            // Setup the default values for the form
            this.distributionMethodComboBox.SelectedIndex = (int) distributionParameters.DistributionType;
 
            // Removing index 2 drops "Save" and must follow the SelectedIndex assignment, since it
            // assumes the list still has all three items.
            if (!allowNoDistribution)
            {
                // Assigning SelectedIndex above raises SelectedIndexChanged, which shows the
                // option controls for the chosen method and sets the send button's state.
                this.distributionMethodComboBox.Items.RemoveAt(2);
                // If the removed Save item was the selected one, no item is selected, so the first
                // choice, Save and Print, takes its place.
                if (this.distributionMethodComboBox.SelectedIndex == -1)
                {
                    this.distributionMethodComboBox.SelectedIndex = 0;
                }
            }

            // Yields -1 when the stored printer is not in the list, which clears the selection.
            this.printerComboBox.SelectedIndex = printersList.IndexOf(distributionParameters.DefaultDistributionParameter);

            // If our current printer is still not on the list, then lets select the first printer so we are not in the
            // case where we try to send a document to a null printer.
            if (this.printerComboBox.SelectedIndex == -1 && (printersList.Count > 0))
            {
                this.printerComboBox.SelectedIndex = 0;
            }

            // A change to the address text raises TextChanged, which re-runs the pattern check
            // that enables or disables Send.
            this.emailAddressTextBox.Text = distributionParameters.EmailAddress;
            this.emailBodyTextBox.Text = distributionParameters.EmailBody;
            this.emailSubjectTextBox.Text = distributionParameters.EmailSubject;
        }
    
        /// <summary>
        /// Because the handler is async void, exceptions thrown outside the try around the send are
        /// not returned to the caller; only the send itself is wrapped.
        /// </summary>
        private async void OnSendClicked(object sender, EventArgs e)
        {
            await ClickGuard.GuardAsync(sender,async () =>
            {
                // The form stays disabled until it closes at the end, so the user cannot edit
                // choices while the send is awaited.
                this.Enabled = false;

                // Matches on the displayed item text, so renaming a combo item silently skips the
                // assignments here and in the selection handler.
                switch (this.distributionMethodComboBox.SelectedItem.ToString())
                {
                    case "Save and Print":
                        this.distributionParameters.DistributionType = DistributionMethodType.Print;
                        // The combo's displayed text is stored as the printer name; it is empty
                        // when the printer list is empty.
                        this.distributionParameters.DefaultDistributionParameter = this.printerComboBox.Text;
                        this.distributionParameters.OverrideDistribution = true;
                        break;
                    case "Save and Email":
                        this.distributionParameters.DistributionType = DistributionMethodType.Email;
                        this.distributionParameters.EmailAddress = this.emailAddressTextBox.Text;
                        this.distributionParameters.EmailBody = this.emailBodyTextBox.Text;
                        this.distributionParameters.EmailSubject = this.emailSubjectTextBox.Text;
                        // E-mail sends no default parameter, while "Save" leaves whatever value
                        // the caller passed in.
                        this.distributionParameters.DefaultDistributionParameter = null;
                        // All three choices set OverrideDistribution to true; if no case matches,
                        // the parameters keep their incoming values.
                        this.distributionParameters.OverrideDistribution = true;
                        break;
                    case "Save":
                        // "Save" maps to History, so the method name sent below is "History".
                        this.distributionParameters.DistributionType = DistributionMethodType.History;
                        this.distributionParameters.OverrideDistribution = true;
                        break;
                }

                //Because we can't use this file with the mail merge thing in Production, we need to disable the mail merge
                //information before we send this document
                this.wordDocument.MailMerge.MainDocumentType = WdMailMergeMainDocType.wdNotAMergeDocument;

                // Takes the document content from memory in its current save format after the mail
                // merge type has been cleared.
                string documentDataToSend = Convert.ToBase64String(DocumentUtility.GetInMemoryDocumentData(this.applicationObject, this.wordDocument, (WdSaveFormat)this.wordDocument.SaveFormat));

                //Create a new instance of FacadeMessage with properties already determined from the current document

                var message = OfficeDocumentUtility.Instance.GetFromDocument<FacadeMessage>(this.wordDocument, "DistributeCorrespondenceMessage");

                // Only the first request in the message carries the distribution data.
                var requestParameters = message.Requests[0].Parameters;

                //Document Parameters
                if (requestParameters["DocumentParameters$Data"] == null)
                {
                    // The indexer yields null for a missing name. Each parameter is therefore
                    // either added or has its existing value overwritten in place.
                    requestParameters.AddWithValue("DocumentParameters$Data",documentDataToSend);
                }
                else
                {
                    requestParameters["DocumentParameters$Data"].Value = documentDataToSend;
                }

                //Distribution Options

                if (requestParameters["AdditionalDistributionParameters$DistributionMethod"] == null)
                {
                    // The enum name is sent as text, e.g. "Print", "Email" or "History".
                    requestParameters.AddWithValue("AdditionalDistributionParameters$DistributionMethod", this.distributionParameters.DistributionType.ToString());
                }
                else
                {
                    requestParameters["AdditionalDistributionParameters$DistributionMethod"].Value = this.distributionParameters.DistributionType.ToString();
                }
                
                if (requestParameters["OverrideDistribution"] == null)
                {
                    requestParameters.AddWithValue("OverrideDistribution", this.distributionParameters.OverrideDistribution);
                }
                else
                {
                    requestParameters["OverrideDistribution"].Value = this.distributionParameters.OverrideDistribution;
                }

                if (requestParameters["DefaultDistributionParameter"] == null)
                {
                    // For e-mail this sends null, because the value was cleared in the switch
                    // above.
                    requestParameters.AddWithValue("DefaultDistributionParameter", this.distributionParameters.DefaultDistributionParameter);
                }
                else
                {
                    requestParameters["DefaultDistributionParameter"].Value =this.distributionParameters.DefaultDistributionParameter;
                }

                // E-mail fields are sent only for e-mail; for print or save any subject, text or
                // address already in the message stays as it was.
                if (this.distributionParameters.DistributionType == DistributionMethodType.Email)
                {
                    if (requestParameters["AdditionalDistributionParameters$EmailSubject"] == null)
                    {
                        requestParameters.AddWithValue("AdditionalDistributionParameters$EmailSubject", this.distributionParameters.EmailSubject);
                    }
                    else
                    {
                        requestParameters["AdditionalDistributionParameters$EmailSubject"].Value = this.distributionParameters.EmailSubject;
                    }

                    if (requestParameters["AdditionalDistributionParameters$EmailText"] == null)
                    {
                        requestParameters.AddWithValue("AdditionalDistributionParameters$EmailText", this.distributionParameters.EmailBody);
                    }
                    else
                    {
                        requestParameters["AdditionalDistributionParameters$EmailText"].Value = this.distributionParameters.EmailBody;
                    }

                    if (requestParameters["AdditionalDistributionParameters$EmailAddress"] == null)
                    {
                        requestParameters.AddWithValue("AdditionalDistributionParameters$EmailAddress", this.distributionParameters.EmailAddress);
                    }
                    else
                    {
                        requestParameters["AdditionalDistributionParameters$EmailAddress"].Value = this.distributionParameters.EmailAddress;
                    }
                }
                
                //try to execute the message
                try
                {
                    // The adapter is obtained from the template editor at send time rather than
                    // stored by the dialog.
                    await this.templateEditor.GetAdapter().SendRawFacadeMessageAsync(message);
                    // Setting DialogResult before the explicit Close lets the caller tell success
                    // from failure.
                    this.DialogResult = DialogResult.OK;
                }
                catch (Exception setError)
                {
                    // Any exception from the send is shown to the user here and not rethrown.
                    ErrorMessageBox.Show(setError, this);
                    // No, rather than Cancel, marks a send that was attempted and failed after the
                    // error was shown.
                    this.DialogResult = DialogResult.No;
                }

                //finally, close the form no matter what
                this.Close();
            });
        }

        /// <summary>
        /// The cancel button's DialogResult property and the form's CancelButton setting also make
        /// Esc end the dialog with Cancel; setting it here as well and calling Close covers a
        /// direct click in the same way.
        /// </summary>
        private void OnCancelClicked(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// This runs from the constructor's SelectedIndex assignment as well as from user changes,
        /// so it sets up the initial layout. Print and e-mail controls share the same positions
        /// inside the options group, so only these Visible flags keep them from overlapping.
        /// </summary>
        private void OnDistributionMethodSelectionChanged(object sender, EventArgs e)
        {
            switch (this.distributionMethodComboBox.SelectedItem.ToString())
            {
                case "Save and Print":

                    this.emailAddressTextBox.Visible = false;
                    this.emailAddressLabel.Visible = false;
                    this.emailBodyLabel.Visible = false;
                    this.emailBodyTextBox.Visible = false;
                    this.emailLabel.Visible = false;
                    this.emailSubjectTextBox.Visible = false;

                    this.printerLabel.Visible = true;
                    this.printerComboBox.Visible = true;

                    // The group is re-enabled in case an earlier Save selection disabled it.
                    this.optionsComboBox.Enabled = true;

                    this.sendButton.Enabled = true;

                    break;
                case "Save and Email":

                    this.emailAddressTextBox.Visible = true;
                    this.emailAddressLabel.Visible = true;
                    this.emailBodyLabel.Visible = true;
                    this.emailBodyTextBox.Visible = true;
                    this.emailLabel.Visible = true;
                    this.emailSubjectTextBox.Visible = true;

                    this.printerLabel.Visible = false;
                    this.printerComboBox.Visible = false;

                    this.optionsComboBox.Enabled = true;

                    // The address must match the pattern before sending is allowed; for print and
                    // save the button is always enabled.
                    this.sendButton.Enabled = emailValidationRegEx.IsMatch(this.emailAddressTextBox.Text);

                    break;
                case "Save":

                    this.emailAddressTextBox.Visible = false;
                    this.emailAddressLabel.Visible = false;
                    this.emailBodyLabel.Visible = false;
                    this.emailBodyTextBox.Visible = false;
                    this.emailLabel.Visible = false;
                    this.emailSubjectTextBox.Visible = false;

                    this.printerLabel.Visible = false;
                    this.printerComboBox.Visible = false;

                    // Save has no options, so the whole group is disabled as well as its controls
                    // hidden.
                    this.optionsComboBox.Enabled = false;

                    this.sendButton.Enabled = true;
                    break;
            }
        }

        private void OnEmailTextChanged(object sender, EventArgs e)
        {
            // Fires for every edit, including while print or save is selected; switching back to
            // those choices re-enables the button.
            this.sendButton.Enabled = emailValidationRegEx.IsMatch(this.emailAddressTextBox.Text);
        }

        /// <summary>
        /// Disposes the designer's component container only on an explicit dispose, then lets the
        /// base form release its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the three-item method list whose order and text the switch statements depend on.
        /// It also sets the Send button as AcceptButton, so Enter triggers Send whenever that
        /// button is enabled.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SendCorrespondenceForm));
            this.sendButton = new Button();
            this.cancelButton = new Button();
            this.titleLabel = new Label();
            this.emailSubjectTextBox = new TextBox();
            this.distributionMethodComboBox = new ComboBox();
            this.emailLabel = new Label();
            this.emailBodyLabel = new Label();
            this.emailBodyTextBox = new TextBox();
            this.printerLabel = new Label();
            this.printerComboBox = new ComboBox();
            this.optionsComboBox = new GroupBox();
            this.emailAddressTextBox = new TextBox();
            this.emailAddressLabel = new Label();
            this.optionsComboBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // sendButton
            // 
            this.sendButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.sendButton.Location = new System.Drawing.Point(342, 403);
            this.sendButton.Name = "sendButton";
            this.sendButton.Size = new System.Drawing.Size(75, 23);
            this.sendButton.TabIndex = 5;
            this.sendButton.Text = "OK";
            this.sendButton.UseVisualStyleBackColor = true;
            this.sendButton.Click += new EventHandler(this.OnSendClicked);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(423, 403);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 6;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new EventHandler(this.OnCancelClicked);
            // 
            // titleLabel
            // 
            this.titleLabel.AutoSize = true;
            this.titleLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.titleLabel.Location = new System.Drawing.Point(12, 9);
            this.titleLabel.Name = "titleLabel";
            this.titleLabel.Size = new System.Drawing.Size(303, 13);
            this.titleLabel.TabIndex = 4;
            this.titleLabel.Text = "What would you like to do with this correspondence?";
            // 
            // emailSubjectTextBox
            // 
            this.emailSubjectTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.emailSubjectTextBox.Location = new System.Drawing.Point(17, 86);
            this.emailSubjectTextBox.Name = "emailSubjectTextBox";
            this.emailSubjectTextBox.Size = new System.Drawing.Size(466, 20);
            this.emailSubjectTextBox.TabIndex = 3;
            // 
            // distributionMethodComboBox
            // 
            this.distributionMethodComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.distributionMethodComboBox.FormattingEnabled = true;
            this.distributionMethodComboBox.Items.AddRange(new object[] {
            "Save and Print",
            "Save and Email",
            "Save"});
            this.distributionMethodComboBox.Location = new System.Drawing.Point(15, 34);
            this.distributionMethodComboBox.Name = "distributionMethodComboBox";
            this.distributionMethodComboBox.Size = new System.Drawing.Size(156, 21);
            this.distributionMethodComboBox.TabIndex = 0;
            this.distributionMethodComboBox.SelectedIndexChanged += new EventHandler(this.OnDistributionMethodSelectionChanged);
            // 
            // emailLabel
            // 
            this.emailLabel.AutoSize = true;
            this.emailLabel.Location = new System.Drawing.Point(14, 69);
            this.emailLabel.Name = "emailLabel";
            this.emailLabel.Size = new System.Drawing.Size(71, 13);
            this.emailLabel.TabIndex = 8;
            this.emailLabel.Text = "Email Subject";
            // 
            // emailBodyLabel
            // 
            this.emailBodyLabel.AutoSize = true;
            this.emailBodyLabel.Location = new System.Drawing.Point(14, 124);
            this.emailBodyLabel.Name = "emailBodyLabel";
            this.emailBodyLabel.Size = new System.Drawing.Size(59, 13);
            this.emailBodyLabel.TabIndex = 9;
            this.emailBodyLabel.Text = "Email Body";
            // 
            // emailBodyTextBox
            // 
            this.emailBodyTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.emailBodyTextBox.Location = new System.Drawing.Point(17, 141);
            this.emailBodyTextBox.Multiline = true;
            this.emailBodyTextBox.Name = "emailBodyTextBox";
            this.emailBodyTextBox.Size = new System.Drawing.Size(466, 164);
            this.emailBodyTextBox.TabIndex = 4;
            // 
            // printerLabel
            // 
            this.printerLabel.AutoSize = true;
            this.printerLabel.Location = new System.Drawing.Point(14, 18);
            this.printerLabel.Name = "printerLabel";
            this.printerLabel.Size = new System.Drawing.Size(37, 13);
            this.printerLabel.TabIndex = 11;
            this.printerLabel.Text = "Printer";
            // 
            // printerComboBox
            // 
            this.printerComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.printerComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.printerComboBox.FormattingEnabled = true;
            this.printerComboBox.Items.AddRange(new object[] {
            "P292",
            "P151",
            "P194",
            "P152",
            "P150"});
            this.printerComboBox.Location = new System.Drawing.Point(17, 35);
            this.printerComboBox.Name = "printerComboBox";
            this.printerComboBox.Size = new System.Drawing.Size(466, 21);
            this.printerComboBox.TabIndex = 2;
            // 
            // optionsComboBox
            // 
            this.optionsComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.optionsComboBox.Controls.Add(this.emailAddressTextBox);
            this.optionsComboBox.Controls.Add(this.emailAddressLabel);
            this.optionsComboBox.Controls.Add(this.printerComboBox);
            this.optionsComboBox.Controls.Add(this.emailSubjectTextBox);
            this.optionsComboBox.Controls.Add(this.emailLabel);
            this.optionsComboBox.Controls.Add(this.emailBodyTextBox);
            this.optionsComboBox.Controls.Add(this.printerLabel);
            this.optionsComboBox.Controls.Add(this.emailBodyLabel);
            this.optionsComboBox.Location = new System.Drawing.Point(15, 74);
            this.optionsComboBox.Name = "optionsComboBox";
            this.optionsComboBox.Size = new System.Drawing.Size(492, 320);
            this.optionsComboBox.TabIndex = 1;
            this.optionsComboBox.TabStop = false;
            this.optionsComboBox.Text = "Distribution Options";
            // 
            // emailAddressTextBox
            // 
            this.emailAddressTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.emailAddressTextBox.Location = new System.Drawing.Point(17, 36);
            this.emailAddressTextBox.Name = "emailAddressTextBox";
            this.emailAddressTextBox.Size = new System.Drawing.Size(466, 20);
            this.emailAddressTextBox.TabIndex = 2;
            this.emailAddressTextBox.TextChanged += new EventHandler(this.OnEmailTextChanged);
            // 
            // emailAddressLabel
            // 
            this.emailAddressLabel.AutoSize = true;
            this.emailAddressLabel.Location = new System.Drawing.Point(14, 18);
            this.emailAddressLabel.Name = "emailAddressLabel";
            this.emailAddressLabel.Size = new System.Drawing.Size(73, 13);
            this.emailAddressLabel.TabIndex = 14;
            this.emailAddressLabel.Text = "Email Address";
            // 
            // SendCorrespondenceForm
            // 
            this.AcceptButton = this.sendButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(519, 436);
            this.Controls.Add(this.optionsComboBox);
            this.Controls.Add(this.distributionMethodComboBox);
            this.Controls.Add(this.titleLabel);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.sendButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(300, 150);
            this.Name = "SendCorrespondenceForm";
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Send {0} (PensionGold)";
            this.optionsComboBox.ResumeLayout(false);
            this.optionsComboBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
