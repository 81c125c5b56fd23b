/*
 * Searches participants by first name, last name, SSN, company name or TIN, or loads one
 * participant by account party key. Each call is a GET with no body.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Threading;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients
{
    public partial class TemplateEditor_ParticipantClient : WebApiClientBase, ITemplateEditor_ParticipantClient
    {
        public TemplateEditor_ParticipantClient(ClientConfiguration configuration, HttpClient httpClient)
            : base(configuration, httpClient)
        {
        }

        public System.Threading.Tasks.Task<System.Collections.Generic.ICollection<TemplateEditorParticipantSearchParticipantsResultModel>> SearchParticipantsAsync(string firstName = null, string lastName = null, string ssn = null, string companyName = null, string tin = null, System.Threading.CancellationToken cancellationToken = default)
        {
            // Five nested AddQuery calls add firstName, lastName, ssn, companyName and tin in that
            // order. All five are passed, including any left null.
            return SendAsync<System.Collections.Generic.ICollection<TemplateEditorParticipantSearchParticipantsResultModel>>(HttpMethod.Get, AddQuery(AddQuery(AddQuery(AddQuery(AddQuery("api/template-editor/participants", "firstName", firstName), "lastName", lastName), "ssn", ssn), "companyName", companyName), "tin", tin), null, cancellationToken);
        }

        public System.Threading.Tasks.Task<TemplateEditorParticipantModel> GetParticipantAsync(int accountPartyKey, System.Threading.CancellationToken cancellationToken = default)
        {
            // The key is appended as text, so 101 yields api/template-editor/participants/101.
            return SendAsync<TemplateEditorParticipantModel>(HttpMethod.Get, "api/template-editor/participants/" + accountPartyKey, null, cancellationToken);
        }
    }
}
