/*
 * Copies one profile's settings into the controls when the form is built, lets the user edit them,
 * and writes them back through the profile's setters after OK passes validation. LoadProfile and
 * CaptureProfile mirror each other over the same set of fields, so a field added to one has to be
 * added to the other. Discover runs CaptureProfile first so the discovery agent sees the URL as
 * typed, then reloads the controls from the profile the agent filled in. OnAuthenticationChanged
 * keeps the credential fields and the Public API group enabled or disabled to match the two check
 * boxes, both on load and on every change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Talmevio.Seltetec.Client.Discovery;
using Talmevio.Seltetec.Client.Profiles;
using Talmevio.Seltetec.Facade.Interface.Client;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Forms
{
    /// <summary>
    /// Edits one connection profile in place: name, URL, Facade URL and credentials, certificate
    /// validation, and OAuth with its Public API settings. Discover fills the Facade and Public API
    /// settings from the URL. The profile is written only when OK passes validation; storing it is
    /// left to the caller.
    /// </summary>
    public class ConnectionProfileForm : Form
    {
        /// <summary>
        /// The caller's own instance: every CaptureProfile writes into it directly, with no copy
        /// taken here.
        /// </summary>
        private readonly ISeltetecConnectionProfile profile;

        public ConnectionProfileForm(ISeltetecConnectionProfile profile)
        {
            // Null is rejected before any control is built.
            this.profile = profile ?? throw new ArgumentNullException(nameof(profile));
            InitializeComponent();
            // The combo box keeps its default editable style, so the stored mode travels through
            // Text; the empty first item lets the user pick no mode.
            certificateModeComboBox.Items.Add("");
            // The enum names are added as strings to match the Text-based round trip in
            // LoadProfile and CaptureProfile.
            certificateModeComboBox.Items.AddRange(Enum.GetNames(typeof(CertificateValidation)));
            // The boxed enum values are the items themselves, so CaptureProfile can cast
            // SelectedItem straight back. The lists must be filled before LoadProfile runs, or the
            // selection set there would have no items to match.
            providerComboBox.Items.AddRange(Enum.GetValues(typeof(OAuthProviderType)).Cast<object>().ToArray());
            LoadProfile();
        }

        private void LoadProfile()
        {
            nameTextBox.Text = profile.Name;
            urlTextBox.Text = profile.Url;
            facadeUrlTextBox.Text = profile.FacadeUrl;
            windowsAuthCheckBox.Checked = profile.WindowsAuth;
            userNameTextBox.Text = profile.Username;
            passwordTextBox.Text = profile.Password;
            certificateModeComboBox.Text = profile.CertificateValidationMode;
            certificateValueTextBox.Text = profile.CertificateValidationValue;
            oAuthCheckBox.Checked = profile.OAuth;
            // With no Public API profile, a default instance supplies the field values; nothing is
            // attached to the profile here.
            var publicApi = profile.PublicApiProfile ?? new PublicApiProfile();
            apiUrlTextBox.Text = publicApi.Url;
            providerComboBox.SelectedItem = publicApi.OAuthProviderType;
            authorityTextBox.Text = publicApi.OAuthAuthority;
            tenantIdTextBox.Text = publicApi.AzureTenantId;
            clientIdTextBox.Text = publicApi.OAuthClientId;
            // Scopes are shown joined with ", ", and a null array gives an empty box.
            scopesTextBox.Text = string.Join(", ", publicApi.OAuthScopes ?? new string[0]);
            // This is called directly because assigning Checked its current value raises no
            // CheckedChanged, which would leave the enabled states unset on first load.
            OnAuthenticationChanged(this, EventArgs.Empty);
        }

        private void CaptureProfile()
        {
            profile.Name = nameTextBox.Text.Trim();
            profile.Url = urlTextBox.Text.Trim();
            profile.FacadeUrl = facadeUrlTextBox.Text.Trim();
            profile.WindowsAuth = windowsAuthCheckBox.Checked;
            profile.Username = userNameTextBox.Text.Trim();
            // The password is the only text value that is not trimmed, so leading and trailing
            // spaces are kept.
            profile.Password = passwordTextBox.Text;
            profile.CertificateValidationMode = certificateModeComboBox.Text;
            profile.CertificateValidationValue = certificateValueTextBox.Text.Trim();
            profile.OAuth = oAuthCheckBox.Checked;
            // A Public API profile is created and attached when missing, so after a capture the
            // profile always has one, even with OAuth off.
            var publicApi = profile.PublicApiProfile ?? (profile.PublicApiProfile = new PublicApiProfile());
            publicApi.Url = apiUrlTextBox.Text.Trim();
            publicApi.OAuthProviderType = (OAuthProviderType)providerComboBox.SelectedItem;
            publicApi.OAuthAuthority = authorityTextBox.Text.Trim();
            publicApi.AzureTenantId = tenantIdTextBox.Text.Trim();
            publicApi.OAuthClientId = clientIdTextBox.Text.Trim();
            // Empty entries are removed before trimming, so "a, , b" splits into "a", " ", " b"
            // and is stored as "a", "", "b".
            publicApi.OAuthScopes = scopesTextBox.Text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToArray();
        }

        /// <summary>
        /// A name is required, and so is the address the profile connects through: the Public API
        /// URL for OAuth, the Facade URL otherwise.
        /// </summary>
        private bool ValidateForm()
        {
            // All errors are collected first, so a single message box lists every problem at once.
            List<string> errors = new List<string>();
            if (nameTextBox.Text.Trim().Length == 0)
                errors.Add("A profile name is required.");
            // The OAuth box decides which address is required; exactly one of these two checks can
            // apply.
            if (oAuthCheckBox.Checked && apiUrlTextBox.Text.Trim().Length == 0)
                errors.Add("A Public API URL is required for OAuth. Use Discover to find it from the URL.");
            if (!oAuthCheckBox.Checked && facadeUrlTextBox.Text.Trim().Length == 0)
                errors.Add("A Facade URL is required. Use Discover to find it from the URL.");

            if (errors.Count > 0)
            {
                ErrorMessageBox.Show("PensionGold - Validation Failed", string.Join(Environment.NewLine, errors), null, this);
                return false;
            }
            return true;
        }

        private void OnOkClick(object sender, EventArgs e)
        {
            // Validation reads the controls, not the profile. On failure the profile is left
            // untouched and the dialog stays open, since DialogResult is not set.
            if (ValidateForm())
            {
                CaptureProfile();
                // Setting DialogResult closes the modal dialog and returns OK to ShowDialog.
                DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// The discovery document is looked for from the URL; on success it sets the Facade URL,
        /// the certificate validation and, for OAuth, the Public API settings of this application.
        /// </summary>
        private async void OnDiscoverClick(object sender, EventArgs e)
        {
            await ClickGuard.GuardAsync(sender, async () =>
            {
                // The finally block restores the cursor whether discovery succeeds, fails or
                // throws.
                Cursor = Cursors.WaitCursor;
                try
                {
                    // The edited values are written into the profile before the agent reads it,
                    // and they stay there even if the dialog is later cancelled.
                    CaptureProfile();
                    var result = await new DiscoveryAgent(new UrlDiscoverySource()).DiscoverConnectionAsync(profile, new TemplateEditorHostInformation().ProductInternalName);
                    // On failure, each probe in the history becomes one line of the form "uri:
                    // result detail".
                    if (result.Success)
                        LoadProfile();
                    else
                        ErrorMessageBox.Show("PensionGold - Discovery Failed", string.Join(Environment.NewLine,
                            result.ProbeHistory.Select(probe => $"{probe.Uri}: {probe.ProbeResult} {probe.Detail}")), null, this);
                }
                catch (Exception ex)
                {
                    // Errors are shown here because an async void handler has no caller to pass
                    // them to.
                    ErrorMessageBox.Show(ex, this);
                }
                finally
                {
                    Cursor = Cursors.Default;
                }
            });
        }

        private void OnAuthenticationChanged(object sender, EventArgs e)
        {
            // Disabled credential boxes keep their text, and CaptureProfile still stores it.
            userNameTextBox.Enabled = passwordTextBox.Enabled = !windowsAuthCheckBox.Checked;
            // Likewise, a disabled Public API group is still written to the profile on capture.
            apiGroupBox.Enabled = oAuthCheckBox.Checked;
        }

        #region Windows Form Designer generated code

        private Label nameLabel;
        private TextBox nameTextBox;
        private Label urlLabel;
        private TextBox urlTextBox;
        private Button discoverButton;
        private GroupBox facadeGroupBox;
        private TextBox facadeUrlTextBox;
        private CheckBox windowsAuthCheckBox;
        private TextBox userNameTextBox;
        private TextBox passwordTextBox;
        private ComboBox certificateModeComboBox;
        private TextBox certificateValueTextBox;
        private CheckBox oAuthCheckBox;
        private GroupBox apiGroupBox;
        private TextBox apiUrlTextBox;
        private ComboBox providerComboBox;
        private TextBox authorityTextBox;
        private TextBox tenantIdTextBox;
        private TextBox clientIdTextBox;
        private TextBox scopesTextBox;
        private Button okButton;
        private Button cancelButton;

        /// <summary>
        /// Places a caption label and its field on one row of a group.
        /// </summary>
        private static void AddField(Control parent, string caption, Control field, string name, int top)
        {
            field.Name = name;
            // The label is not kept in a field; the group owns it through its Controls collection.
            parent.Controls.Add(new Label { AutoSize = true, Location = new System.Drawing.Point(9, top + 3), Text = caption });
            field.Location = new System.Drawing.Point(140, top);
            field.Size = new System.Drawing.Size(290, 20);
            // TabIndex is the count after the label is added, so the fields in a group get 1, 3, 5
            // and so on, in row order.
            field.TabIndex = parent.Controls.Count;
            parent.Controls.Add(field);
        }

        /// <summary>
        /// Each group takes six AddField rows at 26-pixel steps from 20, so the last row starts at
        /// 150 and fits within the group's height of 176.
        /// </summary>
        private void InitializeComponent()
        {
            this.nameLabel = new System.Windows.Forms.Label();
            this.nameTextBox = new System.Windows.Forms.TextBox();
            this.urlLabel = new System.Windows.Forms.Label();
            this.urlTextBox = new System.Windows.Forms.TextBox();
            this.discoverButton = new System.Windows.Forms.Button();
            this.facadeGroupBox = new System.Windows.Forms.GroupBox();
            this.facadeUrlTextBox = new System.Windows.Forms.TextBox();
            this.windowsAuthCheckBox = new System.Windows.Forms.CheckBox();
            this.userNameTextBox = new System.Windows.Forms.TextBox();
            this.passwordTextBox = new System.Windows.Forms.TextBox();
            this.certificateModeComboBox = new System.Windows.Forms.ComboBox();
            this.certificateValueTextBox = new System.Windows.Forms.TextBox();
            this.oAuthCheckBox = new System.Windows.Forms.CheckBox();
            this.apiGroupBox = new System.Windows.Forms.GroupBox();
            this.apiUrlTextBox = new System.Windows.Forms.TextBox();
            this.providerComboBox = new System.Windows.Forms.ComboBox();
            this.authorityTextBox = new System.Windows.Forms.TextBox();
            this.tenantIdTextBox = new System.Windows.Forms.TextBox();
            this.clientIdTextBox = new System.Windows.Forms.TextBox();
            this.scopesTextBox = new System.Windows.Forms.TextBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.facadeGroupBox.SuspendLayout();
            this.apiGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // nameLabel, nameTextBox, urlLabel, urlTextBox, discoverButton
            // 
            this.nameLabel.AutoSize = true;
            this.nameLabel.Location = new System.Drawing.Point(21, 15);
            this.nameLabel.Name = "nameLabel";
            this.nameLabel.Text = "Profile Name:";
            this.nameTextBox.Location = new System.Drawing.Point(152, 12);
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.Size = new System.Drawing.Size(290, 20);
            this.nameTextBox.TabIndex = 0;
            this.urlLabel.AutoSize = true;
            this.urlLabel.Location = new System.Drawing.Point(21, 41);
            this.urlLabel.Name = "urlLabel";
            this.urlLabel.Text = "PensionGold URL:";
            this.urlTextBox.Location = new System.Drawing.Point(152, 38);
            this.urlTextBox.Name = "urlTextBox";
            this.urlTextBox.Size = new System.Drawing.Size(209, 20);
            this.urlTextBox.TabIndex = 1;
            this.discoverButton.Location = new System.Drawing.Point(367, 36);
            this.discoverButton.Name = "discoverButton";
            this.discoverButton.Size = new System.Drawing.Size(75, 23);
            this.discoverButton.TabIndex = 2;
            this.discoverButton.Text = "&Discover";
            this.discoverButton.UseVisualStyleBackColor = true;
            this.discoverButton.Click += new System.EventHandler(this.OnDiscoverClick);
            // 
            // facadeGroupBox
            // 
            this.facadeGroupBox.Location = new System.Drawing.Point(12, 66);
            this.facadeGroupBox.Name = "facadeGroupBox";
            this.facadeGroupBox.Size = new System.Drawing.Size(440, 176);
            this.facadeGroupBox.TabIndex = 3;
            this.facadeGroupBox.TabStop = false;
            this.facadeGroupBox.Text = "Facade";
            AddField(this.facadeGroupBox, "Facade URL:", this.facadeUrlTextBox, "facadeUrlTextBox", 20);
            this.windowsAuthCheckBox.Text = "Use Windows authentication";
            this.windowsAuthCheckBox.CheckedChanged += new System.EventHandler(this.OnAuthenticationChanged);
            AddField(this.facadeGroupBox, "", this.windowsAuthCheckBox, "windowsAuthCheckBox", 46);
            AddField(this.facadeGroupBox, "User Name:", this.userNameTextBox, "userNameTextBox", 72);
            this.passwordTextBox.UseSystemPasswordChar = true;
            AddField(this.facadeGroupBox, "Password:", this.passwordTextBox, "passwordTextBox", 98);
            AddField(this.facadeGroupBox, "Certificate Validation:", this.certificateModeComboBox, "certificateModeComboBox", 124);
            AddField(this.facadeGroupBox, "Certificate Value:", this.certificateValueTextBox, "certificateValueTextBox", 150);
            // 
            // oAuthCheckBox
            // 
            this.oAuthCheckBox.AutoSize = true;
            this.oAuthCheckBox.Location = new System.Drawing.Point(21, 250);
            this.oAuthCheckBox.Name = "oAuthCheckBox";
            this.oAuthCheckBox.TabIndex = 4;
            this.oAuthCheckBox.Text = "Connect through the Public API with OAuth";
            this.oAuthCheckBox.UseVisualStyleBackColor = true;
            this.oAuthCheckBox.CheckedChanged += new System.EventHandler(this.OnAuthenticationChanged);
            // 
            // apiGroupBox
            // 
            this.apiGroupBox.Location = new System.Drawing.Point(12, 274);
            this.apiGroupBox.Name = "apiGroupBox";
            this.apiGroupBox.Size = new System.Drawing.Size(440, 176);
            this.apiGroupBox.TabIndex = 5;
            this.apiGroupBox.TabStop = false;
            this.apiGroupBox.Text = "Public API";
            AddField(this.apiGroupBox, "Public API URL:", this.apiUrlTextBox, "apiUrlTextBox", 20);
            this.providerComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            AddField(this.apiGroupBox, "OAuth Provider:", this.providerComboBox, "providerComboBox", 46);
            AddField(this.apiGroupBox, "Authority:", this.authorityTextBox, "authorityTextBox", 72);
            AddField(this.apiGroupBox, "Azure Tenant ID:", this.tenantIdTextBox, "tenantIdTextBox", 98);
            AddField(this.apiGroupBox, "Client ID:", this.clientIdTextBox, "clientIdTextBox", 124);
            AddField(this.apiGroupBox, "Scopes:", this.scopesTextBox, "scopesTextBox", 150);
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(296, 460);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 6;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.OnOkClick);
            // 
            // cancelButton
            // 
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(377, 460);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 7;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // ConnectionProfileForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(464, 495);
            this.Controls.Add(this.nameLabel);
            this.Controls.Add(this.nameTextBox);
            this.Controls.Add(this.urlLabel);
            this.Controls.Add(this.urlTextBox);
            this.Controls.Add(this.discoverButton);
            this.Controls.Add(this.facadeGroupBox);
            this.Controls.Add(this.oAuthCheckBox);
            this.Controls.Add(this.apiGroupBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConnectionProfileForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Connection Profile";
            this.facadeGroupBox.ResumeLayout(false);
            this.facadeGroupBox.PerformLayout();
            this.apiGroupBox.ResumeLayout(false);
            this.apiGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
