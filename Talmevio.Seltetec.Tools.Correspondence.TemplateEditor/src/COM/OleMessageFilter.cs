using System;
using System.Runtime.InteropServices;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.COM
{
    /// <summary>
    /// OLE message filter in the UI thread
    /// </summary>
    public class OleMessageFilter : IOleMessageFilter
    {
        /// <summary>
        /// Register message filter.
        /// </summary>
        public static void Register()
        {
            // The previous filter returned here is discarded, so a later Revoke leaves no filter
            // rather than restoring it.
            IOleMessageFilter newFilter = new OleMessageFilter();
            IOleMessageFilter oldFilter = null;
            CoRegisterMessageFilter(newFilter, out oldFilter);
        }

        /// <summary>
        /// Revoke message filter.
        /// </summary>
        public static void Revoke()
        {
            IOleMessageFilter oldFilter = null;
            // Passing null removes the current registration for this apartment without installing
            // a replacement.
            CoRegisterMessageFilter(null, out oldFilter);
        }

        /// <summary>
        /// int IOleMessageFilter.HandleInComingCall(...)
        /// </summary>
        int IOleMessageFilter.HandleInComingCall(
          int dwCallType,
          IntPtr hTaskCaller,
          int dwTickCount,
          IntPtr lpInterfaceInfo)
        {
            // Returning 0 (SERVERCALL_ISHANDLED) accepts every incoming call unconditionally.
            return 0;
        }

        /// <summary>
        /// int IOleMessageFilter.RetryRejectedCall(...)
        /// </summary>
        int IOleMessageFilter.RetryRejectedCall(
          IntPtr hTaskCallee,
          int dwTickCount,
          int dwRejectType)
        {
            // A reject type of 2 (SERVERCALL_RETRYLATER) means the server is busy; returning 99
            // asks COM to retry after 99 ms, so the call keeps retrying while the reject type
            // stays 2.
            if (dwRejectType == 2)
            {
                //Server call is rejected, so let’s retry!
                return 99;
            }
            // Returning -1 cancels the call, so any other rejection reaches the caller as a COM
            // error.
            return -1;
        }

        /// <summary>
        /// int IOleMessageFilter.MessagePending(...)
        /// </summary>
        int IOleMessageFilter.MessagePending(
          IntPtr hTaskCallee,
          int dwTickCount,
          int dwPendingType)
        {
            // Returning 2 (PENDINGMSG_WAITDEFPROCESS) lets pending messages get default processing
            // while an outgoing call waits.
            return 2;
        }

        /// <summary>
        /// Registers the calling thread as being able to use
        /// Microsoft® OLE, and specifies a pointer to an IOleMessageFilter
        /// interface on the calling thread's message filter.
        /// </summary>
        /// <param name="newFilter">Specify NULL for this parameter if you want to revoke
        /// the current registration for the apartment without registering a new one.</param>
        /// <param name="oldFilter">If a previous filter has been registered,
        /// the previously registered IMessageFilter interface is returned in *lplpMessageFilter</param>
        [DllImport("Ole32.dll")]
        private static extern int CoRegisterMessageFilter(
          IOleMessageFilter newFilter,
          out IOleMessageFilter oldFilter);
    }
}
