/*
 * Async client with one call, returning access info for a given resource root string.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Threading;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients
{
    public partial interface ITemplateEditor_PermissionsClient : IWebApiClient
    {
        /// <summary>
        /// The permissions come back as XML text in PermissionXml, left for the caller to parse.
        /// </summary>
        System.Threading.Tasks.Task<TemplateEditorAccessInfo> DiscoverAccessAsync(string resourceRoot, System.Threading.CancellationToken cancellationToken = default);
    }
}
