/*
 * Async client for EDM document infos: a list for one document type, or one info by its key.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Threading;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients
{
    public partial interface ITemplateEditor_EdmClient : IWebApiClient
    {
        /// <summary>
        /// The document type is passed as an int code; the cancellation token defaults to none.
        /// </summary>
        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<TemplateEditorEdmDocumentInfoModel>> GetEdmDocumentInfosAsync(int documentTypeCd, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<TemplateEditorEdmDocumentInfoModel> GetEdmDocumentInfoAsync(int edmDocumentInfoKey, System.Threading.CancellationToken cancellationToken = default);
    }
}
