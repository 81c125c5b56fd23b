/*
 * Lists the printers the service reports, using a single GET on a fixed path with no query and no
 * body. Unlike most of the clients alongside it, it implements no interface, so callers bind to
 * this class directly.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Threading;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients
{
    public partial class TemplateEditor_PrintersClient : WebApiClientBase
    {
        public TemplateEditor_PrintersClient(ClientConfiguration configuration, HttpClient httpClient)
            : base(configuration, httpClient)
        {
        }

        public System.Threading.Tasks.Task<System.Collections.Generic.ICollection<TemplateEditorPrinterModel>> GetSystemPrintersAsync(System.Threading.CancellationToken cancellationToken = default)
        {
            return SendAsync<System.Collections.Generic.ICollection<TemplateEditorPrinterModel>>(HttpMethod.Get, "api/template-editor/printers", null, cancellationToken);
        }
    }
}
