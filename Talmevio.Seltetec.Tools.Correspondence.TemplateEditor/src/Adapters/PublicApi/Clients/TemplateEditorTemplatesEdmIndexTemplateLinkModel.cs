/*
 * Links a template to a document type CodeValue and an optional document info key, and carries its
 * own int key.
 */
using System.Text.Json.Serialization;


namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients
{
    public class TemplateEditorTemplatesEdmIndexTemplateLinkModel
    {
        [JsonPropertyName("edmIndexTemplateLinkKey")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public int EdmIndexTemplateLinkKey { get; set; }
    
        [JsonPropertyName("templateId")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public System.Guid TemplateId { get; set; }
    
        [JsonPropertyName("documentType")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public CodeValue DocumentType { get; set; }
    
        /// <summary>
        /// The type is nullable, so only null is omitted. A key of 0 is written here, whereas an
        /// EdmIndexTemplateLinkKey of 0 is dropped.
        /// </summary>
        [JsonPropertyName("edmDocumentInfoKey")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public int? EdmDocumentInfoKey { get; set; }
    
    }
}
