using System;
using System.Collections.Generic;
using Talmevio.Seltetec.Audit.Common;
using Talmevio.Seltetec.Audit.Common.MessageBody;

namespace Talmevio.Seltetec.Audit.Agent
{
	/// <summary>
	/// Provides an interface for performing various Notification Event Logging actions.
	/// </summary>
    public class LogNotificationEventHelper
	{
        /// <summary>
        /// Read once in the static constructor, so a change to LogNotification.Enabled takes effect
        /// only after the app domain restarts.
        /// </summary>
        private static bool logEnabled;

        /// <summary>
        /// Convert.ToBoolean on a null setting yields false, so a missing key leaves notification
        /// logging off; a value that is not a boolean string throws here and surfaces as a
        /// TypeInitializationException on first use of the class.
        /// </summary>
        static LogNotificationEventHelper()
        {
            try
            {
                // load the configuration mode
                logEnabled = Convert.ToBoolean(SeltetecAuditConfiguration.Instance.GetConfigurationValue("LogNotification.Enabled"));
            }
            catch (Exception ex)
            {
                logEnabled = false;
                EventLogHelper.WriteLogEntry("Error in LogNotificationEventHelper: " + ex.ToString());
            }
        }

		/// <summary>
		/// Logs a Notification Event.
		/// </summary>
		/// <param name="id">a unique identifier for the notification event</param>
		/// <param name="notificationRequestName">the name of the notification request</param>
		/// <param name="notificationRequestId">a unique identifier for the notification request</param>
		/// <param name="parameters">an array of parameter name/value pairs</param>
		/// <param name="seltetecDomainId">the id of the seltetecDomain</param>
		/// <param name="seltetecUserId">the id of the seltetecUser</param>
        public static void LogNotificationEvent(Guid id, string notificationRequestName, Guid notificationRequestId, KeyValuePair<string, string>[] parameters, int seltetecDomainId, int seltetecUserId)
		{
            SendNotificationEvent(id, notificationRequestName, notificationRequestId, parameters, seltetecDomainId, seltetecUserId, null);
		}
        /// <summary>
        /// Same as the overload above, with contextProperties passed through to both the request
        /// body and the queue message.
        /// </summary>
        public static void LogNotificationEvent(Guid id, string notificationRequestName, Guid notificationRequestId, KeyValuePair<string, string>[] parameters, int seltetecDomainId, int seltetecUserId, Dictionary<string, string> contextProperties)
        {
            SendNotificationEvent(id, notificationRequestName, notificationRequestId, parameters, seltetecDomainId, seltetecUserId, contextProperties);
        }

        /// <summary>
        /// Helper function that sends the notification event message
        /// </summary>
        private static void SendNotificationEvent(Guid id, string notificationRequestName, Guid notificationRequestId, KeyValuePair<string, string>[] parameters, int seltetecDomainId, int seltetecUserId, Dictionary<string, string> contextProperties)
        {
            // When disabled, nothing is built or sent and the call returns silently.
            if (!logEnabled)
            {
                return;
            }

            // Any failure building or posting the message is written to the event log instead of
            // being thrown, so a queue outage never breaks the calling business operation.
            try
            {
                NotificationEventRequest notificationEvent = new NotificationEventRequest(id, notificationRequestName, notificationRequestId, parameters, seltetecDomainId, seltetecUserId, contextProperties);
                // The label carries the event id so a message can be matched to its caller while
                // it sits in the queue.
                MessageProcessor.PostMessage(new SeltetecAuditMessage(SeltetecAuditEventTypeEnum.NotificationEvent, System.Messaging.MessagePriority.Low, notificationEvent, contextProperties) { Label = "Notification Event: " + id.ToString() });
            }
            catch (Exception ex)
            {
                EventLogHelper.WriteLogEntry("Error in LogNotificationEvent: " + ex.ToString());
            }
        }
    }
}
