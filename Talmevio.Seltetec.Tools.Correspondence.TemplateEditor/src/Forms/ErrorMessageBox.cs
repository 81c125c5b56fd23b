using System;
using System.Windows.Forms;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Forms
{
    /// <summary>
    /// Shows an error modally over the given owner. With an exception and no message, the
    /// exception's message is shown; the innermost exception's message is added when it differs.
    /// </summary>
    public static class ErrorMessageBox
    {
        private const string DefaultTitle = "PensionGold";

        public static void Show(string message)
        {
            Show(DefaultTitle, message, null, null);
        }

        public static void Show(string message, IWin32Window owner)
        {
            Show(DefaultTitle, message, null, owner);
        }

        public static void Show(Exception exception, IWin32Window owner)
        {
            Show(DefaultTitle, null, exception, owner);
        }

        public static void Show(string message, Exception exception, IWin32Window owner)
        {
            Show(DefaultTitle, message, exception, owner);
        }

        public static void Show(string title, string message, Exception exception, IWin32Window owner)
        {
            string text = string.IsNullOrEmpty(message) && exception != null ? exception.Message : message;
            var baseException = exception?.GetBaseException();
            if (baseException != null && baseException.Message != text)
            {
                text += Environment.NewLine + Environment.NewLine + baseException.Message;
            }
            // A wrapper around no window (handle 0) stands for no owner.
            MessageBox.Show(owner?.Handle == IntPtr.Zero ? null : owner, text, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
