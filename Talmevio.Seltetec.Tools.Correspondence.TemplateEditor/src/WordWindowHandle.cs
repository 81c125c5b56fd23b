/*
 * Finds Word's top-level window by class name and the application's caption, and wraps the handle
 * as an IWin32Window so dialogs can be owned by Word.
 */
#region Using Directives

using System.Runtime.InteropServices;
using System.Windows.Forms;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Utility;
using Microsoft.Office.Interop.Word;

#endregion

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor
{
    public static class WordWindowHandle
    {
        /// <summary>
        /// Reading Caption over COM can throw COMException, so the lookup is tried up to five
        /// times, and null is returned after five failures. If no window matches, FindWindow gives
        /// a zero handle, which is still wrapped.
        /// </summary>
        public static IWin32Window Get(Microsoft.Office.Interop.Word.Application applicationObject)
        {
            IWin32Window win32Window = null;
            int retryCount = 5;
            while (retryCount > 0)
            {
                try
                {
                    win32Window = new WindowWrapper(FindWindow(WordClassName, applicationObject.Caption));
                    break;
                }
                catch (COMException)
                {
                    retryCount--;
                    continue;
                }
            }
            return win32Window;
        }

        #region Declarations

        [DllImport("user32", CharSet = CharSet.Auto)]
        private static extern System.IntPtr FindWindow(string lpClassName, string lpWindowName);


        private const string WordClassName = "OpusApp";

        #endregion
    }

    /// <summary>
    /// A window handle given to Windows Forms as the owner of a dialog.
    /// </summary>
    public class WindowWrapper : IWin32Window
    {
        public System.IntPtr Handle { get; private set; }

        public WindowWrapper(System.IntPtr handle)
        {
            Handle = handle;
        }
    }
}
