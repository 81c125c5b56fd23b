/*
 * Request body for a facade contract retrieve: the contract name plus a collection of name and
 * value parameters.
 */
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;


namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients
{
    public class TemplateEditorTemplatesFacadeContractRetrieveInputModel
    {
        /// <summary>
        /// This field is always written, even as null, because of JsonIgnoreCondition.Never.
        /// Required affects validation only.
        /// </summary>
        [JsonPropertyName("contractName")]
        [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
        [System.ComponentModel.DataAnnotations.Required]
        public string ContractName { get; set; }
    
        [JsonPropertyName("retrieveParameters")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public System.Collections.Generic.ICollection<TemplateEditorTemplatesDynamicParameterModel> RetrieveParameters { get; set; }
    
    }
}
