using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Talmevio.Seltetec.Client.Security;
using Talmevio.Seltetec.Common;
using Talmevio.Seltetec.Facade.Interface;
using Talmevio.Seltetec.Facade.Interface.Client;
using Talmevio.Seltetec.Facade.Interface.Client.ErrorHandling;
using Talmevio.Seltetec.Facade.Interface.Client.Security;
using Talmevio.Seltetec.Security;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.Models;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.PE;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Utility;

using System.Text.RegularExpressions;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Promotion;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.Facade
{
    internal class FacadeTemplateEditorAdapter : TemplateEditorAdapterBase
    {
        private FacadeUtility facadeUtility;
        private TemplateEditor templateEditor;

        public override IPermissionsRetriever PermissionRetriever { get; } = new FacadePermissionsRetriever();
        
        public FacadeTemplateEditorAdapter(TemplateEditor templateEditor, FacadeUtility facadeUtility)
        {
            this.templateEditor = templateEditor ?? throw new ArgumentNullException("templateEditor");
            this.facadeUtility = facadeUtility ?? throw new ArgumentNullException("facadeUtility");
        }

        /// <summary>
        /// The exception that occurred when the Facade tried to connect.
        /// </summary>
        public override Exception ConnectionException
        {
            get
            {
                return FacadeUtility.Instance.StatusException;
            }
        }

        /// <summary>
        /// Indicates if the Facade connection has been established.
        /// </summary>
        public override bool IsConnected
        {
            get
            {
                return facadeUtility.IsConnected;
            }
        }

        /// <summary>
        /// Retrieve work for a contract that returns an SELTETECDataSetID.
        /// The return value is the SeltetecDataSetID to be supplied when the record is updated or deleted.
        /// If no named table is supplied, this function will not execute the request if results are not expected.
        /// </summary>
        /// <param name="contractName">Name of the contract to execute.</param>
        /// <param name="entityName">Name of the main entity to check for results.  The function will not execute the request if not zero-row results are returned. Pass null to have the function always execute the request and only return the Token value.</param>
        /// <param name="context">Used to provide a unique context to the retrieve request.  May be null to indicate no context.</param>
        /// <param name="parameters">A list of key/value pairs to send as request parameters.  The function adds CacheResults = true to the list of parameters</param>
        private Guid GetSELTETECDatasetID(string contractName, string entityName = null, string context = null, params KeyValuePair<string, object>[] parameters)
        {
            bool hasResults = false;
            return GetSELTETECDatasetID(contractName, ref hasResults, entityName, context, parameters);
        }

        /// <summary>
        /// Retrieve work for a contract that returns an SELTETECDataSetID.
        /// The return value is the SeltetecDataSetID to be supplied when the record is updated or deleted.
        /// If no named table is supplied, this function will not execute the request if results are not expected.
        /// </summary>
        /// <param name="contractName">Name of the contract to execute.</param>
        /// <param name="entityName">Name of the main entity to check for results.  The function will not execute the request if not zero-row results are returned. Pass null to have the function always execute the request and only return the Token value.</param>
        /// <param name="context">Used to provide a unique context to the retrieve request.  May be null to indicate no context.</param>
        /// <param name="hasResults">True upon return if there were results to the retrieve; otherwise, false.</param>
        /// <param name="parameters">A list of key/value pairs to send as request parameters.  The function adds CacheResults = true to the list of parameters</param>
        private Guid GetSELTETECDatasetID(string contractName, ref bool hasResults, string entityName = null, string context = null, params KeyValuePair<string, object>[] parameters)
        {
            if (String.IsNullOrEmpty(contractName))
                throw new ArgumentException("contractName cannot be null or empty.");

            FacadeMessage requestMessage = FacadeUtility.Instance.CreateMessage();
            FacadeRequest request = new FacadeRequest(contractName);
            request.ActionType = "Retrieve";
            request.Context = context;
            // CacheResults is always sent as true, so the server keeps the result set that the
            // returned SeltetecDataSetID refers to for a later update or delete.
            request.Parameters.AddWithValue("CacheResults", true);
            foreach (KeyValuePair<string, object> param in parameters)
                request.Parameters.AddWithValue(param.Key, param.Value);

            requestMessage.Requests.Add(request);
            FacadeResponse response = this.facadeUtility.SendMessage(requestMessage, FacadeErrorHandler.WithDescriptiveText).Single();
            // hasResults is true only when the table named entityName has at least one row. A
            // missing body or table gives false.
            hasResults = response.Body?.Tables[entityName]?.Rows.Count > 0;
            DataTable seltetecDataSetInfo = response.Body?.Tables["SeltetecDataSetInfo"];
            // Exactly one SeltetecDataSetInfo row is required. Zero or several rows throw.
            if (seltetecDataSetInfo != null && seltetecDataSetInfo.Rows.Count == 1)
                return seltetecDataSetInfo.Rows[0].Field<Guid>("SeltetecDataSetID");
            else
                throw new InvalidOperationException("Unable to obtain an esfdatasetid to update.");
        }

        /// <summary>
        /// Disconnect from the Facade.
        /// </summary>
        public override void Disconnect()
        {
            // A null status skips the wait entirely.
            if (this.GetConnectionStatusText() != null)
            {
                // This blocks the calling thread, checking every 100 ms until the status is no
                // longer "Connecting". It would wait forever if a connect never finished.
                while (this.GetConnectionStatusText().Equals("Connecting", StringComparison.OrdinalIgnoreCase))
                {
                    System.Threading.Thread.Sleep(100);
                }
            }
            facadeUtility.Disconnect();
        }

        /// <summary>
        /// Asynchronously connects to the Facade web service.
        /// </summary>
        public override Task<bool> ConnectAsync()
        {
            return facadeUtility.ConnectAsync();
        }

        /// <summary>
        /// Connects to the Facade web service.
        /// </summary>
        public override bool Connect()
        {
            return facadeUtility.SynchronousConnect();
        }

        /// <summary>
        /// Returns the text that represents the current status of the connection.
        /// </summary>
        /// <returns>Returns the text that represents the current status of the connection.</returns>
        public override string GetConnectionStatusText()
        {
            return facadeUtility.Status;
        }

        /// <summary>
        /// Retrieves a collection of KeyValuePair objects that represent the code values defined for the specified group.
        /// </summary>
        /// <param name="codeGroup">Code group to retrieve codes for.</param>
        public override async Task<IEnumerable<KeyValuePair<int, string>>> GetCodeValuesAsync(string codeGroup)
        {
            FacadeMessage message = facadeUtility.CreateMessage();
            message.Requests.Add(new FacadeRequest("CodeValues"));
            message.Requests[0].ActionType = "Retrieve";
            message.Requests[0].Parameters.AddWithValue("CodeGroupName", codeGroup);

            FacadeResponse response = (await facadeUtility.SendMessageAsync(message, FacadeErrorHandler.WithDescriptiveText)).FirstOrDefault();
            if (response != null)
            {
                DataTable results = response.Body?.Tables["CodeValues"];
                if (results != null)
                    return from row in results.AsEnumerable()
                           select new KeyValuePair<int, string>(row.Field<int>("CodeKey"), row.Field<string>("CodeValue"));
            }

            return Enumerable.Empty<KeyValuePair<int, string>>();
        }

        /// <summary>
        /// Retrieves a collection of appuser records from the server.
        /// </summary>
        public override async Task<IEnumerable<Models.AppUser>> GetAppUsersAsync()
        {
            FacadeMessage message = facadeUtility.CreateMessage();
            try
            {
                message.Requests.Add(new FacadeRequest("AppUser"));
                message.Requests[0].ActionType = "Retrieve";
                DataSet response = (await facadeUtility.SendMessageAsync(message, FacadeErrorHandler.WithDescriptiveText))?[0].Body;
                if (response != null)
                    return response.Tables["AppUser"].ToAppUsers();
            }
            catch
            {
            }
            return Enumerable.Empty<Models.AppUser>();
        }

        /// <summary>
        /// Determines whether the specified template can be deleted.  Used to ensure that child items aren't orphaned in the database when a template is deleted.
        /// </summary>
        /// <param name="templateId">Id of the SELTETEC template to investigate</param>
        public override async Task<bool> CanDeleteTemplateAsync(Guid templateId)
        {
            bool canDelete = true;
            FacadeMessage message = facadeUtility.CreateMessage();
            FacadeRequest request = new FacadeRequest("DistributionHistory_TempId");
            request.ActionType = "Retrieve";
            request.Parameters.AddWithValue("TemplateID", templateId);
            message.Requests.Add(request);
            request = new FacadeRequest("EventAssociation");
            request.ActionType = "Retrieve";
            request.Context = "EventAssociation";
            request.Parameters.AddWithValue("LinkType", 0);
            request.Parameters.AddWithValue("LinkKey", templateId);
            message.Requests.Add(request);
            request = new FacadeRequest("TemplatePackageCRUD");
            request.ActionType = "Retrieve";
            request.Context = "TemplatePackageLink";
            request.Parameters.AddWithValue("TemplateID", templateId);
            message.Requests.Add(request);

            // The three retrieves are distribution history, event associations (LinkType 0), and
            // package links. Any first table with a row blocks the delete. The loop stops at the
            // first one found.
            foreach (FacadeResponse response in await facadeUtility.SendMessageAsync(message, FacadeErrorHandler.WithDescriptiveText))
            {
                if (response.Body.Tables[0].Rows.Count > 0)
                {
                    canDelete = false;
                    break;
                }
            }

            return canDelete;
        }

        /// <summary>
        /// Determines whether the specified template category can be deleted.  Used to ensure that child items aren't orphaned in the database when a category record is deleted.
        /// </summary>
        /// <param name="templateCategoryKey">Key of the template category to check against.</param>
        public override async Task<bool> CanDeleteTemplateCategoryAsync(Guid templateCategoryKey)
        {
            FacadeMessage message = facadeUtility.CreateMessage();
            message.Requests.Add(new FacadeRequest("Template Category"));
            message.Requests[0].ActionType = "Retrieve";
            message.Requests[0].Context = "TemplateCategoryLink";
            message.Requests[0].Parameters.AddWithValue("TemplateCategoryKey", templateCategoryKey);
            var response = (await facadeUtility.SendMessageAsync(message)).Single();
            DataTable categoryLinkTable = response.Body?.Tables["TemplateCategoryLink"];
            // A missing link table counts as "cannot delete", so the check fails closed.
            if (categoryLinkTable != null)
                return categoryLinkTable.Rows.Count == 0;
            return false;
        }

        /// <summary>
        /// Deletes the specified template category.
        /// </summary>
        /// <param name="templateCategoryKey">Id of the template category to delete</param>
        public override async Task DeleteTemplateCategoryAsync(Guid templateCategoryKey)
        {
            FacadeMessage message = facadeUtility.CreateMessage();
            FacadeRequest request = new FacadeRequest("Template Category");
            request.ActionType = "Delete";
            request.Context = "TemplateCategory";
            request.Parameters.AddWithValue("TemplateCategoryKey", templateCategoryKey);
            // Looking up the data set ID is a separate round trip before the delete. It throws if
            // the category cannot be retrieved.
            request.Parameters.AddWithValue("SeltetecDataSetID", GetSELTETECDatasetID("Template Category", "TemplateCategory", null, new KeyValuePair<string, object>("TemplateCategoryKey", templateCategoryKey)));
            message.Requests.Add(request);
            await facadeUtility.SendMessageAsync(message, FacadeErrorHandler.WithDescriptiveText);
        }

        /// <summary>
        /// Updates the specified template category.
        /// </summary>
        public override async Task UpdateTemplateCategoryAsync(Guid templateCategoryKey, string categoryName, string description, Guid? parentTemplateCategoryKey = null)
        {
            FacadeMessage updateMessage = FacadeUtility.Instance.CreateMessage();
            FacadeRequest categoryRequest = new FacadeRequest("Template Category");
            categoryRequest.ActionType = "Update";
            categoryRequest.Context = "TemplateCategory";
            categoryRequest.Parameters.AddWithValue("TemplateCategoryKey", templateCategoryKey);
            categoryRequest.Parameters.AddWithValue("Description", description);
            categoryRequest.Parameters.AddWithValue("TemplateCategoryName", categoryName);
            if (parentTemplateCategoryKey.HasValue)
            {
                categoryRequest.Parameters.AddWithValue("ParentTemplateCategoryKey", parentTemplateCategoryKey.Value);
            }
            bool hasResults = false;
            categoryRequest.Parameters.AddWithValue("SeltetecDataSetID", GetSELTETECDatasetID("Template Category", ref hasResults, "TemplateCategory", null, new KeyValuePair<string, object>("TemplateCategoryKey", templateCategoryKey)));
            updateMessage.Requests.Add(categoryRequest);
            // Nothing is sent when the category is not found. The ID lookup has already run, so a
            // missing SeltetecDataSetInfo throws earlier, with a different message.
            if (hasResults)
                await facadeUtility.SendMessageAsync(updateMessage, FacadeErrorHandler.WithDescriptiveText);
            else
                throw new Exception(String.Format("Unable to load category '{0}' to update it.", templateCategoryKey));
        }

        /// <summary>
        /// Creates a new template category as a child of the category with the specified ID.
        /// </summary>
        /// <returns>The ID of the new template category.</returns>
        public override async Task<Guid> CreateTemplateCategoryAsync(Guid? parentTemplateCategoryKey, string description, string categoryName, Guid? categoryID = null)
        {
            FacadeMessage message = FacadeUtility.Instance.CreateMessage();
            FacadeRequest request = new FacadeRequest("Template Category");
            request.ActionType = "Create";
            request.Context = "TemplateCategory";
            // Guid.Empty is sent when no ID is given. The server's assigned key is read back from
            // the response.
            request.Parameters.AddWithValue("TemplateCategoryKey", categoryID.HasValue ? categoryID.Value : Guid.Empty);
            // A null parent is sent as Guid.Empty, not omitted.
            request.Parameters.AddWithValue("ParentTemplateCategoryKey", parentTemplateCategoryKey.HasValue ? parentTemplateCategoryKey.Value : Guid.Empty);
            request.Parameters.AddWithValue("Description", description);
            request.Parameters.AddWithValue("TemplateCategoryName", categoryName);
            message.Requests.Add(request);
            var response = await facadeUtility.SendMessageAsync(message, FacadeErrorHandler.WithDescriptiveText);
            DataTable table = response.Single().Body?.Tables["TemplateCategory"];
            if (table != null)
            {
                DataRow row = table.AsEnumerable().FirstOrDefault();
                if (row != null)
                    return row.Field<Guid>("TemplateCategoryKey");
            }
            throw new InvalidOperationException("Failed to create new category.");
        }

        /// <summary>
        /// Retrieves a collection of available system printer names.
        /// </summary>
        public override async Task<IEnumerable<string>> GetSystemPrinterNamesAsync()
        {
            List<string> printers = new List<string>();
            FacadeMessage message = facadeUtility.CreateMessage();
            message.Requests.Add(new FacadeRequest("SystemPrinters"));
            message.Requests[0].ActionType = "Retrieve";
            FacadeResponse response = (await facadeUtility.SendMessageAsync(message, FacadeErrorHandler.WithDescriptiveText)).Single();
            // A missing body gives an empty list. A body without a PrinterList table throws.
            if (response?.Body != null)
                return from row in response.Body.Tables["PrinterList"].AsEnumerable()
                        select row.Field<string>("PrinterList");

            return printers;
        }

        /// <summary>
        /// Deletes a template from storage.
        /// </summary>
        /// <param name="templateId">Identifier of the template to delete.</param>
        public override async Task DeleteTemplateAsync(Guid templateId)
        {
            // The template delete and the child-record deletes go in two separate messages, each
            // with its own TemplateEditorTransaction wrapper.
            FacadeMessage message = facadeUtility.CreateMessage();
            FacadeMessage businessMessage = facadeUtility.CreateMessage();
            FacadeRequest transaction = new FacadeRequest("TemplateEditorTransaction");
            FacadeRequest businessTransaction = new FacadeRequest("TemplateEditorTransaction");
            message.Requests.Add(transaction);
            businessMessage.Requests.Add(businessTransaction);
            bool hasResults = false;

            // Each GetSELTETECDatasetID call is a separate round trip. It throws if the server returns
            // no single SeltetecDataSetInfo row, even when there is nothing to delete.
            FacadeRequest request = new FacadeRequest("Documents");
            request.ActionType = "Delete";
            request.Context = "Documents";
            request.Parameters.AddWithValue("TemplateID", templateId);
            request.Parameters.AddWithValue("ESFDATASETID", GetSELTETECDatasetID("Documents", ref hasResults, "Documents", null, new KeyValuePair<string, object>("TemplateID", templateId)));
            // hasResults is overwritten by every lookup. Each delete is queued only when its own
            // lookup found rows, so missing child records are skipped instead of failing.
            if (hasResults)
                businessTransaction.Requests.Add(request);

            request = new FacadeRequest("EDMIndexTemplateLink");
            request.ActionType = "Delete";
            request.Context = "EDMIndexTemplateLink";
            request.Parameters.AddWithValue("TemplateID", templateId);
            request.Parameters.AddWithValue("ESFDATASETID", GetSELTETECDatasetID("EDMIndexTemplateLink", ref hasResults, "EDMIndexTemplateLink", null, new KeyValuePair<string, object>("TemplateID", templateId)));
            if (hasResults)
                businessTransaction.Requests.Add(request);

            request = new FacadeRequest("Template Category");
            request.ActionType = "Delete";
            request.Context = "TemplateCategoryLink";
            request.Parameters.AddWithValue("TemplateID", templateId);
            request.Parameters.AddWithValue("ESFDATASETID", GetSELTETECDatasetID("Template Category", ref hasResults, "TemplateCategoryLink", null, new KeyValuePair<string, object>("TemplateID", templateId)));
            if (hasResults)
                businessTransaction.Requests.Add(request);

            request = new FacadeRequest("Template");
            request.ActionType = "Delete";
            request.Context = "Template";
            request.Parameters.AddWithValue("TemplateID", templateId);
            request.Parameters.AddWithValue("ESFDATASETID", GetSELTETECDatasetID("Template", ref hasResults, "Template", null, new KeyValuePair<string, object>("TemplateID", templateId)));
            if (hasResults)
                transaction.Requests.Add(request);

            // The message holding the Template delete is sent before the documents, index and
            // category-link deletes. If the second send fails, the template is already gone.
            await facadeUtility.SendMessageAsync(message, FacadeErrorHandler.WithDescriptiveText);
            await facadeUtility.SendMessageAsync(businessMessage, FacadeErrorHandler.WithDescriptiveText);
        }

        /// <summary>
        /// Gets an SELTETEC template object from storage.
        /// </summary>
        /// <param name="templateRecordFactory">The factory object or delegate to invoke to create a new instance of the implementation of the TemplateRecord class to hold the record.</param>
        /// <param name="templateId">Identifier of the template to load.</param>
        /// <param name="forUpdate">True to retrieve the template for update; otherwise, false.</param>
        public override async Task<TemplateRecord> GetTemplateRecordAsync(Func<TemplateRecord> templateRecordFactory, Guid templateId, bool forUpdate = false)
        {
            if (templateRecordFactory is null)
                throw new ArgumentNullException("templateRecordFactory");

            TemplateRecord record = templateRecordFactory();
            FacadeMessage requestMessage = FacadeUtility.Instance.CreateMessage();
            FacadeRequest request = new FacadeRequest("Template");
            requestMessage.Requests.Add(request);
            request.ActionType = "Retrieve";
            request.Parameters.AddWithValue("TemplateID", templateId);
            // CacheResults is sent only for update. Even so, any SeltetecDataSetInfo table returned is
            // copied into UpdateToken.
            if (forUpdate)
                request.Parameters.AddWithValue("CacheResults", true);

            FacadeResponseCollection responses = await FacadeUtility.Instance.SendMessageAsync(requestMessage, FacadeErrorHandler.WithDescriptiveText);
            // SingleOrDefault throws if the server returns more than one Template row for the ID.
            DataRow row = responses[0].Body?.Tables["Template"].AsEnumerable().SingleOrDefault();
            if (row != null)
            {
                record.TemplateID = row.Field<Guid>("TemplateId");
                record.Description = row.Field<string>("Description");
                record.Name = row.Field<string>("Name");
                record.TemplateData = row.Field<string>("TemplateData");
                record.DataContract = row.Field<string>("DataContract");
                record.SystemFlag = row.Field<bool>("SystemFlag");
                record.RetainHours = row.Field<int>("RetainHours");
                if (responses[0].Body.Tables.Contains("SeltetecDataSetInfo"))
                {
                    DataRow seltetecDataSetInfo = responses[0].Body.Tables["SeltetecDataSetInfo"].AsEnumerable().FirstOrDefault();
                    if (seltetecDataSetInfo != null)
                        record.UpdateToken = seltetecDataSetInfo.Field<Guid>("SeltetecDataSetID").ToString();
                }
                // Loaded stays false when no row matches, and the empty record from the factory is
                // still returned.
                record.Loaded = true;
            }
            return record;
        }

        /// <summary>
        /// Searches SELTETEC Templates by the name using the specified search query and search type.
        /// </summary>
        /// <param name="query">Word to search on in the Template name.</param>
        /// <param name="searchType">Type of search to perform.</param>
        public async override Task<IEnumerable<TemplateSearchResult>> SearchTemplatesAsync(string query, TemplateSearchType searchType)
        {
            FacadeMessage message = facadeUtility.CreateMessage();
            message.Requests.Add(new FacadeRequest("TemplateList_BasicInfo"));
            message.Requests[0].ActionType = "Retrieve";
            message.Requests[0].Parameters.AddWithValue("AssemblyClassID", new Guid("39CD899D-CF98-48BE-92FC-70BE7173E36C"));

            // A null or blank query sends no Name filter, so every template of this assembly class
            // is returned.
            string querySearchTerm = query?.Trim() ?? string.Empty;
            if (querySearchTerm.Length > 0)
            {
                // SQL LIKE wildcards are added by search type. For example, "Tax" with Contains
                // becomes "%Tax%". Any other search type sends the trimmed text unchanged.
                switch (searchType)
                {
                    case TemplateSearchType.StartsWith:
                        querySearchTerm = String.Format("{0}%", querySearchTerm);
                        break;
                    case TemplateSearchType.Contains:
                        querySearchTerm = $"%{querySearchTerm}%";
                        break;
                    case TemplateSearchType.EndsWith:
                        querySearchTerm = $"%{querySearchTerm}";
                        break;
                }

                message.Requests[0].Parameters.AddWithValue("Name", querySearchTerm);
            }

            FacadeResponseCollection responses = await facadeUtility.SendMessageAsync(message, FacadeErrorHandler.WithDescriptiveText);
            if (responses?[0].Body != null)
            {
                var results = responses[0].Body.Tables["Template"].ToTemplateSearchResults();
                // User names are filled in before sorting. The result is ordered by Name.
                await this.templateEditor.PopulateUserNameAsync(results);
                return results.OrderBy(a => a.Name);
            }

            return Enumerable.Empty<TemplateSearchResult>();
        }

        /// <summary>
        /// Creates a new instance of an object that implements <see cref="Adapters.Models.EdmIndexes"/> for this template adapter.
        /// </summary>
        /// <returns></returns>
        public override EdmIndexes CreateEdmIndexes()
        {
            return new FacadeEdmIndexes(this.facadeUtility);
        }

        /// <summary>
        /// Gets the EDM indexes applied to the specified template.
        /// </summary>
        /// <param name="templateId">ID of the template to retrieve indexes for.</param>
        public async override Task<EdmIndexes> GetEdmIndexesAsync(Guid templateId)
        {
            FacadeEdmIndexes indexes = (FacadeEdmIndexes)CreateEdmIndexes();
            await indexes.LoadAsync(templateId);
            return indexes;
        }

        /// <summary>
        /// Gets the EDM document info for the specified edm document type.
        /// </summary>
        /// <param name="edmDocumentTypeCd">EDM document type to retrieve info for.</param>
        public async override Task<IEnumerable<EdmDocumentInfo>> GetEdmDocumentInfoAsync(int edmDocumentTypeCd)
        {
            IEnumerable<EdmDocumentInfo> edmDocumentInfo = null;
            FacadeMessage message = facadeUtility.CreateMessage();
            message.Requests.Add(new FacadeRequest("EDMDocumentInfo"));
            message.Requests[0].ActionType = "Retrieve";
            message.Requests[0].Parameters.AddWithValue("AssociatedEDMDocumentTypeCd$Item1", edmDocumentTypeCd);
            FacadeResponse response = (await facadeUtility.SendMessageAsync(message, FacadeErrorHandler.WithDescriptiveText)).Single();
            DataTable results = response.Body.Tables["EDMDocumentInfo"];
            if (results != null)
                edmDocumentInfo = from row in results?.AsEnumerable()
                                  select new EdmDocumentInfo
                                  {
                                      EDMDocumentInfoKey = (int)row["EDMDocumentInfoKey"],
                                      DocumentName = (string)row["DocumentName"],
                                      FormNumber = (string)row["FormNumber"],
                                      EDMDocumentTypeCd = (int)row["AssociatedEDMDocumentTypeCd"]
                                  };

            return edmDocumentInfo ?? Enumerable.Empty<EdmDocumentInfo>();
        }

        /// <summary>
        /// Populates the provided template business attributes object with the values from the specified template.
        /// </summary>
        /// <param name="templateId">ID of the template to load business attributes from.</param>
        /// <param name="attributes">Object to populate with the business attributes for the template.</param>
        /// <param name="retrieveForUpdate">Indicates if the update token should be stored after loading.</param>
        public async override Task LoadTemplateBusinessAttributesAsync(Guid templateId, ITemplateBusinessAttributes attributes, bool retrieveForUpdate = false)
        {
            FacadeMessage message = facadeUtility.CreateMessage();
            message.Requests.Add(new FacadeRequest("Documents"));
            message.Requests[0].ActionType = "Retrieve";
            message.Requests[0].Parameters.AddWithValue("TemplateID", templateId);
            // If the server did not cache the results, a later update has to pass the SeltetecDataSetID
            // directly.
            message.Requests[0].Parameters.AddWithValue("CacheResults", retrieveForUpdate); // Flag to cache the results for writing back updates later if the SELTETECDataSetID was also selected; otherwise, caller will have to pass it directly to the update request

            FacadeResponse response = (await facadeUtility.SendMessageAsync(message, FacadeErrorHandler.WithDescriptiveText)).Single();
            DataTable table = response.Body.Tables["Documents"];
            if (table != null && table.Rows.Count > 0)
            {
                DataRow row = table.Rows[0];
                attributes.DocumentKey = (Guid)row["DocumentKey"];
                // A null flag reads as false, and null ReturnDays reads as 0.
                attributes.ExternalFlag = !row.IsNull("ExternalFlag") && (bool)row["ExternalFlag"];
                attributes.ReturnExpectedFlag = !row.IsNull("ReturnExpectedFlag") && (bool)row["ReturnExpectedFlag"];
                attributes.ReturnDays = row.IsNull("ReturnDays") ? 0 : (int)row["ReturnDays"];
                if (retrieveForUpdate)
                {
                    DataTable seltetecDataSetInfo = response.Body.Tables["SeltetecDataSetInfo"];
                    if (seltetecDataSetInfo != null && seltetecDataSetInfo.Rows.Count > 0)
                        attributes.SeltetecDataSetID = seltetecDataSetInfo.Rows[0]["SeltetecDataSetID"].ToString();
                }

                // Populated stays false when there is no Documents row. GetDocumentSaveRequest
                // then issues a Create instead of an Update.
                attributes.Populated = true;
            }
        }

        /// <summary>
        /// Gets a <see cref="TemplateCategoryLoader"/> instance for this adapter.
        /// </summary>
        /// <returns></returns>
        public override TemplateCategoryLoader GetTemplateCategoryLoader()
        {
            return new FacadeTemplateCategoryLoader(facadeUtility);
        }

        /// <summary>
        /// Gets the correspondence contracts the current user can use to merge data into templates.
        /// </summary>
        public override async Task<IEnumerable<string>> GetCorrespondenceBapContractsAsync()
        {
            IEnumerable<string> contractNames = null;
            FacadeMessage message = facadeUtility.CreateMessage();
            FacadeRequest request = new FacadeRequest("BapContract") { ActionType = "Retrieve" };
            request.Parameters.AddWithValue("ContractType", 1);
            request.Parameters.AddWithValue("Category", "Correspondence");
            message.Requests.Add(request);

            FacadeResponse response = (await facadeUtility.SendMessageAsync(message, FacadeErrorHandler.WithDescriptiveText)).Single();
            DataTable table = response.Body?.Tables["BapContract"];
            if (table != null)
                contractNames = from row in table.AsEnumerable()
                                select row.Field<string>("ContractName");

            return contractNames ?? Enumerable.Empty<string>();
        }

        /// <summary>
        /// Indicates if the specified contract name exists on the server.
        /// </summary>
        /// <param name="contractName">Name of the BAP contract to check for.</param>
        public override async Task<bool> BapContractExistsAsync(string contractName)
        {
            FacadeMessage message = facadeUtility.CreateMessage();
            FacadeRequest request = new FacadeRequest("BapContract") { ActionType = "Retrieve" };
            request.Parameters.AddWithValue("ContractName", contractName);
            message.Requests.Add(request);

            FacadeResponse response = (await facadeUtility.SendMessageAsync(message, FacadeErrorHandler.WithDescriptiveText)).Single();
            DataTable table = response.Body?.Tables["BapContract"];
            if (table != null)
            {
                // Only the first returned row is compared, ignoring case.
                DataRow row = table?.AsEnumerable()?.FirstOrDefault();
                if (row != null && row.Field<string>("ContractName").Equals(contractName, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
                
            return false;
        }

        /// <summary>
        /// Indicates whether the template name specified is available for use.
        /// </summary>
        /// <param name="templateName">Template name to check</param>
        /// <param name="templateId">SELTETEC template record identifier of the template being checked.</param>
        public async override Task<bool> IsTemplateNameAvailableAsync(string templateName, Guid? templateId)
        {
            FacadeMessage message = FacadeUtility.Instance.CreateMessage();
            FacadeRequest request = new FacadeRequest("Template") { Context = "Template", ActionType = "Retrieve" };
            request.Parameters.AddWithValue("Name", templateName);
            message.Requests.Add(request);
            FacadeResponse response = (await facadeUtility.SendMessageAsync(message, FacadeErrorHandler.WithDescriptiveText)).Single();
            DataTable table = response.Body?.Tables["Template"];
            // A missing table counts as "not available". When templateId is given, the template's
            // own row is ignored, so renaming a template to its current name is allowed.
            return table != null && !(templateId.HasValue ? table.AsEnumerable().Where(row => (Guid)row["TemplateId"] != templateId.Value) : table.AsEnumerable()).Any();
        }

        /// <summary>
        /// Saves the specified SELTETEC template object to storage.
        /// </summary>
        /// <param name="template">The SELTETEC template object.</param>
        /// <param name="includeTemplateDocument">True to include document provided by template to be saved; false to save only template metadata.</param>
        public async override Task SaveTemplateAsync(TemplateRecord template, bool includeTemplateDocument = true)
        {
            if (template == null)
                throw new ArgumentNullException("template");

            FacadeMessage message = facadeUtility.CreateMessage();
            FacadeRequest request = new FacadeRequest("Template");
            request.Context = "Template";
            message.Requests.Add(request);
            // A non-empty TemplateID means Update, using UpdateToken as the data set ID.
            // Guid.Empty means Create.
            if (template.TemplateID != Guid.Empty)
            {
                request.ActionType = "Update";
                request.Parameters.AddWithValue("SeltetecDataSetID", template.UpdateToken);
                request.Parameters.AddWithValue("TemplateID", template.TemplateID);
            }
            else
            {
                request.ActionType = "Create";
                request.Parameters.AddWithValue("TemplateID", Guid.Empty);
                request.Parameters.AddWithValue("AssemblyClassID", "39cd899d-cf98-48be-92fc-70be7173e36c");
            }
            request.Parameters.AddWithValue("Description", template.Description);
            request.Parameters.AddWithValue("Name", template.Name);
            request.Parameters.AddWithValue("TemplateData", template.TemplateData);
            request.Parameters.AddWithValue("DataContract", template.DataContract);
            request.Parameters.AddWithValue("SystemFlag", template.SystemFlag);
            request.Parameters.AddWithValue("RetainHours", template.RetainHours);
            request.Parameters.AddWithValue("UserID", facadeUtility.CurrentSeltetecUser.UserID);
            request.Parameters.AddWithValue("CreateDate", DateTime.Now);

            FacadeResponse response = (await facadeUtility.SendMessageAsync(message, FacadeErrorHandler.WithDescriptiveText)).Single();

            // The server-assigned ID and a fresh token are written back, so a second save of the
            // same object becomes an Update.
            DataTable templateTable = response.Body?.Tables["Template"];
            if (templateTable != null && templateTable.Rows.Count > 0)
            {
                DataRow row = templateTable.AsEnumerable().First();
                template.TemplateID = row.Field<Guid>("TemplateID");
            }

            DataTable seltetecDataSetInfoTable = response.Body?.Tables["SeltetecDataSetInfo"];
            if (seltetecDataSetInfoTable != null && seltetecDataSetInfoTable.Rows.Count > 0)
                template.UpdateToken = seltetecDataSetInfoTable.AsEnumerable().First().Field<Guid>("SeltetecDataSetID").ToString();
        }

        /// <summary>
        /// Saves the specified SELTETEC template object and document information to storage.
        /// </summary>
        /// <param name="template">The SELTETEC template object.</param>
        /// <param name="businessAttributes">Business information about the template</param>
        /// <param name="legacyOptions">Legacy options for the template.  These options will be ignored when EDM indexing is used.</param>
        /// <param name="persistedCategories">A collection of the categories that currently apply to the template.  Ignored when isNewTemplate is true.</param>
        /// <param name="selectedCategories">A collection of the categories that the user selected for the template.</param>
        /// <param name="isNewTemplate">True indicates this is a new template being saved for the first time; false indicates that the template is already stored in the configured template database and the user is updating it.</param>
        public override async Task<Guid> SaveTemplateAsync(TemplateRecord template, TemplateBusinessAttributes businessAttributes, TemplateLegacyOptions legacyOptions, IEnumerable<TemplateCategory> persistedCategories, IEnumerable<TemplateCategory> selectedCategories, EdmIndexes edmIndexes, bool isNewTemplate = true)
        {
            // The template is saved first, so the child requests are built with the TemplateID it
            // assigns to a new template.
            await SaveTemplateAsync(template);
            FacadeRequestCollection childRequests = this.GetChildRecordSaveRequests(isNewTemplate ? null : template, businessAttributes, legacyOptions, persistedCategories, selectedCategories, edmIndexes);
            foreach (var childRequest in childRequests)
            {
                foreach (var param in childRequest.Parameters)
                {
                    // Each response-sourced TemplateID is turned into a plain value holding the
                    // now-known ID. This lets the child requests go in a separate message from the
                    // template save.
                    if (param.SourceName == "Template.TemplateID") // Possibly dependent on an ID not yet known
                    {
                        param.Source = FacadeRequestParameterSource.Value;
                        param.Value = template.TemplateID;
                    }
                }
            }

            FacadeMessage message = facadeUtility.CreateMessage();
            message.Requests = childRequests;
            // Only the first response is read. The document request is always first in
            // childRequests, because GetChildRecordSaveRequests adds it before any category or
            // index request.
            FacadeResponse response = (await facadeUtility.SendMessageAsync(message, FacadeErrorHandler.WithDescriptiveText)).First();
            DataTable docTable = response.Body?.Tables["Documents"];
            if (docTable != null)
            {
                DataRow row = docTable.AsEnumerable().FirstOrDefault();
                if (row != null)
                    return row.Field<Guid>("DocumentKey");
            }
            // This throws even though the child requests have already been sent and the template
            // saved.
            throw new InvalidOperationException("No documents information was returned by the server.");
        }

        /// <summary>
        /// Order matters. The document request comes first, then the category link changes, then
        /// the imaging index request. The caller reads the Documents result from the first
        /// response.
        /// </summary>
        private FacadeRequestCollection GetChildRecordSaveRequests(TemplateRecord template, TemplateBusinessAttributes businessAttributes, TemplateLegacyOptions legacyOptions, IEnumerable<TemplateCategory> persistedCategories, IEnumerable<TemplateCategory> selectedCategories, EdmIndexes edmIndexes)
        {
            FacadeRequestCollection result = new FacadeRequestCollection
            {
                GetDocumentSaveRequest(template, businessAttributes, legacyOptions)
            };
            AddCategorySaveRequests(result, template, persistedCategories, selectedCategories);
            AddEDMIndexesSaveRequest(result, template, edmIndexes);
            return result;
        }

        private void AddCategorySaveRequests(FacadeRequestCollection requests, TemplateRecord template, IEnumerable<TemplateCategory> persistedCategories, IEnumerable<TemplateCategory> selectedCategories)
        {
            // ToDictionary throws ArgumentException when two categories share a CategoryID, in
            // either collection.
            Dictionary<Guid, TemplateCategory> persistedDictionary = persistedCategories.ToDictionary(a => a.CategoryID, a => a);
            Dictionary<Guid, TemplateCategory> selectedDictionary = selectedCategories.ToDictionary(a => a.CategoryID, a => a);

            // For an existing template, only the differences are sent. Links the user removed are
            // deleted by their LinkID. Newly selected categories get a create request, and nothing
            // is sent for unchanged ones.
            if (template != null)
            {
                // Process deleted categories
                foreach (Guid key in persistedDictionary.Keys)
                {
                    if (!selectedDictionary.ContainsKey(key))
                    {
                        FacadeRequest deleteRequest = new FacadeRequest("Template Category");
                        deleteRequest.Context = "TemplateCategoryLink";
                        deleteRequest.ActionType = "Delete";
                        deleteRequest.Parameters.AddWithValue("TemplateCategoryLinkKey", persistedDictionary[key].LinkID);
                        requests.Add(deleteRequest);
                    }
                }

                // Process added categories
                foreach (Guid key in selectedDictionary.Keys)
                {
                    if (!persistedDictionary.ContainsKey(key))
                    {
                        FacadeRequest createRequest = new FacadeRequest("Template Category");
                        createRequest.Context = "TemplateCategoryLink";
                        createRequest.ActionType = "Create";
                        createRequest.Parameters.AddWithValue("TemplateCategoryLinkKey", Guid.Empty);
                        createRequest.Parameters.AddWithValue("TemplateCategoryKey", selectedDictionary[key].CategoryID);
                        createRequest.Parameters.AddWithValue("TemplateID", template.TemplateID);
                        requests.Add(createRequest);
                        // The category touch request goes right after each link create. Unchanged
                        // and deleted categories get no touch.
                        FacadeTemplateCategoryUtility.AddCategoryTouchToRequest(requests, selectedDictionary[key].CategoryID);
                    }
                }
            }
            else
            {
                // For a new template, all requests are for creation; TemplateID should be supplied from response as a dependent value.
                foreach (TemplateCategory category in selectedCategories)
                {
                    FacadeRequest createRequest = new FacadeRequest("Template Category");
                    createRequest.Context = "TemplateCategoryLink";
                    createRequest.ActionType = "Create";
                    createRequest.Parameters.AddWithValue("TemplateCategoryLinkKey", Guid.Empty);
                    createRequest.Parameters.AddWithValue("TemplateCategoryKey", category.CategoryID);
                    createRequest.Parameters.Add(new FacadeRequestParameter
                    {
                        Name = "TemplateID",
                        Source = FacadeRequestParameterSource.PreviousSiblingRequest,
                        SourceName = "Template.TemplateID"
                    });
                    requests.Add(createRequest);
                    FacadeTemplateCategoryUtility.AddCategoryTouchToRequest(requests, category.CategoryID);
                }
            }
        }

        private void AddEDMIndexesSaveRequest(FacadeRequestCollection requests, TemplateRecord template, EdmIndexes edmIndexes)
        {
            // For an existing template, all its index links are deleted. The replacement create is
            // nested under that delete, so it runs after it. When EdmDocumentTypeCd is null, only
            // the delete is sent and the template ends up with no imaging index.
            if (template != null)
            {
                FacadeRequest parentRequest = new FacadeRequest("EDMIndexTemplateLink");
                parentRequest.Context = "EDMIndexTemplateLink";
                parentRequest.ActionType = "Delete";
                parentRequest.Parameters.AddWithValue("TemplateID", template.TemplateID);
                if (edmIndexes != null)
                {
                    if (edmIndexes.EdmDocumentTypeCd != null)
                    {
                        FacadeRequest childRequest = new FacadeRequest("EDMIndexTemplateLink");
                        childRequest.Context = "EDMIndexTemplateLink";
                        childRequest.ActionType = "Create";
                        childRequest.Parameters.AddWithValue("EDMIndexTemplateLinkKey", (int)-1); // Facade will look for existing row with this link key
                        childRequest.Parameters.AddWithValue("TemplateID", template.TemplateID);
                        childRequest.Parameters.AddWithValue("EDMDocumentTypeCd", edmIndexes.EdmDocumentTypeCd.Value);
                        if (edmIndexes.EdmDocumentInfoKey != null)
                            childRequest.Parameters.AddWithValue("EDMDocumentInfoKey", edmIndexes.EdmDocumentInfoKey.Value);
                        parentRequest.Requests.Add(childRequest);
                    }
                }
                requests.Add(parentRequest);
            }
            else
            {
                // For a new template there is nothing to delete. A link is created only when a
                // document type is set.
                if (edmIndexes != null)
                {
                    if (edmIndexes.EdmDocumentTypeCd != null)
                    {
                        FacadeRequest request = new FacadeRequest("EDMIndexTemplateLink");
                        request.Context = "EDMIndexTemplateLink";
                        request.ActionType = "Create";
                        request.Parameters.AddWithValue("EDMIndexTemplateLinkKey", (int)-1); // Facade will look for existing row with this link key
                        request.Parameters.AddWithValue("EDMDocumentTypeCd", edmIndexes.EdmDocumentTypeCd.Value);
                        if (edmIndexes.EdmDocumentInfoKey != null)
                            request.Parameters.AddWithValue("EDMDocumentInfoKey", edmIndexes.EdmDocumentInfoKey.Value);
                        request.Parameters.Add(new FacadeRequestParameter
                        {
                            Name = "TemplateID",
                            Source = FacadeRequestParameterSource.PreviousSiblingRequest,
                            SourceName = "Template.TemplateID"
                        });
                        requests.Add(request);
                    }
                }
            }
        }

        private FacadeRequest GetDocumentSaveRequest(TemplateRecord template, TemplateBusinessAttributes businessAttributes, TemplateLegacyOptions legacyOptions)
        {
            FacadeRequest request = new FacadeRequest("Documents");
            request.Context = "Documents";
            // An Update needs both a template and attributes loaded from the server. Otherwise a
            // new Documents row is created.
            if (template != null && businessAttributes.Populated) // template may be null if this is a new template, so it wouldn't have been loaded and have a TemplateID yet
            {
                request.ActionType = "Update";
                // SeltetecDataSetID must hold a Guid string here. A null or badly formed value throws
                // before anything is sent.
                request.Parameters.AddWithValue("SeltetecDataSetID", new Guid(businessAttributes.SeltetecDataSetID));
                request.Parameters.AddWithValue("DocumentKey", businessAttributes.DocumentKey);
            }
            else
            {
                request.ActionType = "Create";
                request.Parameters.AddWithValue("DocumentKey", Guid.Empty);
                request.Parameters.AddWithValue("OriginalEntryDate", DateTime.Now);
                if (template != null)
                {
                    request.Parameters.AddWithValue("TemplateID", template.TemplateID);
                }
                else
                {
                    request.Parameters.Add(new FacadeRequestParameter
                    {
                        Name = "TemplateID",
                        Source = FacadeRequestParameterSource.PreviousSiblingRequest,
                        SourceName = "Template.TemplateID"
                    });
                }
                // New Documents rows always get DocumentHistoryOptionCd 80707. On update, the
                // option is left as stored.
                request.Parameters.AddWithValue("DocumentHistoryOptionCd", 80707 /* CORRESPONDENCE */ );
            }
            // The flags and days come from legacyOptions in both branches, never from
            // businessAttributes.
            request.Parameters.AddWithValue("ReturnExpectedFlag", legacyOptions.ReturnExpected);
            request.Parameters.AddWithValue("ReturnDays", legacyOptions.ReturnDays);
            request.Parameters.AddWithValue("ExternalFlag", legacyOptions.ExternalDocument);
            return request;
        }

        public async override Task SendRawFacadeMessageAsync(FacadeMessage message)
        {
            await facadeUtility.SendMessageAsync(message, FacadeErrorHandler.WithDescriptiveText);
        }

        /// <summary>
        /// Gets the name of a fund by its fund key.
        /// </summary>
        /// <param name="fundKey">The fund key of the fund to retrieve the name from.</param>
        /// <returns>string</returns>
        public async override Task<string> GetFundNameAsync(int fundKey)
        {
            FacadeMessage msgObj = facadeUtility.CreateMessage();
            FacadeRequest request = new FacadeRequest("Fund");
            request.ActionType = "Retrieve";
            request.Parameters.AddWithValue("FundKey", fundKey);
            msgObj.Requests.Add(request);

            FacadeResponse response = (await facadeUtility.SendMessageAsync(msgObj, FacadeErrorHandler.WithDescriptiveText)).Single();
            DataTable fundInfo = response.Body?.Tables["Fund"];
            if (fundInfo != null)
            {
                var row = fundInfo.AsEnumerable().SingleOrDefault();
                if (row != null)
                    return row.Field<string>("FundName");
            }
            return string.Empty;
        }

        /// <summary>
        /// Retrieves the collection of funds on the system
        /// </summary>
        public async override Task<IEnumerable<KeyValuePair<int, string>>> GetFundsAsync()
        {
            FacadeMessage msgObj = facadeUtility.CreateMessage();
            FacadeRequest request = new FacadeRequest("List-Fund");
            request.ActionType = "Retrieve";
            msgObj.Requests.Add(request);

            FacadeResponse response = (await facadeUtility.SendMessageAsync(msgObj, FacadeErrorHandler.WithDescriptiveText)).Single();
            var table = response.Body?.Tables["List"];
            if (table != null)
                return from row in table.AsEnumerable()
                       select new KeyValuePair<int, string>(row.Field<int>("CodeKey"), row.Field<string>("CodeValue"));
            return Enumerable.Empty<KeyValuePair<int, string>>();
        }

        /// <summary>
        /// Retrieves an employer name by their unique employer key.
        /// </summary>
        /// <param name="employerKey">Unique employer key.</param>
        public async override Task<string> GetEmployerNameAsync(int employerKey)
        {
            FacadeMessage msgObj = facadeUtility.CreateMessage();

            FacadeRequest request = new FacadeRequest("Employer");
            request.ActionType = "Retrieve";
            request.Parameters.AddWithValue("EmployerKey", employerKey);
            msgObj.Requests.Add(request);

            FacadeResponse response = (await facadeUtility.SendMessageAsync(msgObj, FacadeErrorHandler.WithDescriptiveText)).Single();
            DataTable empInfo = response.Body.Tables["Employer"];

            if (empInfo != null)
            {
                DataRow dr = empInfo.AsEnumerable().SingleOrDefault();
                if (dr != null)
                    return dr.Field<string>("EmployerName");
            }

            return string.Empty;
        }

        /// <summary>
        /// Searches for an employer by name, id, fein, and/or fund id.
        /// </summary>
        /// <param name="employerName">An employer name.</param>
        /// <param name="employerId">An employer ID.</param>
        /// <param name="employerFein">An employer FEIN.</param>
        /// <param name="fundKey">A fund key.</param>
        public async override Task<IEnumerable<EmployerRecord>> SearchEmployerAsync(string employerName, string employerId, string employerFein, int? fundKey)
        {
            FacadeMessage msgObj = facadeUtility.CreateMessage();
            FacadeRequest request = new FacadeRequest("SearchEmployer");
            request.ActionType = "Retrieve";
            msgObj.Requests.Add(request);
            if (!string.IsNullOrEmpty(employerName))
            {
                request.Parameters.AddWithValue("EmployerName", employerName);
            }
            if (!string.IsNullOrEmpty(employerId))
            {
                request.Parameters.AddWithValue("EmployerID", employerId);
            }
            if (!string.IsNullOrEmpty(employerFein))
            {
                request.Parameters.AddWithValue("EmployerFEIN", employerFein);
            }
            if (fundKey.HasValue)
            {
                request.Parameters.AddWithValue("FundKey", fundKey);
            }

            FacadeResponse response = (await facadeUtility.SendMessageAsync(msgObj, FacadeErrorHandler.WithDescriptiveText)).Single();
            DataTable dt = response.Body?.Tables["SearchEmployer"];
            if (dt != null)
                return from row in dt.AsEnumerable()
                       select new EmployerRecord
                       {
                           Name = row.Field<string>("EmployerName"),
                           FEIN = row.Field<string>("EmployerFEIN"),
                           Id = row.Field<string>("EmployerID"),
                           Key = row.Field<int>("EmployerKey"),
                           FundKey = row.Field<int>("FundKey")
                       };

            return Enumerable.Empty<EmployerRecord>();
        }

        /// <summary>
        /// Searches for a person by first name, last name, ssn, company name, and/or tin.
        /// </summary>
        /// <param name="firstName">A person's first name.</param>
        /// <param name="lastName">A person's last name.</param>
        /// <param name="ssn">A person's SSN.</param>
        /// <param name="companyName">A company's name.</param>
        /// <param name="tin">A company's TIN number.</param>
        public async override Task<IEnumerable<PersonRecord>> SearchPersonAsync(string firstName, string lastName, string ssn, string companyName, string tin)
        {
            FacadeMessage message = facadeUtility.CreateMessage();
            FacadeRequest request = new FacadeRequest("SearchPerson");
            request.ActionType = "Retrieve";
            message.Requests.Add(request);

            if (!string.IsNullOrEmpty(firstName))
            {
                request.Parameters.AddWithValue("FirstName", firstName);
            }
            if (!string.IsNullOrEmpty(lastName))
            {
                request.Parameters.AddWithValue("LastName", lastName);
            }
            if (!string.IsNullOrEmpty(ssn))
            {
                request.Parameters.AddWithValue("SSN", ssn);
            }
            if (!string.IsNullOrEmpty(companyName))
            {
                request.Parameters.AddWithValue("Name", companyName);
            }
            if (!string.IsNullOrEmpty(tin))
            {
                request.Parameters.AddWithValue("TIN", tin);
            }

            // Both code lists are fetched before the search, so each row can be mapped from code
            // to text without another call.
            IEnumerable<KeyValuePair<int, string>> participationTypes = await GetCodeValuesAsync("Acct Party Particip Type");
            IEnumerable<KeyValuePair<int, string>> partyStatuses = await GetCodeValuesAsync("Acct Party Status");

            DataTable dt = (await facadeUtility.SendMessageAsync(message, FacadeErrorHandler.WithDescriptiveText)).Single().Body?.Tables["SearchAccountParty"];
            if (dt != null)
            {
                // This query is deferred. The rows are mapped each time the result is enumerated.
                return from row in dt.AsEnumerable()
                       select new Func<PersonRecord>(() =>
                       {
                           var participationType = row.Field<int>("ParticipationTypeCd");
                           var status = row.Field<int>("PartyStatusCd");

                           PersonRecord person = new PersonRecord
                           {
                               AccountKey = row.Field<int>("AccountKey"),
                               AccountPartyKey = row.Field<int>("AccountPartyKey"),
                               FundKey = row.Field<int>("FundKey"),
                               Name = row.Field<string>("Name"),
                               SSN = row.Field<string>("SSN")
                           };
                           // A null BirthDate becomes DateTime.MinValue.
                           person.BirthDate = row.IsNull("BirthDate") ? DateTime.MinValue : row.Field<DateTime>("BirthDate");

                           person.FundName = row.Field<string>("FundName");
                           var item = participationTypes.FirstOrDefault(kvp => kvp.Key == participationType);
                           // An unknown code gives a default pair whose Value is null, so Role and
                           // Status fall back to "".
                           person.Role = item.Value ?? "";
                           item = partyStatuses.FirstOrDefault(kvp => kvp.Key == status);
                           person.Status = item.Value ?? "";
                           return person;
                       })();
            }
            return Enumerable.Empty<PersonRecord>();
        }

        /// <summary>
        /// Retrieves person name(s) by an account party key.
        /// </summary>
        /// <param name="accountPartyKey">An account party key.</param>
        public async override Task<string> GetPersonNameAsync(int accountPartyKey)
        {
            FacadeMessage msgObj = facadeUtility.CreateMessage();

            FacadeRequest request = new FacadeRequest("PersonNonPersonForAccountParty");
            request.ActionType = "Retrieve";
            request.Parameters.AddWithValue("AccountPartyKey", accountPartyKey);
            msgObj.Requests.Add(request);

            FacadeResponse response = (await facadeUtility.SendMessageAsync(msgObj, FacadeErrorHandler.WithDescriptiveText)).Single();
            DataTable nameInfo = response.Body.Tables["Person"];
            if (nameInfo != null)
            {
                DataRow dr = nameInfo.AsEnumerable().SingleOrDefault();
                if (dr != null)
                    return dr.Field<string>("CompositeName");
            }

            return string.Empty;
        }

        /// <summary>
        /// Searches for vendors by business name, first name and/or last name.
        /// </summary>
        /// <param name="businessName">The business name of the vendor.</param>
        /// <param name="firstName">The first name of the vendor.</param>
        /// <param name="lastName">The last name of the vendor.</param>
        /// <param name="fundKey">A fund key.</param>
        public async override Task<IEnumerable<VendorRecord>> SearchVendorAsync(string businessName, string firstName, string lastName, int? fundKey)
        {
            FacadeMessage msgObj = facadeUtility.CreateMessage();

            FacadeRequest request = new FacadeRequest("SearchVendor");
            request.ActionType = "Retrieve";
            msgObj.Requests.Add(request);

            if (!string.IsNullOrEmpty(businessName))
            {
                request.Parameters.AddWithValue("Name", businessName);
            }
            if (!string.IsNullOrEmpty(firstName))
            {
                request.Parameters.AddWithValue("FirstName", firstName);
            }
            if (!string.IsNullOrEmpty(lastName))
            {
                request.Parameters.AddWithValue("LastName", lastName);
            }
            if (fundKey != null)
            {
                request.Parameters.AddWithValue("FundKey", fundKey);
            }

            DataTable dt = (await facadeUtility.SendMessageAsync(msgObj, FacadeErrorHandler.WithDescriptiveText)).Single().Body?.Tables["SearchVendor"];
            if (dt != null)
                return from row in dt.AsEnumerable()
                       select new VendorRecord
                       {
                           Name = row.Field<string>("Name"),
                           FundKey = row.Field<int>("FundKey"),
                           AssocKey = row.Field<int>("VendorAssocKey"),
                           PartyKey = row.Field<int>("VendorPartyKey"),
                           VendorTypeCd = row.Field<int>("VendorTypeCd"),
                           VendorCategoryCd = row.Field<int>("VendorCategoryCd")
                       };

            return Enumerable.Empty<VendorRecord>();
        }

        /// <summary>
        /// Retrieve vendor name(s) by a vendor key.
        /// </summary>
        /// <param name="vendorPartyKey">A vendor party key.</param>        
        public async override Task<string> GetVendorNameAsync(int vendorPartyKey)
        {
            FacadeMessage msgObj = facadeUtility.CreateMessage();
            FacadeRequest request = new FacadeRequest("Vendor");
            request.ActionType = "Retrieve";
            request.Context = "Vendor";
            request.Parameters.AddWithValue("VendorPartyKey", vendorPartyKey);
            msgObj.Requests.Add(request);

            FacadeResponse response = (await facadeUtility.SendMessageAsync(msgObj, FacadeErrorHandler.WithDescriptiveText)).Single();
            // Name sources are tried in this order: financial institution, person, non-person,
            // fund. The first table with a row wins.
            DataTable financialInstitutionTable = response.Body.Tables["FinancialInstitution"];
            if (financialInstitutionTable != null)
            {
                DataRow dr = financialInstitutionTable.AsEnumerable().SingleOrDefault();
                if (dr != null)
                    return dr.Field<string>("FinInstitutionName");
            }

            DataTable personTable = response.Body.Tables["Person"];
            if (personTable != null)
            {
                DataRow dr = personTable.AsEnumerable().SingleOrDefault();
                if (dr != null)
                    return dr.Field<string>("CompositeName");
            }

            DataTable nonPersonTable = response.Body.Tables["NonPerson"];
            if (nonPersonTable != null)
            {
                DataRow dr = nonPersonTable.AsEnumerable().SingleOrDefault();
                if (dr != null)
                    return dr.Field<string>("Name");
            }

            DataTable fundTable = response.Body.Tables["Fund"];
            if (fundTable != null)
            {
                DataRow dr = fundTable.AsEnumerable().SingleOrDefault();
                if (dr != null)
                    return dr.Field<string>("FundName");
            }

            return string.Empty;
        }

        /// <summary>
        /// Renders the template against standard universal data sources to produce a sample output for testing.
        /// </summary>
        /// <param name="templateRecord">SELTETEC template record to render against.</param>
        /// <param name="parameters">Dynamic UI parameters to pass to the sample data source.</param>
        public override async Task<byte[]> RenderTemplateAsync(TemplateRecord templateRecord, DynamicUIParameterList<DynamicUIParameter> parameters)
        {
            FacadeMessage message = facadeUtility.CreateMessage();
            message.Requests.Add(new FacadeRequest("RenderIndividualCorrespondence"));
            message.Requests[0].ActionType = "Execute";
            message.Requests[0].Parameters.AddWithValue("TemplateID", templateRecord.TemplateID);
            // The same parameters are sent twice, once prefixed "DataQueryParameters$" and
            // once "CorrespondenceParameters$".
            foreach (DynamicUIParameter parm in parameters)
                message.Requests[0].Parameters.AddWithValue("DataQueryParameters$" + parm.Name, parm.Value);
            message.Requests[0].Parameters.AddWithValue("CorrespondenceName", templateRecord.Name);
            foreach (DynamicUIParameter parm in parameters)
                message.Requests[0].Parameters.AddWithValue("CorrespondenceParameters$" + parm.Name, parm.Value);

            FacadeResponse response = (await FacadeUtility.Instance.SendMessageAsync(message, FacadeErrorHandler.WithDescriptiveText)).Single();
            DataTable table = response.Body?.Tables["Document"];
            if (table != null)
            {
                DataRow row = table.AsEnumerable().FirstOrDefault();
                if (row != null)
                    return Convert.FromBase64String(row.Field<string>("Data"));
            }
            return null;
        }

        /// <summary>
        /// Retrieves dynamic UI parameters to use for a specified data source by its un-prefixed name.
        /// </summary>
        /// <param name="contractName">Name of the BAP to retrieve dynamic ui parameters for.</param>
        public override async Task<DynamicUIParameterList<DynamicUIParameter>> GetBapParameterDefinitionAsync(string contractName, SystemContextParameterList systemParameters)
        {
            FacadeMessage message = facadeUtility.CreateMessage();
            message.Requests.Add(new FacadeRequest("seltetec:SingleContractDiscovery"));
            message.Requests[0].ActionType = "Execute";
            message.Requests[0].Parameters.AddWithValue("ContractName", contractName);
            message.Requests[0].Parameters.AddWithValue("ContractContext", "Bap");
            FacadeResponse response = (await facadeUtility.SendMessageAsync(message, FacadeErrorHandler.WithDescriptiveText)).Single();
            DataTable paramTable = response.Body?.Tables["DynamicParameters"];
            if (paramTable != null)
            {
                DynamicUIParameterList<DynamicUIParameter> result = new DynamicUIParameterList<DynamicUIParameter>(paramTable);
                DataTable contractInputs = response.Body?.Tables["ContractInputs"];
                if (contractInputs != null)
                {
                    // Added parameters take positions counting down from -1 (-1, -2, -3, ...).
                    // This keeps them apart from the positions that came with DynamicParameters.
                    // The counter is shared by all three loops below.
                    int currPosition = -1;
                    // A context parameter is added only when DynamicParameters lacks it and
                    // ContractInputs names it. The name goes straight into the Select filter text,
                    // so a quote in a name changes the filter.
                    foreach (var parameter in from p in systemParameters.ContextParameters
                                              where paramTable.Select($"Name='{p.Name}'").Length == 0 && contractInputs.Select($"Name='{p.Name}'").Length > 0
                                              select p)
                    {
                        // These are the available SELTETEC context parameters for BAP files
                        DynamicUIParameter newParameter = new DynamicUIParameter
                        {
                            Id = Guid.NewGuid(),
                            Name = parameter.Name,
                            DataType = { Value = SeltetecDataTypeEnum.Int32 },
                            Category = DynamicUIParameterCategory.CustomDialog,
                            DisplayField = "CodeValue",
                            KeyField = "CodeKey",
                            DisplayName = parameter.ParamType.ToString(),
                            SubCategory = parameter.DialogType.ToString(),
                            Position = currPosition--
                        };
                        result.Add(newParameter);
                    }

                    // Every contract input not yet in the result is collected here, compared by
                    // name without regard to case. This includes inputs that have no parameter
                    // definition.
                    List<string> foreignKeyParameters = new List<string>();
                    foreach (DataRow row in contractInputs.Rows)
                        if (!result.Any(p => string.Compare(p.Name, (string)row["Name"], true) == 0))
                            foreignKeyParameters.Add((string)row["Name"]);

                    // We have to do a little extra work to parse out foreign key relationships from the contract inputs
                    foreach (string foreignKey in foreignKeyParameters)
                    {
                        // An input whose name ends in "Key" (any case) always becomes an Int32
                        // text box, whether or not it is optional.
                        if (Regex.IsMatch(foreignKey, ".*Key$", RegexOptions.IgnoreCase))
                        {
                            // Allow the user to know that this parameter only cares about keys and has relationships that aren't discoverable.  Will require typed input
                            DynamicUIParameter newParameter = new DynamicUIParameter
                            {
                                Id = Guid.NewGuid(),
                                Name = foreignKey,
                                DataType = { Value = SeltetecDataTypeEnum.Int32 },
                                Category = DynamicUIParameterCategory.TextBox,
                                DisplayName = Regex.Replace(foreignKey, "(?!^)([A-Z])", " $1"),
                                SubCategory = "",
                                Position = currPosition--
                            };
                            result.Add(newParameter);
                            continue;
                        }

                        DataRow contractInputsRow = contractInputs.Select("Name='" + foreignKey + "'").FirstOrDefault();
                        // A non-key input is offered only when its Optional column is false.
                        // Optional non-key inputs get no parameter. A null Optional value fails
                        // the cast.
                        if (contractInputsRow != null && !(bool)contractInputsRow["Optional"])
                        {
                            DynamicUIParameter newParameter = new DynamicUIParameter
                            {
                                Id = Guid.NewGuid(),
                                Name = foreignKey,
                                DataType = { Value = SeltetecDataTypeEnum.String },
                                Category = DynamicUIParameterCategory.TextBox,
                                DisplayName = Regex.Replace(foreignKey, "(?!^)([A-Z])", " $1"),
                                SubCategory = "",
                                Position = currPosition--
                            };
                            result.Add(newParameter);
                        }
                    }
                }
                return result;
            }

            // Null, not an empty list, means the discovery response had no DynamicParameters
            // table.
            return null;
        }

        /// <summary>
        /// Executes the specified BAP with merged parameters.
        /// </summary>
        /// <param name="contractName">Name of the BAP to execute.</param>
        /// <param name="parameters">Parameters to merge into BAP.</param>
        public override async Task<DataSet> ExecuteBapAsync(string contractName, DynamicUIParameterList<DynamicUIParameter> parameters)
        {
            FacadeMessage message = FacadeUtility.Instance.CreateMessage();
            message.Requests.Add(new FacadeRequest("seltetec:CorrespondenceContractDiscovery"));
            message.Requests[0].ActionType = "Execute";
            message.Requests[0].Parameters.AddWithValue("ContractName", contractName);
            if (parameters != null)
            {
                foreach (DynamicUIParameter parm in parameters)
                    message.Requests[0].Parameters.AddWithValue(parm.Name, parm.Value);
            }
            try
            {
                FacadeResponseCollection responses = await FacadeUtility.Instance.SendMessageAsync(message, FacadeErrorHandler.WithDescriptiveText);
                if (responses[0].Body != null)
                {
                    // Tables named in systemTables are removed from the response, so the caller
                    // gets only the contract's own result tables.
                    foreach (string tableName in systemTables)
                    {
                        if (responses[0].Body.Tables.Contains(tableName))
                            responses[0].Body.Tables.Remove(tableName);
                    }
                    return responses[0].Body;
                }
                return null;
            }
            catch (Exception ex)
            {
                // If we got a facade "not specified" error, raise an exception with a friendlier message that pertains to the functional process that failed.
                if (ex.Data.Contains("seltetec:ErrorCode") && (int)ex.Data["seltetec:ErrorCode"] == 0)
                {
                    // Only the text before "is required" is captured. For example, "FundKey is
                    // required" becomes "This template also requires a parameter named FundKey."
                    Match regExResult = Regex.Match(ex.Message, @"(?<fieldname>.*)\s+is required", RegexOptions.IgnoreCase);
                    if (regExResult.Success)
                    {
                        string fieldName = regExResult.Groups["fieldname"].Value;
                        throw new Exception(String.Format("This template also requires a parameter named {0}.", fieldName));
                    }

                    throw new Exception(
                        "The Template Editor was unable to determine the available merge fields for this template." +
                        "\r\n\r\nError details: " + ex.Message);
                }
                else
                    throw;
            }
        }

        /// <summary>
        /// Retrieves a list of contract field names required by a specified contract name.
        /// </summary>
        /// <param name="contractName">Contract name to retrieve fields from.</param>
        public async override Task<IEnumerable<string>> GetFacadeContractInputNamesAsync(string contractName)
        {
            FacadeMessage message = facadeUtility.CreateMessage();
            FacadeRequest request = new FacadeRequest("seltetec:SingleContractDiscovery") { ActionType = "Execute" };
            request.Parameters.AddWithValue("ContractName", contractName);
            message.Requests.Add(request);
            FacadeResponse response = (await facadeUtility.SendMessageAsync(message, FacadeErrorHandler.WithDescriptiveText)).Single();
            DataTable table = response.Body.Tables["ContractInputs"];
            if (table != null)
            {
                return from DataRow row in table.AsEnumerable()
                       select row.Field<string>("Name");
            }
            return Enumerable.Empty<string>();
        }

        /// <summary>
        /// Executes the specified facade contract for retrieve and populates it with any specified parameters.
        /// </summary>
        /// <param name="contractName">Name of the facade contract to execute.</param>
        /// <param name="fundKey">Fund key to pass when executing the contract.</param>
        /// <param name="accountPartyKey">Account party key to pass when executing the contract.</param>
        /// <param name="employerKey">Employer key to pass when executing the contract.</param>
        /// <param name="vendorKey">Vendor key to pass when executing the contract.</param>
        public override async Task<DataSet> ExecuteFacadeRetrieveAsync(string contractName, int? fundKey, int? accountPartyKey, int? employerKey, int? vendorKey)
        {
            if (String.IsNullOrEmpty(contractName))
                throw new ArgumentNullException("contractName");

            FacadeMessage msg = FacadeUtility.Instance.CreateMessage();
            FacadeRequest request = new FacadeRequest(contractName);
            request.ActionType = "Retrieve";
            msg.Requests.Add(request);

            if (fundKey != null)
            {
                request.Parameters.AddWithValue("FundKey", fundKey.Value);
            }
            if (accountPartyKey != null)
            {
                request.Parameters.AddWithValue("AccountPartyKey", accountPartyKey.Value);
            }
            if (employerKey != null)
            {
                request.Parameters.AddWithValue("EmployerKey", employerKey.Value);
            }
            if (vendorKey != null)
            {
                request.Parameters.AddWithValue("VendorKey", vendorKey);
            }

            return (await facadeUtility.SendMessageAsync(msg, FacadeErrorHandler.WithDescriptiveText)).Single().Body;
        }

        /// <summary>
        /// Indicates if the specified EDM document info key exists.
        /// </summary>
        /// <param name="edmDocumentInfoKey">EDM document info key to check for.</param>
        public override async Task<bool> EdmDocumentInfoKeyExistsAsync(int edmDocumentInfoKey)
        {
            FacadeMessage message = FacadeUtility.Instance.CreateMessage();
            FacadeRequest request = new FacadeRequest("EDMDocumentInfo") { ActionType = "Retrieve" };
            request.Parameters.AddWithValue("EDMDocumentInfoKey", edmDocumentInfoKey);
            message.Requests.Add(request);
            FacadeResponse response = (await facadeUtility.SendMessageAsync(message, FacadeErrorHandler.WithDescriptiveText)).Single();
            DataTable table = response.Body.Tables["EDMDocumentInfo"];
            return table != null && table.Rows.Count == 1;
        }

        public override async Task PromotionConfigureBusinessAttributeAsync(IOfflineTemplate offlineTemplate, OfflineTemplateBusinessAttributes businessAttributes, bool newTemplateInTarget)
        {
            FacadeMessage message = facadeUtility.CreateMessage();
            FacadeRequestCollection requests = message.Requests;
            // When the template already exists in the target, its Documents row is deleted. The
            // create is nested under that delete, so it runs after it.
            if (!newTemplateInTarget && businessAttributes.Populated) // No need to remove documents callout when we're generating a new template for the target
            {
                var existingBusinessAttributesRequest = new FacadeRequest("Documents");
                existingBusinessAttributesRequest.Context = "Documents";
                existingBusinessAttributesRequest.ActionType = "Delete";
                existingBusinessAttributesRequest.Parameters.AddWithValue("SeltetecDataSetID", new Guid(businessAttributes.SeltetecDataSetID));
                existingBusinessAttributesRequest.Parameters.AddWithValue("DocumentKey", businessAttributes.DocumentKey);
                message.Requests.Add(existingBusinessAttributesRequest);
                requests = existingBusinessAttributesRequest.Requests;
            }

            FacadeRequest request = new FacadeRequest("Documents");
            request.Context = "Documents";
            request.ActionType = "Create";
            // The source DocumentKey is reused, so the document keeps the same key in both
            // environments.
            request.Parameters.AddWithValue("DocumentKey", offlineTemplate.Metadata.BusinessAttributes.DocumentKey);
            request.Parameters.AddWithValue("TemplateID", offlineTemplate.OnlineID);
            request.Parameters.AddWithValue("OriginalEntryDate", DateTime.Now);
            request.Parameters.AddWithValue("DocumentHistoryOptionCd", 80707 /* CORRESPONDENCE */ );
            request.Parameters.AddWithValue("ReturnExpectedFlag", offlineTemplate.Metadata.BusinessAttributes.ReturnExpectedFlag);
            request.Parameters.AddWithValue("ReturnDays", offlineTemplate.Metadata.BusinessAttributes.ReturnDays);
            request.Parameters.AddWithValue("ExternalFlag", offlineTemplate.Metadata.BusinessAttributes.ExternalFlag);
            requests.Add(request);

            if (message.Requests.Count > 0)
                await facadeUtility.SendMessageAsync(message, FacadeErrorHandler.WithDescriptiveText);
        }

        public override async Task PromotionConfigureEdmAsync(IOfflineTemplate offlineTemplate, bool newTemplateInTarget)
        {
            FacadeMessage message = facadeUtility.CreateMessage();
            FacadeRequestCollection requests = message.Requests;
            // For an existing target template, its index links are always deleted, even when no
            // replacement is created below.
            if (!newTemplateInTarget)
            {
                var existingEdmRequest = new FacadeRequest("EDMIndexTemplateLink");
                existingEdmRequest.Context = "EDMIndexTemplateLink";
                existingEdmRequest.ActionType = "Delete";
                existingEdmRequest.Parameters.AddWithValue("TemplateID", offlineTemplate.OnlineID);
                message.Requests.Add(existingEdmRequest);
                requests = existingEdmRequest.Requests;
            }

            // A link is created only when the source had a positive link key and a document type.
            // Its key is carried over from the source.
            if ((offlineTemplate.Metadata.EDMIndexTemplateLinkKey ?? 0) > 0 && offlineTemplate.Metadata.ImagingConfiguration.EdmDocumentTypeCd != null)
            {
                FacadeRequest request = new FacadeRequest("EDMIndexTemplateLink");
                request.Context = "EDMIndexTemplateLink";
                request.ActionType = "Create";
                request.Parameters.AddWithValue("EDMIndexTemplateLinkKey", offlineTemplate.Metadata.EDMIndexTemplateLinkKey);
                request.Parameters.AddWithValue("TemplateID", offlineTemplate.OnlineID);
                request.Parameters.AddWithValue("EDMDocumentTypeCd", offlineTemplate.Metadata.ImagingConfiguration.EdmDocumentTypeCd.Value);
                if (offlineTemplate.Metadata.ImagingConfiguration.EdmDocumentInfoKey.HasValue)
                    request.Parameters.AddWithValue("EDMDocumentInfoKey", offlineTemplate.Metadata.ImagingConfiguration.EdmDocumentInfoKey.Value);
                requests.Add(request);
            }

            if (message.Requests.Count > 0)
                await facadeUtility.SendMessageAsync(message, FacadeErrorHandler.WithDescriptiveText);
        }

        public async override Task PromotionConfigureTemplateLinksAsync(IOfflineTemplate offlineTemplate, bool newTemplateInTarget)
        {
            FacadeMessage message = facadeUtility.CreateMessage();
            IEnumerable<OfflineTemplateCategory> categories = null;
            IEnumerable<OfflineTemplateCategory> targetCategories = offlineTemplate.Metadata.Categories; 
            if (!newTemplateInTarget)
            {
                IDictionary<Guid, TemplateCategory> persistedCategories = await templateEditor.GetAdapter().GetTemplateCategoryLoader().GetTemplateCategoriesAsync(offlineTemplate.OnlineID);
                // Persisted links absent from the source set are deleted. Only source categories
                // not already linked are created.
                var dropped = from category in persistedCategories.Where((c) => !targetCategories.Any((t) => t.CategoryID == c.Key)) select category.Key; // Drop any categories not supplied in the target's set
                categories = targetCategories.Where(c => !persistedCategories.ContainsKey(c.CategoryID)); // Only create the ones not already persisted

                // Delete categories not applicable to target template
                foreach (Guid categoryId in dropped)
                {
                    FacadeRequest deleteCategoryRequest = new FacadeRequest("Template Category");
                    deleteCategoryRequest.Context = "TemplateCategoryLink";
                    deleteCategoryRequest.ActionType = "Delete";
                    deleteCategoryRequest.Parameters.AddWithValue("TemplateCategoryLinkKey", persistedCategories[categoryId].LinkID);
                    message.Requests.Add(deleteCategoryRequest);
                }
            }
            else
            {
                categories = targetCategories;
            }

            // Create missing categories
            foreach (OfflineTemplateCategory category in categories)
            {
                FacadeRequest createCategoryRequest = new FacadeRequest("Template Category");
                createCategoryRequest.Context = "TemplateCategoryLink";
                createCategoryRequest.ActionType = "Create";
                // The source's link ID is reused for the new link.
                createCategoryRequest.Parameters.AddWithValue("TemplateCategoryLinkKey", category.TemplateLinkID);
                createCategoryRequest.Parameters.AddWithValue("TemplateCategoryKey", category.CategoryID);
                createCategoryRequest.Parameters.AddWithValue("TemplateID", offlineTemplate.OnlineID);
                message.Requests.Add(createCategoryRequest);
                FacadeTemplateCategoryUtility.AddCategoryTouchToRequest(message.Requests, category.CategoryID);
            }

            if (message.Requests.Count > 0)
                await facadeUtility.SendMessageAsync(message, FacadeErrorHandler.WithDescriptiveText);
        }

        public async override Task PromotionInsertOrUpdateTemplateAsync(IOfflineTemplate offlineTemplate, string updateToken)
        {
            FacadeMessage message = facadeUtility.CreateMessage();
            FacadeRequest request = new FacadeRequest("Template");
            request.Context = "Template";
            message.Requests.Add(request);
            // A null or empty token means Create. A token that is not a Guid makes Guid.Parse
            // throw.
            Guid seltetecDataSetID = string.IsNullOrEmpty(updateToken) ? Guid.Empty : Guid.Parse(updateToken);
            if (seltetecDataSetID != Guid.Empty)
            {
                request.ActionType = "Update";
                request.Parameters.AddWithValue("SeltetecDataSetID", seltetecDataSetID);
            }
            else
            {
                request.ActionType = "Create";
                request.Parameters.AddWithValue("AssemblyClassID", "39cd899d-cf98-48be-92fc-70be7173e36c");
            }
            // OnlineID is sent for both Create and Update, so the template keeps the same ID
            // across environments.
            request.Parameters.AddWithValue("TemplateID", offlineTemplate.OnlineID);
            request.Parameters.AddWithValue("Description", offlineTemplate.Metadata.Description);
            request.Parameters.AddWithValue("Name", offlineTemplate.Metadata.Name);
            // RawDocument is Base64-encoded, the same form TemplateData takes when read back.
            request.Parameters.AddWithValue("TemplateData", Convert.ToBase64String(offlineTemplate.RawDocument));
            request.Parameters.AddWithValue("DataContract", offlineTemplate.Metadata.DataContract);
            request.Parameters.AddWithValue("SystemFlag", offlineTemplate.Metadata.SystemFlag);
            request.Parameters.AddWithValue("RetainHours", offlineTemplate.Metadata.RetainHours);
            request.Parameters.AddWithValue("UserID", FacadeUtility.Instance.CurrentSeltetecUser.UserID);
            request.Parameters.AddWithValue("CreateDate", DateTime.Now);
            await facadeUtility.SendMessageAsync(message, FacadeErrorHandler.WithDescriptiveText);
        }
    }
}
