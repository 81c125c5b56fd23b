/*
 * Exposes one shared IAuditLogger that forwards exception logging to LogExceptionEventHelper and
 * reports warnings through LogTraceEventHelper at Warning visibility. It keeps no state besides
 * its single instance, and each method is a thin pass-through. Exception calls keep the whole
 * exception object, while warning calls reduce the exception to its Source and Message text.
 */
using System;
using System.Collections.Generic;
using Talmevio.Seltetec.Audit.Common;
using Talmevio.Seltetec.Audit.Common.MessageBody;

namespace Talmevio.Seltetec.Audit.Agent
{
    public class AuditLogger : IAuditLogger
    {
        private AuditLogger()
        {

        }

        /// <summary>
        /// Created by the static field initializer when the type is first used; the private
        /// constructor keeps this the only instance.
        /// </summary>
        private static readonly AuditLogger instance = new AuditLogger();

        public static AuditLogger Instance
        {
            get
            {
                return instance;
            }
        }


        /// <summary>
        /// The helper fills domain and user with -1 and no context, and catches its own send
        /// failures.
        /// </summary>
        public void LogException(Guid id, Exception ex)
        {
            LogExceptionEventHelper.LogException(id, ex);
        }


        public void LogException(Guid id, Exception ex, int seltetecDomainId, int seltetecUserId)
        {
            LogExceptionEventHelper.LogException(id, ex, seltetecDomainId, seltetecUserId);
        }


        public void LogException(Guid id, Exception ex, int seltetecDomainId, int seltetecUserId, Dictionary<string, string> contextProperties)
        {
            LogExceptionEventHelper.LogException(id, ex, seltetecDomainId, seltetecUserId, contextProperties);
        }





        /// <summary>
        /// A warning keeps only ex.Source and ex.Message, so the stack trace, inner exceptions and
        /// Data entries are not forwarded. A null ex throws NullReferenceException here, because
        /// nothing in this class catches it.
        /// </summary>
        public void LogWarning(Guid id, Exception ex)
        {
            LogTraceEventHelper.LogTraceEvent(id, TraceVisibilityEnum.Warning, ex.Source, ex.Message);
        }

        public void LogWarning(Guid id, Exception ex, Dictionary<string, string> contextProperties)
        {
            LogTraceEventHelper.LogTraceEvent(id, TraceVisibilityEnum.Warning, ex.Source,ex.Message, contextProperties);
        }

        public void LogWarning(Guid id, Exception ex, int seltetecDomainId, int seltetecUserId)
        {
            LogTraceEventHelper.LogTraceEvent(id, TraceVisibilityEnum.Warning, ex.Source, ex.Message, seltetecDomainId, seltetecUserId);
        }

        public void LogWarning(Guid id, Exception ex, int seltetecDomainId, int seltetecUserId, Dictionary<string, string> contextProperties)
        {
            LogTraceEventHelper.LogTraceEvent(id, TraceVisibilityEnum.Warning, ex.Source, ex.Message, seltetecDomainId, seltetecUserId, contextProperties);
        }



    }
}
