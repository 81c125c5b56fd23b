using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using System.Threading;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients
{
    [System.CodeDom.Compiler.GeneratedCode("NSwag", "13.20.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v11.0.0.0))")]
    public partial interface ITemplateEditor_EmployerClient : IWebApiClient
    {
        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<TemplateEditorEmployerSearchResultModel>> SearchEmployersAsync(string employerName = null, string employerId = null, string employerFein = null, int? fundKey = null, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<TemplateEditorEmployerModel> GetEmployerAsync(int employerKey, System.Threading.CancellationToken cancellationToken = default);
    }
}
