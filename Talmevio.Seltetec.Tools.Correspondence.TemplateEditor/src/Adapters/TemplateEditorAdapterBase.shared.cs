/*
 * Declares every backend operation the template editor uses: connection state, code and party
 * lookups, template and category maintenance, EDM indexes, BAP contracts, rendering and promotion.
 * Derived adapters implement the abstract members. The connection members have defaults that
 * report success and do nothing, so an adapter needs to override them only if it actually
 * connects. Disposal follows the Dispose(bool) pattern with an empty base body.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Talmevio.Seltetec.Client;
using Talmevio.Seltetec.Client.Security;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.Models;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Promotion;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Utility;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters
{
    /// <summary>
    /// Callers work only through this type, so a derived adapter must supply every abstract member
    /// before it can be created.
    /// </summary>
    public abstract class TemplateEditorAdapterBase : IDisposable
    {
        /// <summary>
        /// These three members are read-only for callers. Each derived adapter decides how its
        /// connection state, permission source and last connection error are produced.
        /// </summary>
        public abstract bool IsConnected { get; }
        public abstract IPermissionsRetriever PermissionRetriever { get; }
        public abstract Exception ConnectionException { get; }

        public abstract TemplateCategoryLoader GetTemplateCategoryLoader();
        public abstract Task<IEnumerable<AppUser>> GetAppUsersAsync();
        public abstract Task<IEnumerable<KeyValuePair<int, string>>> GetCodeValuesAsync(string codeGroup);
        public abstract Task<IEnumerable<KeyValuePair<int, string>>> GetFundsAsync();
        public abstract Task<string> GetFundNameAsync(int fundKey);
        public abstract Task<IEnumerable<PE.EmployerRecord>> SearchEmployerAsync(string employerName, string employerId, string employerFein, int? fundKey);
        public abstract Task<string> GetEmployerNameAsync(int employerKey);
        public abstract Task<IEnumerable<PersonRecord>> SearchPersonAsync(string firstName, string lastName, string ssn, string companyName, string tin);
        public abstract Task<string> GetPersonNameAsync(int accountPartyKey);
        public abstract Task<IEnumerable<PE.VendorRecord>> SearchVendorAsync(string businessName, string firstName, string lastName, int? fundKey);
        public abstract Task<string> GetVendorNameAsync(int vendorPartyKey);
        public abstract Task<bool> CanDeleteTemplateAsync(Guid templateId);
        public abstract Task<bool> CanDeleteTemplateCategoryAsync(Guid templateCategoryKey);
        public abstract Task DeleteTemplateCategoryAsync(Guid templateCategoryKey);
        /// <summary>
        /// categoryID is optional. When it is left null, the returned Guid is the adapter's to
        /// choose.
        /// </summary>
        public abstract Task<Guid> CreateTemplateCategoryAsync(Guid? parentTemplateCategoryKey, string description, string categoryName, Guid? categoryID = null);
        public abstract Task UpdateTemplateCategoryAsync(Guid templateCategoryKey, string categoryName, string description, Guid? parentTemplateCategoryKey = null);
        public abstract Task DeleteTemplateAsync(Guid templateId);
        public abstract Task<TemplateRecord> GetTemplateRecordAsync(Func<TemplateRecord> templateRecordFactory, Guid templateId, bool forUpdate = false);
        /// <summary>
        /// This overload returns no key. includeTemplateDocument defaults to true, so the document
        /// is part of the save unless the caller passes false.
        /// </summary>
        public abstract Task SaveTemplateAsync(TemplateRecord template, bool includeTemplateDocument = true);
        /// <summary>
        /// This overload takes the record together with its attributes, legacy options, both
        /// category sets and EDM indexes, and returns a Guid.
        /// </summary>
        public abstract Task<Guid> SaveTemplateAsync(TemplateRecord template, TemplateBusinessAttributes businessAttributes, TemplateLegacyOptions legacyOptions, IEnumerable<TemplateCategory> persistedCategories, IEnumerable<TemplateCategory> selectedCategories, EdmIndexes edmIndexes, bool isNewTemplate = false);
        public abstract Task<bool> IsTemplateNameAvailableAsync(string templateName, Guid? templateId);
        public abstract Task<IEnumerable<string>> GetSystemPrinterNamesAsync();
        public abstract Task<IEnumerable<TemplateSearchResult>> SearchTemplatesAsync(string query, TemplateSearchType searchType);
        /// <summary>
        /// Creates an EdmIndexes without any I/O. GetEdmIndexesAsync below is the member that loads
        /// one for an existing template.
        /// </summary>
        public abstract EdmIndexes CreateEdmIndexes();
        public abstract Task<EdmIndexes> GetEdmIndexesAsync(Guid templateID);
        public abstract Task<IEnumerable<EdmDocumentInfo>> GetEdmDocumentInfoAsync(int edmDocumentTypeCd);
        public abstract Task<bool> EdmDocumentInfoKeyExistsAsync(int edmDocumentInfoKey);
        public abstract Task LoadTemplateBusinessAttributesAsync(Guid templateId, ITemplateBusinessAttributes attributes, bool retrieveForUpdate = false);
        public abstract Task<IEnumerable<string>> GetCorrespondenceBapContractsAsync();
        public abstract Task<bool> BapContractExistsAsync(string contractName);
        public abstract Task SendRawFacadeMessageAsync(Talmevio.Seltetec.Facade.Interface.FacadeMessage message);
        public abstract Task<byte[]> RenderTemplateAsync(TemplateRecord templateRecord, DynamicUIParameterList<DynamicUIParameter> parameters);
        public abstract Task<IEnumerable<string>> GetFacadeContractInputNamesAsync(string contractName);
        public abstract Task<DynamicUIParameterList<DynamicUIParameter>> GetBapParameterDefinitionAsync(string contractName, SystemContextParameterList systemParameters);
        public abstract Task<System.Data.DataSet> ExecuteBapAsync(string contractName, DynamicUIParameterList<DynamicUIParameter> parameters);
        public abstract Task<System.Data.DataSet> ExecuteFacadeRetrieveAsync(string contractName, int? fundKey, int? accountPartyKey, int? employerKey, int? vendorKey);
        /// <summary>
        /// The four promotion members take an IOfflineTemplate. The three Configure members also
        /// take a flag telling whether the template is new in the target.
        /// </summary>
        public abstract Task PromotionConfigureBusinessAttributeAsync(IOfflineTemplate offlineTemplate, OfflineTemplateBusinessAttributes businessAttributes, bool newTemplateInTarget);
        public abstract Task PromotionConfigureEdmAsync(IOfflineTemplate offlineTemplate, bool newTemplateInTarget);
        public abstract Task PromotionConfigureTemplateLinksAsync(IOfflineTemplate offlineTemplate, bool newTemplateInTarget);
        public abstract Task PromotionInsertOrUpdateTemplateAsync(IOfflineTemplate offlineTemplate, string updateToken);

        /// <summary>
        /// Does nothing by default. Adapters without a live connection can leave it.
        /// </summary>
        public virtual void Disconnect()
        {
        }

        /// <summary>
        /// Reports success without connecting unless a derived adapter overrides it.
        /// </summary>
        public virtual bool Connect()
        {
            return true;
        }

        /// <summary>
        /// Does not call Connect. Overriding Connect alone leaves this still returning a completed
        /// true task.
        /// </summary>
        public virtual Task<bool> ConnectAsync()
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Returns an empty status text by default.
        /// </summary>
        public virtual string GetConnectionStatusText()
        {
            return "";
        }

        /// <summary>
        /// One static array of table names, shared by every derived adapter.
        /// </summary>
        protected static readonly string[] systemTables = new[]
        {
            "SeltetecNotificationTable", "SeltetecCompositeReturnCode", "seltetec:TraceTable"
        };

        /// <summary>
        /// Calls Dispose(true) so that derived cleanup runs in the overridable method.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Empty in the base. A derived adapter overrides it to release what it holds when
        /// disposing is true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
