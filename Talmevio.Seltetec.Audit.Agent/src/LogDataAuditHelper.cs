/*
 * Turns DataTable changes and transaction lifecycle steps into DataAudit messages posted through
 * MessageProcessor, one message per row. LogDataAudit records the rows of a table that were added,
 * deleted or modified, with primary key values as keys and the other columns as old/new field
 * pairs. The Begin, Commit and Rollback methods each build a one-row TransactionInfo table and
 * fill in missing transaction keys in the context dictionary. SendDataTransactionAuditRequests
 * then posts every row as a TransactionEvent. A caller's context dictionary is modified in place
 * and shared by all messages of one call, and every send is gated by the flag the static
 * constructor reads once.
 */
using System;
using System.Messaging;
using Talmevio.Seltetec.Audit.Common.MessageBody;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Data;
using Talmevio.Seltetec.Audit.Common;

namespace Talmevio.Seltetec.Audit.Agent
{
    public class LogDataAuditHelper
    {
        #region Private Members
        /// <summary>
        /// Read once by the static constructor. The public transaction methods and
        /// SendDataAuditRequests test it, and SendDataTransactionAuditRequests relies on its
        /// callers having done so.
        /// </summary>
        static bool logEnabled;
        #endregion

        #region Construction
        /// <summary>
        /// As with the other helpers, a bad LogDataAudit.Enabled value turns logging off.
        /// </summary>
        static LogDataAuditHelper()
        {
            try
            {
                logEnabled = Convert.ToBoolean(SeltetecAuditConfiguration.Instance.GetConfigurationValue("LogDataAudit.Enabled"));
            }
            catch (Exception ex)
            {
                logEnabled = false;
                EventLogHelper.WriteLogEntry("Error in LogDataAuditHelper: " + ex.ToString());
            }
        }
        #endregion

        #region LogDataAudit
        /// <summary>
        /// With null context, SendDataAuditRequests creates a fresh dictionary. Any exception is
        /// caught below and only its Message reaches the event log.
        /// </summary>
        public static void LogDataAudit(Guid id, string tableName, DataTable modifiedData, int seltetecDomainId, int seltetecUserId)
        {
            try
            {
                SendDataAuditRequests(id, tableName, modifiedData, seltetecDomainId, seltetecUserId, null);
            }
            catch (Exception ex)
            {
                EventLogHelper.WriteLogEntry("Error in LogDataAudit: " + ex.Message.ToString());
            }
        }


        /// <summary>
        /// The caller's dictionary receives a TableName entry, overwriting any existing value, and
        /// the same dictionary object goes with every row message.
        /// </summary>
        public static void LogDataAudit(Guid id, string tableName, DataTable modifiedData, int seltetecDomainId, int seltetecUserId, Dictionary<String, String> contextProperties)
        {
            try
            {
                SendDataAuditRequests(id, tableName, modifiedData, seltetecDomainId, seltetecUserId, contextProperties);
            }
            catch (Exception ex)
            {
                EventLogHelper.WriteLogEntry("Error in LogDataAudit: " + ex.Message.ToString());
            }
        }
        #endregion

        #region LogDataBeingTransactionAudit
        /// <summary>
        /// Delegates with Guid.Empty as the parent transaction and no context properties.
        /// </summary>
        public static void LogDataBeginTransactionAudit(Guid id, Guid transactionID, String transactionType, int seltetecDomainId, int seltetecUserId)
        {
            LogDataBeginTransactionAudit(id, transactionID, Guid.Empty, transactionType, seltetecDomainId, seltetecUserId, null);
        }

        public static void LogDataBeginTransactionAudit(Guid id, Guid transactionID, String transactionType, int seltetecDomainId, int seltetecUserId, Dictionary<String, String> contextProperties)
        {
            LogDataBeginTransactionAudit(id, transactionID, Guid.Empty, transactionType, seltetecDomainId, seltetecUserId, contextProperties);
        }

