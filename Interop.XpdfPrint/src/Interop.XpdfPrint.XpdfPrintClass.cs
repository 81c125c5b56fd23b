/*
 * Managed binding for a native COM class: it enumerates printers and their bins, papers and media
 * types, loads a document from a file name, a stream or a URL, reads page geometry, layers,
 * embedded files and text fields, and prints pages either in one call or as a job built up over
 * several calls. Constructing it with new makes the runtime create the COM class registered under
 * the Guid attribute, and each method is an extern stub forwarded to that object. The class
 * declares no fields, so any state that links calls lives only inside the COM object, such as a
 * loaded document that later page queries read or a job between startJob and finishJob. The event
 * interface named in ComSourceInterfaces, written as a double-null-terminated list, is what lets
 * managed handlers attach to the object's events.
 */
namespace Interop.XpdfPrint
{


    [global::System.Runtime.InteropServices.ComSourceInterfaces("Interop.XpdfPrint.IXpdfPrintEvents\0\0")]
    [global::System.Runtime.InteropServices.ClassInterface(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    [global::System.Runtime.InteropServices.TypeLibType(global::System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate)]
    [global::System.Runtime.InteropServices.Guid("8BFD63E0-7705-11D7-BD2E-08004608C318")]
    [global::System.Runtime.InteropServices.ComImport()]
    public partial class XpdfPrintClass : global::Interop.XpdfPrint.IXpdfPrint, global::Interop.XpdfPrint.XpdfPrint, global::Interop.XpdfPrint.IXpdfPrintEvents_Event
    {

        /// <summary>
        /// Every member here follows one pattern. extern with InternalCall has no managed body: the
        /// runtime routes the call to the matching slot of the COM interface this class implements,
        /// and ClassInterfaceType.None means no extra class interface is generated. DispId fixes
        /// the number that late-bound IDispatch callers use. These numbers are not sequential and
        /// must match the type library exactly, so renumbering one breaks those callers. A failing
        /// HRESULT from the COM object arrives as a managed exception, not as a return value.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(1)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int getNumPrinters();

        /// <summary>
        /// The returned BSTR is copied into a managed string and then freed by the marshaler.
        /// printerIdx crosses as a plain int with no managed range check, so an index outside the
        /// count from getNumPrinters is handled however the COM object chooses.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(2)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string getPrinterName([global::System.Runtime.InteropServices.In()] int printerIdx);

        /// <summary>
        /// printerName is converted to a BSTR for the duration of the call, and a null string
        /// crosses as a null BSTR. The bin calls below take the same printer name plus an index.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(3)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int getNumBins([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string printerName);

        /// <summary>
        /// Returns an int id for one bin of the named printer. printPDF, printPDF2 and printPDF3
        /// take an int binID of the same type; the wrapper passes such values through without
        /// checking them.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(4)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int getBinID([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string printerName, [global::System.Runtime.InteropServices.In()] int binIdx);

        /// <summary>
        /// Uses the same printer name and index as getBinID, so calling both with identical
        /// arguments gives the id and the display name of one entry.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(5)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string getBinName([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string printerName, [global::System.Runtime.InteropServices.In()] int binIdx);

        /// <summary>
        /// Counts entries for the named printer the same way getNumBins does; getPaperID,
        /// getPaperName and getPaperSize index into that range.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(45)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int getNumPapers([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string printerName);

        /// <summary>
        /// The int returned here has the same type as the paperID parameter of printPDF2 and
        /// printPDF3, and the wrapper never validates it.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(46)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int getPaperID([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string printerName, [global::System.Runtime.InteropServices.In()] int paperIdx);

        /// <summary>
        /// Paired with getPaperID: the same name and index give the id and the display string for
        /// one entry.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(47)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string getPaperName([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string printerName, [global::System.Runtime.InteropServices.In()] int paperIdx);

        /// <summary>
        /// Both sizes are [Out] only: nothing is sent in, and the COM object fills them on return.
        /// C# still requires the caller to declare the variables. No unit conversion happens on the
        /// managed side.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(148)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void getPaperSize([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string printerName, [global::System.Runtime.InteropServices.In()] int paperIdx, [global::System.Runtime.InteropServices.Out()] out int width, [global::System.Runtime.InteropServices.Out()] out int height);

        /// <summary>
        /// Counts another per-printer list, indexed by the same name-plus-index pattern as bins and
        /// papers.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(142)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int getNumMediaTypes([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string printerName);

        /// <summary>
        /// Returns the int id for one entry of the list counted by getNumMediaTypes.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(143)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int getMediaTypeID([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string printerName, [global::System.Runtime.InteropServices.In()] int mediaTypeIdx);

        /// <summary>
        /// Returns the display string that matches getMediaTypeID for the same name and index.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(144)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string getMediaTypeName([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string printerName, [global::System.Runtime.InteropServices.In()] int mediaTypeIdx);

        /// <summary>
        /// Each printerSupports call sends the printer name as a BSTR and returns a bool. By
        /// default, COM interop marshals that bool as a VARIANT_BOOL, where 0 becomes false and a
        /// nonzero value becomes true.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(120)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern bool printerSupportsColor([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string printerName);

        /// <summary>
        /// Same shape as printerSupportsColor, for a different capability; the answer comes
        /// entirely from the COM object.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(121)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern bool printerSupportsDuplexing([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string printerName);

        /// <summary>
        /// Same shape as the other printerSupports calls. A failure to look up the printer surfaces
        /// only if the COM object returns a failing HRESULT.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(146)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern bool printerSupportsCollation([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string printerName);

        /// <summary>
        /// Same name-in, bool-out pattern as the other printerSupports calls.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(122)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern bool printerSupportsQuality([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string printerName);

        /// <summary>
        /// Same name-in, bool-out pattern. The DispId here is far from its neighbours, so keep it
        /// as declared.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(158)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern bool printerSupportsPostScript([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string printerName);

        /// <summary>
        /// The whole command goes across as one BSTR. The wrapper does not parse or validate it, so
        /// its syntax is defined only by the COM object.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(65)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void setConfig([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string command);

        /// <summary>
        /// Only the path string is marshaled; the wrapper does not check that the file exists. If
        /// the COM object rejects the file and returns a failing HRESULT, the caller sees an
        /// exception.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(6)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void loadFile([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string pdfFileName);

        /// <summary>
        /// Same as loadFile with a second BSTR for the password. Both strings are converted
        /// independently, so a null password crosses as a null BSTR.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(7)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void loadFileWithPassword([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string pdfFileName, [global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string password);

        /// <summary>
        /// streamObj is marshaled as a raw IUnknown pointer. It must therefore be an object COM can
        /// see, either a COM object already or a managed object exposed through a COM-callable
        /// wrapper. Which interface the native side then queries for is up to the COM object.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(32)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void loadStream([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.IUnknown)] object streamObj);

        /// <summary>
        /// Same IUnknown marshaling as loadStream, with the password added as a BSTR.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(33)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void loadStreamWithPassword([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.IUnknown)] object streamObj, [global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string password);

        /// <summary>
        /// The URL is passed through as a BSTR with no managed parsing or validation.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(66)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void loadURL([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string url);

        /// <summary>
        /// Same as loadURL with a password BSTR appended, in that order.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(67)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void loadURLWithPassword([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string url, [global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string password);

        /// <summary>
        /// Takes no arguments, so it acts only on whatever the COM object currently holds.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(8)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void closeFile();

        /// <summary>
        /// The four getPageBox calls share the arguments page and box, each returning one
        /// coordinate as a double. A caller that wants the extent subtracts them: an XMin of 0 and
        /// an XMax of 612 give a width of 612. The box string is passed through unvalidated.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(59)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern double getPageBoxXMin([global::System.Runtime.InteropServices.In()] int page, [global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string box);

        /// <summary>
        /// Same arguments as getPageBoxXMin; this one returns the lower vertical bound.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(60)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern double getPageBoxYMin([global::System.Runtime.InteropServices.In()] int page, [global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string box);

        /// <summary>
        /// Same arguments as getPageBoxXMin; this one returns the upper horizontal bound.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(61)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern double getPageBoxXMax([global::System.Runtime.InteropServices.In()] int page, [global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string box);

        /// <summary>
        /// Same arguments as getPageBoxXMin; this one returns the upper vertical bound.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(62)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern double getPageBoxYMax([global::System.Runtime.InteropServices.In()] int page, [global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string box);

        /// <summary>
        /// Takes only the page number. There is no box argument, so which box it measures is
        /// decided by the COM object.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(63)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern double getPageWidth([global::System.Runtime.InteropServices.In()] int page);

        /// <summary>
        /// Like getPageWidth, it takes only a page number and returns a double.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(64)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern double getPageHeight([global::System.Runtime.InteropServices.In()] int page);

        /// <summary>
        /// Returns both sizes in one call through [Out] doubles filled by the COM object, where
        /// getPageWidth and getPageHeight take two calls.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(10)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void getPageSize([global::System.Runtime.InteropServices.In()] int page, [global::System.Runtime.InteropServices.Out()] out double width, [global::System.Runtime.InteropServices.Out()] out double height);

        /// <summary>
        /// Returns the rotation as an int exactly as the COM object reports it; no normalisation
        /// happens on the managed side.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(56)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int getPageRotation([global::System.Runtime.InteropServices.In()] int page);

        /// <summary>
        /// Returns a per-page double straight from the COM object.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(152)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern double getPageUserUnit([global::System.Runtime.InteropServices.In()] int page);

        /// <summary>
        /// All eleven arguments are positional, and several neighbours share a type (two bools, two
        /// doubles, three ints), so swapping them still compiles and silently changes the result.
        /// Both a GDI font name with bold and italic flags and a separate PostScript font name are
        /// sent on every call. color is a uint carrying the OLE_COLOR alias, laid out as
        /// 0x00BBGGRR: pure red is 0x000000FF and pure blue is 0x00FF0000. flags goes through
        /// untouched.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(34)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void addOverlayText([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string text, [global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string gdiFontName, [global::System.Runtime.InteropServices.In()] bool gdiBold, [global::System.Runtime.InteropServices.In()] bool gdiItalic, [global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string psFontName, [global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.ComAliasName("stdole.OLE_COLOR")] uint color, [global::System.Runtime.InteropServices.In()] int size, [global::System.Runtime.InteropServices.In()] double x, [global::System.Runtime.InteropServices.In()] double y, [global::System.Runtime.InteropServices.In()] int angle, [global::System.Runtime.InteropServices.In()] int flags);

        /// <summary>
        /// Takes no arguments and returns nothing; its effect is confined to state inside the COM
        /// object.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(35)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void clearOverlayText();

        /// <summary>
        /// Returns a count from the loaded document; getLayer takes an index into it.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(102)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int getNumLayers();

        /// <summary>
        /// Returns an int that managed code treats as an opaque value. The layer calls below take
        /// such ints as layerHandle, and nothing in the wrapper checks them.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(103)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int getLayer([global::System.Runtime.InteropServices.In()] int idx);

        /// <summary>
        /// Takes a layer int and returns a copied BSTR.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(104)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string getLayerName([global::System.Runtime.InteropServices.In()] int layerHandle);

        /// <summary>
        /// The bool result crosses as a VARIANT_BOOL, like the printerSupports calls.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(105)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern bool getLayerVisibility([global::System.Runtime.InteropServices.In()] int layerHandle);

        /// <summary>
        /// Both the handle and the bool go in by value. The change, if any, is held by the COM
        /// object, so it lasts only as long as that object and its loaded document.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(106)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void setLayerVisibility([global::System.Runtime.InteropServices.In()] int layerHandle, [global::System.Runtime.InteropServices.In()] bool visibility);

        /// <summary>
        /// Returns an int state for the layer, unchanged from the COM object.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(115)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int getLayerViewState([global::System.Runtime.InteropServices.In()] int layerHandle);

        /// <summary>
        /// Same shape as getLayerViewState.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(116)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int getLayerPrintState([global::System.Runtime.InteropServices.In()] int layerHandle);

        /// <summary>
        /// Returns an int that serves as the starting point for the getLayerOrder calls, which each
        /// take such an int as orderHandle.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(134)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int getLayerOrderRoot();

        /// <summary>
        /// Tells the caller, per order handle, which of getLayerOrderName or getLayerOrderLayer
        /// applies to that node.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(135)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern bool getLayerOrderIsName([global::System.Runtime.InteropServices.In()] int orderHandle);

        /// <summary>
        /// Returns a copied BSTR for an order handle.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(136)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string getLayerOrderName([global::System.Runtime.InteropServices.In()] int orderHandle);

        /// <summary>
        /// Returns an int of the same kind that getLayerName and the other layer calls accept.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(137)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int getLayerOrderLayer([global::System.Runtime.InteropServices.In()] int orderHandle);

        /// <summary>
        /// Together with getLayerOrderChild, this lets a caller walk the order tree: ask for the
        /// count, then fetch each child by index.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(138)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int getLayerOrderNumChildren([global::System.Runtime.InteropServices.In()] int orderHandle);

        /// <summary>
        /// Takes a parent handle and an index and returns the child's handle. The index is not
        /// range-checked here.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(139)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int getLayerOrderChild([global::System.Runtime.InteropServices.In()] int orderHandle, [global::System.Runtime.InteropServices.In()] int idx);

        /// <summary>
        /// Takes no arguments, so what it prints is governed entirely by state already held in the
        /// COM object.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(68)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void printPDF4();

        /// <summary>
        /// Like the other job calls, it has no arguments; any ordering between startJob, the
        /// printTo calls and finishJob is enforced, if at all, by the COM object, not by this
        /// class.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(117)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void startJob();

        /// <summary>
        /// Adds output to the current job using only state inside the COM object.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(118)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void printToJob();

        /// <summary>
        /// The other instance is marshaled as a COM interface pointer to the same coclass
        /// interface, so it must be another XpdfPrint object. Its own loaded state is what the
        /// native side reads.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(157)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void printOtherFileToJob([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.Interface)] global::Interop.XpdfPrint.XpdfPrint otherPDF);

        /// <summary>
        /// Takes no arguments; it changes only the COM object's job state.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(159)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void printBlankPageToJob();

        /// <summary>
        /// Returns an int count from the COM object's job state.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(160)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int printJobPageCount();

        /// <summary>
        /// No arguments. Any failure reported by HRESULT becomes an exception at this point.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(119)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void finishJob();

        /// <summary>
        /// Takes no arguments and acts only on state inside the COM object.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(69)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void resetParams();

        /// <summary>
        /// The setup text is passed through as one BSTR without inspection.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(124)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void setPSCustomDocSetup([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string docSetup);

        /// <summary>
        /// Same pass-through as setPSCustomDocSetup.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(126)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void setPSCustomPageSetup([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string pageSetup);

        /// <summary>
        /// Returns an int straight from the COM object.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(107)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int getJobID();

        /// <summary>
        /// Returns an int straight from the COM object.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(162)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int getPageCount();

        /// <summary>
        /// Five positional arguments. flags, firstPage, lastPage and binID are all ints, so
        /// misordering them compiles without complaint. The printer name is a BSTR.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(12)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void printPDF([global::System.Runtime.InteropServices.In()] int flags, [global::System.Runtime.InteropServices.In()] int firstPage, [global::System.Runtime.InteropServices.In()] int lastPage, [global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string printer, [global::System.Runtime.InteropServices.In()] int binID);

        /// <summary>
        /// Adds four doubles, llx, lly, urx and ury, plus x and y scale and offset, and a trailing
        /// paperID. All fourteen arguments are positional, and the eight doubles in a row are easy
        /// to misorder.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(40)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void printPDF2([global::System.Runtime.InteropServices.In()] int flags, [global::System.Runtime.InteropServices.In()] int firstPage, [global::System.Runtime.InteropServices.In()] int lastPage, [global::System.Runtime.InteropServices.In()] double llx, [global::System.Runtime.InteropServices.In()] double lly, [global::System.Runtime.InteropServices.In()] double urx, [global::System.Runtime.InteropServices.In()] double ury, [global::System.Runtime.InteropServices.In()] double xScale, [global::System.Runtime.InteropServices.In()] double yScale, [global::System.Runtime.InteropServices.In()] double xOffset, [global::System.Runtime.InteropServices.In()] double yOffset, [global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string printer, [global::System.Runtime.InteropServices.In()] int binID, [global::System.Runtime.InteropServices.In()] int paperID);

        /// <summary>
        /// Identical to printPDF2 except for nCopies, inserted between yOffset and printer.
        /// nCopies, binID and paperID are all ints, so moving one compiles and sends the wrong
        /// value.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(54)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void printPDF3([global::System.Runtime.InteropServices.In()] int flags, [global::System.Runtime.InteropServices.In()] int firstPage, [global::System.Runtime.InteropServices.In()] int lastPage, [global::System.Runtime.InteropServices.In()] double llx, [global::System.Runtime.InteropServices.In()] double lly, [global::System.Runtime.InteropServices.In()] double urx, [global::System.Runtime.InteropServices.In()] double ury, [global::System.Runtime.InteropServices.In()] double xScale, [global::System.Runtime.InteropServices.In()] double yScale, [global::System.Runtime.InteropServices.In()] double xOffset, [global::System.Runtime.InteropServices.In()] double yOffset, [global::System.Runtime.InteropServices.In()] int nCopies, [global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string printer, [global::System.Runtime.InteropServices.In()] int binID, [global::System.Runtime.InteropServices.In()] int paperID);

        /// <summary>
        /// Returns a count; getEmbeddedFileName and saveEmbeddedFile take an index into it.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(112)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int getNumEmbeddedFiles();

        /// <summary>
        /// Returns a copied BSTR for the entry at idx, with no managed range check.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(113)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string getEmbeddedFileName([global::System.Runtime.InteropServices.In()] int idx);

        /// <summary>
        /// Passes the index and a destination path as a BSTR. The wrapper does not create folders
        /// or check the path, so write failures come back only through the HRESULT.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(114)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void saveEmbeddedFile([global::System.Runtime.InteropServices.In()] int idx, [global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string fileName);

        /// <summary>
        /// Takes no arguments. Whether it can interrupt a call still running on another thread
        /// depends on the COM object and its apartment, not on this wrapper.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(125)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void abortPrint();

        /// <summary>
        /// The field name goes in and the value comes out as BSTRs, both copied by the marshaler.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(151)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string getInfoString([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string field);

        /// <summary>
        /// Same string-in, string-out shape as getInfoString.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(165)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string getViewerPreference([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string pref);

        /// <summary>
        /// Takes no arguments. getWin32ErrorFunc and getWin32ErrorCode read the values the COM
        /// object stores.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(153)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void clearWin32ErrorInfo();

        /// <summary>
        /// Returns a copied BSTR from the COM object's stored error information.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(154)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string getWin32ErrorFunc();

        /// <summary>
        /// Returns the stored int code as reported, with no managed translation into an exception.
        /// </summary>
        [global::System.Runtime.InteropServices.DispId(155)]
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern int getWin32ErrorCode();
    }

}
