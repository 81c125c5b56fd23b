/*
 * Connects a COM connection-point event interface to .NET delegates. The event provider holds the
 * connection point container only weakly and looks up the connection point lazily, on the first
 * handler added. Each added handler gets its own sink helper, which is advised to the connection
 * point; its cookie is stored and the sink is kept in a shared list. COM callbacks reach a sink's
 * methods, which pass them to the one delegate that sink holds. Removing a handler unadvises the
 * first sink holding an equal delegate, and after the last sink the connection point is released
 * so a later add starts over.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security;
using System.Threading;

namespace Interop.XpdfPrint
{
    /// <summary>
    /// There is one instance per subscribed handler, and the provider fills only one of the three
    /// delegate fields. Each callback checks its delegate for null, so callbacks of the other two
    /// kinds reach this sink and do nothing.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public sealed class IXpdfPrintEvents_SinkHelper : IXpdfPrintEvents
    {
        public IXpdfPrintEvents_gdiOverlayEventHandler m_gdiOverlayDelegate;

        public IXpdfPrintEvents_printStatusEventHandler m_printStatusDelegate;

        public IXpdfPrintEvents_errorMsgEventHandler m_errorMsgDelegate;

        /// <summary>
        /// This is the cookie returned by Advise, and the provider's remove methods pass it to
        /// Unadvise to disconnect exactly this sink.
        /// </summary>
        public int m_dwCookie;

        public void gdiOverlay(int dc, int pageNum, int pageWidth, int pageHeight, int hDPI, int vDPI)
        {
            if (m_gdiOverlayDelegate != null)
            {
                m_gdiOverlayDelegate(dc, pageNum, pageWidth, pageHeight, hDPI, vDPI);
            }
        }

        public void printStatus(int nextPage, int firstPage, int lastPage)
        {
            if (m_printStatusDelegate != null)
            {
                m_printStatusDelegate(nextPage, firstPage, lastPage);
            }
        }

        public void errorMsg(int category, int pos, string msg)
        {
            if (m_errorMsgDelegate != null)
            {
                m_errorMsgDelegate(category, pos, msg);
            }
        }

        /// <summary>
        /// Only the provider creates sinks, and it assigns the cookie and delegate after
        /// construction, once Advise has succeeded.
        /// </summary>
        internal IXpdfPrintEvents_SinkHelper()
        {
            m_dwCookie = 0;
            m_gdiOverlayDelegate = null;
            m_printStatusDelegate = null;
            m_errorMsgDelegate = null;
        }
    }

    internal sealed partial class IXpdfPrintEvents_EventProvider : IXpdfPrintEvents_Event, IDisposable
    {
        /// <summary>
        /// A weak reference keeps the provider from holding the COM object alive; Init reads its
        /// Target.
        /// </summary>
        private WeakReference m_wkConnectionPointContainer;

        /// <summary>
        /// Sinks for all three event kinds share this list. It is null before the first add and is
        /// set back to null when the last sink is removed.
        /// </summary>
        private ArrayList m_aEventSinkHelpers;

        /// <summary>
        /// A null value means not connected; each add method tests it to decide whether Init must
        /// run first.
        /// </summary>
        private IConnectionPoint m_ConnectionPoint;

        private void Init()
        {
            IConnectionPoint connectionPoint = null;
            // This is the event interface's ID, built from 16 bytes and passed by reference to
            // FindConnectionPoint.
            Guid eventsInterfaceId = new Guid(new byte[] {
				97, 18, 182, 14, 110,
				199, 166, 69, 131, 127,
				171, 20, 146, 150, 35,
				136
			});
            ((IConnectionPointContainer)m_wkConnectionPointContainer.Target).FindConnectionPoint(ref eventsInterfaceId, out connectionPoint);
            m_ConnectionPoint = connectionPoint;
            // The list is created together with the connection point, so after Init both are
            // non-null.
            m_aEventSinkHelpers = new ArrayList();
        }

        public void add_gdiOverlay(IXpdfPrintEvents_gdiOverlayEventHandler handler)
        {
            IXpdfPrintEvents_SinkHelper sinkHelper = null;
            int dwCookie = 0;
            // Locking the provider instance serializes adds and removes of all event kinds, since
            // they share the list and the connection point.
            Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                sinkHelper = new IXpdfPrintEvents_SinkHelper();
                dwCookie = 0;
                // Advise comes before the sink is stored: if it throws, nothing is added to the
                // list and the finally block still releases the lock. A callback arriving before
                // the delegate is set finds it null and is ignored.
                m_ConnectionPoint.Advise(sinkHelper, out dwCookie);
                sinkHelper.m_dwCookie = dwCookie;
                sinkHelper.m_gdiOverlayDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// The loop scans sinks in order and compares delegates with Delegate.Equals; only the
        /// first match is removed. For example, with [printStatus sink, gdiOverlay sink] and
        /// handler H, index 0 has a null gdiOverlay delegate and is skipped, and index 1 matches,
        /// leaving num at 1. A null list or no match leaves everything unchanged.
        /// </summary>
        public void remove_gdiOverlay(IXpdfPrintEvents_gdiOverlayEventHandler handler)
        {
            int count = 0;
            int num = 0;
            IXpdfPrintEvents_SinkHelper sinkHelper = null;
            Monitor.Enter(this);
            try
            {
                if (m_aEventSinkHelpers != null)
                {
                    count = m_aEventSinkHelpers.Count;
                    num = 0;
                    if (0 < count)
                    {
                        while (true)
                        {
                            sinkHelper = (IXpdfPrintEvents_SinkHelper)m_aEventSinkHelpers[num];
                            if (sinkHelper.m_gdiOverlayDelegate != null)
                            {
                                if (((Delegate)sinkHelper.m_gdiOverlayDelegate).Equals(handler))
                                {
                                    break;
                                }
                            }
                            num++;
                            if (num >= count)
                            {
                                // This return sits inside the try, so the finally block still
                                // exits the monitor.
                                return;
                            }
                        }
                        m_aEventSinkHelpers.RemoveAt(num);
                        m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        // Here count is the list size before RemoveAt, so count of 1 means the
                        // list is now empty. The COM connection point is released and both fields
                        // are set to null, which is the state an add treats as needing Init.
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// This follows the same pattern as add_gdiOverlay, but the new sink carries only the
        /// printStatus delegate.
        /// </summary>
        public void add_printStatus(IXpdfPrintEvents_printStatusEventHandler handler)
        {
            IXpdfPrintEvents_SinkHelper sinkHelper = null;
            int dwCookie = 0;
            Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                sinkHelper = new IXpdfPrintEvents_SinkHelper();
                dwCookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out dwCookie);
                sinkHelper.m_dwCookie = dwCookie;
                sinkHelper.m_printStatusDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// This works like remove_gdiOverlay, matching on the printStatus delegate; sinks for other
        /// events still count toward the size check.
        /// </summary>
        public void remove_printStatus(IXpdfPrintEvents_printStatusEventHandler handler)
        {
            int count = 0;
            int num = 0;
            IXpdfPrintEvents_SinkHelper sinkHelper = null;
            Monitor.Enter(this);
            try
            {
                if (m_aEventSinkHelpers != null)
                {
                    count = m_aEventSinkHelpers.Count;
                    num = 0;
                    if (0 < count)
                    {
                        while (true)
                        {
                            sinkHelper = (IXpdfPrintEvents_SinkHelper)m_aEventSinkHelpers[num];
                            if (sinkHelper.m_printStatusDelegate != null)
                            {
                                if (((Delegate)sinkHelper.m_printStatusDelegate).Equals(handler))
                                {
                                    break;
                                }
                            }
                            num++;
                            if (num >= count)
                            {
                                return;
                            }
                        }
                        m_aEventSinkHelpers.RemoveAt(num);
                        m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// This follows the same pattern as add_gdiOverlay, but the new sink carries only the
        /// errorMsg delegate.
        /// </summary>
        public void add_errorMsg(IXpdfPrintEvents_errorMsgEventHandler handler)
        {
            IXpdfPrintEvents_SinkHelper sinkHelper = null;
            int dwCookie = 0;
            Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint == null)
                {
                    Init();
                }
                sinkHelper = new IXpdfPrintEvents_SinkHelper();
                dwCookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out dwCookie);
                sinkHelper.m_dwCookie = dwCookie;
                sinkHelper.m_errorMsgDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// This works like remove_gdiOverlay, matching on the errorMsg delegate.
        /// </summary>
        public void remove_errorMsg(IXpdfPrintEvents_errorMsgEventHandler handler)
        {
            int count = 0;
            int num = 0;
            IXpdfPrintEvents_SinkHelper sinkHelper = null;
            Monitor.Enter(this);
            try
            {
                if (m_aEventSinkHelpers != null)
                {
                    count = m_aEventSinkHelpers.Count;
                    num = 0;
                    if (0 < count)
                    {
                        while (true)
                        {
                            sinkHelper = (IXpdfPrintEvents_SinkHelper)m_aEventSinkHelpers[num];
                            if (sinkHelper.m_errorMsgDelegate != null)
                            {
                                if (((Delegate)sinkHelper.m_errorMsgDelegate).Equals(handler))
                                {
                                    break;
                                }
                            }
                            num++;
                            if (num >= count)
                            {
                                return;
                            }
                        }
                        m_aEventSinkHelpers.RemoveAt(num);
                        m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(m_ConnectionPoint);
                            m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// The cast to IConnectionPointContainer happens here, so an object not implementing it
        /// fails with InvalidCastException at construction rather than at the first add.
        /// </summary>
        public IXpdfPrintEvents_EventProvider(object container)
        {
            m_wkConnectionPointContainer = new WeakReference((IConnectionPointContainer)container, false);
        }

        /// <summary>
        /// ReleaseSinks runs first, and GC.SuppressFinalize then tells the runtime not to run a
        /// finalizer for this object.
        /// </summary>
        public void Dispose()
        {
            ReleaseSinks();
            GC.SuppressFinalize(this);
        }
    }
}
