using System;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients
{
    // Routes of the Public API, relative to BaseUrl. Every request carries "Authorization: Bearer
    // <access token>" and bodies are JSON with the [JsonPropertyName] names of the models.
    // A call with a result succeeds only on 200 (its body may be the JSON null); a call without a
    // result also on 204. Any other status throws ApiException; 204 means "not found".
    //
    //   TemplateEditor_TemplatesClient
    //     SearchTemplatesAsync                          GET    api/template-editor/templates?query=
    //     GetTemplateAsync                              GET    api/template-editor/templates/{templateId}?forUpdate=
    //     SaveTemplateAsync                             POST   api/template-editor/templates
    //     DeleteTemplateAsync                           DELETE api/template-editor/templates/{templateId}
    //     CanDeleteTemplateAsync                        GET    api/template-editor/templates/{templateId}/can-delete
    //     GetTemplateDocumentAsync                      GET    api/template-editor/templates/{templateId}/document?forUpdate=
    //     GetEdmIndexTemplateLinkAsync                  GET    api/template-editor/templates/{templateId}/edm-index-link
    //     GetTemplateCategoryLinksByTemplateIdAsync     GET    api/template-editor/templates/{templateId}/category-links
    //     SaveTemplateDetailAsync                       POST   api/template-editor/templates/detail
    //     RenderTemplateAsync                           POST   api/template-editor/templates/render
    //     GetTemplateCategoriesAsync                    GET    api/template-editor/template-categories
    //     CreateTemplateCategoryAsync                   POST   api/template-editor/template-categories
    //     UpdateTemplateCategoryAsync                   PUT    api/template-editor/template-categories
    //     DeleteTemplateCategoryAsync                   DELETE api/template-editor/template-categories/{templateCategoryKey}
    //     GetTemplateCategoryLinksByCategoryKeyAsync    GET    api/template-editor/template-categories/{templateCategoryKey}/template-links
    //     GetCorrespondenceBapContractsAsync            GET    api/template-editor/bap-contracts
    //     GetCorrespondenceBapContractAsync             GET    api/template-editor/bap-contracts/{contractName}
    //     GetBapContractInputsAsync                     GET    api/template-editor/bap-contracts/{contractName}/inputs
    //     GetBapContractDynamicParametersAsync          GET    api/template-editor/bap-contracts/{contractName}/dynamic-parameters
    //     ExecuteCorrespondenceBapContractDiscoveryAsync POST  api/template-editor/bap-contracts/discovery
    //     GetFacadeContractInputsAsync                  GET    api/template-editor/facade-contracts/{contractName}/inputs
    //     ExecuteFacadeContractRetrieveAsync            POST   api/template-editor/facade-contracts/retrieve
    //     ProcessIndividualCorrespondenceAsync          POST   api/template-editor/correspondence/individual
    //     PromoteDocumentAsync                          POST   api/template-editor/promotion/document
    //     PromoteTemplateCategoriesAsync                POST   api/template-editor/promotion/template-categories
    //     PromoteEdmIndexesAsync                        POST   api/template-editor/promotion/edm-indexes
    //   TemplateEditor_UsersClient.AllAsync             GET    api/template-editor/users
    //   TemplateEditor_CodeValuesClient
    //     GetCodeValuesByGroupAsync                     GET    api/template-editor/code-values?codeGroup=
    //     GetCodeValueAsync                             GET    api/template-editor/code-values/{codeValueKey}
    //   TemplateEditor_FundClient
    //     GetFundsAsync                                 GET    api/template-editor/funds
    //     GetFundAsync                                  GET    api/template-editor/funds/{fundKey}
    //   TemplateEditor_EmployerClient
    //     SearchEmployersAsync                          GET    api/template-editor/employers?employerName=&employerId=&employerFein=&fundKey=
    //     GetEmployerAsync                              GET    api/template-editor/employers/{employerKey}
    //   TemplateEditor_VendorClient
    //     SearchVendorsAsync                            GET    api/template-editor/vendors?businessName=&firstName=&lastName=&fundKey=
    //     GetVendorAsync                                GET    api/template-editor/vendors/{vendorPartyKey}
    //   TemplateEditor_ParticipantClient
    //     SearchParticipantsAsync                       GET    api/template-editor/participants?firstName=&lastName=&ssn=&companyName=&tin=
    //     GetParticipantAsync                           GET    api/template-editor/participants/{accountPartyKey}
    //   TemplateEditor_PrintersClient.GetSystemPrintersAsync GET api/template-editor/printers
    //   TemplateEditor_EdmClient
    //     GetEdmDocumentInfosAsync                      GET    api/template-editor/edm/document-infos?documentTypeCd=
    //     GetEdmDocumentInfoAsync                       GET    api/template-editor/edm/document-infos/{edmDocumentInfoKey}
    //   TemplateEditor_PermissionsClient.DiscoverAccessAsync GET api/template-editor/permissions?resourceRoot=
    // Query parameters whose value is null are left out; booleans are sent as true/false.

    /// <summary>
    /// Sends the requests of the clients: adds the bearer token, writes and reads the JSON bodies
    /// and turns an unexpected status into an ApiException.
    /// </summary>
    public abstract class WebApiClientBase : IWebApiClient
    {
        private ClientConfiguration configuration;
        private HttpClient httpClient;

        protected WebApiClientBase(ClientConfiguration configuration, HttpClient httpClient)
        {
            this.configuration = configuration;
            this.httpClient = httpClient;
        }

        public string BaseUrl { get; set; }

        protected async Task<TResult> SendAsync<TResult>(HttpMethod method, string route, object body, System.Threading.CancellationToken cancellationToken)
        {
            var responseText = await SendCoreAsync(method, route, body, false, cancellationToken).ConfigureAwait(false);

            return string.IsNullOrEmpty(responseText) ? default(TResult) : JsonSerializer.Deserialize<TResult>(responseText);
        }

        protected Task SendAsync(HttpMethod method, string route, object body, System.Threading.CancellationToken cancellationToken)
        {
            return SendCoreAsync(method, route, body, true, cancellationToken);
        }

        /// <summary>
        /// Adds name=value to the route's query; a null value adds nothing.
        /// </summary>
        protected static string AddQuery(string route, string name, object value)
        {
            if (value == null)
                return route;

            var text = value is bool flag ? (flag ? "true" : "false") : Convert.ToString(value, CultureInfo.InvariantCulture);
            return route + (route.Contains("?") ? "&" : "?") + Uri.EscapeDataString(name) + "=" + Uri.EscapeDataString(text);
        }

        private async Task<string> SendCoreAsync(HttpMethod method, string route, object body, bool allowNoContent, System.Threading.CancellationToken cancellationToken)
        {
            var accessToken = await configuration.GetAccessTokenAsync(cancellationToken).ConfigureAwait(false);

            using (var request = new HttpRequestMessage(method, BaseUrl.TrimEnd('/') + "/" + route))
            {
                request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                if (!string.IsNullOrEmpty(accessToken))
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
                if (body != null)
                    request.Content = new StringContent(JsonSerializer.Serialize(body, body.GetType()), Encoding.UTF8, "application/json");

                using (var response = await httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead, cancellationToken).ConfigureAwait(false))
                {
                    var status = (int)response.StatusCode;
                    var responseText = response.Content == null ? null : await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                    if (status == 200 || (status == 204 && allowNoContent))
                        return responseText;

                    throw new ApiException("The HTTP status code of the response was not expected (" + status + "): " + responseText, status);
                }
            }
        }
    }
}
