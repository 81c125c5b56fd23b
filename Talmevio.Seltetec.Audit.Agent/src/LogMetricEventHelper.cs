/*
 * Sends timed metric events, each a name with start and stop times, as low-priority audit messages
 * through MessageProcessor. The LogMetric.Enabled setting, read once in the static constructor,
 * decides whether anything is sent. Both public overloads call SendMetricEvent, which catches its
 * own failures and writes them to the event log.
 */
using System;
using System.Messaging;
using Talmevio.Seltetec.Audit.Common;
using Talmevio.Seltetec.Audit.Common.MessageBody;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Talmevio.Seltetec.Audit.Agent
{
    public class LogMetricEventHelper
    {
        #region Private Members
        /// <summary>
        /// Set only by the static constructor and never changed afterwards.
        /// </summary>
        static bool logEnabled;        
        #endregion

        #region Construction
        static LogMetricEventHelper()
        {
            try
            {
                // A value that cannot be parsed turns logging off, as in the other helpers.
                logEnabled = Convert.ToBoolean(SeltetecAuditConfiguration.Instance.GetConfigurationValue("LogMetric.Enabled"));
            }
            catch (Exception ex)
            {
                logEnabled = false;
                EventLogHelper.WriteLogEntry("Error in LogMetricEventHelper: " + ex.ToString());
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Same as the overload below, but sends null context properties.
        /// </summary>
        public static void LogMetricEvent(Guid id, string metricName,DateTime startTime, DateTime stopTime, int seltetecDomainId, int seltetecUserId)
        {
            SendMetricEvent(id, metricName, startTime, stopTime, seltetecDomainId, seltetecUserId, null);
        }

        public static void LogMetricEvent(Guid id, string metricName, DateTime startTime, DateTime stopTime, int seltetecDomainId, int seltetecUserId, Dictionary<string, string> contextProperties)
        {
            SendMetricEvent(id, metricName, startTime, stopTime, seltetecDomainId, seltetecUserId, contextProperties);
        }
        #endregion

        #region Private Methods
        private static void SendMetricEvent(Guid id, string metricName, DateTime startTime, DateTime stopTime, int seltetecDomainId, int seltetecUserId, Dictionary<string, string> contextProperties)
        {
            // Checked before the try, so a disabled logger builds no request at all.
            if (!logEnabled)
            {
                return;
            }

            try
            {
                // The start and stop times are passed through without any ordering or range check
                // here. Any duration derived from them is left to the request type.
                MetricEventRequest metricRequest = new MetricEventRequest(id, metricName, startTime, stopTime, seltetecDomainId, seltetecUserId, contextProperties);

                // The context dictionary is attached to both the request and the message as given,
                // even when it is null.
                MessageProcessor.PostMessage(new SeltetecAuditMessage(SeltetecAuditEventTypeEnum.MetricEvent, MessagePriority.Low, metricRequest, contextProperties) 
                { Label = "Metric Event: " + id.ToString() });
            }
            catch (Exception ex)
            {
                // Only failures inside the try reach the event log. The full exception text,
                // including the stack trace, is written.
                EventLogHelper.WriteLogEntry("Error in LogMetricEvent: " + ex.ToString());
            }
        }
        #endregion
    }
}
