/*
 * A task pane that lists the offline templates held by a PromotionManager and lets the user
 * promote, compare, preview, export, import, restore from backups and remove them. Assigning
 * PromotionManager subscribes to its ContentsChanged event and fills the list, newest OriginDate
 * first. Later change events are moved onto the UI thread before the list is rebuilt. Profile
 * menus are rebuilt each time they open from ProfileService.GetProfiles(), and each item's Tag
 * holds the profile that its click handler reads back. Most actions look up the full template by
 * OfflineID through PromotionManager.GetTemplate; the async ones run inside ClickGuard.GuardAsync
 * and report failures through ErrorMessageBox.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Promotion;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Properties;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Forms
{
    /// <summary>
    /// Exposes the control to COM under this ProgId, so a host can create the pane by name rather
    /// than by type.
    /// </summary>
    [ComVisible( true )]
    [ProgId( "SeltetecTemplateEditorWord2007.PromotionTaskPane" )]
    public class PromotionManagerTaskPane : UserControl, IPromotionManagerUI
    {
        /// <summary>
        /// Backing field for PromotionManager; the async promote handlers read it directly instead
        /// of going through the property.
        /// </summary>
        private PromotionManager promotionManager;
        private IContainer components;
        private ToolStrip mainToolStrip;
        private ToolStripButton deleteButton;
        private ListBox templateList;
        private Panel panel1;
        private Label label1;
        private ContextMenuStrip contextMenuStrip;
        private ToolStripMenuItem promoteMenuItem;
        private ToolStripSeparator contextMenu;
        private ToolStripMenuItem deletePackageToolStripMenuItem;
        private ToolStripMenuItem exportToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem historyToolStripMenuItem;
        private ToolStripButton importButton;
        private ToolStripMenuItem uploadToToolStripMenuItem;
        private ToolStripDropDownButton toolStripUploadButton;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton toolStripViewBackupsButton;
        private ToolStripMenuItem previewToolStripMenuItem;
        private ToolStripMenuItem viewTemplateSettingsToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem2;
        private ToolStripMenuItem compareToToolStripMenuItem;

        /// <summary>
        /// The setter unsubscribes from the old manager before swapping; without this, the old
        /// manager would keep rebuilding this list. Assigning null leaves the list cleared and
        /// empty.
        /// </summary>
        public PromotionManager PromotionManager
        {
            get { return promotionManager; }
            set
            {
                if( promotionManager != null )
                {
                    promotionManager.ContentsChanged -= this.OnPromotionManagerContentsChanged;
                }

                promotionManager = value;
                templateList.Items.Clear();

                if( promotionManager != null )
                {
                    promotionManager.ContentsChanged += this.OnPromotionManagerContentsChanged;
                    this.RePopulateTemplateList();
                }
            }
        }

        /// <summary>
        /// Multiplies each scaling pass into EffectiveScaleFactor, so repeated DPI or font scaling
        /// accumulates; for example, passes of 1.25 and then 1.2 give a height factor of 1.5.
        /// </summary>
        protected override void ScaleControl( SizeF factor, BoundsSpecified specified )
        {
            base.ScaleControl( factor, specified );

            this.EffectiveScaleFactor = new SizeF( this.EffectiveScaleFactor.Width * factor.Width, this.EffectiveScaleFactor.Height * factor.Height );
        }

        /// <summary>
        /// ContentsChanged may be raised on a worker thread. BeginInvoke queues the same handler on
        /// the UI thread without blocking the raiser, and that second call takes the else branch.
        /// </summary>
        private void OnPromotionManagerContentsChanged( object sender, OfflineTemplateEventArgs e )
        {
            if( InvokeRequired )
            {
                // Reinvoke on the UI thread
                BeginInvoke( new Action<object, OfflineTemplateEventArgs>( OnPromotionManagerContentsChanged ), sender, e );
            }
            else
            {
                this.RePopulateTemplateList();
            }
        }

        /// <summary>
        /// Clears and refills the list, wrapping each template in an OfflineTemplateListItem,
        /// newest OriginDate first. Clearing drops the current selection. PromotionManager must be
        /// non-null here, including when this is called through RefreshUI.
        /// </summary>
        private void RePopulateTemplateList()
        {
            templateList.Items.Clear();
            foreach( IOfflineTemplateInfo template in this.PromotionManager.OfflineTemplates.OrderByDescending( t => t.OriginDate ) )
            {
                templateList.Items.Add( new OfflineTemplateListItem() { OfflineTemplate = template } );
            }
        }

        public Talmevio.Seltetec.Client.Profiles.ISeltetecConnectionProfileService ProfileService { get; set; }

        public IConnectionProfileSwitcher ProfileSwitcher { get; set; }

        public TemplateEditor TemplateEditor { get; set; }

        /// <summary>
        /// Starts at 1 × 1 and is multiplied by each ScaleControl pass; OnLoad and the item drawer
        /// use it to turn design-time pixel sizes into scaled ones.
        /// </summary>
        public SizeF EffectiveScaleFactor { get; internal set; } = new SizeF( 1, 1 );

        /// <summary>
        /// The pane and the list both fill their containers, so the list takes all the space
        /// between the toolbar and the bottom hint panel.
        /// </summary>
        public PromotionManagerTaskPane()
        {
            InitializeComponent();
            Dock = DockStyle.Fill;
            templateList.Dock = DockStyle.Fill;
        }

        /// <summary>
        /// Scales the 60-pixel design height once, at load; a factor of 1.5 gives 90. Scaling that
        /// happens after load does not change ItemHeight.
        /// </summary>
        private void OnLoad( object sender, EventArgs e )
        {
            Visible = true;
            templateList.ItemHeight = Convert.ToInt32( 60 * this.EffectiveScaleFactor.Height );
        }

        /// <summary>
        /// The list is OwnerDrawFixed, so every row is painted by TemplateListDraw using the
        /// accumulated scale factor.
        /// </summary>
        private void OnTemplateListDrawItem( object sender, DrawItemEventArgs e )
        {
            TemplateListDraw.OnTemplateListDrawItem( sender, e, this.EffectiveScaleFactor );
        }

        /// <summary>
        /// Right-click keeps an existing multi-selection when the click lands on one of the
        /// selected rows, so the context menu acts on all of them. A click on an unselected row
        /// selects only that row. A click on empty space clears the selection, which then cancels
        /// the menu.
        /// </summary>
        private void OnMouseDown( object sender, MouseEventArgs e )
        {
            if( e.Button == MouseButtons.Right )
            {
                int index = templateList.IndexFromPoint( e.Location );

                if( index >= 0 )
                {
                    if( !templateList.SelectedIndices.Contains( index ) )
                    {
                        templateList.SelectedItems.Clear();
                        templateList.SelectedIndex = index;
                    }
                }
                else
                {
                    templateList.SelectedItems.Clear();
                }
            }
        }

        /// <summary>
        /// Setting e.Cancel only stops the menu from showing; the rest of the method still runs and
        /// updates the items.
        /// </summary>
        private void OnContextMenuOpening( object sender, CancelEventArgs e )
        {
            int count = templateList.SelectedItems.Count;

            if( count == 0 )
            {
                e.Cancel = true;
            }

            // With no ProfileService, the items keep whatever state they had from the last
            // opening.
            if( ProfileService != null )
            {
                // These actions read only SelectedItems[0], so they are enabled just for a single
                // selection.
                historyToolStripMenuItem.Enabled = ( count == 1 );
                previewToolStripMenuItem.Enabled = ( count == 1 );
                viewTemplateSettingsToolStripMenuItem.Enabled = ( count == 1 );

                if( ProfileService.ActiveProfile != null )
                {
                    promoteMenuItem.Enabled = true;
                    // Shows the active profile in the text, for example "Promote to Test"; with no
                    // active profile the item is disabled.
                    promoteMenuItem.Text = string.Format( "Promote to {0}", ProfileService.ActiveProfile.Name );
                }
                else
                {
                    promoteMenuItem.Enabled = false;
                    promoteMenuItem.Text= "Promote";
                }

                // Cleared before rebuilding so entries and their Click handlers don't pile up
                // across openings.
                uploadToToolStripMenuItem.DropDownItems.Clear();

                foreach( Talmevio.Seltetec.Client.Profiles.ISeltetecConnectionProfile profile in ProfileService.GetProfiles().OrderBy( p => p.Name ) )
                {
                    var item = uploadToToolStripMenuItem.DropDownItems.Add( profile.Name );
                    item.Click += new EventHandler(OnPromoteToEnvironmentClick);
                    item.Tag = profile;
                }

                compareToToolStripMenuItem.DropDownItems.Clear();

                // Comparison works on one template at a time, so the profile list is built only
                // for a single selection.
                if( count == 1 )
                {
                    foreach( Talmevio.Seltetec.Client.Profiles.ISeltetecConnectionProfile profile in ProfileService.GetProfiles().OrderBy( p => p.Name ) )
                    {
                        var item = compareToToolStripMenuItem.DropDownItems.Add( profile.Name );
                        item.Click += new EventHandler( OnCompareClick );
                        item.Tag = profile;
                    }
                }

                // A menu with no profiles, or Compare with several rows selected, ends up empty
                // and is disabled.
                compareToToolStripMenuItem.Enabled = ( compareToToolStripMenuItem.DropDownItems.Count > 0 );
                uploadToToolStripMenuItem.Enabled = ( uploadToToolStripMenuItem.DropDownItems.Count > 0 );
            }
        }

        /// <summary>
        /// Toolbar Promote and Remove need at least one selected row; both start disabled in the
        /// designer.
        /// </summary>
        private void OnSelectedIndexChanged( object sender, EventArgs e )
        {
            bool anySelected = ( templateList.SelectedItems.Count > 0 );

            this.toolStripUploadButton.Enabled = anySelected;
            this.deleteButton.Enabled = anySelected;
        }

        /// <summary>
        /// A new file is created; choosing an existing file asks to add to it and opens it with
        /// FileMode.Open instead. Answering No returns without writing. TemplateEditor must be set.
        /// </summary>
        private void OnExportClick( object sender, EventArgs e )
        {
            using( SaveFileDialog dialog = new SaveFileDialog() )
            {
                dialog.Title = "Export Templates";
                dialog.Filter = "PensionGold Template Archive File (*.pta)|*.pta|All Files (*.*)|*.*";
                dialog.AddExtension = true;

                if( dialog.ShowDialog( this ) == DialogResult.OK )
                {
                    FileMode mode = FileMode.Create;

                    if( File.Exists( dialog.FileName ) )
                    {
                        DialogResult result = MessageBox.Show( string.Format( "Are you sure you want to add the selected templates to the archive at {0}?", dialog.FileName ), "File Exists", MessageBoxButtons.YesNo, MessageBoxIcon.Question );

                        if( result == DialogResult.No )
                            return;

                        mode = FileMode.Open;
                    }

                    TemplateArchiveFile container = new TemplateArchiveFile( dialog.FileName, mode, this.TemplateEditor.CreateEdmIndexes );
                    int numberExported = 0;

                    // Each selected row is resolved to its full template before being written into
                    // the archive.
                    foreach( OfflineTemplateListItem item in this.templateList.SelectedItems )
                    {
                        Guid offlineID = item.OfflineTemplate.OfflineID;
                        IOfflineTemplate template = this.PromotionManager.GetTemplate( offlineID );

                        // Save a copy of the Offline Template Container file to the Export file
                        template.ExportTo( container, string.Format( "Offline Templates on {0}", Environment.MachineName ) );

                        // The logged offline ID is read from the template after ExportTo, and the
                        // message labels it as the new ID.
                        this.PromotionManager.Log( item.OfflineTemplate, "Exported \"{0}\" from Pending Promotions to {1} (new offline ID: {2})", template.Name, dialog.FileName, template.OfflineID.ToString() );

                        numberExported++;
                    }

                    // Picks the verb by count: 1 gives "1 template has been", while 3 gives "3
                    // templates have been".
                    string message = string.Format( "{0} {1} been successfully exported to {2}.", numberExported, ( ( numberExported == 1 ) ? "template has" : "templates have" ), dialog.FileName );

                    MessageBox.Show( this, message, "Export Success", MessageBoxButtons.OK, MessageBoxIcon.Information );
                }
            }
        }

        private void OnDeleteSelected( object sender, EventArgs e )
        {
            this.DeleteSelectedTemplates();
        }

        /// <summary>
        /// The selection is copied with ToList so the loop does not walk the live SelectedItems
        /// collection, which changes if the list is rebuilt while templates are deleted.
        /// </summary>
        private void DeleteSelectedTemplates()
        {
            if( MessageBox.Show( this, "Are you sure you want to remove the selected templates from your Pending Promotions?", "Confirm Remove", MessageBoxButtons.YesNo, MessageBoxIcon.Question ) == DialogResult.Yes )
            {
                foreach( OfflineTemplateListItem item in this.templateList.SelectedItems.Cast<OfflineTemplateListItem>().ToList() )
                {
                    this.PromotionManager.DeleteTemplate( item.OfflineTemplate );
                }
            }
        }

        /// <summary>
        /// Rebuilds the list from the manager's current OfflineTemplates.
        /// </summary>
        public void RefreshUI()
        {
            this.RePopulateTemplateList();
        }

        /// <summary>
        /// Uses only the first selected row and loads the full template by OfflineID before opening
        /// the history dialog.
        /// </summary>
        private void OnViewHistoryClick( object sender, EventArgs e )
        {
            if( this.templateList.SelectedItems.Count > 0 )
            {
                IOfflineTemplateInfo info = ( this.templateList.SelectedItems[0] as OfflineTemplateListItem ).OfflineTemplate;

                if( info != null )
                {
                    // force load
                    info = this.PromotionManager.GetTemplate( info.OfflineID );

                    using( OfflineTemplateHistoryForm form = new OfflineTemplateHistoryForm( info ) )
                    {
                        form.ShowDialog( this );
                    }
                }
            }
        }

        /// <summary>
        /// Opens an archive, lets the user pick templates, and adds each one to the manager with
        /// the archive path as its source text. Any exception while opening, selecting or adding is
        /// reported, and the list is not rebuilt in that case.
        /// </summary>
        private void OnImportClick( object sender, EventArgs e )
        {
            using( OpenFileDialog dialog = new OpenFileDialog() )
            {
                dialog.Title = "Open a PensionGold Template Archive";
                dialog.Filter = "PensionGold Template Archive File (*.pta)|*.pta|All Files (*.*)|*.*";
                dialog.CheckFileExists = true;

                if( dialog.ShowDialog( this ) == DialogResult.OK )
                {
                    try
                    {
                        TemplateArchiveFile container = new TemplateArchiveFile( dialog.FileName, FileMode.Open, this.TemplateEditor.CreateEdmIndexes );

                        using( ImportSelectionForm form = new ImportSelectionForm( container, false ) )
                        {
                            if( form.ShowDialog( this ) == DialogResult.OK )
                            {
                                foreach( IOfflineTemplateInfo info in form.SelectedTemplates )
                                {
                                    IOfflineTemplate fullTemplate = container.GetTemplate( info.OfflineID );
                                    // The second argument names where the template came from; the
                                    // backup restore passes a fixed description instead of a path.
                                    this.PromotionManager.AddTemplate( fullTemplate, dialog.FileName );
                                }

                                this.RePopulateTemplateList();
                            }
                        }
                    }
                    catch( Exception ex )
                    {
                        ErrorMessageBox.Show( "An error occurred opening the archive: " + ex.Message, ex, Connect.WordCurrentWindow );
                    }
                }
            }
        }

        /// <summary>
        /// Writes the first selected template's raw document to a temporary .doc file and hands it
        /// to TemplateEditor with the profile taken from the menu item's Tag. If nothing is
        /// selected, template is null and nothing happens.
        /// </summary>
        private async void OnCompareClick( object sender, EventArgs e )
        {          
            await ClickGuard.GuardAsync( sender, async () =>
            {
                try
                {
                    var profile = ( sender as ToolStripMenuItem ).Tag as Talmevio.Seltetec.Client.Profiles.ISeltetecConnectionProfile;
                    IOfflineTemplate template = this.templateList.SelectedItems.Cast<OfflineTemplateListItem>().Select( i => this.PromotionManager.GetTemplate( i.OfflineTemplate.OfflineID ) ).FirstOrDefault();

                    if( template != null )
                    {
                        string tempDir = Path.GetTempPath();
                        // GetTempPath ends with a directory separator, so appending a new GUID
                        // gives a fresh, unique subfolder.
                        var tempFilePath = $"{tempDir}{Guid.NewGuid()}";
                        Directory.CreateDirectory( tempFilePath );
                        var tempFileName = $"{template.Origin} - {template.Name} as of {template.OriginDate.ToLongDateString()}.doc";

                        // Invalid file-name characters become underscores; for example, a name
                        // "A/B" turns into "A_B" in the file name.
                        foreach( var c in Path.GetInvalidFileNameChars() )
                        {
                            tempFileName = tempFileName.Replace( c, '_' );
                        }

                        var tempFile = $@"{tempFilePath}\{tempFileName}";

                        File.WriteAllBytes( tempFile, template.RawDocument );

                        // The control implements ISynchronizeInvoke, so the comparison can marshal
                        // its callbacks back onto this pane's UI thread.
                        await this.TemplateEditor.CompareTemplatesAsync( tempFile, profile, template.OnlineID, this as ISynchronizeInvoke, this.ProfileService, this.ProfileSwitcher );
                    }
                }
                catch( Exception ex )
                {
                    ErrorMessageBox.Show( "Template Comparison Error", string.Empty, ex, Connect.WordCurrentWindow );
                }
            } );
        }

        /// <summary>
        /// Shared by the context-menu "Promote to" entries and the toolbar drop-down entries; each
        /// carries its target profile in Tag. A sender without a profile Tag promotes nothing.
        /// </summary>
        private async void OnPromoteToEnvironmentClick( object sender, EventArgs e )
        {
            await ClickGuard.GuardAsync( sender, async () =>
            {
                try
                {
                    // Templates are loaded before the profile check, so GetTemplate runs even when
                    // the sender has no profile.
                    var offlineTemplates = this.templateList.SelectedItems.Cast<OfflineTemplateListItem>().Select( i => this.PromotionManager.GetTemplate( i.OfflineTemplate.OfflineID ) ).ToList();
                    Talmevio.Seltetec.Client.Profiles.ISeltetecConnectionProfile profile = ( sender as ToolStripMenuItem ).Tag as Talmevio.Seltetec.Client.Profiles.ISeltetecConnectionProfile;

                    if( profile != null )
                    {
                        await this.promotionManager.PromoteToEnvironmentAsync( this, profile, offlineTemplates );
                    }
                }
                catch( Exception ex )
                {
                    ErrorMessageBox.Show( "Promotion Error", string.Empty, ex, Connect.WordCurrentWindow );
                }
            } );
        }

        /// <summary>
        /// Promotes the selection to ProfileService.ActiveProfile; the menu item is enabled only
        /// when that profile is non-null.
        /// </summary>
        private async void OnPromoteClick( object sender, EventArgs e )
        {
            await ClickGuard.GuardAsync( sender, async () =>
            {
                try
                {
                    var offlineTemplates = this.templateList.SelectedItems.Cast<OfflineTemplateListItem>().Select( i => this.PromotionManager.GetTemplate( i.OfflineTemplate.OfflineID ) ).ToList();
                    await this.promotionManager.PromoteToEnvironmentAsync( this, this.ProfileService.ActiveProfile, offlineTemplates );
                }
                catch( Exception ex )
                {
                    ErrorMessageBox.Show( "Promotion Error", string.Empty, ex, Connect.WordCurrentWindow );
                }
            } );
        }

        /// <summary>
        /// Rebuilt on every opening, with names prefixed "To ", so newly added profiles appear.
        /// ProfileService must be set before the drop-down is opened.
        /// </summary>
        private void OnUploadDropDownOpening( object sender, EventArgs e )
        {
            this.toolStripUploadButton.DropDownItems.Clear();

            foreach( Talmevio.Seltetec.Client.Profiles.ISeltetecConnectionProfile profile in this.ProfileService.GetProfiles().OrderBy( p => p.Name ) )
            {
                var item = this.toolStripUploadButton.DropDownItems.Add( "To " + profile.Name );
                item.Click += new EventHandler(OnPromoteToEnvironmentClick);
                item.Tag = profile;
            }
        }

        /// <summary>
        /// Shows the manager's backup container for selection; the chosen templates are copied back
        /// into pending promotions and the list is rebuilt.
        /// </summary>
        private void OnViewBackupsClick( object sender, EventArgs e )
        {
            ITemplateContainer backups = this.PromotionManager.BackupTemplates;

            using( ImportSelectionForm dialog = new ImportSelectionForm( backups, true ) )
            {
                if( dialog.ShowDialog( this ) == DialogResult.OK )
                {
                    foreach( IOfflineTemplateInfo info in dialog.SelectedTemplates )
                    {
                        IOfflineTemplate fullTemplate = backups.GetTemplate( info.OfflineID );
                        this.PromotionManager.AddTemplate( fullTemplate, "the Backup repository" );
                    }

                    this.RePopulateTemplateList();
                }
            }
        }

        /// <summary>
        /// Opens a read-only temporary copy of the first selected template with the program the
        /// shell associates with .doc files.
        /// </summary>
        private void OnPreviewClick( object sender, EventArgs e )
        {
            if( this.templateList.SelectedItems.Count > 0 )
            {
                IOfflineTemplateInfo info = ( this.templateList.SelectedItems[0] as OfflineTemplateListItem ).OfflineTemplate;

                if( info != null )
                {
                    IOfflineTemplate template = this.PromotionManager.GetTemplate( info.OfflineID );

                    try
                    {
                        // Split and Join drop invalid characters rather than replacing them, so
                        // "Q1/Q2" gives "Q1Q2 - <guid>.doc". The GUID keeps repeated previews of
                        // the same template from colliding.
                        string filePath = Path.Combine( Path.GetTempPath(), string.Format( "{0} - {1}.{2}", string.Join( "", template.Name.Split( Path.GetInvalidFileNameChars() ) ), Guid.NewGuid(), "doc" ) );

                        File.WriteAllBytes( filePath, template.RawDocument );

                        // Marking the file read-only stops the opened copy from being saved back
                        // over itself.
                        File.SetAttributes( filePath, FileAttributes.ReadOnly );

                        System.Diagnostics.Process.Start( filePath );
                    }
                    catch( Exception ex )
                    {
                        ErrorMessageBox.Show( "Error Previewing Template", "An error occurred opening this template for preview: " + ex.Message, ex, Connect.WordCurrentWindow );
                    }
                }
            }
        }

        /// <summary>
        /// Unlike history, this passes the list item's info straight to the form without loading
        /// the full template first.
        /// </summary>
        private void OnViewTemplateSettingsClick( object sender, EventArgs e )
        {
            if( this.templateList.SelectedItems.Count > 0 )
            {
                IOfflineTemplateInfo info = ( this.templateList.SelectedItems[0] as OfflineTemplateListItem ).OfflineTemplate;

                if( info != null )
                {
                    using( OfflineTemplateSummaryForm form = new OfflineTemplateSummaryForm( info ) )
                    {
                        form.ShowDialog( this );
                    }
                }
            }
        }

        /// <summary>
        /// Disposing components also disposes the context menu, which was created with that
        /// container.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Controls are added list first, then panel, then toolbar; docking lays out the toolbar
        /// (Top by default) and panel (Bottom) first, and the list fills what remains. The "Promote
        /// to" and "Compare to" items get no Click handler here; their child items are wired up
        /// when the menu opens.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager( typeof( PromotionManagerTaskPane ) );
            mainToolStrip = new ToolStrip();
            toolStripUploadButton = new ToolStripDropDownButton();
            toolStripSeparator1 = new ToolStripSeparator();
            deleteButton = new ToolStripButton();
            importButton = new ToolStripButton();
            toolStripViewBackupsButton = new ToolStripButton();
            templateList = new ListBox();
            contextMenuStrip = new ContextMenuStrip( components );
            promoteMenuItem = new ToolStripMenuItem();
            uploadToToolStripMenuItem = new ToolStripMenuItem();
            contextMenu = new ToolStripSeparator();
            previewToolStripMenuItem = new ToolStripMenuItem();
            viewTemplateSettingsToolStripMenuItem = new ToolStripMenuItem();
            historyToolStripMenuItem = new ToolStripMenuItem();
            compareToToolStripMenuItem = new ToolStripMenuItem();
            toolStripMenuItem2 = new ToolStripSeparator();
            exportToolStripMenuItem = new ToolStripMenuItem();
            toolStripMenuItem1 = new ToolStripSeparator();
            deletePackageToolStripMenuItem = new ToolStripMenuItem();
            panel1 = new Panel();
            label1 = new Label();
            mainToolStrip.SuspendLayout();
            contextMenuStrip.SuspendLayout();
            panel1.SuspendLayout();
            SuspendLayout();
            // 
            // mainToolStrip
            // 
            mainToolStrip.AutoSize = false;
            mainToolStrip.GripStyle = ToolStripGripStyle.Hidden;
            mainToolStrip.ImageScalingSize = new Size( 24, 24 );
            mainToolStrip.Items.AddRange( new ToolStripItem[] { toolStripUploadButton, toolStripSeparator1, deleteButton, importButton, toolStripViewBackupsButton } );
            mainToolStrip.Location = new Point( 0, 0 );
            mainToolStrip.Name = "mainToolStrip";
            mainToolStrip.Size = new Size( 292, 28 );
            mainToolStrip.TabIndex = 0;
            // 
            // toolStripUploadButton
            // 
            toolStripUploadButton.Enabled = false;
            toolStripUploadButton.Image = Resources.cloud_upload2;
            toolStripUploadButton.ImageTransparentColor = Color.Magenta;
            toolStripUploadButton.Name = "toolStripUploadButton";
            toolStripUploadButton.Size = new Size( 90, 25 );
            toolStripUploadButton.Text = "Promote";
            toolStripUploadButton.ToolTipText = "Promote Selected Templates";
            toolStripUploadButton.DropDownOpening += new EventHandler( OnUploadDropDownOpening );
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new Size( 6, 28 );
            // 
            // deleteButton
            // 
            deleteButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            deleteButton.Enabled = false;
            deleteButton.Image = Resources.delete1;
            deleteButton.ImageTransparentColor = Color.Magenta;
            deleteButton.Name = "deleteButton";
            deleteButton.Size = new Size( 28, 25 );
            deleteButton.Text = "Remove Pending Promotion";
            deleteButton.ToolTipText = "Remove Pending Promotion";
            deleteButton.Click += new EventHandler( OnDeleteSelected );
            // 
            // importButton
            // 
            importButton.Alignment = ToolStripItemAlignment.Right;
            importButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            importButton.Image = Resources.folder_into1;
            importButton.ImageTransparentColor = Color.Magenta;
            importButton.Name = "importButton";
            importButton.Size = new Size( 28, 25 );
            importButton.Text = "Import";
            importButton.Click += new EventHandler( OnImportClick );
            // 
            // toolStripViewBackupsButton
            // 
            toolStripViewBackupsButton.Alignment = ToolStripItemAlignment.Right;
            toolStripViewBackupsButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            toolStripViewBackupsButton.Image = (Image)resources.GetObject( "toolStripViewBackupsButton.Image" );
            toolStripViewBackupsButton.ImageTransparentColor = Color.Magenta;
            toolStripViewBackupsButton.Name = "toolStripViewBackupsButton";
            toolStripViewBackupsButton.Size = new Size( 28, 25 );
            toolStripViewBackupsButton.Text = "View Backups";
            toolStripViewBackupsButton.Click += new EventHandler( OnViewBackupsClick );
            // 
            // templateList
            // 
            templateList.ContextMenuStrip = contextMenuStrip;
            templateList.Dock = DockStyle.Fill;
            templateList.DrawMode = DrawMode.OwnerDrawFixed;
            templateList.FormattingEnabled = true;
            templateList.HorizontalExtent = 100;
            templateList.HorizontalScrollbar = true;
            templateList.IntegralHeight = false;
            templateList.ItemHeight = 60;
            templateList.Location = new Point( 0, 28 );
            templateList.Name = "templateList";
            templateList.SelectionMode = SelectionMode.MultiExtended;
            templateList.Size = new Size( 292, 572 );
            templateList.TabIndex = 1;
            templateList.DrawItem += new DrawItemEventHandler( OnTemplateListDrawItem );
            templateList.SelectedIndexChanged += new EventHandler( OnSelectedIndexChanged );
            templateList.MouseDown += new MouseEventHandler( OnMouseDown );
            // 
            // contextMenuStrip
            // 
            contextMenuStrip.Items.AddRange( new ToolStripItem[] { promoteMenuItem, uploadToToolStripMenuItem, contextMenu, previewToolStripMenuItem, viewTemplateSettingsToolStripMenuItem, historyToolStripMenuItem, compareToToolStripMenuItem, toolStripMenuItem2, exportToolStripMenuItem, toolStripMenuItem1, deletePackageToolStripMenuItem } );
            contextMenuStrip.Name = "contextMenuStrip";
            contextMenuStrip.Size = new Size( 197, 198 );
            contextMenuStrip.Opening += new CancelEventHandler( OnContextMenuOpening );
            // 
            // promoteMenuItem
            // 
            promoteMenuItem.Image = Resources.cloud_upload2;
            promoteMenuItem.Name = "promoteMenuItem";
            promoteMenuItem.Size = new Size( 196, 22 );
            promoteMenuItem.Text = "&Promote to {0}";
            promoteMenuItem.Click += new EventHandler(OnPromoteClick);
            // 
            // uploadToToolStripMenuItem
            // 
            uploadToToolStripMenuItem.Image = Resources.cloud_upload2;
            uploadToToolStripMenuItem.Name = "uploadToToolStripMenuItem";
            uploadToToolStripMenuItem.Size = new Size( 196, 22 );
            uploadToToolStripMenuItem.Text = "Promote to";
            // 
            // contextMenu
            // 
            contextMenu.Name = "contextMenu";
            contextMenu.Size = new Size( 193, 6 );
            // 
            // previewToolStripMenuItem
            // 
            previewToolStripMenuItem.Name = "previewToolStripMenuItem";
            previewToolStripMenuItem.Size = new Size( 196, 22 );
            previewToolStripMenuItem.Text = "View Template";
            previewToolStripMenuItem.Click += new EventHandler( OnPreviewClick );
            // 
            // viewTemplateSettingsToolStripMenuItem
            // 
            viewTemplateSettingsToolStripMenuItem.Image = Resources.gearwheels_small;
            viewTemplateSettingsToolStripMenuItem.Name = "viewTemplateSettingsToolStripMenuItem";
            viewTemplateSettingsToolStripMenuItem.Size = new Size( 196, 22 );
            viewTemplateSettingsToolStripMenuItem.Text = "&View Template Settings";
            viewTemplateSettingsToolStripMenuItem.Click += new EventHandler( OnViewTemplateSettingsClick );
            // 
            // historyToolStripMenuItem
            // 
            historyToolStripMenuItem.Image = Resources.history;
            historyToolStripMenuItem.Name = "historyToolStripMenuItem";
            historyToolStripMenuItem.Size = new Size( 196, 22 );
            historyToolStripMenuItem.Text = "View &History";
            historyToolStripMenuItem.Click += new EventHandler( OnViewHistoryClick );
            // 
            // compareToToolStripMenuItem
            // 
            compareToToolStripMenuItem.Image = (Image)resources.GetObject( "compareToToolStripMenuItem.Image" );
            compareToToolStripMenuItem.Name = "compareToToolStripMenuItem";
            compareToToolStripMenuItem.Size = new Size( 196, 22 );
            compareToToolStripMenuItem.Text = "&Compare to";
            // 
            // toolStripMenuItem2
            // 
            toolStripMenuItem2.Name = "toolStripMenuItem2";
            toolStripMenuItem2.Size = new Size( 193, 6 );
            // 
            // exportToolStripMenuItem
            // 
            exportToolStripMenuItem.Name = "exportToolStripMenuItem";
            exportToolStripMenuItem.Size = new Size( 196, 22 );
            exportToolStripMenuItem.Text = "&Export...";
            exportToolStripMenuItem.Click += new EventHandler( OnExportClick );
            // 
            // toolStripMenuItem1
            // 
            toolStripMenuItem1.Name = "toolStripMenuItem1";
            toolStripMenuItem1.Size = new Size( 193, 6 );
            // 
            // deletePackageToolStripMenuItem
            // 
            deletePackageToolStripMenuItem.Image = Resources.delete_small;
            deletePackageToolStripMenuItem.Name = "deletePackageToolStripMenuItem";
            deletePackageToolStripMenuItem.Size = new Size( 196, 22 );
            deletePackageToolStripMenuItem.Text = "&Remove...";
            deletePackageToolStripMenuItem.Click += new EventHandler( OnDeleteSelected );
            // 
            // panel1
            // 
            panel1.BackColor = Color.FromArgb( 232, 232, 232 );
            panel1.Controls.Add( label1 );
            panel1.Dock = DockStyle.Bottom;
            panel1.Location = new Point( 0, 600 );
            panel1.Name = "panel1";
            panel1.Size = new Size( 292, 56 );
            panel1.TabIndex = 2;
            // 
            // label1
            // 
            label1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            label1.Location = new Point( 4, 7 );
            label1.Name = "label1";
            label1.Size = new Size( 285, 38 );
            label1.TabIndex = 0;
            label1.Text = "Select the Templates and click Upload to choose the environment to upload to.";
            // 
            // PromotionManagerTaskPane
            // 
            AutoScaleDimensions = new SizeF( 6F, 13F );
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.WhiteSmoke;
            Controls.Add( templateList );
            Controls.Add( panel1 );
            Controls.Add( mainToolStrip );
            Name = "PromotionManagerTaskPane";
            Size = new Size( 292, 656 );
            Load += new EventHandler( OnLoad );
            mainToolStrip.ResumeLayout( false );
            mainToolStrip.PerformLayout();
            contextMenuStrip.ResumeLayout( false );
            panel1.ResumeLayout( false );
            ResumeLayout( false );
        }
    }
}
