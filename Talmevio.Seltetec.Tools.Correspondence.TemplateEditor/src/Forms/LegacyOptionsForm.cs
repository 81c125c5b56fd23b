/*
 * Edits a TemplateLegacyOptions object in place. OnFormShown copies its values into the controls,
 * and OK writes them back only after ValidateForm accepts both text fields. If validation fails,
 * the form stays open and the object is left untouched. Cancel also leaves the object as it was.
 * The object passed in must not be null, because Shown reads it straight away.
 */
#region Data Services Assemblies

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
#endregion Data Services Assemblies


namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Forms
{
    public class LegacyOptionsForm : Form
    {

        #region Private Members
        /// <summary>
        /// The options object owned by the caller; this form changes its properties directly and
        /// makes no copy.
        /// </summary>
        private TemplateLegacyOptions legacyOptions;
        #endregion Private Members

        #region Designer Members
        private System.ComponentModel.IContainer components;
        private TextBox retainHoursTextBox;
        private Label label1;
        private CheckBox systemCheckBox;
        private TextBox returnDaysTextBox;
        private CheckBox externalCheckBox;
        private CheckBox returnExpectedCheckBox;
        private Label returnLabel;
        private Button okButton;
        private Button cancelButton;
        #endregion Designer Members

        #region Constructors
        public LegacyOptionsForm( TemplateLegacyOptions legacyOptions )
        {
            this.InitializeComponent();
            this.legacyOptions = legacyOptions;
        }
        #endregion Constructors

 
        #region Private Methods
        /// <summary>
        /// Gathers every problem first and shows them all in one message box. A failed TryParse
        /// leaves the value at 0, which passes the range test, so "abc" gives only the numeric
        /// message, while "10000" gives only the range message. Return Days is checked only for
        /// being numeric, so a negative number passes. It is checked even when its box is disabled.
        /// </summary>
        private bool ValidateForm()
        {
            List<string> errors = new List<string>();

            int numericHours;
            if ( !int.TryParse( retainHoursTextBox.Text, out numericHours ) )
                errors.Add( "Spool File Retain Hours must be numeric" );
            if ( numericHours > 9999 || numericHours < 0 )
                errors.Add( "Spool File Retain Hourse must be between 0 and 9999" );

            int numericDays;
            if ( !int.TryParse( returnDaysTextBox.Text, out numericDays ) )
                errors.Add( "Return Days must be numeric" );

            if ( errors.Count > 0 )
            {
                ErrorMessageBox.Show( "PensionGold - Validation Failed", String.Join( Environment.NewLine, errors.ToArray() ), null, this );
                return false;
            }
            return true;
        }
 
        #endregion Private Methods

        #region Protected Methods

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

        private void OnOKClick( object sender, EventArgs e )
        {
            // When validation fails, DialogResult is not set, so the dialog stays open for
            // correction.
            if ( this.ValidateForm() )
            {
                this.legacyOptions.ExternalDocument = this.externalCheckBox.Checked;
                this.legacyOptions.System = this.systemCheckBox.Checked;
                this.legacyOptions.ReturnExpected = this.returnExpectedCheckBox.Checked;
                // This int.Parse cannot fail, because ValidateForm has already parsed the same
                // text with TryParse, which also accepts surrounding whitespace.
                this.legacyOptions.ReturnDays = int.Parse( this.returnDaysTextBox.Text.Trim() );
                this.legacyOptions.SpoolRetainHours = int.Parse( this.retainHoursTextBox.Text.Trim() );
                this.DialogResult = DialogResult.OK;
            }
        }

        private void OnCancelClick( object sender, EventArgs e )
        {
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Setting Checked below raises CheckedChanged only if the value actually changes, so the
        /// enabled state is also set explicitly.
        /// </summary>
        private void OnFormShown( object sender, EventArgs e )
        {
            this.returnExpectedCheckBox.Checked = this.legacyOptions.ReturnExpected;
            this.returnDaysTextBox.Text = this.legacyOptions.ReturnDays.ToString();
            this.retainHoursTextBox.Text = this.legacyOptions.SpoolRetainHours.ToString();
            this.externalCheckBox.Checked = this.legacyOptions.ExternalDocument;
            this.systemCheckBox.Checked = this.legacyOptions.System;
            this.returnDaysTextBox.Enabled = this.legacyOptions.ReturnExpected;
        }

        private void OnReturnExpectedChecked( object sender, EventArgs e )
        {
            // Keeps the Return Days box usable only while a return is expected.
            this.returnDaysTextBox.Enabled = this.returnExpectedCheckBox.Checked;
        }

        #endregion Control Event Handlers

        #region Designer Methods

        private void InitializeComponent()
        {
            this.retainHoursTextBox = new TextBox();
            this.label1 = new Label();
            this.systemCheckBox = new CheckBox();
            this.returnDaysTextBox = new TextBox();
            this.externalCheckBox = new CheckBox();
            this.returnExpectedCheckBox = new CheckBox();
            this.returnLabel = new Label();
            this.okButton = new Button();
            this.cancelButton = new Button();
            this.SuspendLayout();
            // 
            // retainHoursTextBox
            // 
            this.retainHoursTextBox.Location = new Point( 366, 40 );
            this.retainHoursTextBox.Name = "retainHoursTextBox";
            this.retainHoursTextBox.Size = new Size( 62, 20 );
            this.retainHoursTextBox.TabIndex = 46;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point( 248, 44 );
            this.label1.Name = "label1";
            this.label1.Size = new Size( 103, 13 );
            this.label1.TabIndex = 47;
            this.label1.Text = "VPSX Retain Hours:";
            // 
            // systemCheckBox
            // 
            this.systemCheckBox.CheckAlign = ContentAlignment.MiddleRight;
            this.systemCheckBox.Location = new Point( 87, 19 );
            this.systemCheckBox.Name = "systemCheckBox";
            this.systemCheckBox.Size = new Size( 72, 17 );
            this.systemCheckBox.TabIndex = 41;
            this.systemCheckBox.Text = "System:";
            this.systemCheckBox.UseVisualStyleBackColor = true;
            // 
            // returnDaysTextBox
            // 
            this.returnDaysTextBox.Location = new Point( 145, 62 );
            this.returnDaysTextBox.Name = "returnDaysTextBox";
            this.returnDaysTextBox.Size = new Size( 62, 20 );
            this.returnDaysTextBox.TabIndex = 43;
            // 
            // externalCheckBox
            // 
            this.externalCheckBox.CheckAlign = ContentAlignment.MiddleRight;
            this.externalCheckBox.Location = new Point( 251, 17 );
            this.externalCheckBox.Name = "externalCheckBox";
            this.externalCheckBox.Size = new Size( 129, 17 );
            this.externalCheckBox.TabIndex = 44;
            this.externalCheckBox.Text = "External Document:";
            this.externalCheckBox.UseVisualStyleBackColor = true;
            // 
            // returnExpectedCheckBox
            // 
            this.returnExpectedCheckBox.CheckAlign = ContentAlignment.MiddleRight;
            this.returnExpectedCheckBox.Location = new Point( 40, 42 );
            this.returnExpectedCheckBox.Name = "returnExpectedCheckBox";
            this.returnExpectedCheckBox.Size = new Size( 119, 17 );
            this.returnExpectedCheckBox.TabIndex = 42;
            this.returnExpectedCheckBox.Text = "Return Expected:";
            this.returnExpectedCheckBox.UseVisualStyleBackColor = true;
            this.returnExpectedCheckBox.CheckedChanged += new EventHandler( this.OnReturnExpectedChecked );
            // 
            // returnLabel
            // 
            this.returnLabel.AutoSize = true;
            this.returnLabel.Location = new Point( 62, 65 );
            this.returnLabel.Name = "returnLabel";
            this.returnLabel.Size = new Size( 69, 13 );
            this.returnLabel.TabIndex = 45;
            this.returnLabel.Text = "Return Days:";
            // 
            // okButton
            // 
            this.okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.okButton.Location = new Point( 160, 111 );
            this.okButton.Name = "okButton";
            this.okButton.Size = new Size( 75, 23 );
            this.okButton.TabIndex = 48;
            this.okButton.Text = "&OK";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new EventHandler( this.OnOKClick );
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new Point( 241, 111 );
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new Size( 75, 23 );
            this.cancelButton.TabIndex = 49;
            this.cancelButton.Text = "&Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new EventHandler( this.OnCancelClick );
            // 
            // LegacyOptionsForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new SizeF( 6f, 13f );
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new Size( 469, 146 );
            this.Controls.Add( this.cancelButton );
            this.Controls.Add( this.okButton );
            this.Controls.Add( this.retainHoursTextBox );
            this.Controls.Add( this.label1 );
            this.Controls.Add( this.systemCheckBox );
            this.Controls.Add( this.returnDaysTextBox );
            this.Controls.Add( this.externalCheckBox );
            this.Controls.Add( this.returnExpectedCheckBox );
            this.Controls.Add( this.returnLabel );
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LegacyOptionsForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Advanced Options";
            this.Shown += new EventHandler( this.OnFormShown );
            this.ResumeLayout( false );
            this.PerformLayout();
        }

        #endregion Designer Methods
    }
}
