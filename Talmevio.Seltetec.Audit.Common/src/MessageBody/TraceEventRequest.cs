/*
 * Audits a trace message, keeping a visibility level, an identifier and the message text next to
 * the identifiers handed to LogRequest. It always reports itself as a System log under
 * SystemEventAudit with the action TraceEvent. LogXml serializes the three values into an XML
 * fragment on every read, so changes made through the setters are reflected at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Talmevio.Seltetec.Audit.Common.MessageBody
{
	/// <summary>
	/// This class defines the definition/instantiation of a TraceEventRequest object
	/// </summary>
    [Serializable]
    public class TraceEventRequest : LogRequest
    {
        private TraceVisibilityEnum traceVisibility;
        private string traceIdentifier;
        private string traceMessage;

        /// <summary>
        /// Callers using named arguments must write traceMessaage as spelled here; its value is
        /// stored in traceMessage and read back through TraceMessage.
        /// </summary>
        public TraceEventRequest(Guid id, TraceVisibilityEnum traceVisibility, string traceIdentifier,
	        string traceMessaage, int seltetecDomainId, int seltetecUserId, Dictionary<string, string> contextProperties)
            : base(id, seltetecDomainId, seltetecUserId, contextProperties)
        {
            this.traceVisibility = traceVisibility;
            this.traceIdentifier = traceIdentifier;
            this.traceMessage = traceMessaage;
        }

        public TraceVisibilityEnum TraceVisibility
        {
            get { return traceVisibility; }
            set { traceVisibility = value; }
        }

        public string TraceIdentifier
        {
            get { return traceIdentifier; }
            set { traceIdentifier = value; }
        }

        public string TraceMessage
        {
            get { return traceMessage; }
            set { traceMessage = value; }
        }

        /// <summary>
        /// Type of audit log (i.e. detail, summary, etc)
        /// </summary>
        public override AuditLogTypeEnum AuditLogType
        {
            get { return AuditLogTypeEnum.System; }
        }

        public override string Action
        {
            get { return "TraceEvent"; }
        }

        public override string Category
        {
            get { return "SystemEventAudit"; }
        }

        public override string LogXml
        {
            get
            {
                return FormatXml();
            }
        }

        /// <summary>
        /// Writes a Log element holding a TraceEvent element with Visibility, Identifier and
        /// Message children in that order; a null identifier or message gives an empty element, and
        /// markup characters are escaped. For example Warning, DB01 and slow yield Log, TraceEvent,
        /// then Visibility Warning, Identifier DB01 and Message slow, closed in reverse order.
        /// </summary>
        private string FormatXml()
        {
            StringWriter stringWriter = new StringWriter();
            XmlTextWriter writer = new XmlTextWriter(stringWriter);
            writer.WriteStartElement("Log");
            writer.WriteStartElement("TraceEvent");
            // Writes the enum member name, such as Internal or Warning; an integer outside the enum is
            // written as its number.
            writer.WriteElementString("Visibility", TraceVisibility.ToString());
            writer.WriteElementString("Identifier", TraceIdentifier);
            writer.WriteElementString("Message", TraceMessage);
            writer.WriteEndElement();
            writer.WriteEndElement();
            return stringWriter.ToString();
        }
    }
}
