/*
 * Lists the settings a promotion will apply, as Setting/Value rows in a fixed order. The identity
 * fields come first, then one row per category, then the imaging document, and last the business
 * attributes, but only when they exist and are marked Populated. Every row goes through
 * AddSetting, which shows a null value as an empty cell. The heading shows the template's origin
 * and its origin date in local time.
 */
#region Data Services Assemblies

using System;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Promotion;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Properties;
#endregion Data Services Assemblies


namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Forms
{
    /// <summary>
    /// Shows the settings a pending promotion will carry into the target environment: the
    /// template's fields, its categories, its imaging document and its business attributes.
    /// </summary>
    public class OfflineTemplateSummaryForm : Form
    {
        #region Designer Members

        private ListView settingsList;
        private ColumnHeader settingColumn;
        private ColumnHeader valueColumn;
        private Label instructionsLabel;
        private PictureBox pictureBox1;
        private Button closeButton;
        #endregion Designer Members

        #region Constructors

        public OfflineTemplateSummaryForm( IOfflineTemplateInfo template )
        {
            this.InitializeComponent();

            this.Text = string.Format( "Settings of {0}", template.Name );
            this.instructionsLabel.Text = string.Format( "\"{0}\" was downloaded from {1} on {2}. These settings are applied when it is promoted.", template.Name, template.Origin, template.OriginDate.ToLocalTime().ToString( "g" ) );

            // Metadata is dereferenced at once, so a template without metadata throws here.
            IOfflineTemplateRecord metadata = template.Metadata;
            this.AddSetting( "Name", metadata.Name );
            this.AddSetting( "Description", metadata.Description );
            this.AddSetting( "Data Contract", metadata.DataContract );
            this.AddSetting( "Retain Hours", metadata.RetainHours.ToString() );
            this.AddSetting( "System Template", metadata.SystemFlag ? "Yes" : "No" );
            // The ID comes from the template itself, not from its metadata record.
            this.AddSetting( "Template ID", template.OnlineID.ToString() );

            // Paths are stored fully qualified ("name:id" per level); only the names are shown.
            foreach ( OfflineTemplateCategory category in metadata.Categories )
            {
                // Each regex match contributes its "name" group, and the names are joined with
                // backslashes. A two-level path therefore reads like "Letters\Annual". A null path
                // yields no matches and an empty value, but still adds a Category row.
                this.AddSetting( "Category", string.Join( "\\", OfflineTemplateCategory.CategoryRegex.Matches( category.Path ?? string.Empty ).Cast<Match>().Select( m => m.Groups["name"].Value ) ) );
            }

            this.AddSetting( "Imaging Document Type", metadata.EDMDocumentType );
            this.AddSetting( "Imaging Document Name", metadata.EDMDocumentName );

            IOfflineTemplateBusinessAttributes attributes = metadata.BusinessAttributes;
            // When the attributes are absent or not Populated, all four rows are left out, so the
            // number of rows varies between templates.
            if ( attributes != null && attributes.Populated )
            {
                this.AddSetting( "Document Key", attributes.DocumentKey.ToString() );
                this.AddSetting( "External", attributes.ExternalFlag ? "Yes" : "No" );
                this.AddSetting( "Return Expected", attributes.ReturnExpectedFlag ? "Yes" : "No" );
                this.AddSetting( "Return Days", attributes.ReturnDays.ToString() );
            }
        }

        #endregion Constructors

        #region Private Methods

        private void AddSetting( string setting, string value )
        {
            ListViewItem item = this.settingsList.Items.Add( setting );
            // The cell gets an empty string for null, while the tooltip gets the raw value and
            // stays null.
            item.SubItems.Add( value ?? string.Empty );
            item.ToolTipText = value;
        }

        #endregion Private Methods

        #region Designer Methods

        private void InitializeComponent()
        {
            this.settingsList = new ListView();
            this.settingColumn = new ColumnHeader();
            this.valueColumn = new ColumnHeader();
            this.instructionsLabel = new Label();
            this.closeButton = new Button();
            this.pictureBox1 = new PictureBox();
            ( (System.ComponentModel.ISupportInitialize)this.pictureBox1 ).BeginInit();
            this.SuspendLayout();
            // 
            // settingsList
            // 
            this.settingsList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.settingsList.Columns.AddRange( new ColumnHeader[] { this.settingColumn, this.valueColumn } );
            this.settingsList.FullRowSelect = true;
            this.settingsList.HeaderStyle = ColumnHeaderStyle.Nonclickable;
            this.settingsList.Location = new Point( 12, 63 );
            this.settingsList.Name = "settingsList";
            this.settingsList.ShowItemToolTips = true;
            this.settingsList.Size = new Size( 520, 282 );
            this.settingsList.TabIndex = 2;
            this.settingsList.View = View.Details;
            // 
            // settingColumn
            // 
            this.settingColumn.Text = "Setting";
            this.settingColumn.Width = 150;
            // 
            // valueColumn
            // 
            this.valueColumn.Text = "Value";
            this.valueColumn.Width = 346;
            // 
            // instructionsLabel
            // 
            this.instructionsLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.instructionsLabel.Location = new Point( 81, 18 );
            this.instructionsLabel.Name = "instructionsLabel";
            this.instructionsLabel.Size = new Size( 451, 31 );
            this.instructionsLabel.TabIndex = 3;
            // 
            // closeButton
            // 
            this.closeButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.closeButton.DialogResult = DialogResult.Cancel;
            this.closeButton.Location = new Point( 457, 351 );
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new Size( 75, 23 );
            this.closeButton.TabIndex = 5;
            this.closeButton.Text = "&Close";
            this.closeButton.UseVisualStyleBackColor = true;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = Resources.gearwheels_large;
            this.pictureBox1.Location = new Point( 12, 7 );
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size( 52, 50 );
            this.pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
            this.pictureBox1.TabIndex = 4;
            this.pictureBox1.TabStop = false;
            // 
            // OfflineTemplateSummaryForm
            // 
            this.AcceptButton = this.closeButton;
            this.AutoScaleDimensions = new SizeF( 6f, 13f );
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.closeButton;
            this.ClientSize = new Size( 544, 386 );
            this.Controls.Add( this.closeButton );
            this.Controls.Add( this.pictureBox1 );
            this.Controls.Add( this.instructionsLabel );
            this.Controls.Add( this.settingsList );
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new Size( 560, 425 );
            this.Name = "OfflineTemplateSummaryForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            ( (System.ComponentModel.ISupportInitialize)this.pictureBox1 ).EndInit();
            this.ResumeLayout( false );
        }

        #endregion Designer Methods
    }
}
