using System;
using System.Collections.Generic;
using Talmevio.Seltetec.Audit.Common;
using Talmevio.Seltetec.Audit.Common.MessageBody;

namespace Talmevio.Seltetec.Audit.Agent
{
	/// <summary>
	/// Provides an interface for performing various Security Event Logging actions.
	/// </summary>
	public class LogSecurityEventHelper
	{
        /// <summary>
        /// Read once when the class is first used; later changes to LogSecurity.Enabled are not
        /// seen until restart.
        /// </summary>
        private static bool logEnabled;

        /// <summary>
        /// A missing setting converts to false and disables security logging; an invalid value
        /// does too, and is written to the event log.
        /// </summary>
        static LogSecurityEventHelper()
        {
            try
            {
                // load the configuration mode
                logEnabled = Convert.ToBoolean(SeltetecAuditConfiguration.Instance.GetConfigurationValue("LogSecurity.Enabled"));
            }
            catch (Exception ex)
            {
                logEnabled = false;
                EventLogHelper.WriteLogEntry("Error in LogSecurityEventHelper: " + ex.ToString());
            }
        }

		/// <summary>
		/// Logs a Security Event.
		/// </summary>
		/// <param name="id">a unique identifier for the security event</param>
		/// <param name="eventType">the type of event</param>
		/// <param name="message">a message about the event</param>
		/// <param name="seltetecDomainId">the id of the seltetecDomain</param>
		/// <param name="seltetecUserId">the id of the seltetecUser</param>
        public static void LogSecurityEvent(Guid id, SecurityEventTypeEnum eventType, string message, int seltetecDomainId, int seltetecUserId)
		{
			SendSecurityEvent(id, eventType, message, seltetecDomainId, seltetecUserId, null);
		}
        /// <summary>
        /// Same as the overload above, with contextProperties attached to both the request and the
        /// queue message.
        /// </summary>
        public static void LogSecurityEvent(Guid id, SecurityEventTypeEnum eventType, string message, int seltetecDomainId, int seltetecUserId, Dictionary<string, string> contextProperties)
        {
            SendSecurityEvent(id, eventType, message, seltetecDomainId, seltetecUserId, contextProperties);
        }

		/// <summary>
		/// Helper function that sends the security event message
		/// </summary>
		/// <param name="id">a unique identifier for the security event</param>
		/// <param name="eventType">the type of event</param>
		/// <param name="message">a message about the event</param>
		/// <param name="seltetecDomainId">the id of the seltetecDomain</param>
		/// <param name="seltetecUserId">the id of the seltetecUser</param>
        private static void SendSecurityEvent(Guid id, SecurityEventTypeEnum eventType, string message, int seltetecDomainId, int seltetecUserId, Dictionary<string, string> contextProperties)
        {
            // check we're supposed to do any logging
            if (!logEnabled)
            {
                // With logging disabled, security events are discarded without any record.
                return;
            }

            // publish the log entry, a failure here is just caught and logged
            try
            {
                // A failure here or in posting is caught below and only written to the event log,
                // so the caller is never told the event was lost.
                SecurityEventRequest securityEvent = new SecurityEventRequest(id, eventType, message, seltetecDomainId, seltetecUserId, contextProperties);
                // Security events use the same Low priority as traces and notifications, so they
                // are not sent ahead of them.
                MessageProcessor.PostMessage(new SeltetecAuditMessage(SeltetecAuditEventTypeEnum.SecurityEvent, System.Messaging.MessagePriority.Low, securityEvent, contextProperties) { Label = "Security Event: " + id.ToString() });
            }
            catch (Exception ex)
            {
                EventLogHelper.WriteLogEntry("Error in LogSecurityEvent: " + ex.ToString());
            }
        }
	}
}
