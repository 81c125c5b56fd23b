/*
 * Result of a contract discovery call, holding one string under the name xmlSerializedDataSet. A
 * null value is omitted when the model is written.
 */
using System.Text.Json.Serialization;


namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients
{
    public class TemplateEditorTemplatesBapContractDiscoveryResultModel
    {
        [JsonPropertyName("xmlSerializedDataSet")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public string XmlSerializedDataSet { get; set; }
    
    }
}
