// Stand-in for Office's ribbon interop interfaces (Microsoft.Office.Core): IRibbonExtensibility, IRibbonUI, IRibbonControl.
using System.Runtime.InteropServices;

namespace Microsoft.Office.Core
{
    [ComImport, Guid("6C3E1A10-5D1B-4F5E-9A0B-3B1F7E0A0101")]
    public interface IRibbonExtensibility
    {
        string GetCustomUI([In] string RibbonID);
    }

    /// <summary>
    /// Office's IRibbonUI also has InvalidateControlMso and ActivateTabMso, which are absent here.
    /// </summary>
    [ComImport, Guid("6C3E1A10-5D1B-4F5E-9A0B-3B1F7E0A0102")]
    public interface IRibbonUI
    {
        void Invalidate();

        void InvalidateControl([In] string ControlID);

        void ActivateTab([In] string ControlID);
    }

    [ComImport, Guid("6C3E1A10-5D1B-4F5E-9A0B-3B1F7E0A0103")]
    public interface IRibbonControl
    {
        string Id { get; }

        object Context { get; }

        string Tag { get; }
    }
}
