/*
 * Carries a full template between the editor and the service: its two identifiers, name and
 * description, template body, data contract, a system flag, a retention count and an update token.
 * Values of 0, false, null and Guid.Empty are all omitted on write. A new template with an empty
 * TemplateId is therefore sent without that field.
 */
using System.Text.Json.Serialization;


namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients
{
    public class TemplateEditorTemplateModel
    {
        [JsonPropertyName("templateId")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public System.Guid TemplateId { get; set; }
    
        [JsonPropertyName("assemblyClassID")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public System.Guid AssemblyClassID { get; set; }
    
        [JsonPropertyName("name")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public string Name { get; set; }
    
        [JsonPropertyName("description")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public string Description { get; set; }
    
        [JsonPropertyName("templateData")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public string TemplateData { get; set; }
    
        [JsonPropertyName("dataContract")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public string DataContract { get; set; }
    
        /// <summary>
        /// False is the default, so a template with SystemFlag false is serialized without the
        /// property and reads back as false.
        /// </summary>
        [JsonPropertyName("systemFlag")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public bool SystemFlag { get; set; }
    
        [JsonPropertyName("retainHours")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public int RetainHours { get; set; }
    
        /// <summary>
        /// Handled here only as an opaque string that is passed through. A null value is omitted on
        /// write.
        /// </summary>
        [JsonPropertyName("updateToken")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public string UpdateToken { get; set; }
    
    }
}
