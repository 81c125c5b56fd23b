/*
 * Stands in for a back end when no connection is available. It reports itself as disconnected, and
 * its connect call completes at once with false. Each data, search, save, render and promotion
 * member throws NotSupportedException. Nothing is stored and no member depends on another, so
 * ConnectAsync is the only call that succeeds. Callers must check IsConnected or the ConnectAsync
 * result before using any other member. Both get-only properties are never assigned, so they read
 * as null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Talmevio.Seltetec.Client.Security;
using Talmevio.Seltetec.Facade.Interface;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.Models;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.PE;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Promotion;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Utility;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.NoProfile
{
    /// <summary>
    /// The only state is two never-assigned auto-properties, so every instance behaves the same and
    /// none needs setup before use.
    /// </summary>
    public class NoProfileTemplateEditorAdaptor : TemplateEditorAdapterBase
    {

        #region implemented methods

        /// <summary>
        /// This is a fixed false with no backing check, so it stays false even after ConnectAsync
        /// is called. Code that branches on it never reaches the throwing members below.
        /// </summary>
        public override bool IsConnected => false;

        /// <summary>
        /// Performs no I/O and has no side effects. It neither sets ConnectionException nor changes
        /// IsConnected, so repeated calls always yield false.
        /// </summary>
        public override Task<bool> ConnectAsync()
        {
            // Task.FromResult returns an already-completed task, so an await on this call
            // continues synchronously without yielding.
            return Task.FromResult(false);
        }

        public override Task<bool> BapContractExistsAsync(string contractName)
        {
            // Because the method is not async, the exception is raised during the call itself
            // rather than stored in the returned Task. For example, var t =
            // BapContractExistsAsync(name); fails on that line before t is assigned, while a try
            // block around the await still catches it.
            throw new NotSupportedException();
        }
        public override Task<bool> CanDeleteTemplateAsync(Guid templateId)
        {
            throw new NotSupportedException();
        }

        public override Task<bool> CanDeleteTemplateCategoryAsync(Guid templateCategoryKey)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This member is synchronous, so the exception reaches the caller directly with no Task
        /// wrapping.
        /// </summary>
        public override EdmIndexes CreateEdmIndexes()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// None of the arguments is read, so a null parent key, empty names or a supplied
        /// categoryID do not change the outcome.
        /// </summary>
        public override Task<Guid> CreateTemplateCategoryAsync(Guid? parentTemplateCategoryKey, string description, string categoryName, Guid? categoryID = null)
        {
            throw new NotSupportedException();
        }

        public override Task DeleteTemplateAsync(Guid templateId)
        {
            throw new NotSupportedException();
        }

        public override Task DeleteTemplateCategoryAsync(Guid templateCategoryKey)
        {
            throw new NotSupportedException();
        }

        public override Task<bool> EdmDocumentInfoKeyExistsAsync(int edmDocumentInfoKey)
        {
            throw new NotSupportedException();
        }

        public override Task<DataSet> ExecuteBapAsync(string contractName, DynamicUIParameterList<DynamicUIParameter> parameters)
        {
            throw new NotSupportedException();
        }
        public override Task<DataSet> ExecuteFacadeRetrieveAsync(string contractName, int? fundKey, int? accountPartyKey, int? employerKey, int? vendorKey)
        {
            throw new NotSupportedException();
        }

        public override Task<IEnumerable<AppUser>> GetAppUsersAsync()
        {
            throw new NotSupportedException();
        }

        public override Task<DynamicUIParameterList<DynamicUIParameter>> GetBapParameterDefinitionAsync(string contractName, SystemContextParameterList systemParameters)
        {
            throw new NotSupportedException();
        }
        public override Task<IEnumerable<KeyValuePair<int, string>>> GetCodeValuesAsync(string codeGroup)
        {
            throw new NotSupportedException();
        }

        public override Task<IEnumerable<string>> GetCorrespondenceBapContractsAsync()
        {
            throw new NotSupportedException();
        }

        public override Task<IEnumerable<EdmDocumentInfo>> GetEdmDocumentInfoAsync(int edmDocumentTypeCd)
        {
            throw new NotSupportedException();
        }

        public override Task<EdmIndexes> GetEdmIndexesAsync(Guid templateID)
        {
            throw new NotSupportedException();
        }

        public override Task<string> GetEmployerNameAsync(int employerKey)
        {
            throw new NotSupportedException();
        }

        public override Task<IEnumerable<string>> GetFacadeContractInputNamesAsync(string contractName)
        {
            throw new NotSupportedException();
        }

        public override Task<string> GetFundNameAsync(int fundKey)
        {
            throw new NotSupportedException();
        }

        public override Task<IEnumerable<KeyValuePair<int, string>>> GetFundsAsync()
        {
            throw new NotSupportedException();
        }

        public override Task<string> GetPersonNameAsync(int accountPartyKey)
        {
            throw new NotSupportedException();
        }


        public override Task<IEnumerable<string>> GetSystemPrinterNamesAsync()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Synchronous like CreateEdmIndexes, and no loader is ever created.
        /// </summary>
        public override TemplateCategoryLoader GetTemplateCategoryLoader()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// templateRecordFactory is never invoked, so no TemplateRecord instance is created while
        /// this adapter is in use.
        /// </summary>
        public override Task<TemplateRecord> GetTemplateRecordAsync(Func<TemplateRecord> templateRecordFactory, Guid templateId, bool forUpdate = false)
        {
            throw new NotSupportedException();
        }

        public override Task<string> GetVendorNameAsync(int vendorPartyKey)
        {
            throw new NotSupportedException();
        }

        public override Task<bool> IsTemplateNameAvailableAsync(string templateName, Guid? templateId)
        {
            throw new NotSupportedException();
        }

        public override Task LoadTemplateBusinessAttributesAsync(Guid templateId, ITemplateBusinessAttributes attributes, bool retrieveForUpdate = false)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// All four promotion members below throw before touching their arguments, so none of them
        /// applies any change to the offline template or its business attributes.
        /// </summary>
        public override Task PromotionConfigureBusinessAttributeAsync(IOfflineTemplate offlineTemplate, OfflineTemplateBusinessAttributes businessAttributes, bool newTemplateInTarget)
        {
            throw new NotSupportedException();
        }

        public override Task PromotionConfigureEdmAsync(IOfflineTemplate offlineTemplate, bool newTemplateInTarget)
        {
            throw new NotSupportedException();
        }

        public override Task PromotionConfigureTemplateLinksAsync(IOfflineTemplate offlineTemplate, bool newTemplateInTarget)
        {
            throw new NotSupportedException();
        }

        public override Task PromotionInsertOrUpdateTemplateAsync(IOfflineTemplate offlineTemplate, string updateToken)
        {

            throw new NotSupportedException();
        }

        public override Task<byte[]> RenderTemplateAsync(TemplateRecord templateRecord, DynamicUIParameterList<DynamicUIParameter> parameters)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Both SaveTemplateAsync overloads throw whatever includeTemplateDocument or isNewTemplate
        /// is set to. Neither a document-only save nor a full save with categories and EDM indexes
        /// can be performed.
        /// </summary>
        public override Task SaveTemplateAsync(TemplateRecord template, bool includeTemplateDocument = true)
        {
            throw new NotSupportedException();
        }
        
        public override Task<Guid> SaveTemplateAsync(TemplateRecord template, TemplateBusinessAttributes businessAttributes, TemplateLegacyOptions legacyOptions, IEnumerable<TemplateCategory> persistedCategories, IEnumerable<TemplateCategory> selectedCategories, EdmIndexes edmIndexes, bool isNewTemplate = true)
        {
            throw new NotSupportedException();
        }

        public override Task<IEnumerable<EmployerRecord>> SearchEmployerAsync(string employerName, string employerId, string employerFein, int? fundKey)
        {
            throw new NotSupportedException();
        }

        public override Task<IEnumerable<PersonRecord>> SearchPersonAsync(string firstName, string lastName, string ssn, string companyName, string tin)
        {
            throw new NotSupportedException();
        }

        public override Task<IEnumerable<TemplateSearchResult>> SearchTemplatesAsync(string query, TemplateSearchType searchType)
        {
            throw new NotSupportedException();
        }

        public override Task<IEnumerable<VendorRecord>> SearchVendorAsync(string businessName, string firstName, string lastName, int? fundKey)
        {
            throw new NotSupportedException();
        }

        public override Task SendRawFacadeMessageAsync(FacadeMessage message)
        {
            throw new NotSupportedException();
        }

        public override Task UpdateTemplateCategoryAsync(Guid templateCategoryKey, string categoryName, string description, Guid? parentTemplateCategoryKey = null)
        {
            throw new NotSupportedException();
        }

        #endregion

        /// <summary>
        /// Get-only with no initializer and no constructor assignment, so it always reads null.
        /// Callers must check for null before asking it for permissions.
        /// </summary>
        public override IPermissionsRetriever PermissionRetriever { get; }

        /// <summary>
        /// Also always null, including after ConnectAsync returns false, so a failed connection
        /// here offers no exception to display or log.
        /// </summary>
        public override Exception ConnectionException { get; }
    }
}
