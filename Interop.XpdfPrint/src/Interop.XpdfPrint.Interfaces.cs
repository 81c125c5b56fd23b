/*
 * Declares managed views of two COM interfaces and three delegate types so .NET code can call a
 * COM component without hand-written marshaling. IXpdfPrint carries outgoing calls. The runtime
 * supplies each method body (InternalCall, Runtime), calls through the COM object's vtable,
 * converts strings to and from BSTRs and turns failing HRESULTs into exceptions. IXpdfPrintEvents
 * is the callback surface, reached through IDispatch by DispId. The delegates in the second
 * namespace block repeat its three signatures. GUIDs, DispIds and the declaration order of
 * IXpdfPrint must match the component's own definitions, because COM matches these and not the C#
 * names.
 */
namespace Interop.XpdfPrint
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.InteropServices.ComTypes;

    /// <summary>
    /// A dispatch-only callback interface: InterfaceIsIDispatch exposes nothing beyond IDispatch,
    /// so each call arrives through IDispatch::Invoke and is routed by its DispId. The numbers 1 to
    /// 3 must therefore match what the component fires, while the order of methods here does not
    /// matter. The GUID is the identity COM uses when this interface is requested, so changing it
    /// breaks the match with the component's declaration.
    /// </summary>
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [Guid("0EB61261-C76E-45A6-837F-AB1492962388")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IXpdfPrintEvents
    {
        
        /// <summary>
        /// Bound to DispId 1. The six arguments arrive packed in the Invoke call and are unpacked
        /// by the runtime into these 32-bit ints in declaration order.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(1)]
        [PreserveSig()]
        void gdiOverlay([In] int dc, [In] int pageNum, [In] int pageWidth, [In] int pageHeight, [In] int hDPI, [In] int vDPI);
        
        /// <summary>
        /// Dispatch arguments are positional, so reordering nextPage, firstPage and lastPage here
        /// would silently swap the values a handler receives, with no compile or runtime error.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(2)]
        [PreserveSig()]
        void printStatus([In] int nextPage, [In] int firstPage, [In] int lastPage);
        
        /// <summary>
        /// msg arrives as a BSTR that the runtime copies into a managed string for the handler.
        /// Because the parameter is In, the BSTR stays owned by the caller and nothing is written
        /// back.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(3)]
        [PreserveSig()]
        void errorMsg([In] int category, [In] int pos, [In, MarshalAs(UnmanagedType.BStr)] string msg);
    }

    /// <summary>
    /// With no InterfaceType attribute the runtime treats this interface as dual, so early-bound
    /// calls use vtable slots assigned by declaration order after the seven IUnknown and IDispatch
    /// slots. DispIds serve only late binding and are not sequential. Example: getPaperSize is the
    /// ninth method declared, so it uses slot 7 + 8 = 15, while its DispId is 148; moving, adding
    /// or removing any method shifts every later slot.
    /// </summary>
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [Guid("7A467A60-7705-11D7-BD2E-08004608C318")]
    public interface IXpdfPrint
    {
        
        /// <summary>
        /// No IXpdfPrint method uses PreserveSig, so the runtime checks each native HRESULT. A
        /// failure code is thrown as an exception, and the int seen here is taken from the native
        /// method's trailing out, retval parameter.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(1)]
        int getNumPrinters();
        
        /// <summary>
        /// The returned BSTR is converted to a managed string and then freed by the marshaler, so
        /// the caller gets an ordinary string and has no native memory to release.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(2)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string getPrinterName([In] int printerIdx);
        
        /// <summary>
        /// Bin, paper and media-type queries identify the printer by its name string, not by the
        /// index used with getPrinterName, so a name returned there can be passed straight in.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(3)]
        int getNumBins([In, MarshalAs(UnmanagedType.BStr)] string printerName);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(4)]
        int getBinID([In, MarshalAs(UnmanagedType.BStr)] string printerName, [In] int binIdx);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(5)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string getBinName([In, MarshalAs(UnmanagedType.BStr)] string printerName, [In] int binIdx);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(45)]
        int getNumPapers([In, MarshalAs(UnmanagedType.BStr)] string printerName);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(46)]
        int getPaperID([In, MarshalAs(UnmanagedType.BStr)] string printerName, [In] int paperIdx);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(47)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string getPaperName([In, MarshalAs(UnmanagedType.BStr)] string printerName, [In] int paperIdx);
        
        /// <summary>
        /// width and height are marshaled as pointers to 32-bit ints that the native method fills.
        /// When the HRESULT fails, the exception is raised instead and neither value reaches the
        /// caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(148)]
        void getPaperSize([In, MarshalAs(UnmanagedType.BStr)] string printerName, [In] int paperIdx, out int width, out int height);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(142)]
        int getNumMediaTypes([In, MarshalAs(UnmanagedType.BStr)] string printerName);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(143)]
        int getMediaTypeID([In, MarshalAs(UnmanagedType.BStr)] string printerName, [In] int mediaTypeIdx);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(144)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string getMediaTypeName([In, MarshalAs(UnmanagedType.BStr)] string printerName, [In] int mediaTypeIdx);
        
        /// <summary>
        /// In a COM interface a bool marshals by default as VARIANT_BOOL, where true is -1 and
        /// false is 0. Any nonzero value read back becomes true.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(120)]
        bool printerSupportsColor([In, MarshalAs(UnmanagedType.BStr)] string printerName);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(121)]
        bool printerSupportsDuplexing([In, MarshalAs(UnmanagedType.BStr)] string printerName);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(146)]
        bool printerSupportsCollation([In, MarshalAs(UnmanagedType.BStr)] string printerName);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(122)]
        bool printerSupportsQuality([In, MarshalAs(UnmanagedType.BStr)] string printerName);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(158)]
        bool printerSupportsPostScript([In, MarshalAs(UnmanagedType.BStr)] string printerName);
        
        /// <summary>
        /// command is copied into a newly allocated BSTR for the duration of the call and freed
        /// once the call returns; the managed string itself is not changed.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(65)]
        void setConfig([In, MarshalAs(UnmanagedType.BStr)] string command);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(6)]
        void loadFile([In, MarshalAs(UnmanagedType.BStr)] string pdfFileName);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(7)]
        void loadFileWithPassword([In, MarshalAs(UnmanagedType.BStr)] string pdfFileName, [In, MarshalAs(UnmanagedType.BStr)] string password);
        
        /// <summary>
        /// The parameter is typed as object, so any reference compiles. The runtime hands over the
        /// object's IUnknown pointer, wrapping a managed object in a COM-callable wrapper when
        /// needed, and a null reference crosses as a null pointer.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(32)]
        void loadStream([In, MarshalAs(UnmanagedType.IUnknown)] object streamObj);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(33)]
        void loadStreamWithPassword([In, MarshalAs(UnmanagedType.IUnknown)] object streamObj, [In, MarshalAs(UnmanagedType.BStr)] string password);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(66)]
        void loadURL([In, MarshalAs(UnmanagedType.BStr)] string url);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(67)]
        void loadURLWithPassword([In, MarshalAs(UnmanagedType.BStr)] string url, [In, MarshalAs(UnmanagedType.BStr)] string password);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(8)]
        void closeFile();
        
        /// <summary>
        /// The four page-box methods take the same page and box arguments and each returns a single
        /// coordinate, so reading one full box costs four separate calls into the component.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(59)]
        double getPageBoxXMin([In] int page, [In, MarshalAs(UnmanagedType.BStr)] string box);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(60)]
        double getPageBoxYMin([In] int page, [In, MarshalAs(UnmanagedType.BStr)] string box);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(61)]
        double getPageBoxXMax([In] int page, [In, MarshalAs(UnmanagedType.BStr)] string box);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(62)]
        double getPageBoxYMax([In] int page, [In, MarshalAs(UnmanagedType.BStr)] string box);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(63)]
        double getPageWidth([In] int page);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(64)]
        double getPageHeight([In] int page);
        
        /// <summary>
        /// Both out doubles are marshaled as pointers to 8-byte values filled by the native method,
        /// so two results come back from a single call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(10)]
        void getPageSize([In] int page, out double width, out double height);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(56)]
        int getPageRotation([In] int page);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(152)]
        double getPageUserUnit([In] int page);
        
        /// <summary>
        /// All eleven arguments pass positionally through the vtable, so their order and types must
        /// match the native method exactly. color carries the stdole.OLE_COLOR alias but travels as
        /// a plain 32-bit unsigned value. gdiBold and gdiItalic cross as VARIANT_BOOLs.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(34)]
        void addOverlayText([In, MarshalAs(UnmanagedType.BStr)] string text, [In, MarshalAs(UnmanagedType.BStr)] string gdiFontName, [In] bool gdiBold, [In] bool gdiItalic, [In, MarshalAs(UnmanagedType.BStr)] string psFontName, [In, ComAliasName("stdole.OLE_COLOR")] uint color, [In] int size, [In] double x, [In] double y, [In] int angle, [In] int flags);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(35)]
        void clearOverlayText();
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(102)]
        int getNumLayers();
        
        /// <summary>
        /// Returns an int for the given index. The layer methods below take an int named
        /// layerHandle rather than an index, so a value from here, not the loop counter, is what
        /// they expect.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(103)]
        int getLayer([In] int idx);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(104)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string getLayerName([In] int layerHandle);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(105)]
        bool getLayerVisibility([In] int layerHandle);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(106)]
        void setLayerVisibility([In] int layerHandle, [In] bool visibility);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(115)]
        int getLayerViewState([In] int layerHandle);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(116)]
        int getLayerPrintState([In] int layerHandle);
        
        /// <summary>
        /// These signatures let a caller walk a tree. Start from the int returned here, count
        /// children with getLayerOrderNumChildren, and fetch each child with getLayerOrderChild;
        /// every child is again an int accepted as orderHandle by the same methods.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(134)]
        int getLayerOrderRoot();
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(135)]
        bool getLayerOrderIsName([In] int orderHandle);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(136)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string getLayerOrderName([In] int orderHandle);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(137)]
        int getLayerOrderLayer([In] int orderHandle);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(138)]
        int getLayerOrderNumChildren([In] int orderHandle);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(139)]
        int getLayerOrderChild([In] int orderHandle, [In] int idx);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(68)]
        void printPDF4();
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(117)]
        void startJob();
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(118)]
        void printToJob();
        
        /// <summary>
        /// otherPDF is marshaled as an interface pointer of the XpdfPrint type, so a second wrapper
        /// object passed here crosses as its native COM pointer rather than as a managed reference.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(157)]
        void printOtherFileToJob([In, MarshalAs(UnmanagedType.Interface)] XpdfPrint otherPDF);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(159)]
        void printBlankPageToJob();
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(160)]
        int printJobPageCount();

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(119)]
        void finishJob();
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(69)]
        void resetParams();
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(124)]
        void setPSCustomDocSetup([In, MarshalAs(UnmanagedType.BStr)] string docSetup);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(126)]
        void setPSCustomPageSetup([In, MarshalAs(UnmanagedType.BStr)] string pageSetup);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(107)]
        int getJobID();
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(162)]
        int getPageCount();
        
        /// <summary>
        /// printPDF, printPDF2 and printPDF3 all begin with flags, firstPage and lastPage. None of
        /// the parameters are optional, so every argument must be supplied on each call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(12)]
        void printPDF([In] int flags, [In] int firstPage, [In] int lastPage, [In, MarshalAs(UnmanagedType.BStr)] string printer, [In] int binID);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(40)]
        void printPDF2([In] int flags, [In] int firstPage, [In] int lastPage, [In] double llx, [In] double lly, [In] double urx, [In] double ury, [In] double xScale, [In] double yScale, [In] double xOffset, [In] double yOffset, [In, MarshalAs(UnmanagedType.BStr)] string printer, [In] int binID, [In] int paperID);
        
        /// <summary>
        /// nCopies sits between yOffset and printer, so code moved over from printPDF2 must insert
        /// it at that position. Otherwise every later argument shifts by one; an int-for-string
        /// mismatch at printer would then fail to compile.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(54)]
        void printPDF3([In] int flags, [In] int firstPage, [In] int lastPage, [In] double llx, [In] double lly, [In] double urx, [In] double ury, [In] double xScale, [In] double yScale, [In] double xOffset, [In] double yOffset, [In] int nCopies, [In, MarshalAs(UnmanagedType.BStr)] string printer, [In] int binID, [In] int paperID);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(112)]
        int getNumEmbeddedFiles();
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(113)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string getEmbeddedFileName([In] int idx);
        
        /// <summary>
        /// fileName crosses as a BSTR freed after the call. Any failure reported by the component
        /// surfaces as an exception instead of a return value.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(114)]
        void saveEmbeddedFile([In] int idx, [In, MarshalAs(UnmanagedType.BStr)] string fileName);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(125)]
        void abortPrint();
        
        /// <summary>
        /// The field name and the result are both BSTRs. The result is copied into a managed string
        /// and its native buffer freed, as with every string returned from this interface.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(151)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string getInfoString([In, MarshalAs(UnmanagedType.BStr)] string field);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(165)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string getViewerPreference([In, MarshalAs(UnmanagedType.BStr)] string pref);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(153)]
        void clearWin32ErrorInfo();
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(154)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string getWin32ErrorFunc();
        
        /// <summary>
        /// The int returned here is an ordinary result. A failing HRESULT from this call itself
        /// still surfaces as an exception rather than as a code.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [DispId(155)]
        int getWin32ErrorCode();
    }
}
namespace Interop.XpdfPrint
{
    using System;
    using System.Runtime.InteropServices;


