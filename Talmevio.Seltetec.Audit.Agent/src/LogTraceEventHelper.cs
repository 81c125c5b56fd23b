using System;
using System.Collections.Generic;
using Talmevio.Seltetec.Audit.Common;
using Talmevio.Seltetec.Audit.Common.MessageBody;

namespace Talmevio.Seltetec.Audit.Agent
{
    /// <summary>
    /// Provides an interface for performing various Trace Event Logging actions.
    /// </summary>
    public class LogTraceEventHelper
    {
        /// <summary>
        /// Both flags are set once in the static constructor; config changes need an app domain
        /// restart.
        /// </summary>
        private static bool logEnabled;
        /// <summary>
        /// Defaults to false, so Low visibility traces are dropped unless LogTrace.Mode says
        /// otherwise.
        /// </summary>
        private static bool modeVerbose = false;

        /// <summary>
        /// A missing LogTrace.Enabled converts to false, leaving tracing off; an unparseable value
        /// throws and makes the class unusable through TypeInitializationException.
        /// </summary>
        static LogTraceEventHelper()
        {
            try
            {
                // load the logging mode
                logEnabled = Convert.ToBoolean(SeltetecAuditConfiguration.Instance.GetConfigurationValue("LogTrace.Enabled"));

                // if configured to run in verbose mode, then trace event records with a low trace visibility will be logged
                // by default, it is in the mode without "debug" records
                object configValue = SeltetecAuditConfiguration.Instance.GetConfigurationValue("LogTrace.Mode");
                // Only a string equal to "verbose" in any letter case turns on verbose mode; null,
                // other types and any other text keep the default.
                if (configValue != null && configValue is string && ((string)configValue).ToLower() == "verbose")
                {
                    modeVerbose = true;
                }
            }
            catch (Exception ex)
            {
                logEnabled = false;
                EventLogHelper.WriteLogEntry("Error in LogTraceEventHelper: " + ex.ToString());
            }
        }

        /// <summary>
        /// Logs a Trace Event.
        /// </summary>
        /// <param name="id">a unique identifier for the trace event</param>
        /// <param name="traceVisibility">the visibility mode of the trace</param>
        /// <param name="traceIdentifier">an identifier of the type of event being traced</param>
        /// <param name="traceMessage">a message about the event being traced</param>
        public static void LogTraceEvent(Guid id, TraceVisibilityEnum traceVisibility, string traceIdentifier, string traceMessage)
        {
            // -1 is passed for both domain and user ids when the caller supplies none.
            SendTraceEvent(id, traceVisibility, traceIdentifier, traceMessage, -1, -1, null);
        }

        /// <summary>
        /// Logs a Trace Event.
        /// </summary>
        /// <param name="id">a unique identifier for the trace event</param>
        /// <param name="traceVisibility">the visibility mode of the trace</param>
        /// <param name="traceIdentifier">an identifier of the type of event being traced</param>
        /// <param name="traceMessage">a message about the event being traced</param>
        /// <param name="seltetecDomainId">the id of the seltetecDomain</param>
        /// <param name="seltetecUserId">the id of the seltetecUser</param>
        public static void LogTraceEvent(Guid id, TraceVisibilityEnum traceVisibility, string traceIdentifier, string traceMessage, int seltetecDomainId, int seltetecUserId)
        {
            SendTraceEvent(id, traceVisibility, traceIdentifier, traceMessage, seltetecDomainId, seltetecUserId, null);
        }

        /// <summary>
        /// Logs a Trace Event.
        /// </summary>
        /// <param name="id">a unique identifier for the trace event</param>
        /// <param name="traceVisibility">the visibility mode of the trace</param>
        /// <param name="traceIdentifier">an identifier of the type of event being traced</param>
        /// <param name="traceMessage">a message about the event being traced</param>
        /// <param name="contextProperties">a dictionary of additional contextual properties to include with the log entry</param>
        public static void LogTraceEvent(Guid id, TraceVisibilityEnum traceVisibility, string traceIdentifier, string traceMessage, Dictionary<string, string> contextProperties)
        {
            // No domain or user ids here either, so -1 is sent for both while contextProperties
            // still travel with the message.
            SendTraceEvent(id, traceVisibility, traceIdentifier, traceMessage, -1, -1, contextProperties);
        }

        /// <summary>
        /// Logs a Trace Event.
        /// </summary>
        /// <param name="id">a unique identifier for the trace event</param>
        /// <param name="traceVisibility">the visibility mode of the trace</param>
        /// <param name="traceIdentifier">an identifier of the type of event being traced</param>
        /// <param name="traceMessage">a message about the event being traced</param>
        /// <param name="seltetecDomainId">the id of the seltetecDomain</param>
        /// <param name="seltetecUserId">the id of the seltetecUser</param>
        /// <param name="contextProperties">a dictionary of additional contextual properties to include with the log entry</param>
        public static void LogTraceEvent(Guid id, TraceVisibilityEnum traceVisibility, string traceIdentifier, string traceMessage, int seltetecDomainId, int seltetecUserId, Dictionary<string, string> contextProperties)
        {
            SendTraceEvent(id, traceVisibility, traceIdentifier, traceMessage, seltetecDomainId, seltetecUserId, contextProperties);
        }

        /// <summary>
        /// Helper function that sends the trace event message
        /// </summary>
        /// <param name="id">a unique identifier for the trace event</param>
        /// <param name="traceIdentifier">an identifier of the type of event being traced</param>
        /// <param name="traceMessage">a message about the event being traced</param>
        /// <param name="seltetecDomainId">the id of the seltetecDomain</param>
        /// <param name="seltetecUserId">the id of the seltetecUser</param>
        /// <param name="contextProperties">a dictionary of additional contextual properties to include with the log entry</param>
        private static void SendTraceEvent(Guid id, TraceVisibilityEnum traceVisibility, string traceIdentifier, string traceMessage, int seltetecDomainId, int seltetecUserId, Dictionary<string, string> contextProperties)
        {
            // check we're supposed to do any logging
            if (!logEnabled)
            {
                // The enabled check comes first, so a disabled trace log drops every event
                // whatever its visibility.
                return;
            }

            // check whether this trace record should be logged, depending on the mode, and the trace visibility
            if (!modeVerbose && traceVisibility == TraceVisibilityEnum.Low)
            {
                // Outside verbose mode only Low is filtered out; every other visibility is still
                // sent. For example, with LogTrace.Mode unset, a Low trace is dropped while a
                // higher one is posted.
                return;
            }

            // publish the log entry, a failure here is just caught and logged
            try
            {
                // Errors raised from here on are caught below and go to the event log, never to
                // the caller.
                TraceEventRequest traceEvent = new TraceEventRequest(id, traceVisibility, traceIdentifier, traceMessage, seltetecDomainId, seltetecUserId, contextProperties);
                // Sent at Low priority like the other event types, with the id in the label for
                // matching.
                MessageProcessor.PostMessage(new SeltetecAuditMessage(SeltetecAuditEventTypeEnum.TraceEvent, System.Messaging.MessagePriority.Low, traceEvent, contextProperties) { Label = "Trace Event: " + id.ToString() });
            }
            catch (Exception ex)
            {
                EventLogHelper.WriteLogEntry("Error in LogTraceEvent: " + ex.ToString());
            }
        }
    }
}
