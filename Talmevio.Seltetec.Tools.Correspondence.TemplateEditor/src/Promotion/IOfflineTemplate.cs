/*
 * Describes templates held offline for promotion: IOfflineTemplateInfo carries identity, origin,
 * history and metadata, IOfflineTemplate adds the raw document bytes and export into a container,
 * and IOfflineTemplateRecord extends the template record with categories, imaging and EDM settings
 * and business attributes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Promotion
{
    [ComVisible(false)]
    public interface IOfflineTemplate : IOfflineTemplateInfo
    {
        byte[] RawDocument { get; set; }

        void ExportTo(ITemplateContainer container, string logSource);
    }

    public interface IOfflineTemplateInfo
    {
        string Name { get; set; }
        string Origin { get; set; }
        DateTime OriginDate { get; set; }
        XDocument History { get; set; }
        /// <summary>
        /// A template carries separate offline and online identifiers;
        /// ITemplateContainer.GetTemplate looks templates up by the offline one.
        /// </summary>
        Guid OfflineID { get; set; }
        Guid OnlineID { get; set; }
        IOfflineTemplateRecord Metadata { get; set; }
    }

    [ComVisible(false)]
    public interface IOfflineTemplateRecord : ITemplateRecord
    {
        IList<OfflineTemplateCategory> Categories { get; }
        EdmIndexes ImagingConfiguration { get; set; }
        int? EDMIndexTemplateLinkKey { get; set; }
        string EDMDocumentName { get; set; }
        string EDMDocumentType { get; set; }
        IOfflineTemplateBusinessAttributes BusinessAttributes { get; set; }
    }
}
