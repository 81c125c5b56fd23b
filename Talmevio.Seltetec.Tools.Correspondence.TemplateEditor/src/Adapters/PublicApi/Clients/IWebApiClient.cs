/*
 * Gives every API client interface here a settable base URL.
 */
namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients
{
    public partial interface IWebApiClient
    {
        string BaseUrl { get; set; }
    }
}
