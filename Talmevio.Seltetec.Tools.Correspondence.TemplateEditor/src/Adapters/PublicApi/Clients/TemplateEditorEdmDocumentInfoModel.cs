/*
 * JSON form of one EDM document info: its key, name, form number and a nested code value for its
 * type.
 */
using System.Text.Json.Serialization;


namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients
{
    public class TemplateEditorEdmDocumentInfoModel
    {
        /// <summary>
        /// A key of 0 is omitted when written, so 0 is never sent explicitly.
        /// </summary>
        [JsonPropertyName("edmDocumentInfoKey")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public int EdmDocumentInfoKey { get; set; }
    
        [JsonPropertyName("documentName")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public string DocumentName { get; set; }
    
        [JsonPropertyName("formNumber")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public string FormNumber { get; set; }
    
        /// <summary>
        /// A null DocumentType is omitted; inside it, key 0 and a null name are omitted too.
        /// </summary>
        [JsonPropertyName("documentType")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public CodeValue DocumentType { get; set; }
    
    }
}
