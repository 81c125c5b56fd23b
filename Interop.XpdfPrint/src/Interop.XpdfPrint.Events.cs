namespace Interop.XpdfPrint
{
    using System;
    using System.Runtime.InteropServices;
    using System.Threading;

    /// <summary>
    /// Managed event form of IXpdfPrintEvents; the provider connects each handler to the
    /// component's connection point.
    /// </summary>
    [ComVisible(false)]
    [ComEventInterface(typeof(IXpdfPrintEvents), typeof(IXpdfPrintEvents_EventProvider))]
    public interface IXpdfPrintEvents_Event
    {
        event IXpdfPrintEvents_gdiOverlayEventHandler gdiOverlay;

        event IXpdfPrintEvents_printStatusEventHandler printStatus;

        event IXpdfPrintEvents_errorMsgEventHandler errorMsg;
    }

    /// <summary>
    /// Coclass interface: `new XpdfPrint()` creates XpdfPrintClass, with the methods of
    /// IXpdfPrint and the events of IXpdfPrintEvents.
    /// </summary>
    [ComImport]
    [Guid("7A467A60-7705-11D7-BD2E-08004608C318")]
    [CoClass(typeof(XpdfPrintClass))]
    public interface XpdfPrint : IXpdfPrint, IXpdfPrintEvents_Event
    {
    }

    public partial class XpdfPrintClass
    {
        public virtual extern event IXpdfPrintEvents_gdiOverlayEventHandler gdiOverlay;

        public virtual extern event IXpdfPrintEvents_printStatusEventHandler printStatus;

        public virtual extern event IXpdfPrintEvents_errorMsgEventHandler errorMsg;
    }

    internal sealed partial class IXpdfPrintEvents_EventProvider
    {
        event IXpdfPrintEvents_gdiOverlayEventHandler IXpdfPrintEvents_Event.gdiOverlay
        {
            add { add_gdiOverlay(value); }
            remove { remove_gdiOverlay(value); }
        }

        event IXpdfPrintEvents_printStatusEventHandler IXpdfPrintEvents_Event.printStatus
        {
            add { add_printStatus(value); }
            remove { remove_printStatus(value); }
        }

        event IXpdfPrintEvents_errorMsgEventHandler IXpdfPrintEvents_Event.errorMsg
        {
            add { add_errorMsg(value); }
            remove { remove_errorMsg(value); }
        }

        ~IXpdfPrintEvents_EventProvider()
        {
            ReleaseSinks();
        }

        /// <summary>
        /// Unadvises every sink still connected and releases the connection point. Errors are
        /// ignored, as the component may already be gone when this runs from the finalizer.
        /// </summary>
        private void ReleaseSinks()
        {
            Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint != null)
                {
                    foreach (IXpdfPrintEvents_SinkHelper sinkHelper in m_aEventSinkHelpers)
                    {
                        m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                    }
                    Marshal.ReleaseComObject(m_ConnectionPoint);
                    m_ConnectionPoint = null;
                    m_aEventSinkHelpers = null;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
    }
}
