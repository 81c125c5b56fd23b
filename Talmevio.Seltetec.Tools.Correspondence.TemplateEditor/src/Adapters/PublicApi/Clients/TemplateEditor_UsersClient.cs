/*
 * Asks the Public API for every template editor user with one GET through the shared base request
 * path, which adds the bearer token, reads the JSON reply and throws ApiException on an unexpected
 * status.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Threading;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients
{
    public partial class TemplateEditor_UsersClient : WebApiClientBase
    {
        public TemplateEditor_UsersClient(ClientConfiguration configuration, HttpClient httpClient)
            : base(configuration, httpClient)
        {
        }

        public System.Threading.Tasks.Task<System.Collections.Generic.ICollection<TemplateEditorUserModel>> AllAsync(System.Threading.CancellationToken cancellationToken = default)
        {
            // A 200 reply with an empty body comes back as null, not as an empty collection, and a
            // 204 reply throws.
            return SendAsync<System.Collections.Generic.ICollection<TemplateEditorUserModel>>(HttpMethod.Get, "api/template-editor/users", null, cancellationToken);
        }
    }
}
