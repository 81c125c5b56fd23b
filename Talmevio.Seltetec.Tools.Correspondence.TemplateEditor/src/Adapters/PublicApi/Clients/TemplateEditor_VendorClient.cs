/*
 * Looks up vendors for the template editor through the Public API: a search by name parts and
 * fund, and a fetch of one vendor by its party key. Both calls go through the shared base request
 * path.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Threading;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients
{
    public partial class TemplateEditor_VendorClient : WebApiClientBase, ITemplateEditor_VendorClient
    {
        public TemplateEditor_VendorClient(ClientConfiguration configuration, HttpClient httpClient)
            : base(configuration, httpClient)
        {
        }

        public System.Threading.Tasks.Task<System.Collections.Generic.ICollection<TemplateEditorVendorSearchResultModel>> SearchVendorsAsync(string businessName = null, string firstName = null, string lastName = null, int? fundKey = null, System.Threading.CancellationToken cancellationToken = default)
        {
            // Each AddQuery call skips a null argument, and the first value it does add starts the
            // query with "?" while later ones add "&". For example, lastName "Smith" and fundKey
            // 7, with the other filters null, give
            // "api/template-editor/vendors?lastName=Smith&fundKey=7". With every filter null the
            // bare route is sent.
            return SendAsync<System.Collections.Generic.ICollection<TemplateEditorVendorSearchResultModel>>(HttpMethod.Get, AddQuery(AddQuery(AddQuery(AddQuery("api/template-editor/vendors", "businessName", businessName), "firstName", firstName), "lastName", lastName), "fundKey", fundKey), null, cancellationToken);
        }

        public System.Threading.Tasks.Task<TemplateEditorVendorModel> GetVendorAsync(int vendorPartyKey, System.Threading.CancellationToken cancellationToken = default)
        {
            // The key goes into the path unescaped. An empty 200 body yields null.
            return SendAsync<TemplateEditorVendorModel>(HttpMethod.Get, "api/template-editor/vendors/" + vendorPartyKey, null, cancellationToken);
        }
    }
}
