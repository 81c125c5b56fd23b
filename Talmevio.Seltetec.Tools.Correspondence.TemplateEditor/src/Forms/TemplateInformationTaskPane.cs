/*
 * Shows one template record's name in a header and its fields as labelled lines in a read-only
 * text box, inside a user control exposed to COM. Assigning CurrentTemplate hooks the record's
 * Updated event and rebuilds the text, every later update rebuilds it again on the UI thread, and
 * Close unhooks the handler. The control also keeps the running product of the scale factors
 * WinForms applies to it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Properties;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Forms
{
    /// <summary>
    /// Task Pane that shows the details of the template open in its window.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ProgId("SeltetecTemplateEditorWord2007.TemplateInformationTaskPane")]
    public class TemplateInformationTaskPane : UserControl, ITemplateTaskPane
    {
        #region ITemplateTaskPane Members

        /// <summary>
        /// Starts at 1 by 1 so the first ScaleControl call leaves exactly the factor passed in.
        /// </summary>
        public SizeF EffectiveScaleFactor { get; internal set; } = new SizeF(1, 1);

        public ITemplateRecord CurrentTemplate
        {
            get
            {
                return currentTemplate;
            }
            // Setting a template subscribes to its Updated event so the details follow its
            // changes. Close detaches from whichever template is current at that moment.
            set
            {
                currentTemplate = value;
                currentTemplate.Updated += new EventHandler(OnTemplateUpdated);
                UpdateDisplay();
            }
        }

        public TemplateEditor TemplateEditor { get; set; }

        #endregion
        #region Variables
        private ITemplateRecord currentTemplate;
        private Panel headerPanel;
        private PictureBox headerPicture;
        private Label headerLabel;
        private TextBox detailsText;
        #endregion
        #region Constructors
        public TemplateInformationTaskPane()
        {
            InitializeComponent();
        }
        #endregion
        #region Event Handlers
        /// <summary>
        /// Rebuilds the whole text rather than patching the one field that changed.
        /// </summary>
        private void OnTemplateUpdated(object sender, EventArgs e)
        {
            UpdateDisplay();
        }
        #endregion

        public void Close()
        {
            if (currentTemplate != null)
            {
                currentTemplate.Updated -= OnTemplateUpdated;
            }
        }

        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            base.ScaleControl(factor, specified);

            // Factors multiply rather than replace, so a 1.5 scaling followed by 1.25 leaves a
            // width factor of 1.875.
            EffectiveScaleFactor = new SizeF(EffectiveScaleFactor.Width * factor.Width,
                                             EffectiveScaleFactor.Height * factor.Height);
        }

        #region Methods

        /// <summary>
        /// Lists the template's details, one line each; a value too long for the pane wraps.
        /// </summary>
        private void UpdateDisplay()
        {
            // Updated may be raised off the UI thread.
            if (InvokeRequired)
            {
                // BeginInvoke queues the call and returns at once; the queued run reads whatever
                // template is current when it executes.
                BeginInvoke(new Action(UpdateDisplay));
                return;
            }

            // Cleared first so each rebuild replaces the previous lines instead of appending after
            // them.
            detailsText.Clear();
            if (currentTemplate != null)
            {
                headerLabel.Text = currentTemplate.Name;
                AddDetail("Name", currentTemplate.Name);
                AddDetail("Description", currentTemplate.Description);
                AddDetail("Data Contract", currentTemplate.DataContract);
                AddDetail("Retain Hours", currentTemplate.RetainHours.ToString());
                AddDetail("System Template", currentTemplate.SystemFlag ? "Yes" : "No");
                AddDetail("Template ID", currentTemplate.TemplateID.ToString());
                // A template opened from the back end holds its document key only once its
                // settings were read or saved.
                if (currentTemplate.DocumentKey != Guid.Empty)
                    AddDetail("Document Key", currentTemplate.DocumentKey.ToString());
            }
        }

        private void AddDetail(string property, string value)
        {
            // A line break goes in front of every detail but the first, so the text has no leading
            // or trailing blank line: after "Name: A", adding Description puts "Description: B" on
            // the next line.
            detailsText.AppendText((detailsText.TextLength > 0 ? Environment.NewLine : "") + property + ": " + value);
        }
        #endregion

        /// <summary>
        /// detailsText is added before headerPanel so the Top-docked header claims its 56-pixel
        /// strip first and the Fill-docked text takes the rest.
        /// </summary>
        private void InitializeComponent()
        {
            headerPanel = new Panel();
            headerPicture = new PictureBox();
            headerLabel = new Label();
            detailsText = new TextBox();
            headerPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)headerPicture).BeginInit();
            SuspendLayout();
            // 
            // headerPanel
            // 
            headerPanel.BackColor = Color.FromArgb(232, 232, 232);
            headerPanel.Controls.Add(headerLabel);
            headerPanel.Controls.Add(headerPicture);
            headerPanel.Dock = DockStyle.Top;
            headerPanel.Location = new Point(0, 0);
            headerPanel.Name = "headerPanel";
            headerPanel.Size = new Size(292, 56);
            headerPanel.TabIndex = 0;
            // 
            // headerPicture
            // 
            headerPicture.Image = Resources.information_large;
            headerPicture.Location = new Point(4, 4);
            headerPicture.Name = "headerPicture";
            headerPicture.Size = new Size(48, 48);
            headerPicture.SizeMode = PictureBoxSizeMode.Zoom;
            headerPicture.TabIndex = 0;
            headerPicture.TabStop = false;
            // 
            // headerLabel
            // 
            headerLabel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            headerLabel.Font = new Font("Segoe UI", 12F, FontStyle.Regular);
            headerLabel.ForeColor = Color.FromArgb(25, 74, 138);
            headerLabel.Location = new Point(58, 4);
            headerLabel.Name = "headerLabel";
            headerLabel.Size = new Size(230, 48);
            headerLabel.TabIndex = 1;
            headerLabel.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // detailsText
            // 
            detailsText.BackColor = SystemColors.Window;
            detailsText.Dock = DockStyle.Fill;
            detailsText.Location = new Point(0, 56);
            detailsText.Multiline = true;
            detailsText.Name = "detailsText";
            detailsText.ReadOnly = true;
            detailsText.ScrollBars = ScrollBars.Vertical;
            detailsText.Size = new Size(292, 544);
            detailsText.TabIndex = 1;
            // 
            // TemplateInformationTaskPane
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(detailsText);
            Controls.Add(headerPanel);
            Name = "TemplateInformationTaskPane";
            Size = new Size(292, 600);
            headerPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)headerPicture).EndInit();
            ResumeLayout(false);
        }
    }
}
