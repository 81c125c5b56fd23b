/*
 * Declares the standard COM IOleMessageFilter interface so managed code can implement it and
 * decide how incoming, rejected and pending calls are handled.
 */
using System;
using System.Runtime.InteropServices;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.COM
{
    [ComImport()]
    [Guid("00000016-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    interface IOleMessageFilter
    {
        /// <summary>
        /// PreserveSig returns each int result to COM as-is instead of mapping it to exceptions;
        /// the three methods must keep this order, since the vtable follows declaration order.
        /// </summary>
        [PreserveSig]
        int HandleInComingCall(
            int dwCallType,
            IntPtr hTaskCaller,
            int dwTickCount,
            IntPtr lpInterfaceInfo);


        [PreserveSig]
        int RetryRejectedCall(
            IntPtr hTaskCallee,
            int dwTickCount,
            int dwRejectType);


        [PreserveSig]
        int MessagePending(
            IntPtr hTaskCallee,
            int dwTickCount,
            int dwPendingType);
    }
}
