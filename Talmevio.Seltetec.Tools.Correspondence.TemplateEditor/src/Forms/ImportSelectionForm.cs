/*
 * Shows the templates from an ITemplateContainer as an owner-drawn, multi-select list, oldest
 * origin date first, and hands the chosen ones back to the caller through SelectedTemplates once
 * the dialog closes with OK. A flag given to the constructor switches the dialog between import
 * mode, where every template starts selected, and backup-recovery mode, where nothing starts
 * selected and the button reads Recover. The scale factor gathered by ScaleControl is later used
 * to size the list rows in OnLoad and is passed to the shared row-drawing code.
 */
#region Data Services Assemblies

using System;
using System.Windows.Forms;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Promotion;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Properties;
using System.Linq;
using System.Drawing;
#endregion Data Services Assemblies


namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Forms
{
    public class ImportSelectionForm : Form
    {
        #region Private Members

        private ITemplateContainer container;
        private bool isBackupArchive;
        #endregion Private Members

        #region Designer Members

        private System.ComponentModel.IContainer components;
        private ListBox templateList;
        private Label instructionsLabel;
        private PictureBox pictureBox1;
        private Button importButton;
        private Button cancelButton;
        #endregion Designer Members

        #region Public Properties

        /// <summary>
        /// The query is deferred, so it reads the list's selection each time it is enumerated, not
        /// at the moment the property is read.
        /// </summary>
        public System.Collections.Generic.IEnumerable<IOfflineTemplateInfo> SelectedTemplates
        {
            get
            {
                return templateList.SelectedItems.Cast<OfflineTemplateListItem>().Select( i => i.OfflineTemplate );
            }
        }

        /// <summary>
        /// Starts at 1 and is multiplied by every factor WinForms passes to ScaleControl, so it
        /// holds the total DPI or font scaling applied to this form.
        /// </summary>
        public SizeF EffectiveScaleFactor { get; internal set; } = new SizeF( 1f, 1f );
        #endregion Public Properties

        #region Constructors

        public ImportSelectionForm( ITemplateContainer container, bool isBackupArchive )
        {
            // Controls must exist before the list is filled and the labels are changed below.
            this.InitializeComponent();

            this.isBackupArchive = isBackupArchive;
            this.container = container;

            foreach ( IOfflineTemplateInfo template in container.GetTemplates().OrderBy( t => t.OriginDate ) )
            {
                this.templateList.Items.Add( new OfflineTemplateListItem { OfflineTemplate = template } );
            }

            if ( isBackupArchive )
            {
                this.importButton.Text = "&Recover";
                this.instructionsLabel.Text = "These templates are in your Backup repository.  Select those you want to retrieve and click Recover to make them available for promotions.";
                this.Text = "Template Backups";
                this.Icon = Resources.safe;
                // Nothing is selected yet, so this runs the handler by hand to disable Recover
                // until the user picks at least one backup.
                this.OnSelectedIndexChanged( this, EventArgs.Empty );
            }
            else
            {
                // Each SetSelected call raises SelectedIndexChanged, which keeps the Import button
                // enabled while anything is selected.
                for ( int x = 0; x < templateList.Items.Count; x++ )
                {
                    templateList.SetSelected( x, true );
                }
            }
        }

        #endregion Constructors

        #region Protected Methods
        protected override void ScaleControl( SizeF factor, BoundsSpecified specified )
        {
            base.ScaleControl( factor, specified );
            // Factors accumulate multiplicatively; for example, two passes of 1.25 leave the
            // height at 1.5625.
            this.EffectiveScaleFactor = new SizeF( this.EffectiveScaleFactor.Width * factor.Width, this.EffectiveScaleFactor.Height * factor.Height );
        }

        protected override void Dispose( bool disposing )
        {
            if ( disposing && components != null )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #endregion Protected Methods

        #region Control Event Handlers

        private void OnListDrawItem( object sender, DrawItemEventArgs e )
        {
            // The list uses OwnerDrawFixed, so every row is painted by the shared drawing routine
            // at the current scale.
            TemplateListDraw.OnTemplateListDrawItem( sender, e, this.EffectiveScaleFactor );
        }

        private void OnSelectedIndexChanged( object sender, EventArgs e )
        {
            this.importButton.Enabled = templateList.SelectedIndices.Count > 0;
        }

        private void OnImportClick( object sender, EventArgs e )
        {
            // Setting DialogResult on a modal form closes it, and the caller then reads
            // SelectedTemplates.
            this.DialogResult = DialogResult.OK;
        }

        private void OnCancelClick( object sender, EventArgs e )
        {
            this.DialogResult = DialogResult.Cancel;
        }

        private void OnLoad( object sender, EventArgs e )
        {
            // Row height scales with the form, so 60 pixels become 90 at a height factor of 1.5.
            this.templateList.ItemHeight = Convert.ToInt32( 60f * EffectiveScaleFactor.Height );
        }
        #endregion Control Event Handlers

        #region Designer Methods

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( ImportSelectionForm ) );
            this.templateList = new ListBox();
            this.instructionsLabel = new Label();
            this.importButton = new Button();
            this.cancelButton = new Button();
            this.pictureBox1 = new PictureBox();
            ( (System.ComponentModel.ISupportInitialize)this.pictureBox1 ).BeginInit();
            this.SuspendLayout();
            // 
            // templateList
            // 
            this.templateList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.templateList.DrawMode = DrawMode.OwnerDrawFixed;
            this.templateList.FormattingEnabled = true;
            this.templateList.HorizontalExtent = 100;
            this.templateList.HorizontalScrollbar = true;
            this.templateList.IntegralHeight = false;
            this.templateList.ItemHeight = 60;
            this.templateList.Location = new Point( 12, 63 );
            this.templateList.Name = "templateList";
            this.templateList.SelectionMode = SelectionMode.MultiExtended;
            this.templateList.Size = new Size( 680, 282 );
            this.templateList.TabIndex = 2;
            this.templateList.DrawItem += new DrawItemEventHandler( this.OnListDrawItem );
            this.templateList.SelectedIndexChanged += new EventHandler( this.OnSelectedIndexChanged );
            // 
            // instructionsLabel
            // 
            this.instructionsLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.instructionsLabel.Location = new Point( 81, 18 );
            this.instructionsLabel.Name = "instructionsLabel";
            this.instructionsLabel.Size = new Size( 611, 31 );
            this.instructionsLabel.TabIndex = 3;
            this.instructionsLabel.Text = "Select the Templates to be imported into Pending Promotions.";
            // 
            // importButton
            // 
            this.importButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.importButton.Location = new Point( 536, 351 );
            this.importButton.Name = "importButton";
            this.importButton.Size = new Size( 75, 23 );
            this.importButton.TabIndex = 5;
            this.importButton.Text = "&Import";
            this.importButton.UseVisualStyleBackColor = true;
            this.importButton.Click += new EventHandler( this.OnImportClick );
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new Point( 617, 351 );
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size( 75, 23 );
            this.cancelButton.TabIndex = 5;
            this.cancelButton.Text = "&Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new EventHandler( this.OnCancelClick );
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = Resources.document_attachment;
            this.pictureBox1.Location = new Point( 12, 7 );
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size( 52, 50 );
            this.pictureBox1.TabIndex = 4;
            this.pictureBox1.TabStop = false;
            // 
            // ImportSelectionForm
            // 
            this.AcceptButton = this.importButton;
            this.AutoScaleDimensions = new SizeF( 6f, 13f );
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size( 704, 386 );
            this.Controls.Add( this.cancelButton );
            this.Controls.Add( this.importButton );
            this.Controls.Add( this.pictureBox1 );
            this.Controls.Add( this.instructionsLabel );
            this.Controls.Add( this.templateList );
            this.Icon = (Icon)resources.GetObject( "$this.Icon" );
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new Size( 720, 425 );
            this.Name = "ImportSelectionForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Import Templates";
            this.Load += new EventHandler( this.OnLoad );
            ( (System.ComponentModel.ISupportInitialize)this.pictureBox1 ).EndInit();
            this.ResumeLayout( false );
        }

        #endregion Designer Methods
    }
}
