using System;
using System.ComponentModel;
using System.Data;
using System.Threading.Tasks;
using System.Windows.Forms;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Forms;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.PE
{
    /// <summary>
    /// Dialog that searches vendors by business name, first and last name and optional fund, and
    /// returns the chosen row as a VendorRecord keyed by its vendor party.
    /// </summary>
    public class VendorSearchForm : Form, ICustomDialog
    {
        private TemplateEditor templateEditor;

        /// <summary>
        /// Gets the vendor found in the search.
        /// </summary>
        public VendorRecord Vendor { get; private set; }

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="templateEditor">The template editor to use when accessing the data source.</param>
        private VendorSearchForm(TemplateEditor templateEditor)
        {
            this.templateEditor = templateEditor ??
                                  throw new ArgumentNullException(nameof(templateEditor));
            InitializeComponent();
        }

        /// <summary>
        /// Asynchronously creates and initializes the dialog.
        /// </summary>
        /// <param name="templateEditor">The template editor to use when accessing the data source.</param>
        /// <returns>An asynchronous task yielding the form when complete.</returns>
        public static async Task<VendorSearchForm> CreateAsync(TemplateEditor templateEditor)
        {
            var form = new VendorSearchForm(templateEditor);
            await form.LoadFundDropDownAsync();
            return form;
        }

        /// <summary>
        /// Asynchronously loads the fund drop down.
        /// </summary>
        /// <returns>An asynchronous task.</returns>
        private async Task LoadFundDropDownAsync()
        {
            fundComboBox.Items.Clear();
            foreach (var fundRecord in await this.templateEditor.GetAdapter().GetFundsAsync())
            {
                fundComboBox.Items.Add(new ComboBoxItem(fundRecord.Key, fundRecord.Value));
            }
        }

        /// <summary>
        /// Records the vendor for the selection made.
        /// </summary>
        private void SelectVendor()
        {
            DataRowView drv = searchResultsDataGridView.SelectedRows.Count > 0
                ? searchResultsDataGridView.SelectedRows[0].DataBoundItem as DataRowView
                : null;
            if (drv == null)
            {
                this.Vendor = null;
                ErrorMessageBox.Show("You must select a vendor first.", this);
                return;
            }

            Vendor = new VendorRecord
            {
                Name = drv["Name"].ToString(),
                PartyKey = (int)drv["PartyKey"],
                AssocKey = (int)drv["AssocKey"],
                VendorTypeCd = (int)drv["VendorTypeCd"],
                VendorCategoryCd = (int)drv["VendorCategoryCd"],
                FundKey = (int)drv["FundKey"]
            };
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Gets the vendor party key of the selected vendor.
        /// </summary>
        public object Key
        {
            // Returns 0 when nothing is selected, so a key of 0 means no vendor.
            get { return this.Vendor != null ? (object)this.Vendor.PartyKey : 0; }
        }

        /// <summary>
        /// Gets the value of the selected vendor for display.
        /// </summary>
        public string DisplayValue
        {
            get { return this.Vendor != null ? this.Vendor.Name : "[Not Selected]"; }
        }

        /// <summary>
        /// Shows the vendor search dialog.
        /// </summary>
        public DialogResult ShowCustomDialog()
        {
            return ShowDialog();
        }

        /// <summary>
        /// Asynchronously gets the vendor name for the vendor party key provided.
        /// </summary>
        /// <param name="vendorPartyKey">The vendor party key to query.</param>
        /// <returns>An asynchronous task yielding the name of the vendor.</returns>
        public Task<string> GetDisplayValueAsync(object vendorPartyKey)
        {
            return this.templateEditor.GetAdapter().GetVendorNameAsync(Convert.ToInt32(vendorPartyKey));
        }

        /// <summary>
        /// Handles clicking the OK button; the dialog stays open until a vendor is selected.
        /// </summary>
        private void OnOkButtonClick(object sender, EventArgs e)
        {
            SelectVendor();
        }

        /// <summary>
        /// Handles clicking the Cancel button.
        /// </summary>
        private void OnCancelButtonClick(object sender, EventArgs e)
        {
            this.Vendor = null;
            this.DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Handles clicking the search button.
        /// </summary>
        private async void OnSearchButtonClick(object sender, EventArgs e)
        {
            await ClickGuard.GuardAsync(sender, async () => { await SearchAsync(); });
        }

        /// <summary>
        /// Asynchronously searches for vendors, within the selected fund if one is chosen.
        /// </summary>
        private async Task SearchAsync()
        {
            string businessName = businessNameTextBox.Text.Trim();
            string firstName = firstNameTextBox.Text.Trim();
            string lastName = lastNameTextBox.Text.Trim();
            int? fundKey = null;

            if (fundComboBox.SelectedIndex > -1)
            {
                fundKey = ((ComboBoxItem)fundComboBox.SelectedItem).Key;
            }

            if (businessName.Length == 0 && firstName.Length == 0 && lastName.Length == 0)
            {
                ErrorMessageBox.Show("Search criteria is required.", this);
                return;
            }

            try
            {
                Cursor.Current = Cursors.WaitCursor;
                var results = await this.templateEditor.GetAdapter().SearchVendorAsync(businessName, firstName, lastName, fundKey);

                DataTable dt = new DataTable();
                dt.Columns.Add("Name", typeof(string));
                dt.Columns.Add("PartyKey", typeof(int));
                dt.Columns.Add("AssocKey", typeof(int));
                dt.Columns.Add("VendorTypeCd", typeof(int));
                dt.Columns.Add("VendorCategoryCd", typeof(int));
                dt.Columns.Add("FundKey", typeof(int));
                foreach (var vendor in results)
                {
                    dt.Rows.Add(vendor.Name, vendor.PartyKey, vendor.AssocKey, vendor.VendorTypeCd, vendor.VendorCategoryCd, vendor.FundKey);
                }

                // Only the name is shown; the keys stay in the rows.
                searchResultsDataGridView.AutoGenerateColumns = false;
                searchResultsDataGridView.Columns.Clear();
                searchResultsDataGridView.Columns.Add("Name", "Name");
                searchResultsDataGridView.Columns["Name"].DataPropertyName = "Name";
                searchResultsDataGridView.DataSource = dt;

                if (dt.Rows.Count > 0)
                {
                    searchResultsDataGridView.Rows[0].Selected = true;
                    searchResultsDataGridView.Focus();
                }
            }
            catch (Exception ex)
            {
                ErrorMessageBox.Show(ex, this);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Handles clicking the clear button.
        /// </summary>
        private void OnClearButtonClick(object sender, EventArgs e)
        {
            businessNameTextBox.Text = string.Empty;
            firstNameTextBox.Text = string.Empty;
            lastNameTextBox.Text = string.Empty;
            fundComboBox.SelectedIndex = -1;
        }

        /// <summary>
        /// Handles pressing a key in the search results; Return picks the selected row.
        /// </summary>
        private void OnSearchResultsDataGridViewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Return)
            {
                SelectVendor();
            }
        }

        /// <summary>
        /// Handles pressing a key in a search field; Return starts a search.
        /// </summary>
        private async void OnSearchFieldKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Return)
            {
                await SearchAsync();
            }
        }

        /// <summary>
        /// Handles double-clicking a row in the search table.
        /// </summary>
        private void OnSearchResultsDataGridViewDoubleClick(object sender, EventArgs e)
        {
            SelectVendor();
        }

        /// <summary>
        /// Disposes the form's resources.
        /// </summary>
        /// <param name="disposing">Whether the caller is disposing the resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Adds a label and its search field on the given row.
        /// </summary>
        private void AddSearchField(string text, Control field, int row)
        {
            this.Controls.Add(new Label { Text = text, AutoSize = true, Location = new System.Drawing.Point(20, 15 + row * 26) });
            field.Location = new System.Drawing.Point(129, 12 + row * 26);
            field.Size = new System.Drawing.Size(260, 20);
            field.TabIndex = row;
            field.KeyDown += new KeyEventHandler(this.OnSearchFieldKeyDown);
            this.Controls.Add(field);
        }

        /// <summary>
        /// Initializes components of the form.
        /// </summary>
        private void InitializeComponent()
        {
            this.businessNameTextBox = new TextBox();
            this.firstNameTextBox = new TextBox();
            this.lastNameTextBox = new TextBox();
            this.fundComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            this.searchResultsDataGridView = new DataGridView();
            this.searchButton = new Button();
            this.clearButton = new Button();
            this.okButton = new Button();
            this.cancelButton = new Button();
            GroupBox searchResultsGroupBox = new GroupBox();
            ((ISupportInitialize)(this.searchResultsDataGridView)).BeginInit();
            this.SuspendLayout();
            AddSearchField("Business Name:", this.businessNameTextBox, 0);
            AddSearchField("First Name:", this.firstNameTextBox, 1);
            AddSearchField("Last Name:", this.lastNameTextBox, 2);
            AddSearchField("Fund:", this.fundComboBox, 3);
            // 
            // searchResultsDataGridView
            // 
            this.searchResultsDataGridView.AllowUserToAddRows = false;
            this.searchResultsDataGridView.AllowUserToDeleteRows = false;
            this.searchResultsDataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.searchResultsDataGridView.Dock = DockStyle.Fill;
            this.searchResultsDataGridView.MultiSelect = false;
            this.searchResultsDataGridView.Name = "searchResultsDataGridView";
            this.searchResultsDataGridView.ReadOnly = true;
            this.searchResultsDataGridView.RowHeadersVisible = false;
            this.searchResultsDataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.searchResultsDataGridView.DoubleClick += new EventHandler(this.OnSearchResultsDataGridViewDoubleClick);
            this.searchResultsDataGridView.KeyDown += new KeyEventHandler(this.OnSearchResultsDataGridViewKeyDown);
            // 
            // searchResultsGroupBox
            // 
            searchResultsGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            searchResultsGroupBox.Controls.Add(this.searchResultsDataGridView);
            searchResultsGroupBox.Location = new System.Drawing.Point(20, 119);
            searchResultsGroupBox.Size = new System.Drawing.Size(580, 206);
            searchResultsGroupBox.Text = "Search Results";
            // 
            // searchButton, clearButton, okButton, cancelButton
            // 
            this.searchButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.searchButton.Location = new System.Drawing.Point(525, 12);
            this.searchButton.Name = "searchButton";
            this.searchButton.Size = new System.Drawing.Size(75, 23);
            this.searchButton.Text = "Search";
            this.searchButton.Click += new EventHandler(this.OnSearchButtonClick);
            this.clearButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.clearButton.Location = new System.Drawing.Point(525, 41);
            this.clearButton.Name = "clearButton";
            this.clearButton.Size = new System.Drawing.Size(75, 23);
            this.clearButton.Text = "Clear";
            this.clearButton.Click += new EventHandler(this.OnClearButtonClick);
            this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.okButton.Location = new System.Drawing.Point(444, 335);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.Text = "OK";
            this.okButton.Click += new EventHandler(this.OnOkButtonClick);
            this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cancelButton.Location = new System.Drawing.Point(525, 335);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Click += new EventHandler(this.OnCancelButtonClick);
            // 
            // VendorSearchForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(620, 370);
            this.Controls.Add(searchResultsGroupBox);
            this.Controls.Add(this.searchButton);
            this.Controls.Add(this.clearButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Name = "VendorSearchForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Vendor Search";
            this.Shown += (sender, e) => this.businessNameTextBox.Focus();
            ((ISupportInitialize)(this.searchResultsDataGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private IContainer components;
        private TextBox businessNameTextBox;
        private TextBox firstNameTextBox;
        private TextBox lastNameTextBox;
        private ComboBox fundComboBox;
        private DataGridView searchResultsDataGridView;
        private Button searchButton;
        private Button clearButton;
        private Button okButton;
        private Button cancelButton;
    }

    /// <summary>
    /// Defaults of -1 mark a record whose keys were never filled in.
    /// </summary>
    public class VendorRecord
    {
        public string Name { get; set; } = string.Empty;
        public int PartyKey { get; set; } = -1;
        public int AssocKey { get; set; } = -1;
        public int VendorTypeCd { get; set; } = -1;
        public int VendorCategoryCd { get; set; } = -1;
        public int FundKey { get; set; } = -1;
    }
}
