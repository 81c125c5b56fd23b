/*
 * Fetches document info records over HTTP: either a list filtered by document type code through
 * the query string, or a single record by key. Each request goes to SendAsync without a body.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Threading;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients
{
    public partial class TemplateEditor_EdmClient : WebApiClientBase, ITemplateEditor_EdmClient
    {
        public TemplateEditor_EdmClient(ClientConfiguration configuration, HttpClient httpClient)
            : base(configuration, httpClient)
        {
        }

        public System.Threading.Tasks.Task<System.Collections.Generic.ICollection<TemplateEditorEdmDocumentInfoModel>> GetEdmDocumentInfosAsync(int documentTypeCd, System.Threading.CancellationToken cancellationToken = default)
        {
            // The int code is handed to AddQuery as the documentTypeCd parameter of the list path.
            return SendAsync<System.Collections.Generic.ICollection<TemplateEditorEdmDocumentInfoModel>>(HttpMethod.Get, AddQuery("api/template-editor/edm/document-infos", "documentTypeCd", documentTypeCd), null, cancellationToken);
        }

        public System.Threading.Tasks.Task<TemplateEditorEdmDocumentInfoModel> GetEdmDocumentInfoAsync(int edmDocumentInfoKey, System.Threading.CancellationToken cancellationToken = default)
        {
            // Key 7 becomes api/template-editor/edm/document-infos/7, and no query string is
            // added.
            return SendAsync<TemplateEditorEdmDocumentInfoModel>(HttpMethod.Get, "api/template-editor/edm/document-infos/" + edmDocumentInfoKey, null, cancellationToken);
        }
    }
}
