/*
 * Carries one timed metric into the audit log: the constructor stores a name and a start and stop
 * time next to the identifiers handed to LogRequest, and LogXml renders them as a small XML
 * fragment. The request always reports itself as a System log under the SystemEventAudit category
 * with the action MetricEvent. The XML is rebuilt on every read of LogXml, so changes made later
 * through the public setters show up in it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Talmevio.Seltetec.Audit.Common.MessageBody
{
    /// <summary>
    /// Express the logging of a Metric Event
    /// </summary>
    [Serializable]
    public class MetricEventRequest : LogRequest
    {
        private string metricName;
        private DateTime startTime;
        private DateTime stopTime;

        public MetricEventRequest(Guid id, string metricName, DateTime startTime, DateTime stopTime,
                                  int seltetecDomainId, int seltetecUserId, Dictionary<string, string> contextProperties)
            : base(id, seltetecDomainId, seltetecUserId, contextProperties)
        {
            this.metricName = metricName;
            this.startTime = startTime;
            this.stopTime = stopTime;
        }

        public string MetricName
        {
            get { return metricName; }
            set { metricName = value; }
        }

        public DateTime StartTime
        {
            get { return startTime; }
            set { startTime = value; }
        }

        public DateTime StopTime
        {
            get { return stopTime; }
            set { stopTime = value; }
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
            get { return "MetricEvent"; }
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
        /// Builds a Log element holding a MetricEvent element with MetricName, StartTime and
        /// StopTime children, and writes no XML declaration; a null name gives an empty element.
        /// Both times use a fixed month-first, 24-hour pattern whose four f digits cut off the
        /// fraction rather than round it, so 12.34567 ms past a second prints as .0123. The slash
        /// and colon in the pattern become the current culture's date and time separators, and the
        /// DateTime kind is not recorded.
        /// </summary>
        private string FormatXml()
        {
            StringWriter stringWriter = new StringWriter();
            XmlTextWriter writer = new XmlTextWriter(stringWriter);
            writer.WriteStartElement("Log");
            writer.WriteStartElement("MetricEvent");
            writer.WriteElementString("MetricName", MetricName);
            writer.WriteElementString("StartTime", StartTime.ToString("MM/dd/yyyy HH:mm:ss.ffff"));
            writer.WriteElementString("StopTime", StopTime.ToString("MM/dd/yyyy HH:mm:ss.ffff"));
            writer.WriteEndElement();
            writer.WriteEndElement();
            return stringWriter.ToString();
        }
    }
}
