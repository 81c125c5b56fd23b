/*
 * Request body that names a contract and supplies values for its dynamic parameters.
 */
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;


namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients
{
    public class TemplateEditorTemplatesBapContractDiscoveryInputModel
    {
        /// <summary>
        /// The condition is Never, so contractName is written even when it is null. Required takes
        /// effect only where DataAnnotations validation runs, not in System.Text.Json.
        /// </summary>
        [JsonPropertyName("contractName")]
        [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
        [System.ComponentModel.DataAnnotations.Required]
        public string ContractName { get; set; }
    
        /// <summary>
        /// A null collection is omitted, while an empty one is written as [].
        /// </summary>
        [JsonPropertyName("dynamicParameters")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public System.Collections.Generic.ICollection<TemplateEditorTemplatesDynamicParameterModel> DynamicParameters { get; set; }
    
    }
}
