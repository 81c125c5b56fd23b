/*
 * Fills a read-only details list from the template's History XML. Each Log element becomes one
 * row: the timestamp converted to local time, then the user, the machine and the entry text, which
 * also serves as the row's tooltip. Rows are sorted by the parsed timestamp. The title and the
 * heading are built from the template's name and origin, and the close button acts as both accept
 * and cancel.
 */
#region Data Services Assemblies

using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Promotion;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Properties;
#endregion Data Services Assemblies


namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Forms
{
    /// <summary>
    /// Lists the log entries kept with an offline template (downloads, exports, imports,
    /// promotions), oldest first, in local time.
    /// </summary>
    public class OfflineTemplateHistoryForm : Form
    {
        #region Designer Members

        private ListView historyList;
        private ColumnHeader dateColumn;
        private ColumnHeader userColumn;
        private ColumnHeader machineColumn;
        private ColumnHeader entryColumn;
        private Label instructionsLabel;
        private PictureBox pictureBox1;
        private Button closeButton;
        #endregion Designer Members

        #region Constructors

        public OfflineTemplateHistoryForm( IOfflineTemplateInfo template )
        {
            this.InitializeComponent();

            this.Text = string.Format( "History of {0}", template.Name );
            this.instructionsLabel.Text = string.Format( "These are the recorded actions on \"{0}\", downloaded from {1}.", template.Name, template.Origin );

            // History is the Log.xml extract of the template: <ArchiveLog><Log timestamp user
            // machineName context>text</Log>...</ArchiveLog>.
            if ( template.History != null )
            {
                // Descendants finds Log elements at any depth. The timestamp is parsed here for
                // sorting and again for display. A Log without a timestamp attribute, or with one
                // DateTime.Parse cannot read, throws and ends the constructor.
                foreach ( XElement entry in template.History.Descendants( "Log" ).OrderBy( l => DateTime.Parse( l.Attribute( "timestamp" ).Value ) ) )
                {
                    // ToLocalTime treats a value parsed without a zone designator (Unspecified
                    // kind) as UTC. The "g" format gives the short date and short time of the
                    // current culture.
                    ListViewItem item = this.historyList.Items.Add( DateTime.Parse( entry.Attribute( "timestamp" ).Value ).ToLocalTime().ToString( "g" ) );
                    // The explicit string cast yields null instead of throwing when the attribute
                    // is missing.
                    item.SubItems.Add( (string)entry.Attribute( "user" ) );
                    item.SubItems.Add( (string)entry.Attribute( "machineName" ) );
                    item.SubItems.Add( entry.Value );
                    item.ToolTipText = entry.Value;
                }
            }
        }

        #endregion Constructors

        #region Designer Methods

        private void InitializeComponent()
        {
            this.historyList = new ListView();
            this.dateColumn = new ColumnHeader();
            this.userColumn = new ColumnHeader();
            this.machineColumn = new ColumnHeader();
            this.entryColumn = new ColumnHeader();
            this.instructionsLabel = new Label();
            this.closeButton = new Button();
            this.pictureBox1 = new PictureBox();
            ( (System.ComponentModel.ISupportInitialize)this.pictureBox1 ).BeginInit();
            this.SuspendLayout();
            // 
            // historyList
            // 
            this.historyList.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.historyList.Columns.AddRange( new ColumnHeader[] { this.dateColumn, this.userColumn, this.machineColumn, this.entryColumn } );
            this.historyList.FullRowSelect = true;
            this.historyList.Location = new Point( 12, 63 );
            this.historyList.Name = "historyList";
            this.historyList.ShowItemToolTips = true;
            this.historyList.Size = new Size( 680, 282 );
            this.historyList.TabIndex = 2;
            this.historyList.View = View.Details;
            // 
            // dateColumn
            // 
            this.dateColumn.Text = "Date";
            this.dateColumn.Width = 120;
            // 
            // userColumn
            // 
            this.userColumn.Text = "User";
            this.userColumn.Width = 120;
            // 
            // machineColumn
            // 
            this.machineColumn.Text = "Machine";
            this.machineColumn.Width = 100;
            // 
            // entryColumn
            // 
            this.entryColumn.Text = "Action";
            this.entryColumn.Width = 336;
            // 
            // instructionsLabel
            // 
            this.instructionsLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.instructionsLabel.Location = new Point( 81, 18 );
            this.instructionsLabel.Name = "instructionsLabel";
            this.instructionsLabel.Size = new Size( 611, 31 );
            this.instructionsLabel.TabIndex = 3;
            // 
            // closeButton
            // 
            this.closeButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.closeButton.DialogResult = DialogResult.Cancel;
            this.closeButton.Location = new Point( 617, 351 );
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new Size( 75, 23 );
            this.closeButton.TabIndex = 5;
            this.closeButton.Text = "&Close";
            this.closeButton.UseVisualStyleBackColor = true;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = Resources.history;
            this.pictureBox1.Location = new Point( 12, 7 );
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size( 52, 50 );
            this.pictureBox1.TabIndex = 4;
            this.pictureBox1.TabStop = false;
            // 
            // OfflineTemplateHistoryForm
            // 
            this.AcceptButton = this.closeButton;
            this.AutoScaleDimensions = new SizeF( 6f, 13f );
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.closeButton;
            this.ClientSize = new Size( 704, 386 );
            this.Controls.Add( this.closeButton );
            this.Controls.Add( this.pictureBox1 );
            this.Controls.Add( this.instructionsLabel );
            this.Controls.Add( this.historyList );
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new Size( 720, 425 );
            this.Name = "OfflineTemplateHistoryForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            ( (System.ComponentModel.ISupportInitialize)this.pictureBox1 ).EndInit();
            this.ResumeLayout( false );
        }

        #endregion Designer Methods
    }
}
