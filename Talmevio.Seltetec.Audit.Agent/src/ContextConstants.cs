/*
 * Holds the key strings used in the context property dictionaries that the audit helpers attach to
 * each message.
 */
namespace Talmevio.Seltetec.Audit.Agent
{
    public class ContextConstants
    {
        public ContextConstants()
        {
            
        }

        /// <summary>
        /// These are static fields rather than constants, so an assignment anywhere changes the key
        /// that every helper uses. Some values contain spaces or a colon, so refer to them through
        /// these fields rather than retyped text.
        /// </summary>
        public static string ServiceName = "ServiceName";
        public static string BusinessProcessName = "BusinessProcessName";
        public static string WebSite = "Web Site";
        public static string WebPage = "Web Page";
        public static string Subject = "Subject";
        public static string TableName = "Table Name";
        public static string FirstRequestName = "First Request Contract";
        public static string MessageCollectionCount = "Request/Response Count";
        /// <summary>
        /// LogDataAuditHelper fills in TableName, TransactionID, TransactionStatus and
        /// TransactionType when a caller leaves them out.
        /// </summary>
        public static string TransactionID = "TransactionID";
        public static string TransactionStatus = "TransactionStatus";
        public static string TransactionType = "TransactionType";
        public static string MessageID = "MessageID";
        public static string ConversationID = "ConversationID";
        public static string MessageType = "MessageType";
        public static string ParentMessageID = "ParentMessageID";
        public static string CachedExecution = "CachedExecution";
        public static string SeltetecDataAuditIgnore = "Seltetec:DataAuditIgnore";
        public static string JobHistoryID = "JobHistoryID";



    }
}
