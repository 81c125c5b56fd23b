/*
 * Identifies a contract by its name alone. A null name is omitted when the model is written.
 */
using System.Text.Json.Serialization;


namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients
{
    public class TemplateEditorTemplatesBapContractModel
    {
        [JsonPropertyName("contractName")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public string ContractName { get; set; }
    
    }
}