        /// <summary>
        /// Use this overload to link a nested transaction to its parent; the parent ID appears only
        /// in the row's ParentTransactionID column, not in the context keys.
        /// </summary>
        public static void LogDataBeginTransactionAudit(Guid id, Guid transactionID, Guid parentTransactionID, String transactionType, int seltetecDomainId, int seltetecUserId)
        {
            LogDataBeginTransactionAudit(id, transactionID, parentTransactionID, transactionType, seltetecDomainId, seltetecUserId, null);
        }

        public static void LogDataBeginTransactionAudit(Guid id, Guid transactionID, Guid parentTransactionID, String transactionType, int seltetecDomainId, int seltetecUserId, Dictionary<String, String> contextProperties)
        {
            // Returning before the try means a disabled logger does not touch or create the
            // context dictionary.
            if (!logEnabled)
            {
                return;
            }
            try
            {
                // Each key is added only when absent, so values the caller already set are kept.
                // For example, a caller passing TransactionStatus "Custom" keeps "Custom" in the
                // context while the row's Status column still says "Begin". TableName is an
                // exception, because SendDataTransactionAuditRequests always sets it to its
                // tableName argument.
                if (contextProperties == null)
                    contextProperties = new Dictionary<String, String>();

                if (!contextProperties.ContainsKey(ContextConstants.TableName))
                    contextProperties.Add(ContextConstants.TableName, "TransactionInfo");

                if (!contextProperties.ContainsKey(ContextConstants.TransactionID))
                    contextProperties.Add(ContextConstants.TransactionID, transactionID.ToString());

                if (!contextProperties.ContainsKey(ContextConstants.TransactionStatus))
                    contextProperties.Add(ContextConstants.TransactionStatus, "Begin");

                if (!contextProperties.ContainsKey(ContextConstants.TransactionType))
                    contextProperties.Add(ContextConstants.TransactionType, transactionType);


                // The same four-column schema is built by every transaction method. The order of
                // the columns is the order in which the fields appear in each posted audit.
                DataTable table = new DataTable("TransactionInfo");
                table.Columns.Add("TransactionID", typeof(Guid));
                table.Columns.Add("TransactionType", typeof(String));
                table.Columns.Add("Status", typeof(String));
                table.Columns.Add("ParentTransactionID", typeof(Guid));
                // Values are positional and must follow the column order above. The TransactionID
                // and ParentTransactionID columns are typed Guid, so a wrong value type makes
                // Rows.Add throw, which the catch below writes to the event log.
                table.Rows.Add(new object[] { transactionID, transactionType, "Begin", parentTransactionID });

                // The table is freshly built here, so the AcceptChanges call inside the send does
                // not affect any caller data.
                SendDataTransactionAuditRequests(id, "TransactionInfo", table, seltetecDomainId, seltetecUserId, contextProperties);
            }
            catch (Exception ex)
            {
                EventLogHelper.WriteLogEntry("Error in LogDataAudit: " + ex.Message.ToString());
            }
        }

        #endregion

        #region LogDataCommitTransactionAudit
        public static void LogDataCommitTransactionAudit(Guid id, Guid transactionID, String transactionType, int seltetecDomainId, int seltetecUserId)
        {
            // Commit has no parent overload; the ParentTransactionID column is always Guid.Empty
            // for a commit.
            LogDataCommitTransactionAudit(id, transactionID, transactionType, seltetecDomainId, seltetecUserId, null);
        }

