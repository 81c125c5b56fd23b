using System;
using System.Messaging;
using Talmevio.Seltetec.Audit.Common.MessageBody;
using System.Xml.Serialization;
using Talmevio.Seltetec.Audit.Common;
using System.Collections.Generic;

namespace Talmevio.Seltetec.Audit.Agent
{
    /// <summary>
    /// Posts recorded serialized messages. The enabled and verbose flags can be changed at run time
    /// through the properties below.
    /// </summary>
    public class LogMessageEventHelper
    {
        #region Private Members
        static bool logEnabled;
        static bool modeVerbose;
        #endregion

        /// <summary>
        /// This constructor retrieves the message recording settings by
        /// reading the audit configuration values.
        /// </summary>
        static LogMessageEventHelper()
        {
            try
            {
                // Copy LogMessage.Enabled and LogMessage.Mode into static variables.
                logEnabled = Convert.ToBoolean(SeltetecAuditConfiguration.Instance.GetConfigurationValue("LogMessage.Enabled"));

                // Verbose is turned on only when the value is a string equal to "verbose" in any
                // letter case. Any other value, or a missing value, leaves normal mode.
                object modeValue = SeltetecAuditConfiguration.Instance.GetConfigurationValue("LogMessage.Mode");
                if (modeValue != null && modeValue is string)
                {
                    string modeValueString = (string)modeValue;
                    if (modeValueString.ToLower() == "verbose")
                    {
                        modeVerbose = true;
                    }
                }
            }
            catch (Exception ex)
            {
                logEnabled = false;
                EventLogHelper.WriteLogEntry("Error in LogMessageEventHelper: " + ex.ToString());
            }
        }

        /// <summary>
        /// Read and Install a property to allow the message logging to be enabled or disabled.
        /// </summary>
        public static bool Enabled
        {
            // These are plain static fields with no locking, so a change made on one thread may
            // not be seen right away by another.
            get { return logEnabled; }
            set { logEnabled = value; }
        }

        /// <summary>
        /// Read and Install a property to allow the message logging mode to be set
        /// to either verbose (record all available fields) or normal (minimal record information).
        /// </summary>
        public static bool VerboseMode
        {
            get { return modeVerbose; }
            set { modeVerbose = value; }
        }


        /// <summary>
        /// This method records the serialized message together with its identifiers.
        /// </summary>
        /// <param name="id">A Unique ID for the logged message</param>
        /// <param name="messageId">The MessageId to identify this message</param>
        /// <param name="serializedMessage">The serialized message to record</param>
        /// <param name="seltetecDomainId">The Domain ID for the seltetec application</param>
        /// <param name="seltetecUserId">The User ID for the seltetec application</param>
        public static void LogMessage(Guid id, Guid messageId, byte[] serializedMessage, int seltetecDomainId, int seltetecUserId)
        {
            SendMessage(id, messageId, Guid.Empty, serializedMessage, seltetecDomainId, seltetecUserId, null);
        }

        /// <summary>
        /// This method records the serialized message together with its identifiers.
        /// </summary>
        /// <param name="id">A Unique ID for the logged message</param>
        /// <param name="messageId">The MessageId to identify this message</param>
        /// <param name="serializedMessage">The serialized message to record</param>
        /// <param name="seltetecDomainId">The Domain ID for the seltetec application</param>
        /// <param name="seltetecUserId">The User ID for the seltetec application</param>
        /// <param name="contextProperties">A dictionary of context properties to pass along with the messageevent</param>
        public static void LogMessage(Guid id, Guid messageId, byte[] serializedMessage, int seltetecDomainId, int seltetecUserId, Dictionary<string, string> contextProperties)
        {
            SendMessage(id, messageId, Guid.Empty, serializedMessage, seltetecDomainId, seltetecUserId, contextProperties);
        }

        /// <summary>
        /// This method records the serialized message together with its identifiers.
        /// </summary>
        /// <param name="id">A Unique ID for the logged message</param>
        /// <param name="messageId">The MessageId to identify this message</param>
        /// <param name="relatedMesssageId">The MessageId of the message related to this one (corresponding
        /// response for a request, corresponding request for a response)</param>
        /// <param name="serializedMessage">The serialized message to record</param>
        /// <param name="seltetecDomainId">The Domain ID for the seltetec application</param>
        /// <param name="seltetecUserId">The User ID for the seltetec application</param>
        public static void LogMessage(Guid id, Guid messageId, Guid relatedMesssageId, byte[] serializedMessage, int seltetecDomainId, int seltetecUserId)
        {
            SendMessage(id, messageId, relatedMesssageId, serializedMessage, seltetecDomainId, seltetecUserId, null);
        }

        /// <summary>
        /// This method records the serialized message together with its identifiers.
        /// </summary>
        /// <param name="id">A Unique ID for the logged message</param>
        /// <param name="messageId">The MessageId to identify this message</param>
        /// <param name="relatedMesssageId">The MessageId of the message related to this one (corresponding
        /// response for a request, corresponding request for a response)</param>
        /// <param name="serializedMessage">The serialized message to record</param>
        /// <param name="seltetecDomainId">The Domain ID for the seltetec application</param>
        /// <param name="seltetecUserId">The User ID for the seltetec application</param>
        /// <param name="contextProperties">A dictionary of context properties to pass along with the messageevent</param>
        public static void LogMessage(Guid id, Guid messageId, Guid relatedMesssageId, byte[] serializedMessage, int seltetecDomainId, int seltetecUserId, Dictionary<string, string> contextProperties)
        {
            SendMessage(id, messageId, relatedMesssageId, serializedMessage, seltetecDomainId, seltetecUserId, contextProperties);
        }

        /// <summary>
        /// This method takes the message information and sends it off for processing, packing all the necessary information.
        /// </summary>
        /// <param name="id">A Unique ID for the logged message</param>
        /// <param name="messageId">The MessageId to identify this message</param>
        /// <param name="relatedMesssageId">The MessageId of the message related to this one (corresponding
        /// response for a request, corresponding request for a response)</param>
        /// <param name="serializedMessage">The serialized message to record</param>
        /// <param name="seltetecDomainId">The Domain ID for the seltetec application</param>
        /// <param name="seltetecUserId">The User ID for the seltetec application</param>
        /// <param name="contextProperties">A dictionary of context properties to pass along with the messageevent</param>
        private static void SendMessage(Guid id, Guid messageId, Guid relatedMesssageId, byte[] serializedMessage, int seltetecDomainId, int seltetecUserId, Dictionary<string, string> contextProperties)
        {
            if (!logEnabled)
            {
                return;
            }

            try
            {
                MessageRecorderEventRequest msgReq = null;

                // Guid.Empty means there is no related message, so the constructor without a
                // related id is used.
                if (relatedMesssageId == Guid.Empty)
                {
                    msgReq = new MessageRecorderEventRequest(id, messageId, serializedMessage, seltetecDomainId, seltetecUserId, contextProperties);
                }
                else
                {
                    msgReq = new MessageRecorderEventRequest(id, messageId, relatedMesssageId, serializedMessage, seltetecDomainId, seltetecUserId, contextProperties);
                }

                // Post the message for processing.
                MessageProcessor.PostMessage(new SeltetecAuditMessage(SeltetecAuditEventTypeEnum.MessageRecorderEvent, MessagePriority.Low, msgReq, contextProperties) 
                { Label = "Message Recorder Event: " + id.ToString() });
            }
            catch (Exception ex)
            {
                EventLogHelper.WriteLogEntry("Error in LogMessage: " + ex.ToString());
            }
        }
    }
}
