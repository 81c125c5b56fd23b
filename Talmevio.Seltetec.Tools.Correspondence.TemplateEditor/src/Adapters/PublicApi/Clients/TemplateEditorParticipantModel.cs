/*
 * Holds a participant's display name and a flag that marks non-person parties. A false flag and a
 * null name are dropped from written JSON, so absent fields read back as false or null.
 */
using System.Text.Json.Serialization;


namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients
{
    public class TemplateEditorParticipantModel
    {
        [JsonPropertyName("isNonPerson")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public bool IsNonPerson { get; set; }
    
        [JsonPropertyName("participantName")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public string ParticipantName { get; set; }
    
    }
}
