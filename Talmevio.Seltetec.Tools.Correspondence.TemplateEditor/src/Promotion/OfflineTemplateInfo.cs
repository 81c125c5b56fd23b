/*
 * Holds a template's identity, origin, log History and metadata record. The constructor supplies
 * an empty OfflineTemplateRecord, so OfflineTemplateMetadata.ReadFromStream can fill Metadata
 * without a null check.
 */
using System;
using System.Xml.Linq;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Promotion
{
    public class OfflineTemplateInfo : IOfflineTemplateInfo
    {
        public string Name { get; set; }
        public string Origin { get; set; }
        public DateTime OriginDate { get; set; }

        public XDocument History { get; set; }

        public Guid OfflineID { get; set; }
        public Guid OnlineID { get; set; }

        public IOfflineTemplateRecord Metadata { get; set; }

        public OfflineTemplateInfo()
        {
            this.Metadata = new OfflineTemplateRecord();
        }
    }
}
