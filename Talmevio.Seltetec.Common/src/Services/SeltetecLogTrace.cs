/*
 * Four overloads send the same trace call to LogTraceEventHelper. They add, in turn, extra
 * properties, domain and user ids, or both.
 */
using System;
using System.Collections.Generic;

using Talmevio.Seltetec.Audit.Agent;
using Talmevio.Seltetec.Audit.Common.MessageBody;

namespace Talmevio.Seltetec.Common.Services
{
    /// <summary>
    /// Adapts ISeltetecLogTrace to the static trace helper. The external flag maps to External trace
    /// visibility when true, otherwise Internal.
    /// </summary>
    public class SeltetecLogTrace : ISeltetecLogTrace
    {
        #region ISeltetecLogTrace Members

        public void LogTraceEvent(Guid id, bool external, string traceIdentifier, string traceMessage)
        {
            LogTraceEventHelper.LogTraceEvent(id, external ? TraceVisibilityEnum.External : TraceVisibilityEnum.Internal, traceIdentifier, traceMessage);
        }

        public void LogTraceEvent(Guid id, bool external, string traceIdentifier, string traceMessage, Dictionary<string, string> contextProperties)
        {
            LogTraceEventHelper.LogTraceEvent(id, external ? TraceVisibilityEnum.External : TraceVisibilityEnum.Internal, traceIdentifier, traceMessage, contextProperties);
        }

        /// <summary>
        /// The domain id goes before the user id, in the same order this method receives them.
        /// </summary>
        public void LogTraceEvent(Guid id, bool external, string traceIdentifier, string traceMessage, int seltetecDomainId, int seltetecUserId)
        {
            LogTraceEventHelper.LogTraceEvent(id, external ? TraceVisibilityEnum.External : TraceVisibilityEnum.Internal, traceIdentifier, traceMessage, seltetecDomainId, seltetecUserId);
        }

        public void LogTraceEvent(Guid id, bool external, string traceIdentifier, string traceMessage, int seltetecDomainId, int seltetecUserId, Dictionary<string, string> contextProperties)
        {
            LogTraceEventHelper.LogTraceEvent(id, external ? TraceVisibilityEnum.External : TraceVisibilityEnum.Internal, traceIdentifier, traceMessage, seltetecDomainId, seltetecUserId, contextProperties);
        }

        #endregion ISeltetecLogTrace Members
    }
}
