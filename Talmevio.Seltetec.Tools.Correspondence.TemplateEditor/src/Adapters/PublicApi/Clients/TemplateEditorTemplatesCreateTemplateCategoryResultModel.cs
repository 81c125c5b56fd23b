/*
 * Returns the key of a newly created category. A Guid.Empty key would be omitted if this model
 * were written.
 */
using System.Text.Json.Serialization;


namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients
{
    public class TemplateEditorTemplatesCreateTemplateCategoryResultModel
    {
        [JsonPropertyName("templateCategoryKey")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public System.Guid TemplateCategoryKey { get; set; }
    
    }
}
