/*
 * Requests access information for a resource root, which is sent as the resourceRoot query
 * parameter on a GET with no body. The method returns the deserialized access info.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Threading;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients
{
    public partial class TemplateEditor_PermissionsClient : WebApiClientBase, ITemplateEditor_PermissionsClient
    {
        /// <summary>
        /// The HttpClient is passed to the base unchanged.
        /// </summary>
        public TemplateEditor_PermissionsClient(ClientConfiguration configuration, HttpClient httpClient)
            : base(configuration, httpClient)
        {
        }

        public System.Threading.Tasks.Task<TemplateEditorAccessInfo> DiscoverAccessAsync(string resourceRoot, System.Threading.CancellationToken cancellationToken = default)
        {
            return SendAsync<TemplateEditorAccessInfo>(HttpMethod.Get, AddQuery("api/template-editor/permissions", "resourceRoot", resourceRoot), null, cancellationToken);
        }
    }
}
