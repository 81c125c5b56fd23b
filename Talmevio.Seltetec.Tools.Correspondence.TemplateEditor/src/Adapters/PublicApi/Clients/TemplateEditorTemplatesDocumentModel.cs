/*
 * Holds a template's document settings: the document key, the owning template id, the return
 * expectation and days, an external flag and an update token. Under WhenWritingDefault,
 * ReturnExpected false, External false and ReturnDays 0 are all absent from written JSON.
 */
using System.Text.Json.Serialization;


namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients
{
    public class TemplateEditorTemplatesDocumentModel
    {
        [JsonPropertyName("documentKey")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public System.Guid DocumentKey { get; set; }
    
        [JsonPropertyName("templateId")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public System.Guid TemplateId { get; set; }
    
        [JsonPropertyName("returnExpected")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public bool ReturnExpected { get; set; }
    
        /// <summary>
        /// For example, a document with ReturnExpected true and ReturnDays 0 is written with
        /// returnExpected only. A reader still gets 0 for returnDays.
        /// </summary>
        [JsonPropertyName("returnDays")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public int ReturnDays { get; set; }
    
        [JsonPropertyName("external")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public bool External { get; set; }
    
        [JsonPropertyName("updateToken")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public string UpdateToken { get; set; }
    
    }
}
