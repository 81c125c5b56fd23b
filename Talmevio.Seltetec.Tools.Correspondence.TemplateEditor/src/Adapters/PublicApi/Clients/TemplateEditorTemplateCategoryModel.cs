/*
 * Describes a template category: its key, an optional parent key, a name and a description. The
 * same shape is sent when categories are created and when they are updated.
 */
using System.Text.Json.Serialization;


namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients
{
    public class TemplateEditorTemplateCategoryModel
    {
        [JsonPropertyName("templateCategoryKey")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public System.Guid TemplateCategoryKey { get; set; }
    
        /// <summary>
        /// Being Guid?, this field is dropped on write only when it is null. A parent of Guid.Empty
        /// is still written, unlike the non-nullable key above, which is dropped when empty.
        /// </summary>
        [JsonPropertyName("parentTemplateCategoryKey")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public System.Guid? ParentTemplateCategoryKey { get; set; }
    
        [JsonPropertyName("templateCategoryName")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public string TemplateCategoryName { get; set; }
    
        [JsonPropertyName("templateCategoryDescription")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public string TemplateCategoryDescription { get; set; }
    
    }
}
