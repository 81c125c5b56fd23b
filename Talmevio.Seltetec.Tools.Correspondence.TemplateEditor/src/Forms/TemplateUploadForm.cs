/*
 * Builds one list row per promotion context, tags each row with its context and subscribes to
 * every context's StatusChanged, so ShowStatus can repaint a row whenever its context reports.
 * Clicking Promote disables three controls, awaits the promotion manager with the contexts neither
 * in error nor complete plus the backup choice, then relabels Cancel as Close. The promoting flag
 * blocks closing while that call runs, and the handlers are detached only when a close goes ahead.
 */
#region Data Services Assemblies

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Talmevio.Seltetec.Client.Profiles;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Promotion;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Properties;
#endregion Data Services Assemblies


namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Forms
{
    /// <summary>
    /// Shows what promoting each chosen template into the active environment will do, and
    /// promotes those not in error when the user clicks Promote. Each row follows its context's
    /// status while the promotion runs.
    /// </summary>
    public class TemplateUploadForm : Form
    {
        #region Private Members

        /// <summary>
        /// Materialized once, so the rows, the Promote call and the unsubscribe loop all work on
        /// the same contexts.
        /// </summary>
        private List<TemplatePromotionContext> contexts;
        private PromotionManager promotionManager;
        /// <summary>
        /// True from the start of a Promote click until its finally block; OnFormClosing refuses to
        /// close while it is set.
        /// </summary>
        private bool promoting;
        #endregion Private Members

        #region Designer Members

        private ListView templateList;
        private ColumnHeader templateColumn;
        private ColumnHeader originColumn;
        private ColumnHeader statusColumn;
        private Label instructionsLabel;
        private PictureBox pictureBox1;
        private CheckBox backupCheckBox;
        private Button promoteButton;
        private Button cancelButton;
        #endregion Designer Members

        #region Constructors

        public TemplateUploadForm( IEnumerable<TemplatePromotionContext> contexts, ISeltetecConnectionProfileService profileService, PromotionManager promotionManager )
        {
            this.InitializeComponent();

            this.contexts = contexts.ToList();
            this.promotionManager = promotionManager;

            this.Text = string.Format( "Promote Templates to {0}", profileService.ActiveProfile.Name );
            this.instructionsLabel.Text = string.Format( "Click Promote to upload the templates below to {0}. Templates marked in red cannot be promoted.", profileService.ActiveProfile.Name );

            foreach ( TemplatePromotionContext context in this.contexts )
            {
                ListViewItem item = this.templateList.Items.Add( context.Template.Name );
                item.SubItems.Add( context.Template.Origin );
                item.SubItems.Add( context.Status );
                item.Tag = context;
                // Painted before subscribing, so the row shows the context's current status even
                // if it never changes.
                this.ShowStatus( item );
                context.StatusChanged += this.OnStatusChanged;
            }

            // Enabled when at least one context is not in error; three contexts all in error leave
            // it disabled.
            this.promoteButton.Enabled = this.contexts.Any( c => !c.InError );
        }

        #endregion Constructors

        #region Private Methods

        private void ShowStatus( ListViewItem item )
        {
            TemplatePromotionContext context = (TemplatePromotionContext)item.Tag;
            // SubItems[0] is the item text, so index 2 is the Status column added third in the
            // constructor.
            item.SubItems[2].Text = context.Status;
            item.ToolTipText = context.Status;
            // Error red takes precedence over completed dark green; any other state uses the
            // normal window text color.
            item.ForeColor = context.InError ? Color.Red : ( context.PromotionComplete ? Color.DarkGreen : SystemColors.WindowText );
        }

        #endregion Private Methods

        #region Control Event Handlers

        private void OnStatusChanged( object sender, PromotionEventArgs e )
        {
            // The promotion runs on a pool thread, so rows are updated on the UI thread.
            if ( this.InvokeRequired )
            {
                // Re-posts this handler with the same arguments; on the UI thread the else branch
                // runs.
                this.BeginInvoke( new Action<object, PromotionEventArgs>( this.OnStatusChanged ), sender, e );
            }
            else
            {
                // The row is found by reference, matching the context stored in each item's Tag.
                this.ShowStatus( this.templateList.Items.Cast<ListViewItem>().First( i => i.Tag == e.PromotionContext ) );
            }
        }

        private async void OnPromoteClick( object sender, EventArgs e )
        {
            await ClickGuard.GuardAsync( sender, async () =>
            {
                // Set before any await so a close attempt during the promotion is refused.
                this.promoting = true;
                this.promoteButton.Enabled = false;
                this.backupCheckBox.Enabled = false;
                this.cancelButton.Enabled = false;
                try
                {
                    // Templates in error were refused when the status was calculated; they stay
                    // in the list with their reason and are not sent.
                    await this.promotionManager.PromoteToCurrentEnvironmentAsync( this.contexts.Where( c => !c.InError && !c.PromotionComplete ).ToList(), this.backupCheckBox.Checked );
                }
                catch ( Exception ex )
                {
                    ErrorMessageBox.Show( "Promotion Error", ex.Message, ex, this );
                }
                finally
                {
                    // Runs after success or failure; Promote stays disabled, and the re-enabled
                    // button, now labelled Close, ends the dialog through its Cancel result.
                    this.promoting = false;
                    this.cancelButton.Enabled = true;
                    this.cancelButton.Text = "&Close";
                }
            } );
        }

        private void OnFormClosing( object sender, FormClosingEventArgs e )
        {
            // The pool thread reports into this form until the promotion ends.
            e.Cancel = this.promoting;
            if ( !e.Cancel )
            {
                foreach ( TemplatePromotionContext context in this.contexts )
                {
                    context.StatusChanged -= this.OnStatusChanged;
                }
            }
        }

        #endregion Control Event Handlers

        #region Designer Methods

        /// <summary>
        /// Return clicks Promote and Escape clicks Cancel while each is enabled; the three column
        /// widths, 200 + 120 + 356 = 676, fit the 680-pixel list.
        /// </summary>
        private void InitializeComponent()
        {
            this.templateList = new ListView();
            this.templateColumn = new ColumnHeader();
            this.originColumn = new ColumnHeader();
            this.statusColumn = new ColumnHeader();
            this.instructionsLabel = new Label();
            this.backupCheckBox = new CheckBox();
            this.promoteButton = new Button();
            this.cancelButton = new Button();
            this.pictureBox1 = new PictureBox();
            ( (System.ComponentModel.ISupportInitialize)this.pictureBox1 ).BeginInit();
            this.SuspendLayout();
            // 
            // templateList
            // 
            this.templateList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.templateList.Columns.AddRange( new ColumnHeader[] { this.templateColumn, this.originColumn, this.statusColumn } );
            this.templateList.FullRowSelect = true;
            this.templateList.Location = new Point( 12, 63 );
            this.templateList.Name = "templateList";
            this.templateList.ShowItemToolTips = true;
            this.templateList.Size = new Size( 680, 276 );
            this.templateList.TabIndex = 2;
            this.templateList.View = View.Details;
            // 
            // templateColumn
            // 
            this.templateColumn.Text = "Template";
            this.templateColumn.Width = 200;
            // 
            // originColumn
            // 
            this.originColumn.Text = "From";
            this.originColumn.Width = 120;
            // 
            // statusColumn
            // 
            this.statusColumn.Text = "Status";
            this.statusColumn.Width = 356;
            // 
            // instructionsLabel
            // 
            this.instructionsLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.instructionsLabel.Location = new Point( 81, 18 );
            this.instructionsLabel.Name = "instructionsLabel";
            this.instructionsLabel.Size = new Size( 611, 31 );
            this.instructionsLabel.TabIndex = 3;
            // 
            // backupCheckBox
            // 
            this.backupCheckBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.backupCheckBox.AutoSize = true;
            this.backupCheckBox.Checked = true;
            this.backupCheckBox.CheckState = CheckState.Checked;
            this.backupCheckBox.Location = new Point( 12, 355 );
            this.backupCheckBox.Name = "backupCheckBox";
            this.backupCheckBox.TabIndex = 4;
            this.backupCheckBox.Text = "&Back up templates before overwriting them";
            this.backupCheckBox.UseVisualStyleBackColor = true;
            // 
            // promoteButton
            // 
            this.promoteButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.promoteButton.Location = new Point( 536, 351 );
            this.promoteButton.Name = "promoteButton";
            this.promoteButton.Size = new Size( 75, 23 );
            this.promoteButton.TabIndex = 5;
            this.promoteButton.Text = "&Promote";
            this.promoteButton.UseVisualStyleBackColor = true;
            this.promoteButton.Click += new EventHandler( this.OnPromoteClick );
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new Point( 617, 351 );
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size( 75, 23 );
            this.cancelButton.TabIndex = 6;
            this.cancelButton.Text = "&Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = Resources.cloud_upload1;
            this.pictureBox1.Location = new Point( 12, 7 );
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size( 52, 50 );
            this.pictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
            this.pictureBox1.TabIndex = 4;
            this.pictureBox1.TabStop = false;
            // 
            // TemplateUploadForm
            // 
            this.AcceptButton = this.promoteButton;
            this.AutoScaleDimensions = new SizeF( 6f, 13f );
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size( 704, 386 );
            this.Controls.Add( this.cancelButton );
            this.Controls.Add( this.promoteButton );
            this.Controls.Add( this.backupCheckBox );
            this.Controls.Add( this.pictureBox1 );
            this.Controls.Add( this.instructionsLabel );
            this.Controls.Add( this.templateList );
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new Size( 720, 425 );
            this.Name = "TemplateUploadForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.FormClosing += new FormClosingEventHandler( this.OnFormClosing );
            ( (System.ComponentModel.ISupportInitialize)this.pictureBox1 ).EndInit();
            this.ResumeLayout( false );
        }

        #endregion Designer Methods
    }
}
