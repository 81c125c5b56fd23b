namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Forms
{
    partial class ParameterPromptForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ParameterPromptForm));
            this.controlPanel = new System.Windows.Forms.Panel();
            this.flowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.saveTestLinkLabel = new System.Windows.Forms.LinkLabel();
            this.loadTestLinkLabel = new System.Windows.Forms.LinkLabel();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.parametersHolderPanel = new System.Windows.Forms.Panel();
            this.parametersPanel = new System.Windows.Forms.TableLayoutPanel();
            this.controlPanel.SuspendLayout();
            this.flowLayoutPanel.SuspendLayout();
            this.parametersHolderPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // controlPanel
            // 
            this.controlPanel.BackColor = System.Drawing.SystemColors.Window;
            this.controlPanel.Controls.Add(this.flowLayoutPanel);
            this.controlPanel.Controls.Add(this.okButton);
            this.controlPanel.Controls.Add(this.cancelButton);
            this.controlPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.controlPanel.Font = new System.Drawing.Font("Segoe UI", 8.25F);
            this.controlPanel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(25)))), ((int)(((byte)(74)))), ((int)(((byte)(138)))));
            this.controlPanel.Location = new System.Drawing.Point(0, 227);
            this.controlPanel.Name = "controlPanel";
            this.controlPanel.Size = new System.Drawing.Size(496, 42);
            this.controlPanel.TabIndex = 2;
            // 
            // flowLayoutPanel
            // 
            this.flowLayoutPanel.AutoSize = true;
            this.flowLayoutPanel.Controls.Add(this.saveTestLinkLabel);
            this.flowLayoutPanel.Controls.Add(this.loadTestLinkLabel);
            this.flowLayoutPanel.Location = new System.Drawing.Point(12, 7);
            this.flowLayoutPanel.Name = "flowLayoutPanel";
            this.flowLayoutPanel.Size = new System.Drawing.Size(160, 24);
            this.flowLayoutPanel.TabIndex = 7;
            // 
            // saveTestLinkLabel
            // 
            this.saveTestLinkLabel.AutoSize = true;
            this.saveTestLinkLabel.Location = new System.Drawing.Point(3, 0);
            this.saveTestLinkLabel.Name = "saveTestLinkLabel";
            this.saveTestLinkLabel.Size = new System.Drawing.Size(53, 13);
            this.saveTestLinkLabel.TabIndex = 4;
            this.saveTestLinkLabel.TabStop = true;
            this.saveTestLinkLabel.Text = "Save Test";
            this.saveTestLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnSaveTestLinkLabelClick);
            // 
            // loadTestLinkLabel
            // 
            this.loadTestLinkLabel.AutoSize = true;
            this.loadTestLinkLabel.Location = new System.Drawing.Point(62, 0);
            this.loadTestLinkLabel.Name = "loadTestLinkLabel";
            this.loadTestLinkLabel.Size = new System.Drawing.Size(55, 13);
            this.loadTestLinkLabel.TabIndex = 5;
            this.loadTestLinkLabel.TabStop = true;
            this.loadTestLinkLabel.Text = "Load Test";
            this.loadTestLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnLoadTestLinkLabelClicked);
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.Location = new System.Drawing.Point(328, 7);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 6;
            this.okButton.Text = "&OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.OnOKClicked);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(409, 7);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 6;
            this.cancelButton.Text = "&Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.OnCancelClicked);
            // 
            // parametersHolderPanel
            // 
            this.parametersHolderPanel.Controls.Add(this.parametersPanel);
            this.parametersHolderPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.parametersHolderPanel.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.parametersHolderPanel.Location = new System.Drawing.Point(0, 0);
            this.parametersHolderPanel.Name = "parametersHolderPanel";
            this.parametersHolderPanel.Size = new System.Drawing.Size(496, 227);
            this.parametersHolderPanel.TabIndex = 3;
            // 
            // parametersPanel
            // 
            this.parametersPanel.AutoScroll = true;
            this.parametersPanel.BackColor = System.Drawing.SystemColors.Window;
            this.parametersPanel.ColumnCount = 2;
            this.parametersPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.parametersPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.parametersPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.parametersPanel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(25)))), ((int)(((byte)(74)))), ((int)(((byte)(138)))));
            this.parametersPanel.Location = new System.Drawing.Point(0, 0);
            this.parametersPanel.Name = "parametersPanel";
            this.parametersPanel.Padding = new System.Windows.Forms.Padding(8);
            this.parametersPanel.RowCount = 2;
            this.parametersPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.parametersPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.parametersPanel.Size = new System.Drawing.Size(496, 227);
            this.parametersPanel.TabIndex = 2;
            // 
            // ParameterPromptForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(496, 269);
            this.Controls.Add(this.parametersHolderPanel);
            this.Controls.Add(this.controlPanel);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ParameterPromptForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Input Parameters";
            this.Load += new System.EventHandler(this.OnLoad);
            this.controlPanel.ResumeLayout(false);
            this.controlPanel.PerformLayout();
            this.flowLayoutPanel.ResumeLayout(false);
            this.flowLayoutPanel.PerformLayout();
            this.parametersHolderPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel controlPanel;
        private System.Windows.Forms.Panel parametersHolderPanel;
        private System.Windows.Forms.TableLayoutPanel parametersPanel;
        private System.Windows.Forms.LinkLabel loadTestLinkLabel;
        private System.Windows.Forms.LinkLabel saveTestLinkLabel;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel;
    }
}
