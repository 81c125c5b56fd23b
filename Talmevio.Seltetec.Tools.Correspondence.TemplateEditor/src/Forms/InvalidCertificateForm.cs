/*
 * Warns the user that a server's TLS certificate failed validation and lets them either abort,
 * which returns Cancel, or continue, which returns OK. The constructor only stores the
 * certificate, the policy errors, the chain, the endpoint and the product name. OnLoad turns these
 * into the technical-details text and fills in the subtitle and the window title. Because the
 * dialog sets TopMost and hides the control box, the warning stays in front and has no close box
 * in its title bar.
 */
#region Using Directives

using System;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Net.Security;
using System.Drawing;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Properties;

#endregion

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Forms
{
    public class InvalidCertificateForm : Form
    {
        /// <summary>
        /// Fills the {0} slot of the subtitle template and the start of the window title.
        /// </summary>
        private string productName = "";

        public InvalidCertificateForm( X509Certificate invalidCertificate, SslPolicyErrors sslPolicyErrors, X509Chain chain, Uri endpointUri, string productName )
        {
            this.InitializeComponent();

            // Wrapped as X509Certificate2 for its Thumbprint property and for X509Certificate2UI,
            // which accepts only that type.
            this.certificate = new X509Certificate2( invalidCertificate );
            this.sslPolicyErrors = sslPolicyErrors;
            this.endpointUri = endpointUri;
            this.chain = chain;
            this.productName = productName;
        }

        private X509Certificate2 certificate;
        private SslPolicyErrors sslPolicyErrors;
        private Uri endpointUri;
        private X509Chain chain;

        private System.ComponentModel.IContainer components;
        private PictureBox pictureBox1;
        private Label label1;
        private Label subtitleLabel;
        private Label label3;
        private Label label4;
        private Label label5;
        private Label label6;
        private TextBox detailsTextBox;
        private Button viewCertificateButton;
        private Button abortButton;
        private Label label7;
        private Label label8;
        private Button continueButton;

        /// <summary>
        /// SslPolicyErrors is a flags value, so both tests can pass and the text can list chain
        /// problems and a name mismatch together. The chain is read only when chain errors are
        /// flagged. A null endpoint is reported as "unknown".
        /// </summary>
        private void BuildTechnicalDetailsText()
        {
            StringBuilder message = new StringBuilder();
            message.AppendLine( String.Format( "{0} uses an invalid security certificate.", endpointUri == null ? "unknown" : endpointUri.Host ) );
            message.AppendLine();
            if ( (sslPolicyErrors & SslPolicyErrors.RemoteCertificateChainErrors) == SslPolicyErrors.RemoteCertificateChainErrors )
            {
                foreach ( X509ChainStatus status in chain.ChainStatus )
                {
                    message.AppendLine( status.StatusInformation );
                    message.AppendLine();
                }
            }
            if ( (sslPolicyErrors & SslPolicyErrors.RemoteCertificateNameMismatch) == SslPolicyErrors.RemoteCertificateNameMismatch )
            {
                message.AppendLine( String.Format( "The certifiicate name is not valid for {0}.", endpointUri == null ? "unknown" : endpointUri.Host ) );
            }
            message.AppendLine();
            message.AppendLine( String.Format( "Certificate Expires: {0}", certificate.GetExpirationDateString() ) );
            message.AppendLine( String.Format( "Certificate thumbprint: {0}", certificate.Thumbprint ) );

            this.detailsTextBox.Text = message.ToString();
            // Puts the caret at the start with nothing highlighted.
            this.detailsTextBox.Select( 0, 0 );
        }

        private void OnContinueClick( object sender, EventArgs e )
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void OnAbortClick( object sender, EventArgs e )
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void OnViewCertificateClick( object sender, EventArgs e )
        {
            // Opens the standard Windows certificate viewer modally over this dialog.
            X509Certificate2UI.DisplayCertificate( this.certificate );
        }

        private void OnLoad( object sender, EventArgs e )
        {
            this.BuildTechnicalDetailsText();
            // The designer text holds {0} and {1} placeholders that are filled with the product
            // name and the host. Once formatted, the placeholders are gone.
            this.subtitleLabel.Text = String.Format( this.subtitleLabel.Text, this.productName, endpointUri == null ? "unknown" : endpointUri.Host );
            this.Text = String.Format( "{0} - Untrusted Connection", this.productName );
            // Focus starts on the safer choice, so pressing Enter or Space aborts the connection.
            this.abortButton.Focus();
        }

        protected override void Dispose( bool disposing )
        {
            if ( disposing && components != null )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.subtitleLabel = new Label();
            this.label3 = new Label();
            this.label4 = new Label();
            this.label5 = new Label();
            this.label6 = new Label();
            this.detailsTextBox = new TextBox();
            this.viewCertificateButton = new Button();
            this.abortButton = new Button();
            this.label7 = new Label();
            this.label8 = new Label();
            this.continueButton = new Button();
            this.pictureBox1 = new PictureBox();
            ( (System.ComponentModel.ISupportInitialize)this.pictureBox1 ).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new Font( "Microsoft Sans Serif", 15.75f, FontStyle.Regular, GraphicsUnit.Point, 0 );
            this.label1.Location = new Point( 95, 15 );
            this.label1.Name = "label1";
            this.label1.Size = new Size( 289, 25 );
            this.label1.TabIndex = 1;
            this.label1.Text = "This Connection is Untrusted";
            // 
            // subtitleLabel
            // 
            this.subtitleLabel.Location = new Point( 95, 50 );
            this.subtitleLabel.Name = "subtitleLabel";
            this.subtitleLabel.Size = new Size( 395, 35 );
            this.subtitleLabel.TabIndex = 2;
            this.subtitleLabel.Text = "You have asked the {0} to connect securely to {1}, but we can't confirm that your connection is secure.";
            // 
            // label3
            // 
            this.label3.Location = new Point( 95, 85 );
            this.label3.Name = "label3";
            this.label3.Size = new Size( 407, 46 );
            this.label3.TabIndex = 2;
            this.label3.Text = "Normally, when you try to connect securely, the server will present trusted identification to prove you are connecting to the right place.  However, this server's identity can't be verified.";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new Font( "Microsoft Sans Serif", 12f, FontStyle.Regular, GraphicsUnit.Point, 0 );
            this.label4.Location = new Point( 95, 143 );
            this.label4.Name = "label4";
            this.label4.Size = new Size( 144, 20 );
            this.label4.TabIndex = 1;
            this.label4.Text = "What Should I Do?";
            // 
            // label5
            // 
            this.label5.Location = new Point( 95, 172 );
            this.label5.Name = "label5";
            this.label5.Size = new Size( 407, 31 );
            this.label5.TabIndex = 2;
            this.label5.Text = "If you usually connect to this server without problems, this error could mean that someone is trying to impersonate the server, and you shouldn't continue.";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new Font( "Microsoft Sans Serif", 12f, FontStyle.Regular, GraphicsUnit.Point, 0 );
            this.label6.Location = new Point( 95, 249 );
            this.label6.Name = "label6";
            this.label6.Size = new Size( 129, 20 );
            this.label6.TabIndex = 1;
            this.label6.Text = "Technical Details";
            // 
            // detailsTextBox
            // 
            this.detailsTextBox.BackColor = SystemColors.Control;
            this.detailsTextBox.BorderStyle = BorderStyle.None;
            this.detailsTextBox.Location = new Point( 100, 272 );
            this.detailsTextBox.Multiline = true;
            this.detailsTextBox.Name = "detailsTextBox";
            this.detailsTextBox.ScrollBars = ScrollBars.Both;
            this.detailsTextBox.Size = new Size( 385, 70 );
            this.detailsTextBox.TabIndex = 1;
            // 
            // viewCertificateButton
            // 
            this.viewCertificateButton.Location = new Point( 95, 348 );
            this.viewCertificateButton.Name = "viewCertificateButton";
            this.viewCertificateButton.Size = new Size( 115, 23 );
            this.viewCertificateButton.TabIndex = 2;
            this.viewCertificateButton.Text = "View Certificate";
            this.viewCertificateButton.UseVisualStyleBackColor = true;
            this.viewCertificateButton.Click += new EventHandler( this.OnViewCertificateClick );
            // 
            // abortButton
            // 
            this.abortButton.Location = new Point( 95, 206 );
            this.abortButton.Name = "abortButton";
            this.abortButton.Size = new Size( 115, 23 );
            this.abortButton.TabIndex = 0;
            this.abortButton.Text = "Abort Connection";
            this.abortButton.UseVisualStyleBackColor = true;
            this.abortButton.Click += new EventHandler( this.OnAbortClick );
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Font = new Font( "Microsoft Sans Serif", 12f, FontStyle.Regular, GraphicsUnit.Point, 0 );
            this.label7.Location = new Point( 95, 392 );
            this.label7.Name = "label7";
            this.label7.Size = new Size( 172, 20 );
            this.label7.TabIndex = 6;
            this.label7.Text = "I Understand the Risks";
            // 
            // label8
            // 
            this.label8.Location = new Point( 95, 422 );
            this.label8.Name = "label8";
            this.label8.Size = new Size( 407, 21 );
            this.label8.TabIndex = 2;
            this.label8.Text = "If you understand what's going on, you can trust this connection and continue.";
            // 
            // continueButton
            // 
            this.continueButton.Location = new Point( 95, 446 );
            this.continueButton.Name = "continueButton";
            this.continueButton.Size = new Size( 115, 23 );
            this.continueButton.TabIndex = 3;
            this.continueButton.Text = "Continue";
            this.continueButton.UseVisualStyleBackColor = true;
            this.continueButton.Click += new EventHandler( this.OnContinueClick );
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = Resources.security_badge1;
            this.pictureBox1.Location = new Point( 21, 15 );
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size( 64, 64 );
            this.pictureBox1.SizeMode = PictureBoxSizeMode.AutoSize;
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // InvalidCertificateForm
            // 
            this.AutoScaleDimensions = new SizeF( 6f, 13f );
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size( 519, 478 );
            this.ControlBox = false;
            this.Controls.Add( this.continueButton );
            this.Controls.Add( this.label7 );
            this.Controls.Add( this.abortButton );
            this.Controls.Add( this.viewCertificateButton );
            this.Controls.Add( this.detailsTextBox );
            this.Controls.Add( this.label8 );
            this.Controls.Add( this.label5 );
            this.Controls.Add( this.label3 );
            this.Controls.Add( this.subtitleLabel );
            this.Controls.Add( this.label6 );
            this.Controls.Add( this.label4 );
            this.Controls.Add( this.label1 );
            this.Controls.Add( this.pictureBox1 );
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InvalidCertificateForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Untrusted Connection";
            this.TopMost = true;
            this.Load += new EventHandler( this.OnLoad );
            ( (System.ComponentModel.ISupportInitialize)this.pictureBox1 ).EndInit();
            this.ResumeLayout( false );
            this.PerformLayout();
        }
    }
}
