using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.ComponentModel.DataAnnotations;
using System.Threading.Tasks;
using System.Threading;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients
{
    [System.CodeDom.Compiler.GeneratedCode("NSwag", "13.20.0.0 (NJsonSchema v10.9.0.0 (Newtonsoft.Json v11.0.0.0))")]
    public partial interface ITemplateEditor_TemplatesClient : IWebApiClient
    {
        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<TemplateEditorTemplateSearchResultModel>> SearchTemplatesAsync(string query = null, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<TemplateEditorTemplateModel> GetTemplateAsync(System.Guid templateId, bool? forUpdate = null, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<TemplateEditorTemplatesRenderTemplateResultModel> RenderTemplateAsync(TemplateEditorTemplatesRenderTemplateInputModel body, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<TemplateEditorTemplatesSaveTemplateResultModel> SaveTemplateAsync(TemplateEditorTemplateModel body, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<TemplateEditorTemplatesSaveTemplateDetailResultModel> SaveTemplateDetailAsync(TemplateEditorTemplatesSaveTemplateDetailInputModel body, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<bool> CanDeleteTemplateAsync(System.Guid templateId, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<bool> DeleteTemplateAsync(System.Guid templateId, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<TemplateEditorTemplateCategoryModel>> GetTemplateCategoriesAsync(System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<TemplateEditorTemplateCategoryLinkModel>> GetTemplateCategoryLinksByTemplateIdAsync(System.Guid templateId, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<TemplateEditorTemplateCategoryLinkModel>> GetTemplateCategoryLinksByCategoryKeyAsync(System.Guid templateCategoryKey, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<TemplateEditorTemplatesCreateTemplateCategoryResultModel> CreateTemplateCategoryAsync(TemplateEditorTemplateCategoryModel body, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<bool> UpdateTemplateCategoryAsync(TemplateEditorTemplateCategoryModel body, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<bool> DeleteTemplateCategoryAsync(System.Guid templateCategoryKey, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<TemplateEditorTemplatesEdmIndexTemplateLinkModel> GetEdmIndexTemplateLinkAsync(System.Guid templateId, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<TemplateEditorTemplatesDocumentModel> GetTemplateDocumentAsync(System.Guid templateId, bool? forUpdate = null, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<TemplateEditorTemplatesBapContractModel>> GetCorrespondenceBapContractsAsync(System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<TemplateEditorTemplatesBapContractModel> GetCorrespondenceBapContractAsync(string contractName, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<TemplateEditorTemplatesBapContractDiscoveryResultModel> ExecuteCorrespondenceBapContractDiscoveryAsync(TemplateEditorTemplatesBapContractDiscoveryInputModel body, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<TemplateEditorTemplatesBapContractInputModel>> GetBapContractInputsAsync(string contractName, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<TemplateEditorTemplatesBapContractDynamicParameterModel>> GetBapContractDynamicParametersAsync(string contractName, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<TemplateEditorTemplatesFacadeContractInputModel>> GetFacadeContractInputsAsync(string contractName, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<bool> PromoteDocumentAsync(TemplateEditorTemplatesPromoteDocumentInputModel body, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<bool> PromoteTemplateCategoriesAsync(TemplateEditorTemplatesPromoteTemplateCategoriesInputModel body, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<bool> PromoteEdmIndexesAsync(TemplateEditorTemplatesPromoteEdmIndexesInputModel body, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task<TemplateEditorTemplatesFacadeContractRetrieveResultModel> ExecuteFacadeContractRetrieveAsync(TemplateEditorTemplatesFacadeContractRetrieveInputModel body, System.Threading.CancellationToken cancellationToken = default);

        System.Threading.Tasks.Task ProcessIndividualCorrespondenceAsync(TemplateEditorTemplatesProcessIndividualCorrespondenceInputModel body, System.Threading.CancellationToken cancellationToken = default);
    }
}