        public static void LogDataCommitTransactionAudit(Guid id, Guid transactionID, String transactionType, int seltetecDomainId, int seltetecUserId, Dictionary<String, String> contextProperties)
        {

            // Follows the same steps as the Begin method, with status "Commit" in both the context
            // and the row.
            if (!logEnabled)
            {
                return;
            }
            try
            {
                if (contextProperties == null)
                    contextProperties = new Dictionary<String, String>();

                if (!contextProperties.ContainsKey(ContextConstants.TableName))
                    contextProperties.Add(ContextConstants.TableName, "TransactionInfo");

                if (!contextProperties.ContainsKey(ContextConstants.TransactionID))
                    contextProperties.Add(ContextConstants.TransactionID, transactionID.ToString());

                if (!contextProperties.ContainsKey(ContextConstants.TransactionStatus))
                    contextProperties.Add(ContextConstants.TransactionStatus, "Commit");

                if (!contextProperties.ContainsKey(ContextConstants.TransactionType))
                    contextProperties.Add(ContextConstants.TransactionType, transactionType);

                DataTable table = new DataTable("TransactionInfo");
                table.Columns.Add("TransactionID", typeof(Guid));
                table.Columns.Add("TransactionType", typeof(String));
                table.Columns.Add("Status", typeof(String));
                table.Columns.Add("ParentTransactionID", typeof(Guid));

                // transactionType comes from the caller, unlike the rollback methods, which fix
                // the type themselves.
                table.Rows.Add(new object[] { transactionID, transactionType, "Commit", Guid.Empty });

                SendDataTransactionAuditRequests(id, "TransactionInfo", table, seltetecDomainId, seltetecUserId, contextProperties);
            }
            catch (Exception ex)
            {
                EventLogHelper.WriteLogEntry("Error in LogDataAudit: " + ex.Message.ToString());
            }
        }
        #endregion

        #region LogDataRollbackAtomicTransactionAudit
        public static void LogDataRollbackAtomicTransactionAudit(Guid id, Guid transactionID, int seltetecDomainId, int seltetecUserId)
        {
            // An atomic rollback takes no transaction type; the code always records "Acid".
            LogDataRollbackAtomicTransactionAudit(id, transactionID, seltetecDomainId, seltetecUserId, null);
        }

        public static void LogDataRollbackAtomicTransactionAudit(Guid id, Guid transactionID, int seltetecDomainId, int seltetecUserId, Dictionary<String, String> contextProperties)
        {

            if (!logEnabled)
            {
                return;
            }
            try
            {
                if (contextProperties == null)
                    contextProperties = new Dictionary<String, String>();

                if (!contextProperties.ContainsKey(ContextConstants.TableName))
                    contextProperties.Add(ContextConstants.TableName, "TransactionInfo");

                if (!contextProperties.ContainsKey(ContextConstants.TransactionID))
                    contextProperties.Add(ContextConstants.TransactionID, transactionID.ToString());

                if (!contextProperties.ContainsKey(ContextConstants.TransactionStatus))
                    contextProperties.Add(ContextConstants.TransactionStatus, "Rollback");

                // These defaults, "Rollback" and "Acid", match the values written into the row
                // below, unless the caller supplied its own context values.
                if (!contextProperties.ContainsKey(ContextConstants.TransactionType))
                    contextProperties.Add(ContextConstants.TransactionType, "Acid");

                DataTable table = new DataTable("TransactionInfo");
                table.Columns.Add("TransactionID", typeof(Guid));
                table.Columns.Add("TransactionType", typeof(String));
                table.Columns.Add("Status", typeof(String));
                table.Columns.Add("ParentTransactionID", typeof(Guid));

                table.Rows.Add(new object[] { transactionID, "Acid", "Rollback", Guid.Empty });

                SendDataTransactionAuditRequests(id, "TransactionInfo", table, seltetecDomainId, seltetecUserId, contextProperties);
            }
            catch (Exception ex)
            {
                EventLogHelper.WriteLogEntry("Error in LogDataAudit: " + ex.Message.ToString());
            }
        }
        #endregion

        #region Public Methods

        public static void LogDataRollbackCompensatedTransactionAudit(Guid id, Guid transactionID, bool success, DataSet rollbackResults, int seltetecDomainId, int seltetecUserId)
        {
            // Passes null context properties; the rollbackResults DataSet is still required.
            LogDataRollbackCompensatedTransactionAudit(id, transactionID, success, rollbackResults, seltetecDomainId, seltetecUserId, null);
        }

