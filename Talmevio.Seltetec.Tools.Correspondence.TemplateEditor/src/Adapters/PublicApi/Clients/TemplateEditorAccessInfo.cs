/*
 * JSON body carrying a permission document as one XML string; a null string is omitted when
 * written.
 */
using System.Text.Json.Serialization;


namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients
{
    public class TemplateEditorAccessInfo
    {
        [JsonPropertyName("permissionXml")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public string PermissionXml { get; set; }
    
    }
}
