/*
 * Base for document index lookups, holding optional type, info and template-link keys; subclasses
 * supply GetDetailsAsync, which may return null.
 */
using System.Threading.Tasks;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor
{
    public abstract class EdmIndexes
    {
        public int? EdmDocumentTypeCd { get; set; }
        public int? EdmDocumentInfoKey { get; set; }
        public int? EdmIndexTemplateLinkKey { get; set; }

        public abstract Task<EdmDocumentDetails?> GetDetailsAsync();
    }
}
