using System;
using System.ComponentModel;
using System.Data;
using System.Threading.Tasks;
using System.Windows.Forms;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Forms;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.PE
{
    /// <summary>
    /// Dialog that searches people by name, SSN, company name or TIN, and returns the chosen row
    /// as a PersonRecord keyed by its account party.
    /// </summary>
    public class PersonSearchForm : Form, ICustomDialog
    {
        private TemplateEditor templateEditor;

        /// <summary>
        /// Gets the person found in the search.
        /// </summary>
        public PersonRecord Person { get; private set; }

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="templateEditor">The template editor to use when accessing the data source.</param>
        private PersonSearchForm(TemplateEditor templateEditor)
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
        public static Task<PersonSearchForm> CreateAsync(TemplateEditor templateEditor)
        {
            // Nothing is loaded before the first search.
            return Task.FromResult(new PersonSearchForm(templateEditor));
        }

        /// <summary>
        /// Records the person for the selection made.
        /// </summary>
        private void SelectPerson()
        {
            DataRowView drv = searchResultsDataGridView.SelectedRows.Count > 0
                ? searchResultsDataGridView.SelectedRows[0].DataBoundItem as DataRowView
                : null;
            if (drv == null)
            {
                this.Person = null;
                ErrorMessageBox.Show("You must select a person first.", this);
                return;
            }

            Person = new PersonRecord
            {
                Name = drv["Name"].ToString(),
                SSN = drv["SSN"].ToString(),
                AccountPartyKey = (int)drv["AccountPartyKey"],
                AccountKey = (int)drv["AccountKey"],
                FundKey = (int)drv["FundKey"],
                FundName = drv["FundName"].ToString()
            };
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Gets the account party key of the selected person.
        /// </summary>
        public object Key
        {
            // Returns 0 when nothing is selected, so a key of 0 means no person.
            get { return this.Person != null ? (object)this.Person.AccountPartyKey : 0; }
        }

        /// <summary>
        /// Gets the value of the selected person for display.
        /// </summary>
        public string DisplayValue
        {
            get { return this.Person != null ? this.Person.Name : "[Not Selected]"; }
        }

        /// <summary>
        /// Shows the person search dialog.
        /// </summary>
        public DialogResult ShowCustomDialog()
        {
            return ShowDialog();
        }

        /// <summary>
        /// Asynchronously gets the person name for the account party key provided.
        /// </summary>
        /// <param name="accountPartyKey">The account party key to query.</param>
        /// <returns>An asynchronous task yielding the name of the person.</returns>
        public Task<string> GetDisplayValueAsync(object accountPartyKey)
        {
            return this.templateEditor.GetAdapter().GetPersonNameAsync(Convert.ToInt32(accountPartyKey));
        }

        /// <summary>
        /// Handles clicking the OK button; the dialog stays open until a person is selected.
        /// </summary>
        private void OnOkButtonClick(object sender, EventArgs e)
        {
            SelectPerson();
        }

        /// <summary>
        /// Handles clicking the Cancel button.
        /// </summary>
        private void OnCancelButtonClick(object sender, EventArgs e)
        {
            this.Person = null;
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
        /// Asynchronously searches for people; the masks' literal dashes are removed, so an empty
        /// SSN or TIN field counts as blank.
        /// </summary>
        private async Task SearchAsync()
        {
            string firstName = firstNameTextBox.Text.Trim();
            string lastName = lastNameTextBox.Text.Trim();
            string ssn = ssnTextBox.Text.Replace("-", "").Trim();
            string companyName = companyNameTextBox.Text.Trim();
            string tin = tinTextBox.Text.Replace("-", "").Trim();

            if (firstName.Length == 0 && lastName.Length == 0 && ssn.Length == 0 && companyName.Length == 0 && tin.Length == 0)
            {
                ErrorMessageBox.Show("Search criteria is required.", this);
                return;
            }

            try
            {
                Cursor.Current = Cursors.WaitCursor;
                var results = await this.templateEditor.GetAdapter().SearchPersonAsync(firstName, lastName, ssn, companyName, tin);

                DataTable dt = new DataTable();
                dt.Columns.Add("Name", typeof(string));
                dt.Columns.Add("SSN", typeof(string));
                dt.Columns.Add("BirthDate", typeof(string));
                dt.Columns.Add("FundName", typeof(string));
                dt.Columns.Add("Role", typeof(string));
                dt.Columns.Add("Status", typeof(string));
                dt.Columns.Add("AccountPartyKey", typeof(int));
                dt.Columns.Add("AccountKey", typeof(int));
                dt.Columns.Add("FundKey", typeof(int));
                foreach (var person in results)
                {
                    dt.Rows.Add(person.Name, person.SSN,
                        person.BirthDate == DateTime.MinValue ? "" : person.BirthDate.ToShortDateString(),
                        person.FundName, person.Role, person.Status,
                        person.AccountPartyKey, person.AccountKey, person.FundKey);
                }

                // The key columns stay in the rows but are not shown.
                searchResultsDataGridView.AutoGenerateColumns = false;
                searchResultsDataGridView.Columns.Clear();
                foreach (string column in new[] { "Name", "SSN", "BirthDate", "FundName", "Role", "Status" })
                {
                    searchResultsDataGridView.Columns.Add(column, column == "BirthDate" ? "Birth Date" : column == "FundName" ? "Fund" : column);
                    searchResultsDataGridView.Columns[column].DataPropertyName = column;
                }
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
            firstNameTextBox.Text = string.Empty;
            lastNameTextBox.Text = string.Empty;
            ssnTextBox.Text = string.Empty;
            companyNameTextBox.Text = string.Empty;
            tinTextBox.Text = string.Empty;
        }

        /// <summary>
        /// Handles pressing a key in the search results; Return picks the selected row.
        /// </summary>
        private void OnSearchResultsDataGridViewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Return)
            {
                SelectPerson();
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
            SelectPerson();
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
        private void AddSearchField(string text, TextBoxBase field, int row)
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
            this.firstNameTextBox = new TextBox();
            this.lastNameTextBox = new TextBox();
            this.ssnTextBox = new MaskedTextBox { Mask = "000-00-0000" };
            this.companyNameTextBox = new TextBox();
            this.tinTextBox = new MaskedTextBox { Mask = "00-0000000" };
            this.searchResultsDataGridView = new DataGridView();
            this.searchButton = new Button();
            this.clearButton = new Button();
            this.okButton = new Button();
            this.cancelButton = new Button();
            GroupBox searchResultsGroupBox = new GroupBox();
            ((ISupportInitialize)(this.searchResultsDataGridView)).BeginInit();
            this.SuspendLayout();
            AddSearchField("First Name:", this.firstNameTextBox, 0);
            AddSearchField("Last Name:", this.lastNameTextBox, 1);
            AddSearchField("SSN:", this.ssnTextBox, 2);
            AddSearchField("Company Name:", this.companyNameTextBox, 3);
            AddSearchField("TIN:", this.tinTextBox, 4);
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
            searchResultsGroupBox.Location = new System.Drawing.Point(20, 145);
            searchResultsGroupBox.Size = new System.Drawing.Size(580, 180);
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
            // PersonSearchForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(620, 370);
            this.Controls.Add(searchResultsGroupBox);
            this.Controls.Add(this.searchButton);
            this.Controls.Add(this.clearButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Name = "PersonSearchForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Person Search";
            this.Shown += (sender, e) => this.lastNameTextBox.Focus();
            ((ISupportInitialize)(this.searchResultsDataGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private IContainer components;
        private TextBox firstNameTextBox;
        private TextBox lastNameTextBox;
        private MaskedTextBox ssnTextBox;
        private TextBox companyNameTextBox;
        private MaskedTextBox tinTextBox;
        private DataGridView searchResultsDataGridView;
        private Button searchButton;
        private Button clearButton;
        private Button okButton;
        private Button cancelButton;
    }
}
