/*
 * Employer search dialog. CreateAsync builds the form and fills the fund list from the editor's
 * adapter. The user then enters a name, ID or FEIN, with an optional fund, and SearchAsync loads
 * matching employers into a DataTable bound to the grid. The OK button, a double-click or Enter on
 * a row copies the selected row into Employer and sets DialogResult. Key and DisplayValue expose
 * that choice through ICustomDialog, and GetDisplayValueAsync looks up a stored key's name without
 * opening the dialog.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Threading.Tasks;
using System.Windows.Forms;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Forms;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.PE
{
    public class EmployerSearchForm : Form, ICustomDialog
    {
        /// <summary>
        /// Set once in the constructor and never null afterwards; its adapter supplies the fund
        /// list, the employer search and name lookups.
        /// </summary>
        private TemplateEditor templateEditor;

        /// <summary>
        /// Gets the employer found in the search.
        /// </summary>
        public EmployerRecord Employer { get; private set; }

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="templateEditor">The template editor to use when accessing the data source.</param>
        private EmployerSearchForm(TemplateEditor templateEditor)
        {
            // A null editor throws here, before InitializeComponent, so no controls are created
            // for a form that could not load data.
            this.templateEditor = templateEditor ??
                                  throw new ArgumentNullException(nameof(templateEditor));
            InitializeComponent();
        }

        /// <summary>
        /// Asynchronously creates and initializes the dialog.
        /// </summary>
        /// <param name="templateEditor">The template editor to use when accessing the data source.</param>
        /// <returns>An asynchronous task yielding the form when complete.</returns>
        public static async Task<EmployerSearchForm> CreateAsync(TemplateEditor templateEditor)
        {
            // The constructor cannot await, so the fund list is loaded here; the caller receives
            // the form only after the combo box is filled, and an adapter failure surfaces through
            // this task.
            var form = new EmployerSearchForm(templateEditor);
            await form.InitializeAsync();
            return form;
        }

        /// <summary>
        /// Initializes the dialog.
        /// </summary>
        /// <returns>An asynchronous task.</returns>
        private Task InitializeAsync()
        {
            return LoadFundDropDownAsync();
        }

        /// <summary>
        /// Asynchronously loads the fund drop down.
        /// </summary>
        /// <returns>An asynchronous task.</returns>
        private async Task LoadFundDropDownAsync()
        {
            // Clearing first means a repeated load replaces the entries instead of appending
            // duplicates.
            fundComboBox.Items.Clear();
            foreach (var fundRecord in await this.templateEditor.GetAdapter().GetFundsAsync())
            {
                // The fund's Key becomes the ComboBoxItem key that SearchAsync passes as fundKey,
                // and Value is the text shown in the list.
                fundComboBox.Items.Add(new ComboBoxItem(fundRecord.Key, fundRecord.Value));
            }
        }

        /// <summary>
        /// Records the employer the employer for the selection made.
        /// </summary>
        private void SelectEmployer()
        {
            // The grid has no DataSource until a search has run, so the cast yields null and the
            // else branch reports that nothing is selected.
            DataTable searchResultsDataTable = searchResultsDataGridView.DataSource as DataTable;
            if (searchResultsDataGridView.SelectedRows.Count > 0 && searchResultsDataTable != null)
            {
                // From here Employer is a new record; if the row view below is null it keeps its
                // defaults (Key -1, empty Name) and DialogResult is left unchanged.
                Employer = new EmployerRecord();

                DataRowView drv = searchResultsDataGridView.SelectedRows[0].DataBoundItem as DataRowView;                
                if (drv == null)
                {
                    ErrorMessageBox.Show("The selected employer could not be retrieved.  Select an employer and try again.", this);
                    return;
                }


                // These column names must match the ones SearchAsync adds to the table, and the
                // int casts rely on EmployerKey and FundKey being typed int there.
                Employer.Name = drv["EmployerName"].ToString();
                Employer.Key = (int)drv["EmployerKey"];
                Employer.FundKey = (int)drv["FundKey"];

                // On a modal form, setting DialogResult closes it once the handler returns, so the
                // double-click and Enter paths close the dialog as well; OnOkButtonClick checks
                // this value before calling Close.
                this.DialogResult = DialogResult.OK;
            }
            else
            {
                // With Employer null, Key returns 0 and DisplayValue returns the not-selected
                // text.
                this.Employer = null;
                ErrorMessageBox.Show("You must select a person first.", this);
            }
        }

        /// <summary>
        /// Gets the key of the selected employer.
        /// </summary>
        public object Key
        {
            // The int is boxed so both branches are object; with no selection the key is 0, not
            // the record's default of -1.
            get { return this.Employer != null ? (object) this.Employer.Key : 0; }
        }

        /// <summary>
        /// Gets the value of the selected employer for display.
        /// </summary>
        public string DisplayValue
        {
            get { return this.Employer != null ? this.Employer.Name : "[Not Selected]"; }
        }

        /// <summary>
        /// Shows the employer search dialog.
        /// </summary>
        /// <returns></returns>
        public DialogResult ShowCustomDialog()
        {
            // Runs modally and returns whatever DialogResult the OK, Cancel or row-selection
            // handlers set.
            return ShowDialog();
        }

        /// <summary>
        /// Asynchronously gets the employer name for the key provided.
        /// </summary>
        /// <param name="employerKey">The employer key to query.</param>
        /// <returns>An asynchronous task yielding the name of the employer.</returns>
        public Task<string> GetDisplayValueAsync(object employerKey)
        {
            // Convert.ToInt32 accepts a boxed int or a numeric string, and a null key becomes 0; a
            // value it cannot convert throws before the adapter is called.
            return this.templateEditor.GetAdapter().GetEmployerNameAsync(Convert.ToInt32(employerKey));
        }

        /// <summary>
        /// Handles clicking the OK button.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event's args.</param>
        private void OnOkButtonClick(object sender, EventArgs e)
        {
            // OK closes only when SelectEmployer has recorded an employer and set DialogResult OK.
            SelectEmployer();
            if (this.DialogResult == DialogResult.OK)
            {
                Close();
            }
        }

        /// <summary>
        /// Handles clicking the Cancel button.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event's args.</param>
        private void OnCancelButtonClick(object sender, EventArgs e)
        {
            // Clearing Employer before closing makes a cancelled dialog report Key 0 and the
            // not-selected display value.
            this.Employer = null;
            this.DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Handles clicking the search button.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event's args.</param>
        private async void searchButton_Click(object sender, EventArgs e)
        {
            // The button path runs the search through ClickGuard with the clicked button as
            // sender; pressing Enter in a search field calls SearchAsync directly without it.
            await ClickGuard.GuardAsync(sender, async () => { await SearchAsync(); });
        }

        /// <summary>
        /// Removes every hyphen and trims the ends, so the masked entry 12-3456789 becomes
        /// 123456789.
        /// </summary>
        private string StripFEINFormat(string ssn)
        {
            return ssn.Replace("-", "").Trim();
        }

        /// <summary>
        /// Asynchronously searches for the record.
        /// </summary>
        /// <returns>An asynchronous task.</returns>
        private async Task SearchAsync()
        {
            string name = nameTextBox.Text.Trim();
            string id = idTextBox.Text.Trim();
            string fein = StripFEINFormat(feinTextBox.Text);
            // Stays null unless a fund is chosen and is passed to SearchEmployerAsync as null in
            // that case.
            int? fundKey = null;

            if (fundComboBox.SelectedIndex > -1)
            {
                // The cast holds because LoadFundDropDownAsync adds only ComboBoxItem entries.
                fundKey = ((ComboBoxItem) fundComboBox.SelectedItem).Key;
            }

            // At least one of name, ID or FEIN must be non-empty; a chosen fund alone does not
            // start a search.
            if (string.IsNullOrEmpty(name) && string.IsNullOrEmpty(id) && string.IsNullOrEmpty(fein))
            {
                ErrorMessageBox.Show("Search criteria is required.", this);
            }
            else
            {
                try
                {
                    // The outer finally restores the cursor even if showing an error or selecting
                    // the first row throws.
                    Cursor.Current = Cursors.WaitCursor;
                    
                    try
                    {
                        var results =
                            await this.templateEditor.GetAdapter().SearchEmployerAsync(name, id, fein, fundKey);

                        // A new table is built for each search, so earlier results are replaced
                        // rather than merged.
                        DataTable dt = new DataTable();
                        dt.Columns.Add("EmployerName", typeof(string));
                        dt.Columns.Add("EmployerKey", typeof(int));
                        dt.Columns.Add("EmployerFEIN", typeof(string));
                        dt.Columns.Add("EmployerID", typeof(string));
                        dt.Columns.Add("FundKey", typeof(int));

                        foreach (var employerRecord in results)
                        {
                            dt.Rows.Add(employerRecord.Name, employerRecord.Key, employerRecord.FEIN, employerRecord.Id, employerRecord.FundKey);
                        }
                        
                        // Binding generates a column for every table column, so the columns are
                        // cleared and only Name, FEIN and ID are added back; EmployerKey and
                        // FundKey stay in the bound rows, hidden, for SelectEmployer to read.
                        searchResultsDataGridView.DataSource = dt;
                        searchResultsDataGridView.Columns.Clear();
                        searchResultsDataGridView.Columns.Add("Name", "Name");
                        searchResultsDataGridView.Columns["Name"].DataPropertyName = "EmployerName";
                        searchResultsDataGridView.Columns.Add("FEIN", "FEIN");
                        searchResultsDataGridView.Columns["FEIN"].DataPropertyName = "EmployerFEIN";
                        searchResultsDataGridView.Columns.Add("ID", "ID");
                        searchResultsDataGridView.Columns["ID"].DataPropertyName = "EmployerID";
                    }
                    catch (Exception ex)
                    {
                        // After a failure the grid keeps its previous DataSource, so the check
                        // below can still select a row from an earlier search.
                        ErrorMessageBox.Show(ex, this);
                    }

                    // Selecting the first row and focusing the grid lets the user press Enter to
                    // choose it through OnSearchResultsDataGridViewKeyDown.
                    if (searchResultsDataGridView.DataSource != null && ((DataTable)searchResultsDataGridView.DataSource).Rows.Count > 0)
                    {
                        searchResultsDataGridView.Rows[0].Selected = true;
                        searchResultsDataGridView.Focus();
                    }
                }
                finally
                {
                    Cursor.Current = Cursors.Default;
                }
            }
        }

        /// <summary>
        /// Handles clicking the clear button.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event's args.</param>
        private void OnClearButtonClick(object sender, EventArgs e)
        {
            // Clears only the search criteria; the grid keeps its last results and Employer is
            // unchanged.
            nameTextBox.Text = string.Empty;
            feinTextBox.Text = string.Empty;
            idTextBox.Text = string.Empty;
            fundComboBox.SelectedIndex = -1;
        }

        /// <summary>
        /// Handles pressing a key in the search results data table.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event's args.</param>
        private void OnSearchResultsDataGridViewKeyDown(object sender, KeyEventArgs e)
        {
            // KeyData includes modifier keys, so Shift+Enter or Ctrl+Enter does not select.
            if (e.KeyData == Keys.Return)
            {
                SelectEmployer();
            }
        }
        
        /// <summary>
        /// Handles pressing a key in a search field.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event's args.</param>
        private async void OnSearchFieldKeyDown(object sender, KeyEventArgs e)
        {
            // The name, FEIN and ID boxes and the fund combo box all use this handler, so Enter in
            // any of them starts a search.
            if (e.KeyData == Keys.Return)
            {
                await SearchAsync();
            }
        }

        /// <summary>
        /// Handles the form being shown.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event's args.</param>
        private void OnShown(object sender, EventArgs e)
        {
            // Focus is set when the form is shown because controls cannot take focus before the
            // form is visible.
            nameTextBox.Focus();
        }

        /// <summary>
        /// Handles double-clicking a row in the search table.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event's args.</param>
        private void OnSearchResultsDataGridViewDoubleClick(object sender, EventArgs e)
        {
            SelectEmployer();
        }

        /// <summary>
        /// Disposes the form's resources.
        /// </summary>
        /// <param name="disposing">Whether the caller is disposing the resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer's component container when it exists, then lets the base form
            // release its controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Initializes components of the form.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EmployerSearchForm));
            System.Windows.Forms.Label feinLabel;
            System.Windows.Forms.Label idLabel;
            System.Windows.Forms.GroupBox searchResultsGroupBox;
            System.Windows.Forms.Label nameLabel;
            System.Windows.Forms.Label fundLabel;
            this.searchResultsDataGridView = new System.Windows.Forms.DataGridView();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.feinTextBox = new System.Windows.Forms.MaskedTextBox();
            this.idTextBox = new System.Windows.Forms.TextBox();
            this.nameTextBox = new System.Windows.Forms.TextBox();
            this.clearButton = new System.Windows.Forms.Button();
            this.searchButton = new System.Windows.Forms.Button();
            this.fundComboBox = new System.Windows.Forms.ComboBox();
            feinLabel = new System.Windows.Forms.Label();
            idLabel = new System.Windows.Forms.Label();
            searchResultsGroupBox = new System.Windows.Forms.GroupBox();
            nameLabel = new System.Windows.Forms.Label();
            fundLabel = new System.Windows.Forms.Label();
            searchResultsGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.searchResultsDataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // feinLabel
            // 
            feinLabel.AutoSize = true;
            feinLabel.Location = new System.Drawing.Point(95, 41);
            feinLabel.Name = "feinLabel";
            feinLabel.Size = new System.Drawing.Size(34, 13);
            feinLabel.TabIndex = 26;
            feinLabel.Text = "FEIN:";
            // 
            // idLabel
            // 
            idLabel.AutoSize = true;
            idLabel.Location = new System.Drawing.Point(102, 76);
            idLabel.Name = "idLabel";
            idLabel.Size = new System.Drawing.Size(21, 13);
            idLabel.TabIndex = 24;
            idLabel.Text = "ID:";
            // 
            // searchResultsGroupBox
            // 
            searchResultsGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            searchResultsGroupBox.Controls.Add(this.searchResultsDataGridView);
            searchResultsGroupBox.Location = new System.Drawing.Point(35, 132);
            searchResultsGroupBox.Name = "groupBox1";
            searchResultsGroupBox.Size = new System.Drawing.Size(492, 149);
            searchResultsGroupBox.TabIndex = 32;
            searchResultsGroupBox.TabStop = false;
            searchResultsGroupBox.Text = "Search Results";
            // 
            // searchResultsDataGridView
            // 
            this.searchResultsDataGridView.AllowUserToAddRows = false;
            this.searchResultsDataGridView.AllowUserToDeleteRows = false;
            this.searchResultsDataGridView.AllowUserToOrderColumns = true;
            this.searchResultsDataGridView.AllowUserToResizeRows = false;
            this.searchResultsDataGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.searchResultsDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.searchResultsDataGridView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.searchResultsDataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditProgrammatically;
            this.searchResultsDataGridView.Location = new System.Drawing.Point(3, 16);
            this.searchResultsDataGridView.MultiSelect = false;
            this.searchResultsDataGridView.Name = "searchResultsDataGridView";
            this.searchResultsDataGridView.ReadOnly = true;
            this.searchResultsDataGridView.RowHeadersVisible = false;
            this.searchResultsDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.searchResultsDataGridView.ShowCellErrors = false;
            this.searchResultsDataGridView.ShowCellToolTips = false;
            this.searchResultsDataGridView.ShowEditingIcon = false;
            this.searchResultsDataGridView.ShowRowErrors = false;
            this.searchResultsDataGridView.Size = new System.Drawing.Size(486, 130);
            this.searchResultsDataGridView.TabIndex = 0;
            this.searchResultsDataGridView.DoubleClick += new System.EventHandler(this.OnSearchResultsDataGridViewDoubleClick);
            this.searchResultsDataGridView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnSearchResultsDataGridViewKeyDown);
            // 
            // nameLabel
            // 
            nameLabel.AutoSize = true;
            nameLabel.Location = new System.Drawing.Point(85, 15);
            nameLabel.Name = "nameLabel";
            nameLabel.Size = new System.Drawing.Size(38, 13);
            nameLabel.TabIndex = 15;
            nameLabel.Text = "Name:";
            // 
            // fundLabel
            // 
            fundLabel.AutoSize = true;
            fundLabel.Location = new System.Drawing.Point(89, 102);
            fundLabel.Name = "fundLabel";
            fundLabel.Size = new System.Drawing.Size(34, 13);
            fundLabel.TabIndex = 33;
            fundLabel.Text = "Fund:";
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(367, 287);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.OnOkButtonClick);
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(448, 287);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 3;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.OnCancelButtonClick);
            // 
            // feinTextBox
            // 
            this.feinTextBox.Location = new System.Drawing.Point(129, 38);
            this.feinTextBox.Mask = "00-0000000";
            this.feinTextBox.Name = "feinTextBox";
            this.feinTextBox.Size = new System.Drawing.Size(69, 20);
            this.feinTextBox.TabIndex = 27;
            this.feinTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnSearchFieldKeyDown);
            // 
            // idTextBox
            // 
            this.idTextBox.Location = new System.Drawing.Point(129, 73);
            this.idTextBox.Name = "idTextBox";
            this.idTextBox.Size = new System.Drawing.Size(260, 20);
            this.idTextBox.TabIndex = 25;
            this.idTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnSearchFieldKeyDown);
            // 
            // nameTextBox
            // 
            this.nameTextBox.Location = new System.Drawing.Point(129, 12);
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.Size = new System.Drawing.Size(260, 20);
            this.nameTextBox.TabIndex = 16;
            this.nameTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnSearchFieldKeyDown);
            // 
            // clearButton
            // 
            this.clearButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.clearButton.Location = new System.Drawing.Point(452, 59);
            this.clearButton.Name = "clearButton";
            this.clearButton.Size = new System.Drawing.Size(75, 23);
            this.clearButton.TabIndex = 31;
            this.clearButton.Text = "Clear";
            this.clearButton.UseVisualStyleBackColor = true;
            this.clearButton.Click += new System.EventHandler(this.OnClearButtonClick);
            // 
            // searchButton
            // 
            this.searchButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.searchButton.Location = new System.Drawing.Point(452, 30);
            this.searchButton.Name = "searchButton";
            this.searchButton.Size = new System.Drawing.Size(75, 23);
            this.searchButton.TabIndex = 30;
            this.searchButton.Text = "Search";
            this.searchButton.UseVisualStyleBackColor = true;
            this.searchButton.Click += new System.EventHandler(this.searchButton_Click);
            // 
            // fundComboBox
            // 
            this.fundComboBox.FormattingEnabled = true;
            this.fundComboBox.Location = new System.Drawing.Point(129, 99);
            this.fundComboBox.Name = "fundComboBox";
            this.fundComboBox.Size = new System.Drawing.Size(260, 21);
            this.fundComboBox.TabIndex = 34;
            this.fundComboBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnSearchFieldKeyDown);
            // 
            // EmployerSearchForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(560, 324);
            this.Controls.Add(this.fundComboBox);
            this.Controls.Add(fundLabel);
            this.Controls.Add(searchResultsGroupBox);
            this.Controls.Add(this.clearButton);
            this.Controls.Add(this.searchButton);
            this.Controls.Add(feinLabel);
            this.Controls.Add(this.feinTextBox);
            this.Controls.Add(this.idTextBox);
            this.Controls.Add(idLabel);
            this.Controls.Add(this.nameTextBox);
            this.Controls.Add(nameLabel);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "EmployerSearchForm";
            this.Text = "Employer Search";
            this.Shown += new System.EventHandler(this.OnShown);
            searchResultsGroupBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.searchResultsDataGridView)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private IContainer components;
        private Button okButton;
        private Button cancelButton;
        /// <summary>
        /// Masked as two digits, a hyphen and seven digits; StripFEINFormat removes the hyphen
        /// before the value is sent to the search.
        /// </summary>
        private MaskedTextBox feinTextBox;
        private TextBox idTextBox;
        private TextBox nameTextBox;
        private DataGridView searchResultsDataGridView;
        private Button clearButton;
        private Button searchButton;
        private ComboBox fundComboBox;
    }

    /// <summary>
    /// A record that is built but never filled keeps Key and FundKey at -1 and its strings empty.
    /// </summary>
    public class EmployerRecord
    {
        public int Key { get; set; } = -1;
        public string Name { get; set; } = string.Empty;
        public int FundKey { get; set; } = -1;
        public string FEIN { get; set; } = string.Empty;
        public string Id { get; set; } = "";
    }
}
