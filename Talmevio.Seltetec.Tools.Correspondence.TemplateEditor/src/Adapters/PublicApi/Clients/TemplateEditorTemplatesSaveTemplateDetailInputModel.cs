using System.CodeDom.Compiler;
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;


namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients
{
    [GeneratedCode("NJsonSchema", "13.20.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v11.0.0.0))")]
    public class TemplateEditorTemplatesSaveTemplateDetailInputModel
    {
        [JsonPropertyName("document")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public TemplateEditorTemplatesDocumentModel Document { get; set; }
    
        [JsonPropertyName("categoryLinksToDelete")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public System.Collections.Generic.ICollection<TemplateEditorTemplateCategoryLinkModel> CategoryLinksToDelete { get; set; }
    
        [JsonPropertyName("categoryLinksToCreate")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public System.Collections.Generic.ICollection<TemplateEditorTemplateCategoryLinkModel> CategoryLinksToCreate { get; set; }
    
        [JsonPropertyName("edmIndexes")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public TemplateEditorTemplatesEdmIndexTemplateLinkModel EdmIndexes { get; set; }
    
    }
}
