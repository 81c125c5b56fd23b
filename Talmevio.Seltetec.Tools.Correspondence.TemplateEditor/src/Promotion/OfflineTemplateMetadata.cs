/*
 * Converts template details to and from the TemplateDetails XML stored as Metadata.xml.
 * WriteToStream always emits the Metadata element with Categories, ImagingConfiguration and
 * BusinessAttributes children. Parts whose source is null are dropped, because XElement ignores
 * null content. ReadFromStream relies on that shape when reading back, and fills an existing
 * IOfflineTemplateInfo and its Metadata record instead of creating them. It calls the supplied
 * factory for an EdmIndexes object only when an imaging element is present.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Promotion
{
    public static class OfflineTemplateMetadata
    {
        public static void WriteToStream(Stream stream, IOfflineTemplateInfo templateInfo)
        {
            // The top-level Name is the template name, while the Name inside Metadata is the
            // record's own name; the two are written and read separately.
            XDocument doc = new XDocument(
                new XElement("TemplateDetails",
                    new XElement("Name", templateInfo.Name),
                    new XElement("Origin", templateInfo.Origin),
                    new XElement("OriginDate", templateInfo.OriginDate),
                    new XElement("OnlineID", templateInfo.OnlineID),
                    new XElement("OfflineID", templateInfo.OfflineID),
                    new XElement("Metadata",
                        CreateCoreMetadataFields(templateInfo),
                        CreateCategoryElement(templateInfo),
                        CreateImagingConfigurationElement(templateInfo),
                        CreateBusinessAttributesElement(templateInfo)
                        )));
            doc.Save(stream);
        }

        /// <summary>
        /// Returns null when there is no record, which adds nothing to the Metadata element instead
        /// of failing.
        /// </summary>
        private static XElement[] CreateCoreMetadataFields(IOfflineTemplateInfo templateInfo)
        {
            if (templateInfo.Metadata != null)
            {
                return new XElement[]
                    {
                    new XElement("Name", templateInfo.Metadata.Name),
                    new XElement("Description", templateInfo.Metadata.Description),
                    new XElement("TemplateID", templateInfo.Metadata.TemplateID.ToString()),
                    new XElement("RetainHours", templateInfo.Metadata.RetainHours),
                    new XElement("SystemFlag", templateInfo.Metadata.SystemFlag),
                    new XElement("DataContract", templateInfo.Metadata.DataContract),
                    new XElement("EDMDocumentTypeText", templateInfo.Metadata.EDMDocumentType),
                    new XElement("EDMDocumentNameText", templateInfo.Metadata.EDMDocumentName)};
            }
            return null;
        }

        private static XElement CreateCategoryElement(IOfflineTemplateInfo templateInfo)
        {
            XElement categoriesNode = new XElement("Categories");
            if (templateInfo.Metadata != null)
            {
                // Each category becomes a Category element with TemplateLinkID, ID and Path, the
                // three fields ReadFromStream expects.
                foreach (OfflineTemplateCategory category in templateInfo.Metadata.Categories)
                {
                    categoriesNode.Add(
                        new XElement("Category",
                            new XElement("TemplateLinkID", category.TemplateLinkID),
                            new XElement("ID", category.CategoryID),
                            new XElement("Path", category.Path)));
                }
            }
            return categoriesNode;
        }

        /// <summary>
        /// The element is always written, but it gets children only when attributes exist and are
        /// marked Populated, so otherwise ReadFromStream's HasElements test sees an empty element.
        /// </summary>
        public static XElement CreateBusinessAttributesElement(IOfflineTemplateInfo templateInfo)
        {
            XElement businessAttributesNode = new XElement("BusinessAttributes");
            if (templateInfo.Metadata != null
                && templateInfo.Metadata.BusinessAttributes != null
                && templateInfo.Metadata.BusinessAttributes.Populated)
            {
                IOfflineTemplateBusinessAttributes businessAttributes = templateInfo.Metadata.BusinessAttributes;
                businessAttributesNode.Add(
                    new XElement("DocumentKey", businessAttributes.DocumentKey),
                    new XElement("ExternalFlag", businessAttributes.ExternalFlag),
                    new XElement("ReturnExpectedFlag", businessAttributes.ReturnExpectedFlag),
                    new XElement("ReturnDays", businessAttributes.ReturnDays));
            }
            return businessAttributesNode;
        }

        /// <summary>
        /// Each key is written only when it has a value. EDMIndexTemplateLinkKey comes from the
        /// record rather than from the indexes, and it is written only alongside an imaging
        /// configuration.
        /// </summary>
        public static XElement CreateImagingConfigurationElement(IOfflineTemplateInfo templateInfo)
        {
            XElement edmIndexesNode = new XElement("ImagingConfiguration");
            if (templateInfo.Metadata != null && templateInfo.Metadata.ImagingConfiguration != null)
            {
                EdmIndexes indexes = templateInfo.Metadata.ImagingConfiguration;
                edmIndexesNode.Add(
                    indexes.EdmDocumentInfoKey.HasValue ? new XElement("DocumentInfoKey", indexes.EdmDocumentInfoKey.Value) : null,
                    indexes.EdmDocumentTypeCd.HasValue ? new XElement("DocumentTypeCd", indexes.EdmDocumentTypeCd.Value) : null,
                   templateInfo.Metadata.EDMIndexTemplateLinkKey.HasValue ? new XElement("EDMIndexTemplateLinkKey", templateInfo.Metadata.EDMIndexTemplateLinkKey.Value) : null
                   );
            }
            return edmIndexesNode;
        }

        /// <summary>
        /// Returns false only for malformed XML; missing required values throw instead. Returns
        /// true and leaves templateInfo untouched when no TemplateDetails element exists. Expects
        /// templateInfo.Metadata to be set already, as the OfflineTemplateInfo constructor does.
        /// </summary>
        public static bool ReadFromStream(Stream stream, IOfflineTemplateInfo templateInfo, System.Func<EdmIndexes> edmIndexesFactory)
        {
            try
            {
                XDocument doc = XDocument.Load(stream);
                // Only the first TemplateDetails element is used. OfflineID and OnlineID are
                // required: casting a missing element to Guid throws, while the nullable and
                // string casts give null.
                var query = doc.Descendants("TemplateDetails")
                    .Select(d => new
                    {
                        Name = (string)d.Element("Name"),
                        Origin = (string)d.Element("Origin"),
                        OriginDate = (DateTime?)d.Element("OriginDate"),
                        OfflineId = (Guid)d.Element("OfflineID"),
                        OnlineId = (Guid)d.Element("OnlineID"),
                        Metadata = d.Element("Metadata")
                    }).FirstOrDefault();
                if (query != null)
                {
                    templateInfo.Name = query.Name;
                    templateInfo.OfflineID = query.OfflineId;
                    templateInfo.OnlineID = query.OnlineId;
                    templateInfo.Origin = query.Origin;
                    // A missing OriginDate becomes DateTime.MinValue. Likewise, below, a missing
                    // RetainHours reads as 0, TemplateID as Guid.Empty and SystemFlag as false.
                    templateInfo.OriginDate = query.OriginDate.HasValue ? query.OriginDate.Value : DateTime.MinValue;
                    if (query.Metadata != null)
                    {
                        templateInfo.Metadata.Name = (string)query.Metadata.Element("Name");
                        templateInfo.Metadata.Description = (string)query.Metadata.Element("Description");
                        templateInfo.Metadata.DataContract = (string)query.Metadata.Element("DataContract");
                        int? retainHours = (int?)query.Metadata.Element("RetainHours");
                        templateInfo.Metadata.RetainHours = retainHours.HasValue ? retainHours.Value : default(int);
                        Guid? id = (Guid?)query.Metadata.Element("TemplateID");
                        templateInfo.Metadata.TemplateID = id.HasValue ? id.Value : Guid.Empty;
                        bool? flag = (bool?)query.Metadata.Element("SystemFlag");
                        templateInfo.Metadata.SystemFlag = flag.HasValue ? flag.Value : false;
                        // Categories must exist whenever Metadata does, as WriteToStream always
                        // writes it. The categories read are added to the existing list rather
                        // than replacing it, so reading twice into one object duplicates them.
                        var categories = query.Metadata.Element("Categories").Elements("Category");
                        foreach (XElement catNode in categories)
                        {
                            OfflineTemplateCategory category = new OfflineTemplateCategory();
                            category.CategoryID = (Guid)catNode.Element("ID");
                            category.Path = (string)catNode.Element("Path");
                            // TemplateLinkID is optional and defaults to Guid.Empty, while ID is
                            // required.
                            category.TemplateLinkID = catNode.Element("TemplateLinkID") != null ? (Guid)catNode.Element("TemplateLinkID") : Guid.Empty;
                            templateInfo.Metadata.Categories.Add(category);
                        }

                        templateInfo.Metadata.EDMDocumentType = (string)query.Metadata.Element("EDMDocumentTypeText") ?? "";
                        templateInfo.Metadata.EDMDocumentName = (string)query.Metadata.Element("EDMDocumentNameText") ?? "";

                        XElement edmNode = query.Metadata.Element("ImagingConfiguration");
                        if (edmNode != null)
                        {
                            // The factory is called once whenever the element exists, even if it
                            // is empty. The result is kept only when at least one of the two keys
                            // is present. For example, the empty ImagingConfiguration written for
                            // a template without imaging data leaves ImagingConfiguration and
                            // EDMIndexTemplateLinkKey as they were.
                            EdmIndexes indexes = edmIndexesFactory();
                            indexes.EdmDocumentInfoKey = (int?)edmNode.Element("DocumentInfoKey");
                            indexes.EdmDocumentTypeCd = (int?)edmNode.Element("DocumentTypeCd");
                            if (indexes.EdmDocumentTypeCd.HasValue || indexes.EdmDocumentInfoKey.HasValue)
                            {
                                templateInfo.Metadata.ImagingConfiguration = indexes;
                                templateInfo.Metadata.EDMIndexTemplateLinkKey = (int?)edmNode.Element("EDMIndexTemplateLinkKey");
                            }
                        }

                        XElement businessAttributesElement = query.Metadata.Element("BusinessAttributes");
                        // Once the element has any child, all four attribute values are required.
                        // They are written into the BusinessAttributes object already on the
                        // record, which is then marked Populated so that a later write emits them
                        // again.
                        if (businessAttributesElement != null && businessAttributesElement.HasElements)
                        {
                            IOfflineTemplateBusinessAttributes attributes = templateInfo.Metadata.BusinessAttributes;
                            attributes.DocumentKey = (Guid)businessAttributesElement.Element("DocumentKey");
                            attributes.ExternalFlag = (bool)businessAttributesElement.Element("ExternalFlag");
                            attributes.ReturnExpectedFlag = (bool)businessAttributesElement.Element("ReturnExpectedFlag");
                            attributes.ReturnDays = (int)businessAttributesElement.Element("ReturnDays");
                            attributes.Populated = true;
                        }
                    }
                }
                return true;
            }
            catch (XmlException)
            {
                return false;
            }
        }
    }
}
