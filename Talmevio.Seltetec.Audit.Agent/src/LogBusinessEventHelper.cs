/*
 * Sends business events, each an error code plus named parameters, as low-priority audit messages
 * through MessageProcessor. Whether anything is sent is decided once by the LogBusiness.Enabled
 * setting, which the static constructor reads. Both public overloads call SendBusinessEvent inside
 * a try block. Any failure there, including a null parameters array, is written to the event log
 * instead of reaching the caller.
 */
using System;
using System.Messaging;
using Talmevio.Seltetec.Audit.Common;
using Talmevio.Seltetec.Audit.Common.MessageBody;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Talmevio.Seltetec.Audit.Agent
{
    public class LogBusinessEventHelper
    {
        #region Private Members
        /// <summary>
        /// Set only by the static constructor; when false, SendBusinessEvent returns without
        /// building anything.
        /// </summary>
        static bool logEnabled;
        #endregion

        #region Construction
        /// <summary>
        /// The flag is read once per process. A configuration value that Convert.ToBoolean cannot
        /// parse turns logging off and is written to the event log.
        /// </summary>
        static LogBusinessEventHelper()
        {
            try
            {
                logEnabled = Convert.ToBoolean(SeltetecAuditConfiguration.Instance.GetConfigurationValue("LogBusiness.Enabled"));
            }
            catch (Exception ex)
            {
                logEnabled = false;
                EventLogHelper.WriteLogEntry("Error in LogBusinessEventHelper: " + ex.ToString());
            }
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Same as the overload below, but sends null context properties.
        /// </summary>
        public static void LogBusinessEvent(Guid id, int errorCode, KeyValuePair<string, object>[] parameters, int seltetecDomainId, int seltetecUserId)
        {
            try
            {
                SendBusinessEvent(id, errorCode, parameters, seltetecDomainId, seltetecUserId, null);
            }
            catch (Exception ex)
            {
                // ToString keeps the stack trace in the event log text, unlike the Message-only
                // entries in LogDataAuditHelper.
                EventLogHelper.WriteLogEntry("Error in LogBusinessEvent: " + ex.ToString());
            }
        }



        public static void LogBusinessEvent(Guid id, int errorCode, KeyValuePair<string, object>[] parameters, int seltetecDomainId, int seltetecUserId, Dictionary<string, string> contextProperties)
        {
            try
            {
                SendBusinessEvent(id, errorCode, parameters, seltetecDomainId, seltetecUserId, contextProperties);
            }
            catch (Exception ex)
            {
                EventLogHelper.WriteLogEntry("Error in LogBusinessEvent: " + ex.ToString());
            }
        }
        #endregion

        #region Private Methods
        private static void SendBusinessEvent(Guid id, int errorCode, KeyValuePair<string, object>[] parameters, int seltetecDomainId, int seltetecUserId, Dictionary<string, string> contextProperties)
        {
            // This check comes before the parameters are touched, so with logging off even a null
            // array causes no error.
            if (!logEnabled)
            {
                return;
            }

            int count = 0;
            // Each parameter value is converted with Convert.ToString, so a null Value becomes an
            // empty string. A null parameters array throws NullReferenceException, which ends up in the
            // event log entry.
            KeyValuePair<string, string>[] parameterStrings = new KeyValuePair<string, string>[parameters.Length];
            // Each pair keeps its position, because count walks from 0 to Length-1. For example,
            // [("Count", 3), ("Ref", null)] becomes [("Count", "3"), ("Ref", "")].
            foreach (KeyValuePair<string, object> para in parameters)
            {
                KeyValuePair<string, string> paraConverted = new KeyValuePair<string, string>(para.Key, Convert.ToString(para.Value));
                parameterStrings[count] = paraConverted;
                count++;
            }
            BusinessEventRequest businessRequest = new BusinessEventRequest(id, errorCode, parameterStrings, seltetecDomainId, seltetecUserId, contextProperties);

            // contextProperties goes to both the request and the message exactly as given; a null
            // dictionary is not replaced here.
            MessageProcessor.PostMessage(new SeltetecAuditMessage(SeltetecAuditEventTypeEnum.BusinessEvent, MessagePriority.Low, businessRequest, contextProperties) 
            { Label = "Business Event: " + id.ToString() });
        }
        #endregion
    }
}
