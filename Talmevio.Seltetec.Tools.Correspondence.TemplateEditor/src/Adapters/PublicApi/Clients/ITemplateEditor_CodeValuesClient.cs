/*
 * Async client for code values: all values of one code group, or one value by its key.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Threading;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients
{
    public partial interface ITemplateEditor_CodeValuesClient : IWebApiClient
    {
        /// <summary>
        /// The group is named by a string; the cancellation token defaults to none, so callers may
        /// omit it.
        /// </summary>
        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<TemplateEditorCodeValueModel>> GetCodeValuesByGroupAsync(string codeGroup, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<TemplateEditorCodeValueModel> GetCodeValueAsync(int codeValueKey, System.Threading.CancellationToken cancellationToken = default);
    }
}
