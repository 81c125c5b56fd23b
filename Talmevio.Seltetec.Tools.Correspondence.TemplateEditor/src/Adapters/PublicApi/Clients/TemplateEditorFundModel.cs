/*
 * Carries a fund's key and name as JSON. A key of 0 or a null name is left out when the model is
 * written, and any field missing on read keeps its default.
 */
using System.Text.Json.Serialization;


namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients
{
    public class TemplateEditorFundModel
    {
        [JsonPropertyName("fundKey")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public int FundKey { get; set; }
    
        [JsonPropertyName("fundName")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public string FundName { get; set; }
    
    }
}