    /// <summary>
    /// ComVisible(false) keeps these delegate types out of any type library exported from the
    /// assembly. This one has the same parameter list as IXpdfPrintEvents.gdiOverlay, so a handler
    /// of this type receives that callback's six ints unchanged.
    /// </summary>
    [ComVisible(false)]
    public delegate void IXpdfPrintEvents_gdiOverlayEventHandler([In] int dc, [In] int pageNum, [In] int pageWidth, [In] int pageHeight, [In] int hDPI, [In] int vDPI);

    /// <summary>
    /// Its parameter list matches IXpdfPrintEvents.printStatus in order, so nextPage, firstPage and
    /// lastPage keep their positions when forwarded.
    /// </summary>
    [ComVisible(false)]
    public delegate void IXpdfPrintEvents_printStatusEventHandler([In] int nextPage, [In] int firstPage, [In] int lastPage);
    
    /// <summary>
    /// Its parameter list matches IXpdfPrintEvents.errorMsg, including the BStr marshaling on msg,
    /// so the message text reaches a handler as a managed string.
    /// </summary>
    [ComVisible(false)]
    public delegate void IXpdfPrintEvents_errorMsgEventHandler([In] int category, [In] int pos, [In, MarshalAs(UnmanagedType.BStr)] string msg);
}
