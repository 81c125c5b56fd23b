/*
 * Lists all funds or fetches one fund by key, using GET requests with no body through SendAsync.
 * The class implements no interface, so callers work with it directly.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Threading;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients
{
    public partial class TemplateEditor_FundClient : WebApiClientBase
    {
        public TemplateEditor_FundClient(ClientConfiguration configuration, HttpClient httpClient)
            : base(configuration, httpClient)
        {
        }

        public System.Threading.Tasks.Task<System.Collections.Generic.ICollection<TemplateEditorFundModel>> GetFundsAsync(System.Threading.CancellationToken cancellationToken = default)
        {
            // Takes no filter; the fund list comes from one fixed path.
            return SendAsync<System.Collections.Generic.ICollection<TemplateEditorFundModel>>(HttpMethod.Get, "api/template-editor/funds", null, cancellationToken);
        }

        public System.Threading.Tasks.Task<TemplateEditorFundModel> GetFundAsync(int fundKey, System.Threading.CancellationToken cancellationToken = default)
        {
            // Fund key 3 gives api/template-editor/funds/3.
            return SendAsync<TemplateEditorFundModel>(HttpMethod.Get, "api/template-editor/funds/" + fundKey, null, cancellationToken);
        }
    }
}
