/*
 * Audits a security event such as a login, a logout or a change to users, groups, privileges or
 * access entries. The constructor keeps the event type and a free-text message next to the
 * identifiers handed to LogRequest, and LogXml renders both on each read, turning the type into a
 * fixed English sentence through GetSecurityEventText. Category is UserEventAudit and Action is
 * SecurityEvent, while AuditLogType is left to LogRequest.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Talmevio.Seltetec.Audit.Common.MessageBody
{
    /// <summary>
    /// Represents a request to audit the occurrence of a security event.
    /// </summary>
    [Serializable]
    public class SecurityEventRequest : LogRequest
    {
        /// <summary>
        /// Selects the sentence written to the Event element; nothing checks it against the enum,
        /// so any integer cast to the enum can be stored here.
        /// </summary>
        private SecurityEventTypeEnum eventType;
        private string message;

        public SecurityEventRequest(Guid id, SecurityEventTypeEnum eventType, string message,
                                    int seltetecDomainId, int seltetecUserId, Dictionary<string, string> contextProperties)
            : base(id, seltetecDomainId, seltetecUserId, contextProperties)
        {
            this.eventType = eventType;
            this.message = message;
        }

        public SecurityEventTypeEnum EventType
        {
            get { return eventType; }
            set { eventType = value; }
        }

        public string Message
        {
            get { return message; }
            set { message = value; }
        }

        public override string Action
        {
            get { return "SecurityEvent"; }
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
        /// Writes a Log element holding a SecurityEvent element with Event and Message children;
        /// the writer escapes markup characters in both, and a null message gives an empty Message
        /// element. No XML declaration is written, so the result is a fragment rooted at Log.
        /// </summary>
        private string FormatXml()
        {
            StringWriter stringWriter = new StringWriter();
            XmlTextWriter writer = new XmlTextWriter(stringWriter);
            writer.WriteStartElement("Log");
            writer.WriteStartElement("SecurityEvent");
            writer.WriteElementString("Event", GetSecurityEventText());
            writer.WriteElementString("Message", Message);
            writer.WriteEndElement();
            writer.WriteEndElement();
            return stringWriter.ToString();
        }

        /// <summary>
        /// Maps each handled event type to a fixed sentence. Any value without a case, such as
        /// GroupMemberAdded, GroupMemberDeleted or an integer outside the enum, falls through the
        /// switch and produces an empty Event element rather than an error.
        /// </summary>
        private string GetSecurityEventText()
        {
            // Starting from string.Empty keeps the return value non-null even when no case
            // matches.
            string retVal = string.Empty;
            switch (EventType)
            {
                case SecurityEventTypeEnum.LogInSuccess:
                    retVal = "User successfully logged in.";
                    break;
                case SecurityEventTypeEnum.LogInFailure:
                    retVal = "Log in attempt failed.";
                    break;
                case SecurityEventTypeEnum.LogOff:
                    retVal = "User logged out.";
                    break;
                // General is the one case that yields a short label instead of a sentence.
                case SecurityEventTypeEnum.General:
                    retVal = "Security Log";
                    break;
                case SecurityEventTypeEnum.GroupCreated:
                    retVal = "A group was created.";
                    break;
                case SecurityEventTypeEnum.GroupDeleted:
                    retVal = "A group was deleted.";
                    break;
                case SecurityEventTypeEnum.UserCreated:
                    retVal = "A user was created.";
                    break;
                case SecurityEventTypeEnum.UserDeleted:
                    retVal = "A user was deleted.";
                    break;
                case SecurityEventTypeEnum.UserUpdated:
                    retVal = "A user was updated.";
                    break;
                case SecurityEventTypeEnum.PrivilegeCreated:
                    retVal = "A privilege was created.";
                    break;
                case SecurityEventTypeEnum.PrivilegeDeleted:
                    retVal = "A privilege was deleted.";
                    break;
                case SecurityEventTypeEnum.SecurableResourceCreated:
                    retVal = "A securable resource was created.";
                    break;
                case SecurityEventTypeEnum.SecurableResourceDeleted:
                    retVal = "A securable resource was deleted.";
                    break;
                case SecurityEventTypeEnum.PasswordReset:
                    retVal = "A user's password was reset.";
                    break;
                case SecurityEventTypeEnum.FlushAppUsers:
                    retVal = "The AppUser business table was flushed.";
                    break;
                case SecurityEventTypeEnum.AppUserCreated:
                    retVal = "An AppUser was added to the business database.";
                    break;
                case SecurityEventTypeEnum.AppUserDeleted:
                    retVal = "An AppUser was deleted from the business database.";
                    break;
                case SecurityEventTypeEnum.AccessEntryCreated:
                    retVal = "An AccessEntry was created.";
                    break;
                case SecurityEventTypeEnum.AccessEntryDeleted:
                    retVal = "An AccessEntry was deleted.";
                    break;
            }
            return retVal;
        }
    }
}
