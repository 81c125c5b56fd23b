/*
 * Asks for confirmation, then sends the open Word document through the editor's adapter. The
 * constructor fills the {0} placeholders of the title and the distribution label. The OK handler
 * disables the form, turns off mail merge, takes the document bytes in memory, and writes them as
 * Base64 into the facade message stored in the document. It then sends the message and closes the
 * form whatever the outcome of the send.
 */
using System;
using System.Windows.Forms;
using Talmevio.Seltetec.Document.OfficeInteroperability;
using Talmevio.Seltetec.Facade.Interface;
using Microsoft.Office.Interop.Word;
using Word = Microsoft.Office.Interop.Word;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Utility;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Forms
{
    /// <summary>
    /// Dialog for documents whose distribution message names no distribution method: it only
    /// confirms the send, embeds the current Word document as Base64 in the message and submits
    /// it, leaving the distribution to the back end. DialogResult is OK on success, No on a failed
    /// send, Cancel on cancel.
    /// </summary>
    public class OldSendCorrespondenceForm : Form
    {
        private TemplateEditor templateEditor;
        private Word.Application applicationObject;
        private Word.Document wordDocument;
        private System.ComponentModel.IContainer components;
        private Button sendButton;
        private Button cancelButton;
        private Label titleLabel;
        private Label distributionLabel;

        public OldSendCorrespondenceForm(TemplateEditor templateEditor, Word.Application applicationObject,
            Word.Document wordDocument, DistributionParameters distributionParameters)
        {
            // Only templateEditor is checked. A null wordDocument or distributionParameters fails
            // later, when the placeholders are formatted.
            this.templateEditor = templateEditor ?? throw new ArgumentNullException("templateEditor");
            this.InitializeComponent();

            this.applicationObject = applicationObject;
            this.wordDocument = wordDocument;

            // The designer title holds a {0} placeholder for the document name.
            this.Text = string.Format(this.Text, wordDocument.Name);
            // The same placeholder scheme applies to the label, which shows the default
            // distribution parameter.
            this.distributionLabel.Text = string.Format(this.distributionLabel.Text, distributionParameters.DefaultDistributionParameter);
        }

        private async void OnSendClicked(object sender, EventArgs e)
        {
            await ClickGuard.GuardAsync(sender, async () =>
            {
                // The form is not re-enabled after the send: the handler closes it instead.
                this.Enabled = false;

                // The merge information cannot go to production, so the document stops being a
                // mail merge document before it is sent.
                this.wordDocument.MailMerge.MainDocumentType = WdMailMergeMainDocType.wdNotAMergeDocument;

                // The bytes are taken after the mail-merge change and in the document's own
                // SaveFormat, so the copy that is sent carries that change.
                string documentDataToSend = Convert.ToBase64String(DocumentUtility.GetInMemoryDocumentData(this.applicationObject, this.wordDocument, (WdSaveFormat)this.wordDocument.SaveFormat));

                // The message is read from the document under this name, and only its first
                // request is filled.
                var message = OfficeDocumentUtility.Instance.GetFromDocument<FacadeMessage>(this.wordDocument, "DistributeCorrespondenceMessage");
                var requestParameters = message.Requests[0].Parameters;
                // A null from the indexer is taken to mean the parameter is absent. The data is
                // added the first time and replaced on later sends, so the request never holds two
                // data entries.
                if (requestParameters["DocumentParameters$Data"] == null)
                {
                    requestParameters.AddWithValue("DocumentParameters$Data", documentDataToSend);
                }
                else
                {
                    requestParameters["DocumentParameters$Data"].Value = documentDataToSend;
                }

                // Only the send itself is inside the try. Its failure is shown, sets DialogResult
                // to No and still reaches Close.
                try
                {
                    await this.templateEditor.GetAdapter().SendRawFacadeMessageAsync(message);
                    this.DialogResult = DialogResult.OK;
                }
                catch (Exception setError)
                {
                    ErrorMessageBox.Show(setError, this);
                    this.DialogResult = DialogResult.No;
                }

                this.Close();
            });
        }

        private void OnCancelClicked(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.sendButton = new Button();
            this.cancelButton = new Button();
            this.titleLabel = new Label();
            this.distributionLabel = new Label();
            this.SuspendLayout();
            // 
            // sendButton
            // 
            this.sendButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.sendButton.Location = new System.Drawing.Point(222, 76);
            this.sendButton.Name = "sendButton";
            this.sendButton.Size = new System.Drawing.Size(75, 23);
            this.sendButton.TabIndex = 0;
            this.sendButton.Text = "OK";
            this.sendButton.UseVisualStyleBackColor = true;
            this.sendButton.Click += new EventHandler(this.OnSendClicked);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(303, 76);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 1;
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
            this.titleLabel.TabIndex = 2;
            this.titleLabel.Text = "Save this correspondence to PensionGold?";
            // 
            // distributionLabel
            // 
            this.distributionLabel.AutoSize = true;
            this.distributionLabel.Location = new System.Drawing.Point(12, 36);
            this.distributionLabel.Name = "distributionLabel";
            this.distributionLabel.TabIndex = 3;
            this.distributionLabel.Text = "Default distribution: {0}";
            // 
            // OldSendCorrespondenceForm
            // 
            this.AcceptButton = this.sendButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(390, 111);
            this.Controls.Add(this.distributionLabel);
            this.Controls.Add(this.titleLabel);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.sendButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OldSendCorrespondenceForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Send {0} (PensionGold)";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
