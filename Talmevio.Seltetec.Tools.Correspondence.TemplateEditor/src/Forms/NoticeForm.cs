/*
 * Shows a modal notice unless the user has opted out of it earlier. The static Show reads the
 * named DWORD from the given key and returns at once when it holds a non-zero int. Otherwise it
 * shows the dialog and, after it closes, writes 1 there if the box was ticked.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Forms
{
    /// <summary>
    /// An information notice with a "do not show again" box. Ticking it stores 1 in the named
    /// registry value, and a notice whose value is set is no longer shown.
    /// </summary>
    public class NoticeForm : Form
    {
        private Label messageLabel;
        private CheckBox ignoreCheckBox;
        private Button okButton;

        private NoticeForm(string title, string message)
        {
            InitializeComponent();
            this.Text = title;
            this.messageLabel.Text = message;
        }

        /// <param name="registryRoot">Full key name, starting with the hive, e.g. HKEY_CURRENT_USER\Software\...</param>
        public static void Show(IWin32Window owner, string registryRoot, string title, string message, string ignoreValueName)
        {
            // Registry.GetValue returns null for a missing key and the default 0 for a missing
            // value, and neither passes the non-zero int test. A value of another type fails the
            // pattern too, so in all these cases the notice is shown.
            if (Registry.GetValue(registryRoot, ignoreValueName, 0) is int ignore && ignore != 0)
                return;

            using (var form = new NoticeForm(title, message))
            {
                form.ShowDialog(owner);
                // The box is read after ShowDialog returns but inside the using block, before the
                // form is disposed.
                if (form.ignoreCheckBox.Checked)
                    Registry.SetValue(registryRoot, ignoreValueName, 1, RegistryValueKind.DWord);
            }
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.messageLabel = new System.Windows.Forms.Label();
            this.ignoreCheckBox = new System.Windows.Forms.CheckBox();
            this.okButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // messageLabel
            // 
            this.messageLabel.Location = new System.Drawing.Point(12, 12);
            this.messageLabel.Name = "messageLabel";
            this.messageLabel.Size = new System.Drawing.Size(360, 80);
            this.messageLabel.TabIndex = 0;
            // 
            // ignoreCheckBox
            // 
            this.ignoreCheckBox.AutoSize = true;
            this.ignoreCheckBox.Location = new System.Drawing.Point(12, 104);
            this.ignoreCheckBox.Name = "ignoreCheckBox";
            this.ignoreCheckBox.TabIndex = 1;
            this.ignoreCheckBox.Text = "&Do not show this message again";
            this.ignoreCheckBox.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(297, 100);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 2;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // NoticeForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.okButton;
            this.ClientSize = new System.Drawing.Size(384, 135);
            this.Controls.Add(this.messageLabel);
            this.Controls.Add(this.ignoreCheckBox);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NoticeForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
