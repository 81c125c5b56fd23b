/*
 * JSON form of an employer holding only its name; a null name is left out when written.
 */
using System.Text.Json.Serialization;


namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients
{
    public class TemplateEditorEmployerModel
    {
        [JsonPropertyName("employerName")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public string EmployerName { get; set; }
    
    }
}
