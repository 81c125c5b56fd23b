using System.CodeDom.Compiler;
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;


namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients
{
    [GeneratedCode("NJsonSchema", "13.20.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v11.0.0.0))")]
    public class TemplateEditorTemplatesPromoteDocumentInputModel
    {
        [JsonPropertyName("existingDocumentKey")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public System.Guid? ExistingDocumentKey { get; set; }
    
        [JsonPropertyName("existingDocumentUpdateToken")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public string ExistingDocumentUpdateToken { get; set; }
    
        [JsonPropertyName("newDocument")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public TemplateEditorTemplatesDocumentModel NewDocument { get; set; }
    
    }
}
