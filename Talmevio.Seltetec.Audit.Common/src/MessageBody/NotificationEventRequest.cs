/*
 * Records that a notification request was handled, keeping its name, its id and an array of
 * name/value parameters next to the identifiers handed to LogRequest. LogXml turns these into an
 * XML fragment on each read, naming the event by RequestName or, when that is empty, by RequestId.
 * AuditLogType is not overridden here, so its value comes from LogRequest, while Category is
 * UserEventAudit and Action is NotificationEvent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Talmevio.Seltetec.Audit.Common.MessageBody
{
    /// <summary>
    /// Indicates that a notification has been sent and provides details regarding the notification event.
    /// </summary>
    [Serializable]
    public class NotificationEventRequest : LogRequest
    {
        private string requestName;
        private Guid requestId;
        private KeyValuePair<string, string>[] parameters;

        public NotificationEventRequest(Guid id, string requestName, Guid requestId, KeyValuePair<string, string>[] parameters,
                                        int seltetecDomainId, int seltetecUserId, Dictionary<string, string> contextProperties)
            : base(id, seltetecDomainId, seltetecUserId, contextProperties)
        {
            this.requestName = requestName;
            this.requestId = requestId;
            this.parameters = parameters;
        }

        public string RequestName
        {
            get { return requestName; }
            set { requestName = value; }
        }

        public Guid RequestId
        {
            get { return requestId; }
            set { requestId = value; }
        }

        public KeyValuePair<string, string>[] Parameters
        {
            get { return parameters; }
            set { parameters = value; }
        }

        public override string Action
        {
            get { return "NotificationEvent"; }
        }

        public override string Category
        {
            get { return "UserEventAudit"; }
        }

        public override string LogXml
        {
            get
            {
                return FormatXml();
            }
        }

        /// <summary>
        /// Output is a Log element holding a NotificationEvent element with an Event child. Only
        /// when the array is not null is a Parameters element added, with one Parameter per pair in
        /// array order and the key and value as Name and Value attributes. Duplicate keys are all
        /// written, and an empty array gives an empty Parameters element.
        /// </summary>
        private string FormatXml()
        {
            StringWriter stringWriter = new StringWriter();
            XmlTextWriter writer = new XmlTextWriter(stringWriter);
            writer.WriteStartElement("Log");
            writer.WriteStartElement("NotificationEvent");
            writer.WriteElementString("Event", GetEventName());
            if (parameters != null)
            {
                writer.WriteStartElement("Parameters");
                foreach (KeyValuePair<string, string> parameter in Parameters)
                {
                    writer.WriteStartElement("Parameter");
                    writer.WriteAttributeString("Name", parameter.Key);
                    writer.WriteAttributeString("Value", parameter.Value);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
            return stringWriter.ToString();
        }

        /// <summary>
        /// A null or empty RequestName falls back to the Guid in its default hyphenated
        /// 36-character form, so the Event element always has text.
        /// </summary>
        private string GetEventName()
        {
            if (string.IsNullOrEmpty(RequestName))
                return RequestId.ToString();
            return RequestName;
        }
    }
}
