/*
 * Shows an About dialog with the logo, the product name and the company from
 * TemplateEditorHostInformation, and the version of the assembly this form is built into.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Properties;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Forms
{
    /// <summary>
    /// Shows the product's name, version and company.
    /// </summary>
    public class AboutBoxForm : Form
    {
        private PictureBox logoPictureBox;
        private Label productLabel;
        private Label versionLabel;
        private Label companyLabel;
        private Button okButton;

        public AboutBoxForm()
        {
            // The labels only exist after InitializeComponent, so setting their text before this
            // call would fail on null fields.
            InitializeComponent();
            var hostInformation = new TemplateEditorHostInformation();
            this.Text = "About " + hostInformation.ProductLongName;
            this.productLabel.Text = hostInformation.ProductLongName;
            // This reads the version of the assembly that holds this form, not the version of the
            // host application.
            this.versionLabel.Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version;
            this.companyLabel.Text = hostInformation.RegistryCompanyName;
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// okButton is both AcceptButton and CancelButton, so Enter and Esc both close the dialog
        /// with OK.
        /// </summary>
        private void InitializeComponent()
        {
            this.logoPictureBox = new System.Windows.Forms.PictureBox();
            this.productLabel = new System.Windows.Forms.Label();
            this.versionLabel = new System.Windows.Forms.Label();
            this.companyLabel = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // logoPictureBox
            // 
            this.logoPictureBox.Image = Resources.PGLogo;
            this.logoPictureBox.Location = new System.Drawing.Point(12, 12);
            this.logoPictureBox.Name = "logoPictureBox";
            this.logoPictureBox.Size = new System.Drawing.Size(64, 64);
            this.logoPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            // 
            // productLabel
            // 
            this.productLabel.AutoSize = true;
            this.productLabel.Location = new System.Drawing.Point(88, 12);
            this.productLabel.Name = "productLabel";
            // 
            // versionLabel
            // 
            this.versionLabel.AutoSize = true;
            this.versionLabel.Location = new System.Drawing.Point(88, 36);
            this.versionLabel.Name = "versionLabel";
            // 
            // companyLabel
            // 
            this.companyLabel.AutoSize = true;
            this.companyLabel.Location = new System.Drawing.Point(88, 60);
            this.companyLabel.Name = "companyLabel";
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(237, 92);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 0;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // AboutBoxForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.okButton;
            this.ClientSize = new System.Drawing.Size(324, 127);
            this.Controls.Add(this.logoPictureBox);
            this.Controls.Add(this.productLabel);
            this.Controls.Add(this.versionLabel);
            this.Controls.Add(this.companyLabel);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutBoxForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
