using System.CodeDom.Compiler;
using System.Text.Json.Serialization;


namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients
{
    [GeneratedCode("NJsonSchema", "13.20.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v11.0.0.0))")]
    public class TemplateEditorVendorSearchResultModel
    {
        [JsonPropertyName("vendorName")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public string VendorName { get; set; }
    
        [JsonPropertyName("vendorPartyKey")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public int VendorPartyKey { get; set; }
    
        [JsonPropertyName("vendorAssocKey")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public int VendorAssocKey { get; set; }
    
        [JsonPropertyName("vendorType")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public CodeValue VendorType { get; set; }
    
        [JsonPropertyName("vendorCategory")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public CodeValue VendorCategory { get; set; }
    
        [JsonPropertyName("fundKey")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public int? FundKey { get; set; }
    
    }
}
