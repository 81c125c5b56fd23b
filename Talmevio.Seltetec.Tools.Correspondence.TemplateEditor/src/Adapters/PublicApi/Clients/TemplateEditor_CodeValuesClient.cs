/*
 * Reads code values over HTTP, either a whole group selected through the query string or one value
 * by its int key. Each call hands the HTTP method, the relative path, a null body and the
 * cancellation token to the base class's SendAsync.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Threading;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients
{
    public partial class TemplateEditor_CodeValuesClient : WebApiClientBase, ITemplateEditor_CodeValuesClient
    {
        /// <summary>
        /// Both arguments go straight to the base. This constructor neither creates nor disposes
        /// the HttpClient.
        /// </summary>
        public TemplateEditor_CodeValuesClient(ClientConfiguration configuration, HttpClient httpClient)
            : base(configuration, httpClient)
        {
        }

        public System.Threading.Tasks.Task<System.Collections.Generic.ICollection<TemplateEditorCodeValueModel>> GetCodeValuesByGroupAsync(string codeGroup, System.Threading.CancellationToken cancellationToken = default)
        {
            return SendAsync<System.Collections.Generic.ICollection<TemplateEditorCodeValueModel>>(HttpMethod.Get, AddQuery("api/template-editor/code-values", "codeGroup", codeGroup), null, cancellationToken);
        }

        public System.Threading.Tasks.Task<TemplateEditorCodeValueModel> GetCodeValueAsync(int codeValueKey, System.Threading.CancellationToken cancellationToken = default)
        {
            // The key is appended as text, so key 42 requests api/template-editor/code-values/42.
            return SendAsync<TemplateEditorCodeValueModel>(HttpMethod.Get, "api/template-editor/code-values/" + codeValueKey, null, cancellationToken);
        }
    }
}
