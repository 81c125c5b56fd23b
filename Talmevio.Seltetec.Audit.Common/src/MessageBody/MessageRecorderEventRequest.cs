/*
 * Records a serialized message for the system audit log, tagged with its own id and, for replies,
 * with the id of the message it answers. The constructor used decides MessageType: the one without
 * a related id marks a SeltetecRequest, and the one with it a SeltetecReponse. LogXml writes the
 * ids, the type and the payload as base64, and leaves out RelatedMessageId while it is Guid.Empty.
 */
using System;
using System.Collections.Generic;

namespace Talmevio.Seltetec.Audit.Common.MessageBody
{
    [Serializable]
    public class MessageRecorderEventRequest : LogRequest
    {
        private Guid messageId;
        private Guid relatedMessageId;
        private MessageRecorderTypeEnum messageType;
        private byte[] serializedMessage;
        
        #region Constructors
        /// <summary>
        /// relatedMessageId is left as Guid.Empty, so FormatXml writes no RelatedMessageId element
        /// for a request.
        /// </summary>
        public MessageRecorderEventRequest(Guid id, Guid messageId, byte[] serializedMessage, 
                                            int seltetecDomainId, int seltetecUserId, Dictionary<string, string> contextProperties)
            : base(id, seltetecDomainId, seltetecUserId, contextProperties)
        {
            this.messageId = messageId;
            this.messageType = MessageRecorderTypeEnum.SeltetecRequest;
            this.serializedMessage = serializedMessage;
        }

        public MessageRecorderEventRequest(Guid id, Guid messageId, Guid relatedMessageId, byte[] serializedMessage,
                                            int seltetecDomainId, int seltetecUserId, Dictionary<string, string> contextProperties)
            : base(id, seltetecDomainId, seltetecUserId, contextProperties)
        {
            this.messageId = messageId;
            this.relatedMessageId = relatedMessageId;
            this.messageType = MessageRecorderTypeEnum.SeltetecReponse;
            this.serializedMessage = serializedMessage;
        }
        #endregion

        #region properties
        public Guid MessageId
        {
            get { return messageId; }
            set { messageId = value; }
        }

        public MessageRecorderTypeEnum MessageType
        {
            get { return messageType; }
            set { messageType = value; }
        }

        public byte[] SerializedMessage
        {
            get { return serializedMessage; }
            set { serializedMessage = value; }
        }

        public Guid RelatedMessageId
        {
            get { return relatedMessageId; }
            set { relatedMessageId = value; }
        }
        #endregion properties

        /// <summary>
        /// Reports System, where the base LogRequest reports Business.
        /// </summary>
        public override AuditLogTypeEnum AuditLogType
        {
            get
            {
                return AuditLogTypeEnum.System;
            }
        }
        public override string Action
        {
            get
            {
                return "MessageRecorderEvent";
            }
        }

        public override string Category
        {
            get 
            {
                return "SystemEventAudit";
            }
        }
        
        public override string LogXml
        {
            get
            {
                return FormatXml();
            }
        }

        /// <summary>
        /// The layout is Log &gt; MessageRecorderEvent &gt; MessageId, MessageType, an optional
        /// RelatedMessageId, then Message; the enum is written by its name.
        /// </summary>
        private string FormatXml()
        {
            System.IO.StringWriter writer = new System.IO.StringWriter();
            System.Xml.XmlTextWriter xmlWriter = new System.Xml.XmlTextWriter(writer);

            xmlWriter.WriteStartElement("Log");

            xmlWriter.WriteStartElement("MessageRecorderEvent");
            xmlWriter.WriteElementString("MessageId", this.messageId.ToString());
            xmlWriter.WriteElementString("MessageType", this.messageType.ToString());
            // A reply built with Guid.Empty as its related id also leaves this element out, so
            // only MessageType tells requests from replies.
            if (this.RelatedMessageId != Guid.Empty)
            {
                xmlWriter.WriteElementString("RelatedMessageId", this.RelatedMessageId.ToString());
            }
            xmlWriter.WriteStartElement("Message");
            // SerializedMessage must be non-null, since its Length is read; the bytes 1, 2 and 3
            // are written as "AQID".
            xmlWriter.WriteBase64(this.SerializedMessage, 0, this.SerializedMessage.Length);
            xmlWriter.WriteEndElement();

            xmlWriter.WriteEndElement();

            xmlWriter.WriteEndElement();

            return writer.ToString();
        }
    }
}
