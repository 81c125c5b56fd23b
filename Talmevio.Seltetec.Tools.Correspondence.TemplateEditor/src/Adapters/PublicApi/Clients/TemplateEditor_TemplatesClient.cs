/*
 * Wraps the template editor service routes for templates, template categories, contracts,
 * promotion and individual correspondence. Each method builds a relative path, picks the HTTP verb
 * and passes either a JSON body or null. It then returns the Task from the base class's SendAsync
 * without awaiting it, so any error raised while building the path surfaces synchronously. Three
 * constants hold the shared route roots, and the other routes are written inline. Every GET and
 * DELETE sends no body, every POST and PUT sends the given model, and one call returns a Task with
 * no result.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Threading;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients
{
    public partial class TemplateEditor_TemplatesClient : WebApiClientBase, ITemplateEditor_TemplatesClient
    {
        /// <summary>
        /// Root for template routes. A Guid id is appended after a slash in its default hyphenated
        /// 36-character form.
        /// </summary>
        private const string Templates = "api/template-editor/templates";
        /// <summary>
        /// Root for category routes. Creation and update share this exact path and differ only by
        /// verb.
        /// </summary>
        private const string TemplateCategories = "api/template-editor/template-categories";
        /// <summary>
        /// Root for contract routes. Contract names appended to it are escaped first.
        /// </summary>
        private const string BapContracts = "api/template-editor/bap-contracts";

        /// <summary>
        /// The configuration and HttpClient go to the base unchanged. This class keeps no state
        /// beyond the three constants.
        /// </summary>
        public TemplateEditor_TemplatesClient(ClientConfiguration configuration, HttpClient httpClient)
            : base(configuration, httpClient)
        {
        }

        public System.Threading.Tasks.Task<System.Collections.Generic.ICollection<TemplateEditorTemplateSearchResultModel>> SearchTemplatesAsync(string query = null, System.Threading.CancellationToken cancellationToken = default)
        {
            // The optional query text goes to AddQuery under the name query, even when it is null.
            return SendAsync<System.Collections.Generic.ICollection<TemplateEditorTemplateSearchResultModel>>(HttpMethod.Get, AddQuery(Templates, "query", query), null, cancellationToken);
        }

        public System.Threading.Tasks.Task<TemplateEditorTemplateModel> GetTemplateAsync(System.Guid templateId, bool? forUpdate = null, System.Threading.CancellationToken cancellationToken = default)
        {
            // The id goes in the path and forUpdate goes in the query string, so the same template
            // route serves reads with or without that flag.
            return SendAsync<TemplateEditorTemplateModel>(HttpMethod.Get, AddQuery(Templates + "/" + templateId, "forUpdate", forUpdate), null, cancellationToken);
        }

        public System.Threading.Tasks.Task<TemplateEditorTemplatesRenderTemplateResultModel> RenderTemplateAsync(TemplateEditorTemplatesRenderTemplateInputModel body, System.Threading.CancellationToken cancellationToken = default)
        {
            // POSTs the render input to templates/render and returns the render result model.
            return SendAsync<TemplateEditorTemplatesRenderTemplateResultModel>(HttpMethod.Post, Templates + "/render", body, cancellationToken);
        }

        public System.Threading.Tasks.Task<TemplateEditorTemplatesSaveTemplateResultModel> SaveTemplateAsync(TemplateEditorTemplateModel body, System.Threading.CancellationToken cancellationToken = default)
        {
            // Saving POSTs the full model to the collection path. Under WhenWritingDefault, an
            // empty TemplateId and a null UpdateToken are left out of the body.
            return SendAsync<TemplateEditorTemplatesSaveTemplateResultModel>(HttpMethod.Post, Templates, body, cancellationToken);
        }

        public System.Threading.Tasks.Task<TemplateEditorTemplatesSaveTemplateDetailResultModel> SaveTemplateDetailAsync(TemplateEditorTemplatesSaveTemplateDetailInputModel body, System.Threading.CancellationToken cancellationToken = default)
        {
            // Details go to their own /detail route, separate from the full save.
            return SendAsync<TemplateEditorTemplatesSaveTemplateDetailResultModel>(HttpMethod.Post, Templates + "/detail", body, cancellationToken);
        }

        public System.Threading.Tasks.Task<bool> CanDeleteTemplateAsync(System.Guid templateId, System.Threading.CancellationToken cancellationToken = default)
        {
            // Uses GET on the /can-delete sub-route and expects a bool in the response.
            return SendAsync<bool>(HttpMethod.Get, Templates + "/" + templateId + "/can-delete", null, cancellationToken);
        }

        public System.Threading.Tasks.Task<bool> DeleteTemplateAsync(System.Guid templateId, System.Threading.CancellationToken cancellationToken = default)
        {
            // Uses the same templates/{id} path as the read, but with DELETE, no body and a bool
            // result.
            return SendAsync<bool>(HttpMethod.Delete, Templates + "/" + templateId, null, cancellationToken);
        }

        public System.Threading.Tasks.Task<System.Collections.Generic.ICollection<TemplateEditorTemplateCategoryModel>> GetTemplateCategoriesAsync(System.Threading.CancellationToken cancellationToken = default)
        {
            // Fetches the category list in one GET. Parent relations are carried in each model's
            // ParentTemplateCategoryKey.
            return SendAsync<System.Collections.Generic.ICollection<TemplateEditorTemplateCategoryModel>>(HttpMethod.Get, TemplateCategories, null, cancellationToken);
        }

        public System.Threading.Tasks.Task<System.Collections.Generic.ICollection<TemplateEditorTemplateCategoryLinkModel>> GetTemplateCategoryLinksByTemplateIdAsync(System.Guid templateId, System.Threading.CancellationToken cancellationToken = default)
        {
            // Category links for one template are reached through the template route at
            // templates/{id}/category-links.
            return SendAsync<System.Collections.Generic.ICollection<TemplateEditorTemplateCategoryLinkModel>>(HttpMethod.Get, Templates + "/" + templateId + "/category-links", null, cancellationToken);
        }

        public System.Threading.Tasks.Task<System.Collections.Generic.ICollection<TemplateEditorTemplateCategoryLinkModel>> GetTemplateCategoryLinksByCategoryKeyAsync(System.Guid templateCategoryKey, System.Threading.CancellationToken cancellationToken = default)
        {
            // The reverse lookup goes through the category route, at template-links under the
            // category key, and returns the same link model.
            return SendAsync<System.Collections.Generic.ICollection<TemplateEditorTemplateCategoryLinkModel>>(HttpMethod.Get, TemplateCategories + "/" + templateCategoryKey + "/template-links", null, cancellationToken);
        }

        public System.Threading.Tasks.Task<TemplateEditorTemplatesCreateTemplateCategoryResultModel> CreateTemplateCategoryAsync(TemplateEditorTemplateCategoryModel body, System.Threading.CancellationToken cancellationToken = default)
        {
            // POSTs the category to the categories root. A Guid.Empty TemplateCategoryKey is
            // omitted from the body, and the new key comes back in the result model.
            return SendAsync<TemplateEditorTemplatesCreateTemplateCategoryResultModel>(HttpMethod.Post, TemplateCategories, body, cancellationToken);
        }

        public System.Threading.Tasks.Task<bool> UpdateTemplateCategoryAsync(TemplateEditorTemplateCategoryModel body, System.Threading.CancellationToken cancellationToken = default)
        {
            // PUTs to the same root as creation, with no key in the path, so the category is
            // identified only by what the body carries. A Guid.Empty key is omitted from that body
            // by the JSON rules.
            return SendAsync<bool>(HttpMethod.Put, TemplateCategories, body, cancellationToken);
        }

        public System.Threading.Tasks.Task<bool> DeleteTemplateCategoryAsync(System.Guid templateCategoryKey, System.Threading.CancellationToken cancellationToken = default)
        {
            // Unlike update, delete names the category in the path and sends no body.
            return SendAsync<bool>(HttpMethod.Delete, TemplateCategories + "/" + templateCategoryKey, null, cancellationToken);
        }

        public System.Threading.Tasks.Task<TemplateEditorTemplatesEdmIndexTemplateLinkModel> GetEdmIndexTemplateLinkAsync(System.Guid templateId, System.Threading.CancellationToken cancellationToken = default)
        {
            // Returns a single document index link for the template, from
            // templates/{id}/edm-index-link.
            return SendAsync<TemplateEditorTemplatesEdmIndexTemplateLinkModel>(HttpMethod.Get, Templates + "/" + templateId + "/edm-index-link", null, cancellationToken);
        }

        public System.Threading.Tasks.Task<TemplateEditorTemplatesDocumentModel> GetTemplateDocumentAsync(System.Guid templateId, bool? forUpdate = null, System.Threading.CancellationToken cancellationToken = default)
        {
            // Mirrors GetTemplateAsync, with the id in the path and an optional forUpdate query
            // value, on the /document sub-route.
            return SendAsync<TemplateEditorTemplatesDocumentModel>(HttpMethod.Get, AddQuery(Templates + "/" + templateId + "/document", "forUpdate", forUpdate), null, cancellationToken);
        }

        public System.Threading.Tasks.Task<System.Collections.Generic.ICollection<TemplateEditorTemplatesBapContractModel>> GetCorrespondenceBapContractsAsync(System.Threading.CancellationToken cancellationToken = default)
        {
            // Lists contracts from the contract root with no filter.
            return SendAsync<System.Collections.Generic.ICollection<TemplateEditorTemplatesBapContractModel>>(HttpMethod.Get, BapContracts, null, cancellationToken);
        }

        public System.Threading.Tasks.Task<TemplateEditorTemplatesBapContractModel> GetCorrespondenceBapContractAsync(string contractName, System.Threading.CancellationToken cancellationToken = default)
        {
            // The name is escaped with Uri.EscapeDataString, so a name such as a b/c becomes
            // a%20b%2Fc and cannot add path segments. A null name throws ArgumentNullException
            // before any request is made.
            return SendAsync<TemplateEditorTemplatesBapContractModel>(HttpMethod.Get, BapContracts + "/" + System.Uri.EscapeDataString(contractName), null, cancellationToken);
        }

        public System.Threading.Tasks.Task<TemplateEditorTemplatesBapContractDiscoveryResultModel> ExecuteCorrespondenceBapContractDiscoveryAsync(TemplateEditorTemplatesBapContractDiscoveryInputModel body, System.Threading.CancellationToken cancellationToken = default)
        {
            // Discovery POSTs the contract name and parameter values as a body rather than in the
            // path, so the name is not escaped here.
            return SendAsync<TemplateEditorTemplatesBapContractDiscoveryResultModel>(HttpMethod.Post, BapContracts + "/discovery", body, cancellationToken);
        }

        public System.Threading.Tasks.Task<System.Collections.Generic.ICollection<TemplateEditorTemplatesBapContractInputModel>> GetBapContractInputsAsync(string contractName, System.Threading.CancellationToken cancellationToken = default)
        {
            // Escapes the name in the same way and appends /inputs.
            return SendAsync<System.Collections.Generic.ICollection<TemplateEditorTemplatesBapContractInputModel>>(HttpMethod.Get, BapContracts + "/" + System.Uri.EscapeDataString(contractName) + "/inputs", null, cancellationToken);
        }

        public System.Threading.Tasks.Task<System.Collections.Generic.ICollection<TemplateEditorTemplatesBapContractDynamicParameterModel>> GetBapContractDynamicParametersAsync(string contractName, System.Threading.CancellationToken cancellationToken = default)
        {
            // Uses the same escaped path with /dynamic-parameters. The returned models carry each
            // parameter's position and field names.
            return SendAsync<System.Collections.Generic.ICollection<TemplateEditorTemplatesBapContractDynamicParameterModel>>(HttpMethod.Get, BapContracts + "/" + System.Uri.EscapeDataString(contractName) + "/dynamic-parameters", null, cancellationToken);
        }

        public System.Threading.Tasks.Task<System.Collections.Generic.ICollection<TemplateEditorTemplatesFacadeContractInputModel>> GetFacadeContractInputsAsync(string contractName, System.Threading.CancellationToken cancellationToken = default)
        {
            // Facade contracts use their own inline root rather than BapContracts. The name is
            // escaped before /inputs is appended.
            return SendAsync<System.Collections.Generic.ICollection<TemplateEditorTemplatesFacadeContractInputModel>>(HttpMethod.Get, "api/template-editor/facade-contracts/" + System.Uri.EscapeDataString(contractName) + "/inputs", null, cancellationToken);
        }

        public System.Threading.Tasks.Task<bool> PromoteDocumentAsync(TemplateEditorTemplatesPromoteDocumentInputModel body, System.Threading.CancellationToken cancellationToken = default)
        {
            // The three promotion calls each POST their input to a sibling route under promotion
            // and each expects a bool.
            return SendAsync<bool>(HttpMethod.Post, "api/template-editor/promotion/document", body, cancellationToken);
        }

        public System.Threading.Tasks.Task<bool> PromoteTemplateCategoriesAsync(TemplateEditorTemplatesPromoteTemplateCategoriesInputModel body, System.Threading.CancellationToken cancellationToken = default)
        {
            return SendAsync<bool>(HttpMethod.Post, "api/template-editor/promotion/template-categories", body, cancellationToken);
        }

        public System.Threading.Tasks.Task<bool> PromoteEdmIndexesAsync(TemplateEditorTemplatesPromoteEdmIndexesInputModel body, System.Threading.CancellationToken cancellationToken = default)
        {
            return SendAsync<bool>(HttpMethod.Post, "api/template-editor/promotion/edm-indexes", body, cancellationToken);
        }

        public System.Threading.Tasks.Task<TemplateEditorTemplatesFacadeContractRetrieveResultModel> ExecuteFacadeContractRetrieveAsync(TemplateEditorTemplatesFacadeContractRetrieveInputModel body, System.Threading.CancellationToken cancellationToken = default)
        {
            // Retrieve POSTs the contract name and the retrieve parameters in the body.
            // ContractName is always written, even when it is null.
            return SendAsync<TemplateEditorTemplatesFacadeContractRetrieveResultModel>(HttpMethod.Post, "api/template-editor/facade-contracts/retrieve", body, cancellationToken);
        }

        public System.Threading.Tasks.Task ProcessIndividualCorrespondenceAsync(TemplateEditorTemplatesProcessIndividualCorrespondenceInputModel body, System.Threading.CancellationToken cancellationToken = default)
        {
            // Uses the non-generic SendAsync, so the returned Task carries no result and only its
            // completion or failure reaches the caller.
            return SendAsync(HttpMethod.Post, "api/template-editor/correspondence/individual", body, cancellationToken);
        }
    }
}
