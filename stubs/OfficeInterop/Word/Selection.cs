// Stand-in for Word's interop Selection, Range, Fields and Field interfaces (Microsoft.Office.Interop.Word).
using System.Collections;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word
{
    [ComImport, Guid("6C3E1A10-5D1B-4F5E-9A0B-3B1F7E0A000A")]
    public interface Selection
    {
        Fields Fields { get; }

        Range Range { get; }

        /// <summary>
        /// In Word, Selection.Start and End can also be set; here both are read-only.
        /// </summary>
        int Start { get; }

        int End { get; }

        void SetRange([In] int Start, [In] int End);

        void TypeText([In] string Text);
    }

    [ComImport, Guid("6C3E1A10-5D1B-4F5E-9A0B-3B1F7E0A000B")]
    public interface Range
    {
        int Start { get; }

        string Text { get; set; }

        Fields Fields { get; }
    }

    [ComImport, Guid("6C3E1A10-5D1B-4F5E-9A0B-3B1F7E0A000C")]
    public interface Fields : IEnumerable
    {
        int Count { get; }

        Field this[int Index] { get; }

        Field Add([In] Range Range, [In, Optional] ref object Type, [In, Optional] ref object Text, [In, Optional] ref object PreserveFormatting);
    }

    [ComImport, Guid("6C3E1A10-5D1B-4F5E-9A0B-3B1F7E0A000D")]
    public interface Field
    {
        WdFieldType Type { get; }

        Range Result { get; }

        Range Code { get; }

        void Select();
    }
}
