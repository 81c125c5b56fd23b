/*
 * Holds one template search hit: its id, name, creation time and user id. CreationDate is
 * non-nullable, so it is omitted on write only when it equals default(DateTimeOffset). A UserId of
 * 0 and a Guid.Empty id are dropped the same way.
 */
using System.Text.Json.Serialization;


namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients
{
    public class TemplateEditorTemplateSearchResultModel
    {
        [JsonPropertyName("templateId")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public System.Guid TemplateId { get; set; }
    
        [JsonPropertyName("name")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public string Name { get; set; }
    
        [JsonPropertyName("creationDate")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public System.DateTimeOffset CreationDate { get; set; }
    
        [JsonPropertyName("userId")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public int UserId { get; set; }
    
    }
}
