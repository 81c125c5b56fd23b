/*
 * Holds a template's editable metadata: core fields, categories, imaging keys and business
 * attributes. The copy constructor takes only seven core values from another ITemplateRecord:
 * name, description, data contract, retention, system flag, template ID and document key.
 * Categories start empty, business attributes start as a new default object, and the imaging
 * configuration starts as null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Utility;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Promotion
{
    public class OfflineTemplateRecord : IOfflineTemplateRecord, ITemplateRecord
    {
        private EdmIndexes edmIndexes;

        public event EventHandler Updated;

        public EdmIndexes ImagingConfiguration
        {
            get { return edmIndexes; }
            set
            {
                this.edmIndexes = value;
            }
        }

        public IOfflineTemplateBusinessAttributes BusinessAttributes
        {
            get { return businessAttributes; }
            set { businessAttributes = value; }
        }

        public int? EDMIndexTemplateLinkKey { get; set; }

        public string EDMDocumentName { get; set; }

        public string EDMDocumentType { get; set; }

        /// <summary>
        /// A read-only property over the live list, so callers such as
        /// OfflineTemplateMetadata.ReadFromStream add categories directly to it.
        /// </summary>
        public IList<OfflineTemplateCategory> Categories
        {
            get { return categories; }
        }
        List<OfflineTemplateCategory> categories = new List<OfflineTemplateCategory>();

        /// <summary>
        /// Starts as a fresh object rather than null, so readers can fill it in place; the writer
        /// emits it only once Populated is set.
        /// </summary>
        private IOfflineTemplateBusinessAttributes businessAttributes = new OfflineTemplateBusinessAttributes();

        public string DataContract { get; set; }

        public string Description { get; set; }

        public string Name { get; set; }

        public int RetainHours { get; set; }

        public bool SystemFlag { get; set; }

        public Guid TemplateID { get; set; }

        public Guid DocumentKey { get; set; }

        public string LastUsedDataContract { get; set; }

        public DynamicUIParameterList<DynamicUIParameter> LastUsedParameters { get; set; }

        public OfflineTemplateRecord(ITemplateRecord recordToCopy)
        {
            this.Name = recordToCopy.Name;
            this.Description = recordToCopy.Description;
            this.DataContract = recordToCopy.DataContract;
            this.RetainHours = recordToCopy.RetainHours;
            this.SystemFlag = recordToCopy.SystemFlag;
            this.TemplateID = recordToCopy.TemplateID;
            this.DocumentKey = recordToCopy.DocumentKey;
        }

        public OfflineTemplateRecord()
        {
        }

        public DataSet MergeDatabase { get;set; }
    }
}
