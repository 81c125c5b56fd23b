/*
 * Sends exception events as low-priority audit messages through MessageProcessor. Context
 * properties are gathered from the Data entries of the exception and all its inner exceptions, and
 * then the caller's own properties are applied over them. The LogException.Enabled setting is read
 * on first use rather than in a static constructor. If that read fails, exception logging stays
 * on. Send failures are written to the event log, but a null exception is rejected before that
 * protection applies.
 */
using System;
using System.Messaging;
using Talmevio.Seltetec.Audit.Common.MessageBody;
using System.Xml.Serialization;
using System.Diagnostics;
using Talmevio.Seltetec.Audit.Common;
using System.Collections.Generic;

namespace Talmevio.Seltetec.Audit.Agent
{
    public class LogExceptionEventHelper
    {
        #region Private Members

        /// <summary>
        /// A null value means the setting has not been read yet. The LogEnabled getter fills it
        /// once, and later calls reuse the stored value.
        /// </summary>
        static bool? logEnabled;

        private static bool LogEnabled
        {
            get
            {
                if (!logEnabled.HasValue)
                {
                    try
                    {
                        // Convert.ToBoolean accepts a Boolean or a "true"/"false" string. Anything
                        // else it cannot convert throws into the catch below.
                        logEnabled = Convert.ToBoolean(SeltetecAuditConfiguration.Instance.GetConfigurationValue("LogException.Enabled"));

                    }
                    catch (Exception ex)
                    {
                        logEnabled = true;  // default to enabled exceptions...

                        EventLogHelper.WriteLogEntry(string.Format("Failed to load configuration value '{0}'.", "LogException.Enabled"), ex, EventLogEntryType.Error);
                    }
                }

                return logEnabled.Value;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Generates a new id and uses -1 for domain and user, with no context.
        /// </summary>
        public static void LogException(Exception ex)
        {
            LogException(Guid.NewGuid(), ex, -1, -1, null);
        }

        public static void LogException(Guid id, Exception ex)
        {
            LogException(id, ex, -1, -1, null);
        }

        public static void LogException(Guid id, Exception ex, int seltetecDomainId, int seltetecUserId)
        {
            LogException(id, ex, seltetecDomainId, seltetecUserId, null);
        }

        public static void LogException(Guid id, Exception ex, int seltetecDomainId, int seltetecUserId, Dictionary<string, string> contextProperties)
        {
            // Later writes win. Inner exception Data is written first, then the outer exception's,
            // then the caller's context. For example, inner {"Code":"1"}, outer {"Code":"2"} and
            // caller {"Code":"3"} send "3".
            Dictionary<string, string> propertiesToSend = new Dictionary<string, string>();
            // This call sits outside the try, so a null ex raises ArgumentNullException to the
            // caller. The dictionary is also built even when logging turns out to be disabled,
            // because that check happens later in SendExceptionRequest.
            PopulateContextPropertiesFromException(propertiesToSend, ex);
            if (contextProperties != null)
                foreach (KeyValuePair<string, string> pair in contextProperties)
                    propertiesToSend[pair.Key] = pair.Value;

            try
            {
                SendExceptionRequest(id, ex, seltetecDomainId, seltetecUserId, propertiesToSend);
            }
            catch (Exception logEx)
            {
                EventLogHelper.WriteLogEntry(logEx.ToString(), logEx, EventLogEntryType.Error);
            }
        }


        private static void PopulateContextPropertiesFromException(Dictionary<string, string> propertiesToSend, Exception ex)
        {

            if (ex == null)
                throw new ArgumentNullException("ex");


            // The recursion runs first, so for duplicate keys the outer exception's Data
            // overwrites the values from its inner exceptions.
            if (ex.InnerException != null)
                PopulateContextPropertiesFromException(propertiesToSend, ex.InnerException);


            if (ex.Data.Count > 0)
                foreach (object key in ex.Data.Keys)
                    try
                    {
                        // A non-string key maps to "", so several such keys collide and the last
                        // one wins. A null value becomes "". A failure on one entry skips only
                        // that entry.
                        propertiesToSend[key as string ?? ""] = (ex.Data[key] ?? "").ToString();
                    }
                    catch (Exception)
                    {

                    }
        }
        #endregion

        #region Private Methods
        private static void SendExceptionRequest(Guid id, Exception ex, int seltetecDomainId, int seltetecUserId, Dictionary<string, string> contextProperties)
        {
            // The first call here triggers the lazy configuration read.
            if (!LogEnabled)
            {
                return;
            }

            ExceptionEventRequest exRequest = new ExceptionEventRequest(id, ex, seltetecDomainId, seltetecUserId,  contextProperties);

            // The merged dictionary is attached to both the request and the message.
            SeltetecAuditMessage message = new SeltetecAuditMessage(SeltetecAuditEventTypeEnum.ExceptionEvent, MessagePriority.Low, exRequest, contextProperties) 
            { Label = "Exception Event: " + id.ToString() };

            MessageProcessor.PostMessage(message);
        }
        
        #endregion
    }
}
