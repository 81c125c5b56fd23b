using System.CodeDom.Compiler;
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;


namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients
{
    [GeneratedCode("NJsonSchema", "13.20.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v11.0.0.0))")]
    public class TemplateEditorTemplatesRenderTemplateInputModel
    {
        [JsonPropertyName("correspondenceName")]
        [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
        [System.ComponentModel.DataAnnotations.Required]
        public string CorrespondenceName { get; set; }
    
        [JsonPropertyName("dynamicParameters")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public System.Collections.Generic.ICollection<TemplateEditorTemplatesDynamicParameterModel> DynamicParameters { get; set; }
    
    }
}
