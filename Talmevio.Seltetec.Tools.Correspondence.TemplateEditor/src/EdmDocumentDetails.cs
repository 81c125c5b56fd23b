/*
 * Carries the optional name, type name and form number of a document, the result type of
 * EdmIndexes.GetDetailsAsync.
 */
#nullable enable

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor
{
    public class EdmDocumentDetails
    {
       public string? DocumentName { get; set; }
       public string? DocumentTypeName { get; set; }
       public string? FormNumber { get; set; }
    }
}
