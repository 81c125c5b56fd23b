using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using System.Threading;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients
{
    [System.CodeDom.Compiler.GeneratedCode("NSwag", "13.20.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v11.0.0.0))")]
    public partial interface ITemplateEditor_VendorClient : IWebApiClient
    {
        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<TemplateEditorVendorSearchResultModel>> SearchVendorsAsync(string businessName = null, string firstName = null, string lastName = null, int? fundKey = null, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<TemplateEditorVendorModel> GetVendorAsync(int vendorPartyKey, System.Threading.CancellationToken cancellationToken = default);
    }
}
