/*
 * Carries a business event for the audit log: an error code and name/value parameters given at
 * construction, plus message text set afterwards through MessageText. The base LogRequest keeps
 * the id, the domain and user ids and the context, while this class fixes Action to
 * "BusinessEvent" and Category to "UserEventAudit". LogXml builds its XML afresh on each read, and
 * only the message text goes into it.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Talmevio.Seltetec.Audit.Common.MessageBody
{
    [Serializable]
    public class BusinessEventRequest : LogRequest
    {
        #region Private Member Variables

        private int errorCode; //Actual error code corresponding to the business event
        private KeyValuePair<string, string>[] parameters;
        private string messageText;

        #endregion

        #region Methods

        /// <summary>
        /// messageText is not set here, so it stays null until MessageText is assigned; a null
        /// contextProperties becomes an empty dictionary in LogRequest.
        /// </summary>
        public BusinessEventRequest(Guid id, int errorCode, KeyValuePair<string, string>[] parameters,
                                            int seltetecDomainId, int seltetecUserId, Dictionary<string, string> contextProperties)
            : base(id, seltetecDomainId, seltetecUserId, contextProperties)
        {
            this.errorCode = errorCode;
            this.parameters = parameters;
        }
        #endregion

        #region Properties

        public int ErrorCode
        {
            get { return errorCode; }
            set { this.errorCode = value; }
        }

        public KeyValuePair<string, string>[] Parameters
        {
            get { return parameters; }
            set { parameters = value; }
        }

        public string MessageText
        {
            get { return messageText; }
            set { this.messageText = value; }
        }
        #endregion

        public override string Action
        {
            get
            {
                return "BusinessEvent";
            }
        }
        public override string Category 
        {
            get
            {
                return "UserEventAudit";
            }
        }

        public override string LogXml
        {
            get
            {
                return this.FormatXml();
            }
        }

        /// <summary>
        /// Produces
        /// &lt;Log&gt;&lt;BusinessEvent&gt;&lt;Message&gt;text&lt;/Message&gt;&lt;/BusinessEvent&gt;&lt;/Log&gt;,
        /// and the writer escapes the text, so "a&lt;b" is written as "a&amp;lt;b". The error code
        /// and parameters are not written.
        /// </summary>
        private string FormatXml()
        {
            System.IO.StringWriter writer = new System.IO.StringWriter();
            XmlTextWriter xmlWriter = new XmlTextWriter(writer);

            xmlWriter.WriteStartElement("Log");

            xmlWriter.WriteStartElement("BusinessEvent");
            xmlWriter.WriteStartElement("Message");
            xmlWriter.WriteString(this.messageText); //message text is written as encoded text
            xmlWriter.WriteEndElement();

            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();

            return writer.ToString();
        }
    }
}
