/*
 * JSON form of one employer search hit: key, name, id, FEIN string and an optional fund key.
 */
using System.Text.Json.Serialization;


namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients
{
    public class TemplateEditorEmployerSearchResultModel
    {
        /// <summary>
        /// An EmployerKey of 0 is omitted when written, like every default here.
        /// </summary>
        [JsonPropertyName("employerKey")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public int EmployerKey { get; set; }
    
        [JsonPropertyName("employerName")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public string EmployerName { get; set; }
    
        [JsonPropertyName("employerId")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public string EmployerId { get; set; }
    
        [JsonPropertyName("employerFEIN")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public string EmployerFEIN { get; set; }
    
        /// <summary>
        /// FundKey is int?, so its default is null: a FundKey of 0 is still written and only null
        /// is left out.
        /// </summary>
        [JsonPropertyName("fundKey")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public int? FundKey { get; set; }
    
    }
}
