/*
 * Lets the security layer discover permissions through the public API, in async form only.
 */
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients;
using System;
using System.Threading.Tasks;
using Talmevio.Seltetec.Client.Security;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi {
    public class PublicApiPermissionsRetriever : IPermissionsRetriever {

        private ITemplateEditor_PermissionsClient permissionsClient;

        /// <summary>
        /// Starts out empty, and nothing in this class sets it.
        /// </summary>
        public string DiagnosticDetail { get; private set; } = "";

        public PublicApiPermissionsRetriever(ITemplateEditor_PermissionsClient permissionsClient) {
            this.permissionsClient = permissionsClient
                ?? throw new ArgumentNullException(nameof(permissionsClient));
        }

        /// <summary>
        /// Returns the permission XML from the API. A failing call throws its exception straight to
        /// the caller.
        /// </summary>
        public async Task<string> DiscoverAccessAsync(string resourceRoot) {
            TemplateEditorAccessInfo accessInfo =
                await permissionsClient.DiscoverAccessAsync(resourceRoot);
            return accessInfo.PermissionXml;
        }

        /// <summary>
        /// The synchronous form always throws, so callers must use DiscoverAccessAsync.
        /// </summary>
        public string DiscoverAccess(string resourceRoot) {
            throw new NotSupportedException("You must use the async version of this method.");
        }
    }
}
