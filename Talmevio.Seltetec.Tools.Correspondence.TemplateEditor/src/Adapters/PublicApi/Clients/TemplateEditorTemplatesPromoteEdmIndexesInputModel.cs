using System.CodeDom.Compiler;
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;


namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients
{
    [GeneratedCode("NJsonSchema", "13.20.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v11.0.0.0))")]
    public class TemplateEditorTemplatesPromoteEdmIndexesInputModel
    {
        [JsonPropertyName("templateId")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public System.Guid TemplateId { get; set; }
    
        [JsonPropertyName("edmIndexes")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public TemplateEditorTemplatesEdmIndexTemplateLinkModel EdmIndexes { get; set; }
    
    }
}
