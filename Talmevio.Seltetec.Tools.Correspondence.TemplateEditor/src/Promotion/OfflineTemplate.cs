/*
 * Adds the raw document bytes to the template details, and copies a template into another
 * container under a new OfflineID.
 */
using System;
using System.Xml.Linq;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Promotion
{
    public class OfflineTemplate : OfflineTemplateInfo, IOfflineTemplate
    {
        public byte[] RawDocument { get; set; }

        /// <summary>
        /// The new OfflineID stays on this object afterwards; only History is restored, from a copy
        /// taken before ChangeContext retagged it in place.
        /// </summary>
        public void ExportTo(ITemplateContainer container, string logSource)
        {
            Guid originalId = this.OfflineID;
            this.OfflineID = Guid.NewGuid();

            bool hasHistory = this.History != null;
            XDocument originalHistory = null;
            if (hasHistory)
            {
                originalHistory = new XDocument(this.History);
                TemplateContainerLog.ChangeContext(this.History, originalId.ToString(), this.OfflineID.ToString());
            }

            container.AddTemplate(this, logSource);

            if (hasHistory)
            {
                this.History = originalHistory;
            }
        }
    }
}
