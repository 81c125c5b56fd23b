// Stand-in for Word's interop Windows, Window, View, Dialogs and Dialog interfaces (Microsoft.Office.Interop.Word).
using System.Collections;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word
{
    /// <summary>
    /// Word's Windows also has Count, Item and Add, none of which this stub declares.
    /// </summary>
    [ComImport, Guid("6C3E1A10-5D1B-4F5E-9A0B-3B1F7E0A0005")]
    public interface Windows : IEnumerable
    {
    }

    [ComImport, Guid("6C3E1A10-5D1B-4F5E-9A0B-3B1F7E0A0006")]
    public interface Window
    {
        Document Document { get; }

        View View { get; }

        string Caption { get; }

        void SetFocus();

        void Close([In, Optional] ref object SaveChanges, [In, Optional] ref object RouteDocument);

        void ScrollIntoView([In] object obj, [In, Optional] ref object Start);
    }

    [ComImport, Guid("6C3E1A10-5D1B-4F5E-9A0B-3B1F7E0A0007")]
    public interface View
    {
        bool ReadingLayout { get; set; }
    }

    [ComImport, Guid("6C3E1A10-5D1B-4F5E-9A0B-3B1F7E0A0008")]
    public interface Dialogs
    {
        Dialog this[WdWordDialog Index] { get; }
    }

    [ComImport, Guid("6C3E1A10-5D1B-4F5E-9A0B-3B1F7E0A0009")]
    public interface Dialog
    {
        int Show([In, Optional] ref object TimeOut);

        void Execute();
    }
}
