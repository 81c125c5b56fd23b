// Stand-in for Word's interop Application interface and its application events (Microsoft.Office.Interop.Word).
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word
{
    [ComImport, Guid("6C3E1A10-5D1B-4F5E-9A0B-3B1F7E0A0001")]
    public interface _Application
    {
        Documents Documents { get; }

        Windows Windows { get; }

        Document ActiveDocument { get; }

        Window ActiveWindow { get; }

        Selection Selection { get; }

        Dialogs Dialogs { get; }

        string Version { get; }

        string Caption { get; }
    }

    public delegate void ApplicationEvents4_DocumentOpenEventHandler(Document Doc);

    public delegate void ApplicationEvents4_DocumentBeforeCloseEventHandler(Document Doc, ref bool Cancel);

    public delegate void ApplicationEvents4_DocumentBeforePrintEventHandler(Document Doc, ref bool Cancel);

    public delegate void ApplicationEvents4_DocumentBeforeSaveEventHandler(Document Doc, ref bool SaveAsUI, ref bool Cancel);

    [ComVisible(false)]
    public interface ApplicationEvents4_Event
    {
        event ApplicationEvents4_DocumentOpenEventHandler DocumentOpen;

        event ApplicationEvents4_DocumentBeforeCloseEventHandler DocumentBeforeClose;

        event ApplicationEvents4_DocumentBeforePrintEventHandler DocumentBeforePrint;

        event ApplicationEvents4_DocumentBeforeSaveEventHandler DocumentBeforeSave;
    }

    /// <summary>
    /// Word's interop gives Application a CoClass attribute, so new Application() starts Word. This
    /// stub has none, so that expression does not compile here.
    /// </summary>
    [ComImport, Guid("6C3E1A10-5D1B-4F5E-9A0B-3B1F7E0A0001")]
    public interface Application : _Application, ApplicationEvents4_Event
    {
    }
}
