/*
 * Records a row-level data change for the audit log and can rebuild one from its own XML. A
 * request names a table and an action, and collects key columns through AddKey and changed columns
 * through AddFieldDetail, each held as a DataAuditFieldDetail. LogXml writes these as Table, Key
 * and Field elements, with the Field attributes chosen by the action. FromXml reads that same
 * layout back in the same order, so the two must change together. Action reports the enum name,
 * and Category is always "DataAudit".
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Talmevio.Seltetec.Audit.Common.MessageBody
{
    [Serializable]
    public class DataAuditEventRequest : LogRequest
    {
        private string tableName;
        private DataAuditRecordActionEnum recordAction;
        private List<DataAuditFieldDetail> fieldDetailList;
        private List<DataAuditFieldDetail> keyList;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="id">Unique id</param>
        /// <param name="tableName"></param>
        /// <param name="recordAction"></param>
        /// <param name="seltetecDomainId"></param>
        /// <param name="seltetecUserID"></param>
        /// <param name="contextProperties"></param>
        public DataAuditEventRequest(Guid id, string tableName, DataAuditRecordActionEnum recordAction,
                                                int seltetecDomainId, int seltetecUserID, Dictionary<string, string> contextProperties)
            : base(id, seltetecDomainId, seltetecUserID, contextProperties)
        {
            this.tableName = tableName;
            this.recordAction = recordAction;
            // Both lists start empty so that the Add methods and FormatXml have lists to work on.
            this.fieldDetailList = new List<DataAuditFieldDetail>();
            this.keyList = new List<DataAuditFieldDetail>();

        }

        /// <summary>
        /// Default constructor for recreating a DataAuditEventRequest from xml
        /// </summary>
        private DataAuditEventRequest()
            : base(Guid.NewGuid(), Int32.MinValue, Int32.MinValue, new Dictionary<string, string>())
        {
            // Used only by FromXml. The base gets a fresh Guid and Int32.MinValue for the domain
            // and user ids, and the table name and action stay at their defaults until they are
            // filled in.
            this.fieldDetailList = new List<DataAuditFieldDetail>();
            this.keyList = new List<DataAuditFieldDetail>();
        }


        #region properties
        public string TableName
        {
            get { return tableName; }
            set { tableName = value; }
        }

        public DataAuditRecordActionEnum RecordAction
        {
            get { return recordAction; }
            set { recordAction = value; }
        }

        public List<DataAuditFieldDetail> FieldDetailList
        {
            get { return fieldDetailList; }
            set { fieldDetailList = value; }
        }

        public List<DataAuditFieldDetail> KeyList
        {
            get { return keyList; }
            set { keyList = value; }
        }

        //for DB logging, we need to be able to access the entire XML log at once
        public object logXml { get; set; }
        #endregion properties

        #region methods
        /// <summary>
        /// Rebuilds the list if a caller set FieldDetailList to null, then appends; a repeated
        /// field name is kept as a separate entry.
        /// </summary>
        public void AddFieldDetail(string fieldName, string oldValue, string newValue)
        {
            if (fieldDetailList == null)
            {
                fieldDetailList = new List<DataAuditFieldDetail>();
            }
            fieldDetailList.Add(new DataAuditFieldDetail(fieldName, oldValue, newValue));
        }

        /// <summary>
        /// A key is stored with its value in OldValue and an empty NewValue, and FormatXml reads
        /// OldValue for the key's Value attribute.
        /// </summary>
        public void AddKey(string fieldName, string fieldValue)
        {
            if (keyList == null)
            {
                keyList = new List<DataAuditFieldDetail>();
            }
            keyList.Add(new DataAuditFieldDetail(fieldName, fieldValue, string.Empty));
        }

        #endregion methods

        public override string Action
        {
            get
            {
                return recordAction.ToString();
            }
        }

        public override string Category
        {
            get
            {
                return "DataAudit";
            }
        }

        public override string LogXml
        {
            get
            {
                return this.FormatXml();
            }
        }

        private string FormatXml()
        {
            System.IO.StringWriter writer = new System.IO.StringWriter();
            XmlTextWriter xmlWriter = new XmlTextWriter(writer);

            xmlWriter.WriteStartElement("Log");
            xmlWriter.WriteStartElement("Audit");
            xmlWriter.WriteElementString("Table", this.tableName);
            // Keys come first, one empty element each, e.g. <Key Name="Id" Value="42" />.
            foreach (DataAuditFieldDetail keyDetail in this.keyList)
            {
                xmlWriter.WriteStartElement("Key");
                xmlWriter.WriteAttributeString("Name", keyDetail.FieldName);
                xmlWriter.WriteAttributeString("Value", keyDetail.OldValue);
                xmlWriter.WriteEndElement();
            }
            // The Field attributes depend on the action: Create and TransactionEvent write only
            // NewValue, Delete writes only OldValue, and Update writes both, while any other
            // action writes just Name. For an Update of Status from "A" to "B" this gives <Field
            // Name="Status" NewValue="B" OldValue="A" />.
            foreach (DataAuditFieldDetail fieldDetail in this.fieldDetailList)
            {
                xmlWriter.WriteStartElement("Field");
                xmlWriter.WriteAttributeString("Name", fieldDetail.FieldName);
                if (this.recordAction == DataAuditRecordActionEnum.Create || this.recordAction == DataAuditRecordActionEnum.TransactionEvent)
                {
                    xmlWriter.WriteAttributeString("NewValue", fieldDetail.NewValue);
                }
                if (this.recordAction == DataAuditRecordActionEnum.Delete)
                {
                    xmlWriter.WriteAttributeString("OldValue", fieldDetail.OldValue);
                }
                if (this.recordAction == DataAuditRecordActionEnum.Update)
                {
                    xmlWriter.WriteAttributeString("NewValue", fieldDetail.NewValue);
                    xmlWriter.WriteAttributeString("OldValue", fieldDetail.OldValue);
                }
                xmlWriter.WriteEndElement();
            }
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();

            return writer.ToString();
        }

        /// <summary>
        /// Returns a DataAuditEventRequest object recreated from the supplied xml. This is ment to be used by audit DataAuditMessage subsystem ONLY!
        /// </summary>
        /// <param name="auditXml"></param>
        /// <returns></returns>
        public static DataAuditEventRequest FromXml(string auditXml)
        {
            // An empty string is rejected the same way as null, with ArgumentNullException in both
            // cases.
            if (String.IsNullOrEmpty(auditXml))
            {
                throw new ArgumentNullException("auditXml");
            }

            DataAuditEventRequest newAuditRequest = new DataAuditEventRequest();

            using (System.IO.TextReader reader = new System.IO.StringReader(auditXml))
            {
                // Ignoring whitespace and comments keeps the reader on element nodes, which the
                // name checks in the loops below depend on.
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.IgnoreWhitespace = true;
                settings.IgnoreComments = true;

                using (XmlReader xmlReader = XmlReader.Create(reader, settings))
                {
                    //<Log>
                    xmlReader.ReadStartElement("Log");
                    //<Audit>
                    xmlReader.ReadStartElement("Audit");
                    //<Table>
                    xmlReader.ReadStartElement("Table");
                    //TableName
                    newAuditRequest.TableName = xmlReader.ReadContentAsString();
                    //</Table>
                    xmlReader.ReadEndElement();

                    // Each Key is an empty element, so its attributes are read first and
                    // ReadStartElement then moves past it to the next node. The loop ends at the
                    // first node not named Key, matched without regard to case.
                    while (String.Compare(xmlReader.Name, "Key", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        string keyName = xmlReader.GetAttribute("Name");
                        string keyValue = xmlReader.GetAttribute("Value");
                        newAuditRequest.AddKey(keyName, keyValue);
                        xmlReader.ReadStartElement("Key");
                    }

                    // Field elements follow the same pattern. A missing NewValue or OldValue
                    // attribute comes back as null, so a Create record reads back with a null
                    // OldValue. The action is not in the XML, so RecordAction on the result stays
                    // at the enum default.
                    while (String.Compare(xmlReader.Name, "Field", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        string fieldName = xmlReader.GetAttribute("Name");
                        string newValue = xmlReader.GetAttribute("NewValue");
                        string oldValue = xmlReader.GetAttribute("OldValue");
                        newAuditRequest.AddFieldDetail(fieldName, oldValue, newValue);
                        xmlReader.ReadStartElement("Field");
                    }
                }
            }



            return newAuditRequest;
        }
    }

    /// <summary>
    /// Holds one column's name with its old and new values; for keys, OldValue carries the key
    /// value.
    /// </summary>
    [Serializable]
    public class DataAuditFieldDetail
    {
        private string fieldName;
        private string oldValue;
        private string newValue;

        public DataAuditFieldDetail(string fieldName, string oldValue, string newValue)
        {
            this.fieldName = fieldName;
            this.oldValue = oldValue;
            this.newValue = newValue;
        }

        #region properties
        public string FieldName
        {
            get { return fieldName; }
            set { fieldName = value; }
        }

        public string OldValue
        {
            get { return oldValue; }
            set { oldValue = value; }
        }

        public string NewValue
        {
            get { return newValue; }
            set { newValue = value; }
        }
        #endregion properties
    }
}
