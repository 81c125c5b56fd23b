/*
 * JSON form of one code value returned by the code value client: its key and name.
 */
using System.Text.Json.Serialization;


namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients
{
    public class TemplateEditorCodeValueModel
    {
        /// <summary>
        /// Key 0 and a null Name are dropped when written, as WhenWritingDefault skips defaults.
        /// </summary>
        [JsonPropertyName("key")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public int Key { get; set; }
    
        [JsonPropertyName("name")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public string Name { get; set; }
    
    }
}
