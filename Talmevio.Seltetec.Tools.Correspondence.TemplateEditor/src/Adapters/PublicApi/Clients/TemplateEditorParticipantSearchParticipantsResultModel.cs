/*
 * Describes one row returned by the participant search. It combines account, account party and
 * fund keys with identity fields and two CodeValue descriptors. Every property is skipped on write
 * when it holds its type's default, so a key of 0, a null string, a null date or a null CodeValue
 * never appears in outgoing JSON. On read, a missing field keeps that same default.
 */
using System.Text.Json.Serialization;


namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients
{
    public class TemplateEditorParticipantSearchParticipantsResultModel
    {
        [JsonPropertyName("accountKey")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public int AccountKey { get; set; }
    
        [JsonPropertyName("accountPartyKey")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public int AccountPartyKey { get; set; }
    
        [JsonPropertyName("fundKey")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public int FundKey { get; set; }
    
        [JsonPropertyName("name")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public string Name { get; set; }
    
        [JsonPropertyName("ssn")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public string Ssn { get; set; }
    
        /// <summary>
        /// The type is nullable, so only null is omitted. A row with no birth date reads back as
        /// null, not as default(DateTimeOffset).
        /// </summary>
        [JsonPropertyName("birthDate")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public System.DateTimeOffset? BirthDate { get; set; }
    
        [JsonPropertyName("fundName")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public string FundName { get; set; }
    
        [JsonPropertyName("participationType")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public CodeValue ParticipationType { get; set; }
    
        [JsonPropertyName("partyStatus")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public CodeValue PartyStatus { get; set; }
    
    }
}
