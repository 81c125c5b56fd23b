/*
 * Searches employers with up to four optional filters, or fetches one employer by key. Both send
 * GET requests with no body through the shared SendAsync.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Threading;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients
{
    public partial class TemplateEditor_EmployerClient : WebApiClientBase, ITemplateEditor_EmployerClient
    {
        public TemplateEditor_EmployerClient(ClientConfiguration configuration, HttpClient httpClient)
            : base(configuration, httpClient)
        {
        }

        public System.Threading.Tasks.Task<System.Collections.Generic.ICollection<TemplateEditorEmployerSearchResultModel>> SearchEmployersAsync(string employerName = null, string employerId = null, string employerFein = null, int? fundKey = null, System.Threading.CancellationToken cancellationToken = default)
        {
            // The AddQuery calls nest from the inside out, so the parameters are added in the
            // order employerName, employerId, employerFein, fundKey. Each one is passed even when
            // it is left at its null default.
            return SendAsync<System.Collections.Generic.ICollection<TemplateEditorEmployerSearchResultModel>>(HttpMethod.Get, AddQuery(AddQuery(AddQuery(AddQuery("api/template-editor/employers", "employerName", employerName), "employerId", employerId), "employerFein", employerFein), "fundKey", fundKey), null, cancellationToken);
        }

        public System.Threading.Tasks.Task<TemplateEditorEmployerModel> GetEmployerAsync(int employerKey, System.Threading.CancellationToken cancellationToken = default)
        {
            // Employer key 15 yields api/template-editor/employers/15.
            return SendAsync<TemplateEditorEmployerModel>(HttpMethod.Get, "api/template-editor/employers/" + employerKey, null, cancellationToken);
        }
    }
}
