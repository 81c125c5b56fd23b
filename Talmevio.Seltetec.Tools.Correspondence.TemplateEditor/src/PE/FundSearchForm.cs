using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Forms;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.PE
{
    /// <summary>
    /// Dialog that picks a fund from a drop-down and returns it as a FundRecord.
    /// </summary>
    public class FundSearchForm : Form, ICustomDialog
    {
        private TemplateEditor templateEditor;
        private FundRecord fundRecord;

        /// <summary>
        /// Gets the fund record for the selection made.
        /// </summary>
        public FundRecord FundRecord
        {
            get { return this.fundRecord; }
        }

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <param name="templateEditor">The template editor to use when accessing the data source.</param>
        private FundSearchForm(TemplateEditor templateEditor)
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
        public static async Task<FundSearchForm> CreateAsync(TemplateEditor templateEditor)
        {
            var form = new FundSearchForm(templateEditor);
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
            fundNameComboBox.Items.Clear();
            foreach (var fundRecord in await this.templateEditor.GetAdapter().GetFundsAsync())
            {
                fundNameComboBox.Items.Add(new ComboBoxItem(fundRecord.Key, fundRecord.Value));
            }
        }

        /// <summary>
        /// Records the fund for the selection made.
        /// </summary>
        private void SelectFund()
        {
            // With no selection the previous record is kept, so OK returns the last fund chosen.
            if (fundNameComboBox.SelectedIndex > -1)
            {
                // A new record is built each time, so a record handed out earlier is never
                // changed.
                this.fundRecord = new FundRecord();
                fundRecord.FundName = ((ComboBoxItem)fundNameComboBox.SelectedItem).Name;
                this.fundRecord.FundKey = ((ComboBoxItem)fundNameComboBox.SelectedItem).Key;
            }
        }

        /// <summary>
        /// Gets the key of the selected fund.
        /// </summary>
        public object Key
        {
            // Returns 0 when no fund was chosen, matching the employer dialog.
            get { return this.FundRecord != null ? (object) this.FundRecord.FundKey : 0; }
        }

        /// <summary>
        /// Gets the value of the selected fund for display.
        /// </summary>
        public string DisplayValue
        {
            get { return this.FundRecord != null ? this.FundRecord.FundName : "[Not Selected]"; }
        }

        /// <summary>
        /// Shows the fund search dialog.
        /// </summary>
        /// <returns></returns>
        public DialogResult ShowCustomDialog()
        {
            return ShowDialog();
        }

        /// <summary>
        /// Asynchronously gets the fund name for the key provided.
        /// </summary>
        /// <param name="fundKey">The fund key to query.</param>
        /// <returns>An asynchronous task yielding the name of the fund.</returns>
        public async Task<string> GetDisplayValueAsync(object fundKey)
        {
            // Lookup errors are shown to the user and an empty name is returned instead of an
            // exception.
            try
            {
                return await this.templateEditor.GetAdapter().GetFundNameAsync(Convert.ToInt32(fundKey));
            }
            catch (Exception ex)
            {
                ErrorMessageBox.Show(ex, this);
            }

            return string.Empty;
        }

        /// <summary>
        /// Handles changing the selected fund.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event's args.</param>
        private void fundNameComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The record follows every change of selection, before OK is pressed.
            SelectFund();
        }

        /// <summary>
        /// Handles clicking the OK button.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event's args.</param>
        private void okButton_Click(object sender, EventArgs e)
        {
            // OK always closes with DialogResult OK; FundRecord is null if nothing was ever
            // selected.
            SelectFund();
            this.DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Handles clicking the Cancel button.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event's args.</param>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            // Cancel clears the record so Key and DisplayValue report no selection.
            this.fundRecord = null;
            this.DialogResult = DialogResult.Cancel;
            Close();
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
        /// Initializes components of the form.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FundSearchForm));
            this.fundNameLabel = new System.Windows.Forms.Label();
            this.fundNameComboBox = new System.Windows.Forms.ComboBox();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // fundNameLabel
            // 
            this.fundNameLabel.AutoSize = true;
            this.fundNameLabel.Location = new System.Drawing.Point(12, 15);
            this.fundNameLabel.Name = "fundNameLabel";
            this.fundNameLabel.Size = new System.Drawing.Size(65, 13);
            this.fundNameLabel.TabIndex = 0;
            this.fundNameLabel.Text = "Fund Name:";
            // 
            // fundNameComboBox
            // 
            this.fundNameComboBox.FormattingEnabled = true;
            this.fundNameComboBox.Location = new System.Drawing.Point(83, 12);
            this.fundNameComboBox.Name = "fundNameComboBox";
            this.fundNameComboBox.Size = new System.Drawing.Size(271, 21);
            this.fundNameComboBox.TabIndex = 1;
            this.fundNameComboBox.SelectedIndexChanged += new System.EventHandler(this.fundNameComboBox_SelectedIndexChanged);
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(198, 55);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(279, 55);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 3;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // FundSearchForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(429, 118);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.fundNameComboBox);
            this.Controls.Add(this.fundNameLabel);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FundSearchForm";
            this.Text = "Fund Search";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private IContainer components;
        private Label fundNameLabel;
        private ComboBox fundNameComboBox;
        private Button okButton;
        private Button cancelButton;
    }
}
