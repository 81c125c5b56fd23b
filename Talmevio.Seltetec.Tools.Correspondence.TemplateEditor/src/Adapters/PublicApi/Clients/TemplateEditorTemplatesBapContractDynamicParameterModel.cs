/*
 * Describes one dynamic parameter that a contract exposes. It holds a Guid identity, an optional
 * dependent Guid, text for the name, display name, data type and categories, the display, key and
 * filter field names tied to the parameter, and its position. As in the other models, default
 * values are dropped on write and come back as the same defaults on read, so the omission loses
 * nothing for these fields.
 */
using System.Text.Json.Serialization;


namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients
{
    public class TemplateEditorTemplatesBapContractDynamicParameterModel
    {
        [JsonPropertyName("id")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public System.Guid Id { get; set; }
    
        /// <summary>
        /// Only null is omitted here. A DependentId of Guid.Empty is written, whereas an Id equal
        /// to Guid.Empty is not.
        /// </summary>
        [JsonPropertyName("dependentId")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public System.Guid? DependentId { get; set; }
    
        [JsonPropertyName("name")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public string Name { get; set; }
    
        [JsonPropertyName("displayName")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public string DisplayName { get; set; }
    
        [JsonPropertyName("dataType")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public string DataType { get; set; }
    
        [JsonPropertyName("category")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public string Category { get; set; }
    
        [JsonPropertyName("subCategory")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public string SubCategory { get; set; }
    
        [JsonPropertyName("displayField")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public string DisplayField { get; set; }
    
        [JsonPropertyName("keyField")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public string KeyField { get; set; }
    
        [JsonPropertyName("filterField")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public string FilterField { get; set; }
    
        /// <summary>
        /// A Position of 0 is omitted when written and reads back as 0, so the first position
        /// survives a round trip.
        /// </summary>
        [JsonPropertyName("position")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public int Position { get; set; }
    
    }
}
