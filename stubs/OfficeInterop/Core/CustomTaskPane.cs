// Stand-in for Office's custom task pane interop types (Microsoft.Office.Core): ICustomTaskPaneConsumer, ICTPFactory, CustomTaskPane.
using System.Runtime.InteropServices;

namespace Microsoft.Office.Core
{
    /// <summary>
    /// Office asks an add-in for this interface by Office's own IID, not this GUID. So a class that
    /// implements it here never gets a CTPFactoryAvailable call.
    /// </summary>
    [ComImport, Guid("6C3E1A10-5D1B-4F5E-9A0B-3B1F7E0A0104")]
    public interface ICustomTaskPaneConsumer
    {
        void CTPFactoryAvailable([In] ICTPFactory CTPFactoryInst);
    }

    [ComImport, Guid("6C3E1A10-5D1B-4F5E-9A0B-3B1F7E0A0105")]
    public interface ICTPFactory
    {
        CustomTaskPane CreateCTP([In] string CTPAxID, [In] string CTPTitle, [In, Optional] object CTPParentWindow);
    }

    [ComImport, Guid("6C3E1A10-5D1B-4F5E-9A0B-3B1F7E0A0106")]
    public interface _CustomTaskPane
    {
        bool Visible { get; set; }

        object Window { get; }

        object ContentControl { get; }

        void Delete();
    }

    public delegate void _CustomTaskPaneEvents_VisibleStateChangeEventHandler(CustomTaskPane CustomTaskPaneInst);

    [ComVisible(false)]
    public interface _CustomTaskPaneEvents_Event
    {
        event _CustomTaskPaneEvents_VisibleStateChangeEventHandler VisibleStateChange;
    }

    [ComImport, Guid("6C3E1A10-5D1B-4F5E-9A0B-3B1F7E0A0106")]
    public interface CustomTaskPane : _CustomTaskPane, _CustomTaskPaneEvents_Event
    {
    }
}
