/*
 * Lists the service's profiles, tagging each row with its profile object so a selection maps
 * straight back to it. Add passes a new profile and Edit passes a clone to ConnectionProfileForm;
 * only after OK is the service asked to create or update, and the list is reloaded after every
 * attempt, whether it succeeded or failed. Managed profiles are kept out of Edit and Delete twice
 * over: the buttons are disabled, and the handlers also check, because double-click reaches
 * OnEditClick whatever the button state. The active profile is recognised by a case-insensitive
 * name match.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Talmevio.Seltetec.Client.Profiles;
using Talmevio.Seltetec.Client.Profiles.Security;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Forms
{
    /// <summary>
    /// Lists the connection profiles to add, edit and delete. Managed profiles, set by policy, are
    /// shown but cannot be edited or deleted, and Add is disabled where policy prevents user
    /// profiles. ActiveProfileModified tells the caller to reconnect.
    /// </summary>
    public class ConnectionProfilesForm : Form
    {
        private readonly SeltetecConnectionProfileService profileService;
        /// <summary>
        /// This is not null-checked and is only handed on to profiles created by Add.
        /// </summary>
        private readonly ProfileEncryptionProvider encryptionProvider;

        public ConnectionProfilesForm(SeltetecConnectionProfileService profileService, ProfileEncryptionProvider encryptionProvider)
        {
            this.profileService = profileService ?? throw new ArgumentNullException(nameof(profileService));
            this.encryptionProvider = encryptionProvider;
            InitializeComponent();
            // Set once at construction; a policy change while the form is open is not picked up.
            addButton.Enabled = profileService.AllowUserProfiles;
            LoadProfiles();
        }

        /// <summary>
        /// True once the active profile has been edited or deleted.
        /// </summary>
        public bool ActiveProfileModified { get; private set; }

        /// <summary>
        /// With MultiSelect off, there is at most one selected item; this is null when nothing is
        /// selected.
        /// </summary>
        private ISeltetecConnectionProfile SelectedProfile =>
            profileListView.SelectedItems.Cast<ListViewItem>().Select(item => (ISeltetecConnectionProfile)item.Tag).FirstOrDefault();

        /// <summary>
        /// With no active profile, the left side is null, which compares unequal to any non-null
        /// name.
        /// </summary>
        private bool IsActive(ISeltetecConnectionProfile profile) =>
            string.Compare(profileService.ActiveProfile?.Name, profile.Name, StringComparison.InvariantCultureIgnoreCase) == 0;

        private void LoadProfiles()
        {
            // Clearing the items also drops the selection, so the button state is recomputed at
            // the end.
            profileListView.Items.Clear();
            foreach (var profile in profileService.GetProfiles())
            {
                // The URL column shows the Public API URL for OAuth profiles and the Facade URL
                // otherwise; a missing Public API profile leaves the cell empty.
                var item = new ListViewItem(new[] { profile.Name, profile.OAuth ? profile.PublicApiProfile?.Url : profile.FacadeUrl, profile.IsManaged ? "Managed" : "" }) { Tag = profile };
                if (IsActive(profile))
                    item.Font = new System.Drawing.Font(profileListView.Font, System.Drawing.FontStyle.Bold);
                profileListView.Items.Add(item);
            }
            OnSelectedProfileChanged(this, EventArgs.Empty);
        }

        private void OnSelectedProfileChanged(object sender, EventArgs e)
        {
            var profile = SelectedProfile;
            // Edit and Delete are enabled together, and only for a selected profile that is not
            // managed.
            editButton.Enabled = deleteButton.Enabled = profile != null && !profile.IsManaged;
        }

        private void OnAddClick(object sender, EventArgs e)
        {
            // If the dialog is cancelled, this new profile is simply dropped and never reaches the
            // service.
            var profile = new SeltetecConnectionProfile(secretStore: null, encryptionProvider: encryptionProvider);
            using (var form = new ConnectionProfileForm(profile))
            {
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    try
                    {
                        profileService.CreateProfile(profile);
                    }
                    catch (Exception ex)
                    {
                        ErrorMessageBox.Show(ex, this);
                    }
                    // The list is reloaded even after an error, so it always shows what the
                    // service holds.
                    LoadProfiles();
                }
            }
        }

        /// <summary>
        /// A copy is edited, so Cancel leaves the stored profile untouched. The active profile stays
        /// active under a changed name.
        /// </summary>
        private void OnEditClick(object sender, EventArgs e)
        {
            var profile = SelectedProfile;
            // This check is needed on the double-click path, which bypasses the disabled Edit
            // button.
            if (profile == null || profile.IsManaged)
                return;

            // Active status is taken before editing, because IsActive compares names and a rename
            // would break the match.
            bool wasActive = IsActive(profile);
            var copy = (ISeltetecConnectionProfile)profile.Clone();
            using (var form = new ConnectionProfileForm(copy))
            {
                if (form.ShowDialog(this) == DialogResult.OK)
                {
                    try
                    {
                        profileService.UpdateProfile(copy);
                        if (wasActive)
                        {
                            // The active profile is fetched again under the copy's possibly new
                            // name, so it points at the stored profile rather than the old
                            // instance. For example, an active "Prod" renamed to "Production" is
                            // looked up as "Production".
                            profileService.ActiveProfile = profileService.GetProfile(copy.Name);
                            ActiveProfileModified = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        ErrorMessageBox.Show(ex, this);
                    }
                    LoadProfiles();
                }
            }
        }

        private void OnDeleteClick(object sender, EventArgs e)
        {
            var profile = SelectedProfile;
            if (profile == null || profile.IsManaged)
                return;

            if (MessageBox.Show(this, $"Delete the profile '{profile.Name}'?", "PensionGold - Delete Profile", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                bool wasActive = IsActive(profile);
                try
                {
                    profileService.DeleteProfile(profile);
                    // The |= keeps a true already set by an earlier edit, and the flag is only set
                    // when the delete did not throw.
                    ActiveProfileModified |= wasActive;
                }
                catch (Exception ex)
                {
                    ErrorMessageBox.Show(ex, this);
                }
                LoadProfiles();
            }
        }

        #region Windows Form Designer generated code

        private ListView profileListView;
        private ColumnHeader nameColumnHeader;
        private ColumnHeader urlColumnHeader;
        private ColumnHeader managedColumnHeader;
        private Button addButton;
        private Button editButton;
        private Button deleteButton;
        private Button closeButton;

        private void InitializeComponent()
        {
            this.profileListView = new System.Windows.Forms.ListView();
            this.nameColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.urlColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.managedColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.addButton = new System.Windows.Forms.Button();
            this.editButton = new System.Windows.Forms.Button();
            this.deleteButton = new System.Windows.Forms.Button();
            this.closeButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // profileListView
            // 
            this.profileListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.profileListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.nameColumnHeader,
            this.urlColumnHeader,
            this.managedColumnHeader});
            this.profileListView.FullRowSelect = true;
            this.profileListView.HideSelection = false;
            this.profileListView.Location = new System.Drawing.Point(12, 12);
            this.profileListView.MultiSelect = false;
            this.profileListView.Name = "profileListView";
            this.profileListView.Size = new System.Drawing.Size(440, 200);
            this.profileListView.TabIndex = 0;
            this.profileListView.UseCompatibleStateImageBehavior = false;
            this.profileListView.View = System.Windows.Forms.View.Details;
            this.profileListView.SelectedIndexChanged += new System.EventHandler(this.OnSelectedProfileChanged);
            this.profileListView.DoubleClick += new System.EventHandler(this.OnEditClick);
            this.nameColumnHeader.Text = "Name";
            this.nameColumnHeader.Width = 140;
            this.urlColumnHeader.Text = "URL";
            this.urlColumnHeader.Width = 220;
            this.managedColumnHeader.Text = "";
            this.managedColumnHeader.Width = 70;
            // 
            // addButton
            // 
            this.addButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.addButton.Location = new System.Drawing.Point(12, 222);
            this.addButton.Name = "addButton";
            this.addButton.Size = new System.Drawing.Size(75, 23);
            this.addButton.TabIndex = 1;
            this.addButton.Text = "&Add...";
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new System.EventHandler(this.OnAddClick);
            // 
            // editButton
            // 
            this.editButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.editButton.Location = new System.Drawing.Point(93, 222);
            this.editButton.Name = "editButton";
            this.editButton.Size = new System.Drawing.Size(75, 23);
            this.editButton.TabIndex = 2;
            this.editButton.Text = "&Edit...";
            this.editButton.UseVisualStyleBackColor = true;
            this.editButton.Click += new System.EventHandler(this.OnEditClick);
            // 
            // deleteButton
            // 
            this.deleteButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.deleteButton.Location = new System.Drawing.Point(174, 222);
            this.deleteButton.Name = "deleteButton";
            this.deleteButton.Size = new System.Drawing.Size(75, 23);
            this.deleteButton.TabIndex = 3;
            this.deleteButton.Text = "&Delete";
            this.deleteButton.UseVisualStyleBackColor = true;
            this.deleteButton.Click += new System.EventHandler(this.OnDeleteClick);
            // 
            // closeButton
            // 
            this.closeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.closeButton.Location = new System.Drawing.Point(377, 222);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(75, 23);
            this.closeButton.TabIndex = 4;
            this.closeButton.Text = "Close";
            this.closeButton.UseVisualStyleBackColor = true;
            // 
            // ConnectionProfilesForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.closeButton;
            this.ClientSize = new System.Drawing.Size(464, 257);
            this.Controls.Add(this.profileListView);
            this.Controls.Add(this.addButton);
            this.Controls.Add(this.editButton);
            this.Controls.Add(this.deleteButton);
            this.Controls.Add(this.closeButton);
            this.MinimizeBox = false;
            this.Name = "ConnectionProfilesForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Connection Profiles";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