        public static void LogDataRollbackCompensatedTransactionAudit(Guid id, Guid transactionID, bool success, DataSet rollbackResults, int seltetecDomainId, int seltetecUserId, Dictionary<String, String> contextProperties)
        {
            if (!logEnabled)
            {
                return;
            }

            try
            {
                // The copy is taken first inside the try, for two reasons. Renaming tables below
                // must not change the caller's DataSet. A null rollbackResults fails here before
                // any message is posted, so the failure becomes only an event log entry.
                DataSet results = rollbackResults.Copy();
                if (contextProperties == null)
                    contextProperties = new Dictionary<String, String>();

                if (!contextProperties.ContainsKey(ContextConstants.TableName))
                    contextProperties.Add(ContextConstants.TableName, "TransactionInfo");

                if (!contextProperties.ContainsKey(ContextConstants.TransactionID))
                    contextProperties.Add(ContextConstants.TransactionID, transactionID.ToString());

                // A failed compensation is marked RollbackAttempt in the context property and in the
                // TransactionInfo row.
                if (!contextProperties.ContainsKey(ContextConstants.TransactionStatus))
                    if (success)
                        contextProperties.Add(ContextConstants.TransactionStatus, "Rollback");
                    else
                        contextProperties.Add(ContextConstants.TransactionStatus, "RollbackAttempt");

                // The TransactionType default "Compensated" matches the type written into the row
                // below.
                if (!contextProperties.ContainsKey(ContextConstants.TransactionType))
                    contextProperties.Add(ContextConstants.TransactionType, "Compensated");

                DataTable table = new DataTable("TransactionInfo");
                table.Columns.Add("TransactionID", typeof(Guid));
                table.Columns.Add("TransactionType", typeof(String));
                table.Columns.Add("Status", typeof(String));
                table.Columns.Add("ParentTransactionID", typeof(Guid));

                // The status follows success in the same way as the context default above: true
                // gives "Rollback" and false gives "RollbackAttempt".
                table.Rows.Add(new object[] { transactionID, "Compensated", success ? "Rollback" : "RollbackAttempt", Guid.Empty });

                // The TransactionInfo row is posted before any result table, so its message comes
                // first for this id.
                SendDataTransactionAuditRequests(id, "TransactionInfo", table, seltetecDomainId, seltetecUserId, contextProperties);

                // Each copied table is posted with its rows as TransactionEvent records. A table
                // named "Orders" is sent as "TransactionOrders", and the shared context's
                // TableName is set to that name before its rows are posted.
                foreach (DataTable resultTable in results.Tables)
                {
                    // rename the table
                    resultTable.TableName = "Transaction" + resultTable.TableName;

                    // log the data transaction audit
                    SendDataTransactionAuditRequests(id, resultTable.TableName, resultTable, seltetecDomainId, seltetecUserId, contextProperties);
                }
            }
            catch (Exception ex)
            {
                EventLogHelper.WriteLogEntry("Error in LogDataAudit: " + ex.Message.ToString());
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// The only enabled check on the LogDataAudit path, since the public overloads call
        /// straight in.
        /// </summary>
        private static void SendDataAuditRequests(Guid id, string tableName, DataTable modifiedData, int seltetecDomainId, int seltetecUserId, Dictionary<String, String> contextProperties)
        {
            if (!logEnabled)
            {
                return;
            }
            // A supplied dictionary is changed in place, and TableName is overwritten
            // unconditionally with the tableName argument.
            if (contextProperties == null)
                contextProperties = new Dictionary<String, String>();
            contextProperties[ContextConstants.TableName] = tableName;

            // The key columns are copied into a list for the Contains checks below. A table
            // without a primary key yields no keys, and every column becomes a field detail.
            List<DataColumn> primaryKeyColumns = new List<DataColumn>(modifiedData.PrimaryKey);

            // SELECT all Added, Deleted and Modified Rows
            foreach (DataRow dr in modifiedData.Select(null, null, DataViewRowState.Added | DataViewRowState.Deleted | DataViewRowState.ModifiedCurrent))
            {
                if (dr.RowState == DataRowState.Unchanged)
                {
                    break;
                }
                DataAuditRecordActionEnum action;
                // Added maps to Create and Deleted maps to Delete. Any other state falls through
                // to Update.
                switch (dr.RowState)
                {
                    case DataRowState.Added:
                        action = DataAuditRecordActionEnum.Create;
                        break;
                    case DataRowState.Deleted:
                        action = DataAuditRecordActionEnum.Delete;
                        break;

                    default:
                    case DataRowState.Modified:
                        action = DataAuditRecordActionEnum.Update;
                        break;
                }

                // One request per changed row, all built with the same context dictionary.
                DataAuditEventRequest audit = new DataAuditEventRequest(id, tableName, action, seltetecDomainId, seltetecUserId, contextProperties);

                // Every column is recorded, changed or not. Each RowState branch chooses which row
                // version it reads.
                foreach (DataColumn dc in modifiedData.Columns)
                {
                    if (dr.RowState == DataRowState.Added)
                    {
                        if (primaryKeyColumns.Contains(dc))
                            audit.AddKey(dc.ColumnName, dr[dc].ToString());
                        else
                            audit.AddFieldDetail(dc.ColumnName, string.Empty, dr[dc].ToString());
                    }

                    // A deleted row can only be read through its Original version, so both keys
                    // and old values come from it, and the new value is empty.
                    if (dr.RowState == DataRowState.Deleted)
                    {
                        if (primaryKeyColumns.Contains(dc))
                            audit.AddKey(dc.ColumnName, dr[dc, DataRowVersion.Original].ToString());
                        else
                            audit.AddFieldDetail(dc.ColumnName, dr[dc, DataRowVersion.Original].ToString(), string.Empty);
                    }

                    // For a modified row, keys take the current value, and the other fields pair
                    // Original with current. For example, Id=7 as the key, Name changed from "A"
                    // to "B" and Qty 3 unchanged give key Id "7", Name ("A","B") and Qty
                    // ("3","3").
                    if (dr.RowState == DataRowState.Modified)
                    {
                        if (primaryKeyColumns.Contains(dc))
                            audit.AddKey(dc.ColumnName, dr[dc].ToString());
                        else
                            audit.AddFieldDetail(dc.ColumnName, dr[dc, DataRowVersion.Original].ToString(), dr[dc].ToString());
                    }
                }
                // Posted inside the row loop, so a failure on a later row leaves the earlier
                // messages already sent.
                MessageProcessor.PostMessage(new SeltetecAuditMessage(SeltetecAuditEventTypeEnum.DataAudit, MessagePriority.Low, audit, contextProperties) 
                { Label = "Data Audit: " + id.ToString() });
            }
        }
 


        /// <summary>
        /// This method has no enabled check of its own. Every caller tests logEnabled before
        /// calling it.
        /// </summary>
        private static void SendDataTransactionAuditRequests(Guid id, string tableName, DataTable transactionData, int seltetecDomainId, int seltetecUserId, Dictionary<String, String> contextProperties)
        {
            if (contextProperties == null)
                contextProperties = new Dictionary<String, String>();

            contextProperties[ContextConstants.TableName] = tableName;

            // AcceptChanges drops deleted rows and marks the rest Unchanged. Without it, reading a
            // deleted row by its current version below would throw.
            transactionData.AcceptChanges();

            foreach (DataRow dr in transactionData.Rows)
            {
                // Every row is a TransactionEvent regardless of content.
                DataAuditRecordActionEnum action = DataAuditRecordActionEnum.TransactionEvent;

                DataAuditEventRequest audit = new DataAuditEventRequest(id, tableName, action, seltetecDomainId, seltetecUserId, contextProperties);

                foreach (DataColumn dc in transactionData.Columns)
                {
                    // The old value is always empty, and each column's current value is the new
                    // value; DBNull converts to an empty string.
                    audit.AddFieldDetail(dc.ColumnName, string.Empty, dr[dc].ToString());
                }

                MessageProcessor.PostMessage(new SeltetecAuditMessage(SeltetecAuditEventTypeEnum.DataAudit, MessagePriority.Low, audit, contextProperties) 
                { Label = "Data Transaction Audit: " + id.ToString() });
            }
        }
        #endregion
    }
}
