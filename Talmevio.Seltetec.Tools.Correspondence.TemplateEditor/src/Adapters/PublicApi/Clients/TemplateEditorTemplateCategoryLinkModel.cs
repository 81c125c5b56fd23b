/*
 * Links one template to one category by their Guids and carries its own link key. Each Guid is
 * non-nullable, so Guid.Empty counts as the default and that field is omitted when written.
 */
using System.Text.Json.Serialization;


namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients
{
    public class TemplateEditorTemplateCategoryLinkModel
    {
        [JsonPropertyName("templateCategoryLinkKey")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public System.Guid TemplateCategoryLinkKey { get; set; }
    
        [JsonPropertyName("templateCategoryKey")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public System.Guid TemplateCategoryKey { get; set; }
    
        [JsonPropertyName("templateId")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public System.Guid TemplateId { get; set; }
    
    }
}
