/*
 * Carries out template editor operations against a web API through typed HTTP clients
 * authenticated with OAuth access tokens. Every operation gets a new client from GetClient, which
 * pairs a new HttpClient with a ClientConfiguration holding a token provider built from the
 * connection profile and a callback that records token failures in accessTokenException. The
 * methods map the editor's records to the API's input models and map the results back, covering
 * template search, load, save and delete, categories, business attributes, EDM indexes, data
 * contract discovery, rendering and promotion of offline templates. IsConnected and
 * GetConnectionStatusText read the token provider and that recorded failure. The detailed
 * SaveTemplateAsync saves the template first, because the document, category and EDM models it
 * then builds all take the template ID that this save assigns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml;
using Talmevio.Seltetec.Client.OAuth.Authentication;
using Talmevio.Seltetec.Client.Profiles;
using Talmevio.Seltetec.Client.Security;
using Talmevio.Seltetec.Common;
using Talmevio.Seltetec.Common.Services;
using Talmevio.Seltetec.Facade.Interface;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.Models;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.PE;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Promotion;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Utility;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi
{
    /// <summary>
    /// Implements the abstract operations of TemplateEditorAdapterBase using the profile's
    /// PublicApiProfile settings (URL, OAuth provider type, authority, client ID, scopes) for every
    /// call.
    /// </summary>
    internal class PublicApiTemplateEditorAdapter : TemplateEditorAdapterBase
    {
        /// <summary>
        /// Source of the API base URL, the OAuth settings and the secret store; the constructor
        /// guarantees it is not null.
        /// </summary>
        private ISeltetecConnectionProfile profile;
        /// <summary>
        /// Host details handed to each access token provider; the constructor guarantees it is not
        /// null.
        /// </summary>
        private IHostInformation hostInformation;
        /// <summary>
        /// Owning editor, used to fill in user names on search results and, during promotion, to
        /// reach its current adapter for category loading.
        /// </summary>
        private TemplateEditor templateEditor;
        /// <summary>
        /// Defers creating the permissions client until PermissionRetriever is first read; later
        /// reads return that same retriever.
        /// </summary>
        private Lazy<PublicApiPermissionsRetriever> permissionsRetriever;
        /// <summary>
        /// Latest token exception reported through OnTokenException by any client; only that
        /// callback assigns it, so it keeps the last failure seen and is what ConnectionException
        /// exposes.
        /// </summary>
        private Exception accessTokenException;

        /// <summary>
        /// Builds a new token provider on every read and asks it whether it has a token that has
        /// not expired; an unsupported OAuth provider type throws here as well.
        /// </summary>
        public override bool IsConnected => GetAccessTokenProvider(this.profile.PublicApiProfile.OAuthProviderType).HasNonExpiredToken();

        public override Exception ConnectionException => accessTokenException;

        /// <summary>
        /// All three arguments are required and checked for null before anything else runs; no
        /// client or HTTP connection is created at construction time.
        /// </summary>
        public PublicApiTemplateEditorAdapter(TemplateEditor templateEditor, ISeltetecConnectionProfile profile, IHostInformation hostInformation)
        {
            this.profile = profile ?? throw new ArgumentNullException(nameof(profile));
            this.hostInformation = hostInformation ?? throw new ArgumentNullException(nameof(hostInformation));
            this.templateEditor = templateEditor ?? throw new ArgumentNullException(nameof(templateEditor));
            // The lambda runs on the first PermissionRetriever read, so building the permissions
            // client waits until it is needed.
            permissionsRetriever = new Lazy<PublicApiPermissionsRetriever>(() => { return new PublicApiPermissionsRetriever(GetClient<TemplateEditor_PermissionsClient>()); });
        }

        /// <summary>
        /// Yields one of three states: "Connected" when a valid token exists, "Not Authenticated"
        /// when there is none and a token exception has been recorded, and "Not Connected" when
        /// there is none and no error has been recorded.
        /// </summary>
        public override string GetConnectionStatusText()
        {
            if (IsConnected == false)
            {
                if (accessTokenException != null)
                {
                    return "Not Authenticated";
                }
                else
                {
                    return "Not Connected";
                }
            }
            else
            {
                return "Connected";
            }
        }

        /// <summary>
        /// Passed to every ClientConfiguration, so a token failure in any client becomes visible
        /// through ConnectionException and the status text.
        /// </summary>
        private void OnTokenException(Exception ex)
        {
            accessTokenException = ex;
        }

        /// <summary>
        /// Creates the client type through reflection, so each TClient must have a public
        /// constructor taking (ClientConfiguration, HttpClient) in that order, or Activator throws.
        /// Each call makes a new HttpClient and a new token provider; no client instance is kept or
        /// reused between operations.
        /// </summary>
        private TClient GetClient<TClient>() where TClient : IWebApiClient
        {
            var httpClient = new HttpClient();
            var clientConfiguration = new ClientConfiguration(OnTokenException)
            {
                AccessTokenProvider = GetAccessTokenProvider(this.profile.PublicApiProfile.OAuthProviderType)
            };

            var tarClient = (TClient)Activator.CreateInstance(typeof(TClient), clientConfiguration, httpClient);
            // Every client is pointed at the profile's API URL, so all requests go to one
            // configured server.
            tarClient.BaseUrl = profile.PublicApiProfile.Url;

            return tarClient;
        }

        /// <summary>
        /// Chooses the token provider from the profile's OAuth type. The Azure provider also
        /// receives the tenant ID, and the generic provider receives extra URL parameters parsed by
        /// GetUrlParameters. Both read credentials through the profile's secret store.
        /// </summary>
        private AccessTokenProvider GetAccessTokenProvider(OAuthProviderType oAuthProviderType)
        {
            switch (oAuthProviderType)
            {
                case OAuthProviderType.Azure:

                    return new AzureAccessTokenProvider(this.hostInformation, profile.SecretStore, profile.PublicApiProfile.OAuthAuthority, profile.PublicApiProfile.AzureTenantId, profile.PublicApiProfile.OAuthClientId, string.Empty, profile.PublicApiProfile.OAuthScopes);
                case OAuthProviderType.Generic:
                    return new GenericAccessTokenProvider(this.hostInformation, this.profile.SecretStore, this.profile.PublicApiProfile.OAuthAuthority, this.profile.PublicApiProfile.OAuthClientId, this.profile.PublicApiProfile.OAuthScopes, GetUrlParameters(this.profile.PublicApiProfile.OAuthUrlParameters));
                default:

                    // Any other value, including an unset type, throws NotSupportedException,
                    // which also surfaces from IsConnected and from every client request.
                    throw new NotSupportedException("There is no OAuthProviderType supplied.");
            }
        }

        /// <summary>
        /// Turns "name=value" strings into a dictionary by splitting each entry at '=' and taking
        /// part 0 as the key and part 1 as the value, so "prompt=login" becomes key "prompt" with
        /// value "login". An entry without '=' throws, and a repeated name makes ToDictionary
        /// throw.
        /// </summary>
        private Dictionary<string, string> GetUrlParameters(string[] oAuthUrlParameters)
        {
            return oAuthUrlParameters.ToDictionary(a => a.Split('=')[0], a => a.Split('=')[1]);
        }

        /// <summary>
        /// Maps every user the API returns to an AppUser holding only its ID and display name; the
        /// projection is lazy and runs when the caller enumerates it.
        /// </summary>
        public async override Task<IEnumerable<AppUser>> GetAppUsersAsync()
        {
            var client = GetClient<TemplateEditor_UsersClient>();
            var users = await client.AllAsync();

            return users.Select(user => new AppUser { SeltetecUserId = user.UserId, DisplayName = user.DisplayName });
        }

        /// <summary>
        /// The first read triggers the Lazy factory from the constructor; later reads return the
        /// same instance.
        /// </summary>
        public override IPermissionsRetriever PermissionRetriever { get { return permissionsRetriever.Value; } }

        /// <summary>
        /// Turns the search type into SQL LIKE-style '%' wildcards before sending the query. For
        /// the text " inv " with Contains, the trimmed text "inv" is sent as "%inv%"; with
        /// StartsWith it becomes "inv%". Exact, and any type without a case, sends the trimmed text
        /// unchanged, as does an empty or null query, which is sent as an empty string.
        /// </summary>
        public async override Task<IEnumerable<TemplateSearchResult>> SearchTemplatesAsync(string query, TemplateSearchType searchType)
        {
            var client = GetClient<TemplateEditor_TemplatesClient>();

            query = query?.Trim() ?? string.Empty;
            if (query.Length > 0)
            {
                switch (searchType)
                {
                    case TemplateSearchType.StartsWith:
                        query = query + "%";
                        break;

                    case TemplateSearchType.Contains:
                        query = "%" + query + "%";
                        break;

                    case TemplateSearchType.EndsWith:
                        query = "%" + query;
                        break;
                }
            }

            var results = await client.SearchTemplatesAsync(query);
            // Results are sorted by name and materialized into a list so that
            // PopulateUserNameAsync can fill in user names on these same objects before they are
            // returned.
            var templateResults = results.Select(result => new TemplateSearchResult
            {
                Name = result.Name,
                // Creation Date comes in UTC, need to localize here.
                CreationDate = result.CreationDate.UtcDateTime.ToLocalTime(),
                UserId = result.UserId,
                TemplateId = result.TemplateId
            }).OrderBy(a => a.Name).ToList();

            await this.templateEditor.PopulateUserNameAsync(templateResults);

            return templateResults;
        }

        /// <summary>
        /// Always returns a record from the factory. When the API returns no template, the record
        /// keeps the factory's defaults and Loaded stays unset, so callers tell "not found" apart
        /// by Loaded rather than by null. forUpdate is passed through to the API, which also
        /// supplies the UpdateToken copied here.
        /// </summary>
        public override async Task<TemplateRecord> GetTemplateRecordAsync(Func<TemplateRecord> templateRecordFactory, Guid templateId, bool forUpdate = false)
        {
            if (templateRecordFactory == null)
                throw new ArgumentNullException(nameof(templateRecordFactory));

            var client = GetClient<TemplateEditor_TemplatesClient>();
            var templateRecord = templateRecordFactory();
            var template = await client.GetTemplateAsync(templateId, forUpdate).AllowingNull();

            if (template != null)
            {
                templateRecord.TemplateID = template.TemplateId;
                templateRecord.Name = template.Name;
                templateRecord.Description = template.Description;
                templateRecord.TemplateData = template.TemplateData;
                templateRecord.DataContract = template.DataContract;
                templateRecord.SystemFlag = template.SystemFlag;
                templateRecord.RetainHours = template.RetainHours;
                templateRecord.UpdateToken = template.UpdateToken;
                templateRecord.Loaded = true;
            }

            return templateRecord;
        }

        /// <summary>
        /// Uses an exact-name search. When templateId is given, a match on that same template is
        /// ignored, so renaming a template to its current name reports the name as available; any
        /// other template with the name makes it unavailable. Without an ID, any match makes the
        /// name unavailable.
        /// </summary>
        public override async Task<Boolean> IsTemplateNameAvailableAsync(String templateName, Guid? templateId)
        {
            var name = templateName;
            var templateResult = await SearchTemplatesAsync(name, TemplateSearchType.Exact);

            return templateId.HasValue
                    ? !templateResult.Where(template => template.TemplateId != templateId.Value).Any()
                    : !templateResult.Any();
        }

        /// <summary>
        /// Writes into the caller's attributes object and changes nothing when the API returns no
        /// document, so Populated keeps its earlier value in that case. A returned document sets
        /// Populated and copies the key, external flag, return-expected flag and return days.
        /// </summary>
        public async override Task LoadTemplateBusinessAttributesAsync(Guid templateId, ITemplateBusinessAttributes attributes, Boolean retrieveForUpdate = false)
        {
            var client = GetClient<TemplateEditor_TemplatesClient>();
            TemplateEditorTemplatesDocumentModel documentDetails = await client.GetTemplateDocumentAsync(templateId, retrieveForUpdate).AllowingNull();

            if (documentDetails != null)
            {
                attributes.Populated = true;
                attributes.DocumentKey = documentDetails.DocumentKey;
                attributes.ExternalFlag = documentDetails.External;
                attributes.ReturnExpectedFlag = documentDetails.ReturnExpected;
                attributes.ReturnDays = documentDetails.ReturnDays;

                // The update token is copied only when the document was read for update and the
                // server returned one. Otherwise SeltetecDataSetID keeps its previous value.
                if (retrieveForUpdate == true && string.IsNullOrEmpty(documentDetails.UpdateToken) == false)
                    attributes.SeltetecDataSetID = documentDetails.UpdateToken;
            }
        }

        /// <summary>
        /// Sends the template name and each dynamic parameter's name and value; a null parameter
        /// list becomes an empty list. The API returns the rendered output as Base64 text, which is
        /// decoded to bytes, and a null result yields null.
        /// </summary>
        public async override Task<byte[]> RenderTemplateAsync(TemplateRecord templateRecord, DynamicUIParameterList<DynamicUIParameter> parameters)
        {
            var client = GetClient<TemplateEditor_TemplatesClient>();

            var dynamicParamModelList = new List<TemplateEditorTemplatesDynamicParameterModel>();
            if (parameters != null)
            {
                foreach (var parameter in parameters)
                {
                    dynamicParamModelList.Add(new TemplateEditorTemplatesDynamicParameterModel
                    {
                        Name = parameter.Name,
                        Value = parameter.Value
                    });
                }
            }

            var inputModel = new TemplateEditorTemplatesRenderTemplateInputModel
            {
                CorrespondenceName = templateRecord.Name,
                DynamicParameters = dynamicParamModelList
            };

            var result = await client.RenderTemplateAsync(inputModel).AllowingNull();
            return (result != null ? Convert.FromBase64String(result.Data) : null);
        }

        /// <summary>
        /// A TemplateID of Guid.Empty marks a new template. New templates are sent with an empty
        /// ID, the fixed AssemblyClassID GUID and no update token; existing ones are sent with
        /// their ID, an empty AssemblyClassID and their current update token. With
        /// includeTemplateDocument false, TemplateData is sent as null. A null result throws
        /// InvalidOperationException.
        /// </summary>
        public async override Task SaveTemplateAsync(TemplateRecord template, Boolean includeTemplateDocument = true)
        {
            var client = GetClient<TemplateEditor_TemplatesClient>();
            bool isNewTemplate = template.TemplateID == Guid.Empty;
            var documentModel = new TemplateEditorTemplateModel
            {
                TemplateId = isNewTemplate ? Guid.Empty : template.TemplateID,
                AssemblyClassID = isNewTemplate ? new Guid("39cd899d-cf98-48be-92fc-70be7173e36c") : Guid.Empty,
                Name = template.Name,
                Description = template.Description,
                TemplateData = (includeTemplateDocument ? template.TemplateData : null),
                DataContract = template.DataContract,
                SystemFlag = template.SystemFlag,
                RetainHours = template.RetainHours,
                UpdateToken = (isNewTemplate ? null : template.UpdateToken),
            };

            var saveResult = await client.SaveTemplateAsync(documentModel).AllowingNull();

            if (saveResult == null)
            {
                throw new InvalidOperationException("Failed to save template.");
            }

            // Always update the template ID.
            template.TemplateID = saveResult.TemplateID;
            // Only update the UpdateToken if we've just created a new template.
            // Otherwise, the update token might be wrong if the template wasn't
            // updated because template data wasn't included.
            template.UpdateToken = (isNewTemplate ? saveResult.UpdateToken : template.UpdateToken);
        }

        /// <summary>
        /// Order matters: the template is saved first so that template.TemplateID holds the ID the
        /// server assigned, because the document, category link and EDM index models below all copy
        /// that ID. The detail save then sends the document attributes, category links to delete
        /// and create, and EDM indexes in one request, and returns the document key, throwing when
        /// the server returns none.
        /// </summary>
        public async override Task<Guid> SaveTemplateAsync(TemplateRecord template, TemplateBusinessAttributes businessAttributes, TemplateLegacyOptions legacyOptions, IEnumerable<TemplateCategory> persistedCategories, IEnumerable<TemplateCategory> selectedCategories, EdmIndexes edmIndexes, Boolean isNewTemplate)
        {
            var client = GetClient<TemplateEditor_TemplatesClient>();

            await SaveTemplateAsync(template);
            var inputModel = new TemplateEditorTemplatesSaveTemplateDetailInputModel
            {
                Document = CreateTemplateDocumentModelForSave(template, businessAttributes, legacyOptions),
                CategoryLinksToDelete = CreateTemplateCategoryLinkModelsForDelete(template, persistedCategories, selectedCategories),
                CategoryLinksToCreate = CreateTemplateCategoryLinkModelsForSave(template, persistedCategories, selectedCategories),
                EdmIndexes = CreateTemplateEdmIndexesModelForSave(template, edmIndexes)
            };

            var documentDetails = await client.SaveTemplateDetailAsync(inputModel).AllowingNull();
            var result = documentDetails?.DocumentKey
                ?? throw new InvalidOperationException("No documents information was returned by the server.");

            return result;
        }

        /// <summary>
        /// Return settings come from the legacy options. The existing document key and update token
        /// (held in SeltetecDataSetID) are sent only when the business attributes were populated
        /// from the server; otherwise the key is Guid.Empty and the token null.
        /// </summary>
        private TemplateEditorTemplatesDocumentModel CreateTemplateDocumentModelForSave(TemplateRecord template, TemplateBusinessAttributes businessAttributes, TemplateLegacyOptions legacyOptions)
        {
            return new TemplateEditorTemplatesDocumentModel
            {
                // Always use the empty document key for new documents.
                DocumentKey = (businessAttributes.Populated ? businessAttributes.DocumentKey : Guid.Empty),
                TemplateId = template.TemplateID,
                ReturnExpected = legacyOptions.ReturnExpected,
                ReturnDays = legacyOptions.ReturnDays,
                External = legacyOptions.ExternalDocument,
                UpdateToken = (businessAttributes.Populated ? businessAttributes.SeltetecDataSetID : null)
            };
        }

        /// <summary>
        /// Diffs by category ID: with persisted {A, B} and selected {B, C}, only A is returned,
        /// carrying its existing LinkID so the server can identify the link to remove. A category
        /// ID listed twice in either input makes ToDictionary throw.
        /// </summary>
        private List<TemplateEditorTemplateCategoryLinkModel> CreateTemplateCategoryLinkModelsForDelete(TemplateRecord template, IEnumerable<TemplateCategory> persistedCategories, IEnumerable<TemplateCategory> selectedCategories)
        {
            var persistedCategoriesDictionary = persistedCategories.ToDictionary(a => a.CategoryID, a => a);
            var inFormCategoriesDictionary = selectedCategories.ToDictionary(a => a.CategoryID, a => a);
            var categoryLinksToDelete = new List<TemplateEditorTemplateCategoryLinkModel>();

            // Find any persisted categories that are no longer in the selected category dictionary.
            foreach (var key in persistedCategoriesDictionary.Keys)
            {
                if (!inFormCategoriesDictionary.ContainsKey(key))
                {
                    var categoryLinkToDelete = new TemplateEditorTemplateCategoryLinkModel
                    {
                        TemplateCategoryLinkKey = persistedCategoriesDictionary[key].LinkID,
                        TemplateCategoryKey = persistedCategoriesDictionary[key].CategoryID,
                        TemplateId = template.TemplateID
                    };
                    categoryLinksToDelete.Add(categoryLinkToDelete);
                }
            }
            return categoryLinksToDelete;
        }

        /// <summary>
        /// The counterpart of the delete diff: with persisted {A, B} and selected {B, C}, only C is
        /// returned, with an empty link key because the link does not exist yet. A category ID
        /// listed twice in either input makes ToDictionary throw.
        /// </summary>
        private List<TemplateEditorTemplateCategoryLinkModel> CreateTemplateCategoryLinkModelsForSave(TemplateRecord template, IEnumerable<TemplateCategory> persistedCategories, IEnumerable<TemplateCategory> selectedCategories)
        {
            var persistedCategoriesDictionary = persistedCategories.ToDictionary(a => a.CategoryID, a => a);
            var inFormCategoriesDictionary = selectedCategories.ToDictionary(a => a.CategoryID, a => a);
            var categoryLinksToCreate = new List<TemplateEditorTemplateCategoryLinkModel>();

            // Find any selected categories that are not persisted categories.
            foreach (var key in inFormCategoriesDictionary.Keys)
            {
                if (!persistedCategoriesDictionary.ContainsKey(key))
                {
                    var categoryLinkToCreate = new TemplateEditorTemplateCategoryLinkModel
                    {
                        TemplateCategoryLinkKey = Guid.Empty,
                        TemplateCategoryKey = inFormCategoriesDictionary[key].CategoryID,
                        TemplateId = template.TemplateID
                    };
                    categoryLinksToCreate.Add(categoryLinkToCreate);
                }
            }
            return categoryLinksToCreate;
        }

        /// <summary>
        /// Returns null when there are no EDM indexes or no document type code, so nothing is sent
        /// for EDM in that case; otherwise the link key is sent as -1 together with the type code,
        /// template ID and document info key.
        /// </summary>
        private TemplateEditorTemplatesEdmIndexTemplateLinkModel CreateTemplateEdmIndexesModelForSave(TemplateRecord template, EdmIndexes edmIndexes)
        {
            if (edmIndexes == null || edmIndexes.EdmDocumentTypeCd == null)
            {
                return null;
            }

            return new TemplateEditorTemplatesEdmIndexTemplateLinkModel
            {
                EdmIndexTemplateLinkKey = -1,
                DocumentType = new CodeValue { Key = edmIndexes.EdmDocumentTypeCd.Value },
                TemplateId = template.TemplateID,
                EdmDocumentInfoKey = edmIndexes.EdmDocumentInfoKey
            };
        }

        /// <summary>
        /// Asks the server directly; this adapter applies no rule of its own.
        /// </summary>
        public override async Task<Boolean> CanDeleteTemplateAsync(Guid templateId)
        {
            var client = GetClient<TemplateEditor_TemplatesClient>();
            return await client.CanDeleteTemplateAsync(templateId);
        }

        public override async Task DeleteTemplateAsync(Guid templateId)
        {
            var client = GetClient<TemplateEditor_TemplatesClient>();
            await client.DeleteTemplateAsync(templateId);
        }

        /// <summary>
        /// The returned loader keeps the client created here for its later calls.
        /// </summary>
        public override TemplateCategoryLoader GetTemplateCategoryLoader()
        {
            var loadClient = GetClient<TemplateEditor_TemplatesClient>();
            return new PublicApiTemplateCategoryLoader(loadClient);
        }

        /// <summary>
        /// A null parent or category ID is sent as Guid.Empty. The key the server assigns is
        /// returned, and a null result or key throws InvalidOperationException.
        /// </summary>
        public override async Task<Guid> CreateTemplateCategoryAsync(Guid? parentTemplateCategoryKey, String description, String categoryName, Guid? categoryID = default(Guid?))
        {
            var client = GetClient<TemplateEditor_TemplatesClient>();
            var inputModel = new TemplateEditorTemplateCategoryModel
            {
                TemplateCategoryKey = categoryID ?? Guid.Empty, // Should be passed in empty.
                ParentTemplateCategoryKey = parentTemplateCategoryKey ?? Guid.Empty,
                TemplateCategoryName = categoryName,
                TemplateCategoryDescription = description
            };

            var createResult = await client.CreateTemplateCategoryAsync(inputModel).AllowingNull();
            var createdCategoryKey = createResult?.TemplateCategoryKey ?? throw new InvalidOperationException("Failed to create new category.");
            return createdCategoryKey;
        }

        /// <summary>
        /// Unlike the create call, a null parent key is passed on as null rather than converted to
        /// Guid.Empty. A false result from the server throws InvalidOperationException.
        /// </summary>
        public async override Task UpdateTemplateCategoryAsync(Guid templateCategoryKey, String categoryName, String description, Guid? parentTemplateCategoryKey = default(Guid?))
        {
            var client = GetClient<TemplateEditor_TemplatesClient>();
            var inputModel = new TemplateEditorTemplateCategoryModel
            {
                TemplateCategoryKey = templateCategoryKey,
                ParentTemplateCategoryKey = parentTemplateCategoryKey,
                TemplateCategoryName = categoryName,
                TemplateCategoryDescription = description
            };

            var success = await client.UpdateTemplateCategoryAsync(inputModel);
            if (!success)
            {
                throw new InvalidOperationException("Failed to update category.");
            }
        }

        /// <summary>
        /// Reports true only when no template category link refers to the category, so a category
        /// still linked to any template cannot be deleted.
        /// </summary>
        public async override Task<Boolean> CanDeleteTemplateCategoryAsync(Guid templateCategoryKey)
        {
            var client = GetClient<TemplateEditor_TemplatesClient>();
            var matchingCategoryLinks = await client.GetTemplateCategoryLinksByCategoryKeyAsync(templateCategoryKey);
            var result = !matchingCategoryLinks.Any();
            return result;
        }

        /// <summary>
        /// A false result from the server is turned into InvalidOperationException, so callers see
        /// failure as an exception rather than a return value.
        /// </summary>
        public async override Task DeleteTemplateCategoryAsync(Guid templateCategoryKey)
        {
            var client = GetClient<TemplateEditor_TemplatesClient>();
            var deleteResult = await client.DeleteTemplateCategoryAsync(templateCategoryKey);
            if (!deleteResult)
            {
                throw new InvalidOperationException("Failed to delete category.");
            }
        }

        /// <summary>
        /// Each code value becomes a key/name pair with the integer key first, as lookup lists
        /// expect.
        /// </summary>
        public async override Task<IEnumerable<KeyValuePair<int, string>>> GetCodeValuesAsync(string codeGroup)
        {
            var client = GetClient<TemplateEditor_CodeValuesClient>();
            var modelResults = await client.GetCodeValuesByGroupAsync(codeGroup);

            return modelResults.Select(codeValue => new KeyValuePair<int, string>(codeValue.Key, codeValue.Name));
        }

        public async override Task<IEnumerable<KeyValuePair<int, string>>> GetFundsAsync()
        {
            var client = GetClient<TemplateEditor_FundClient>();
            var funds = await client.GetFundsAsync();

            return funds.Select(fund => new KeyValuePair<int, string>(fund.FundKey, fund.FundName));
        }

        /// <summary>
        /// Returns the fund name taken from the fund the server returns for the key.
        /// </summary>
        public async override Task<string> GetFundNameAsync(int fundKey)
        {
            var client = GetClient<TemplateEditor_FundClient>();
            var fund = await client.GetFundAsync(fundKey);

            return fund.FundName;
        }

        /// <summary>
        /// All four criteria go to the server as given. An employer with no fund key gets FundKey 0
        /// in the returned record.
        /// </summary>
        public async override Task<IEnumerable<EmployerRecord>> SearchEmployerAsync(string employerName, string employerId, string employerFein, int? fundKey)
        {
            var client = GetClient<TemplateEditor_EmployerClient>();
            var resultModels = await client.SearchEmployersAsync(employerName, employerId, employerFein, fundKey);

            return resultModels.Select(employer => new EmployerRecord
            {
                Key = employer.EmployerKey,
                Name = employer.EmployerName,
                Id = employer.EmployerId,
                FEIN = employer.EmployerFEIN,
                FundKey = employer.FundKey ?? 0
            });
        }

        /// <summary>
        /// Returns the name taken from the employer the server returns for the key.
        /// </summary>
        public async override Task<string> GetEmployerNameAsync(int employerKey)
        {
            var client = GetClient<TemplateEditor_EmployerClient>();
            var employer = await client.GetEmployerAsync(employerKey);

            return employer.EmployerName;
        }

        /// <summary>
        /// The vendor type and category become their code keys, and a missing fund key becomes 0.
        /// </summary>
        public async override Task<IEnumerable<VendorRecord>> SearchVendorAsync(string businessName, string firstName, string lastName, int? fundKey)
        {
            var client = GetClient<TemplateEditor_VendorClient>();
            var resultModels = await client.SearchVendorsAsync(businessName, firstName, lastName, fundKey);

            return resultModels.Select(vendor => new VendorRecord
            {
                Name = vendor.VendorName,
                PartyKey = vendor.VendorPartyKey,
                AssocKey = vendor.VendorAssocKey,
                VendorTypeCd = vendor.VendorType.Key,
                VendorCategoryCd = vendor.VendorCategory.Key,
                FundKey = vendor.FundKey ?? 0
            });
        }

        /// <summary>
        /// Returns the name taken from the vendor the server returns for the key.
        /// </summary>
        public async override Task<string> GetVendorNameAsync(int vendorPartyKey)
        {
            var client = GetClient<TemplateEditor_VendorClient>();
            var vendor = await client.GetVendorAsync(vendorPartyKey);

            return vendor.VendorName;
        }

        /// <summary>
        /// Birth dates arrive in UTC and are converted to local time; a missing birth date becomes
        /// DateTime.MinValue. Role and status come from the participation type and party status
        /// names.
        /// </summary>
        public async override Task<IEnumerable<PersonRecord>> SearchPersonAsync(string firstName, string lastName, string ssn, string companyName, string tin)
        {
            var client = GetClient<TemplateEditor_ParticipantClient>();
            var resultModels = await client.SearchParticipantsAsync(firstName, lastName, ssn, companyName, tin);

            return resultModels.Select(participant => new PersonRecord
            {
                AccountKey = participant.AccountKey,
                AccountPartyKey = participant.AccountPartyKey,
                FundKey = participant.FundKey,
                Name = participant.Name,
                SSN = participant.Ssn,
                BirthDate = participant.BirthDate?.UtcDateTime.ToLocalTime() ?? DateTime.MinValue,
                FundName = participant.FundName,
                Role = participant.ParticipationType.Name,
                Status = participant.PartyStatus.Name
            });
        }

        /// <summary>
        /// Returns an empty string for a non-person participant instead of a name.
        /// </summary>
        public async override Task<string> GetPersonNameAsync(int accountPartyKey)
        {
            var client = GetClient<TemplateEditor_ParticipantClient>();
            var participant = await client.GetParticipantAsync(accountPartyKey);

            return participant.IsNonPerson ? "" : participant.ParticipantName;
        }

        /// <summary>
        /// Printer names are sorted alphabetically with the default string comparer.
        /// </summary>
        public async override Task<IEnumerable<string>> GetSystemPrinterNamesAsync()
        {
            var client = GetClient<TemplateEditor_PrintersClient>();
            var printers = await client.GetSystemPrintersAsync();

            return printers.Select(printer => printer.PrinterName).OrderBy(a => a);
        }

        /// <summary>
        /// Each call builds new indexes with new templates, EDM and code value clients;
        /// GetEdmIndexesAsync casts the result back to PublicApiEdmIndexes.
        /// </summary>
        public override EdmIndexes CreateEdmIndexes()
        {
            return new PublicApiEdmIndexes(
                    GetClient<TemplateEditor_TemplatesClient>(),
                    GetClient<TemplateEditor_EdmClient>(),
                    GetClient<TemplateEditor_CodeValuesClient>()
                );
        }

        /// <summary>
        /// Any exception from the lookup, whatever its cause, is reported as false, as is a null
        /// result, so this method never throws for a lookup failure.
        /// </summary>
        public async override Task<Boolean> EdmDocumentInfoKeyExistsAsync(int edmDocumentInfoKey)
        {
            var client = GetClient<TemplateEditor_EdmClient>();
            try
            {
                var documentInfo = await client.GetEdmDocumentInfoAsync(edmDocumentInfoKey);

                return (documentInfo != null);
            }
            catch { return false; }
        }

        /// <summary>
        /// Each document info is mapped with its document type reduced to the code key.
        /// </summary>
        public async override Task<IEnumerable<EdmDocumentInfo>> GetEdmDocumentInfoAsync(int edmDocumentTypeCd)
        {
            var client = GetClient<TemplateEditor_EdmClient>();
            var documentInfos = await client.GetEdmDocumentInfosAsync(edmDocumentTypeCd);

            return documentInfos.Select(info => new EdmDocumentInfo
            {
                EDMDocumentInfoKey = info.EdmDocumentInfoKey,
                DocumentName = info.DocumentName,
                FormNumber = info.FormNumber,
                EDMDocumentTypeCd = info.DocumentType.Key
            });
        }

        /// <summary>
        /// Relies on CreateEdmIndexes returning PublicApiEdmIndexes, whose LoadAsync fills it for
        /// the template before it is returned.
        /// </summary>
        public async override Task<EdmIndexes> GetEdmIndexesAsync(Guid templateId)
        {
            var edmIndexes = (PublicApiEdmIndexes)CreateEdmIndexes();
            await edmIndexes.LoadAsync(templateId);

            return edmIndexes;
        }

        /// <summary>
        /// Only the contract names are returned, in the order the server sends them.
        /// </summary>
        public async override Task<IEnumerable<string>> GetCorrespondenceBapContractsAsync()
        {
            var client = GetClient<TemplateEditor_TemplatesClient>();
            var contracts = await client.GetCorrespondenceBapContractsAsync();

            return contracts.Select(contract => contract.ContractName);
        }

        /// <summary>
        /// Returns true when the server returns a contract for the name and false when it returns
        /// null.
        /// </summary>
        public async override Task<bool> BapContractExistsAsync(string contractName)
        {
            var client = GetClient<TemplateEditor_TemplatesClient>();
            var contract = await client.GetCorrespondenceBapContractAsync(contractName);

            return (contract != null);
        }

        /// <summary>
        /// Runs contract discovery with the given parameters and turns the returned XML into a
        /// DataSet; a null parameter list sends no parameters, and a null result gives null.
        /// </summary>
        public async override Task<DataSet> ExecuteBapAsync(string contractName, DynamicUIParameterList<DynamicUIParameter> parameters)
        {
            var client = GetClient<TemplateEditor_TemplatesClient>();

            var dynamicParamModelList = new List<TemplateEditorTemplatesDynamicParameterModel>();
            if (parameters != null)
            {
                foreach (var parameter in parameters)
                {
                    dynamicParamModelList.Add(new TemplateEditorTemplatesDynamicParameterModel
                    {
                        Name = parameter.Name,
                        Value = parameter.Value
                    });
                }
            }

            var inputModel = new TemplateEditorTemplatesBapContractDiscoveryInputModel
            {
                ContractName = contractName,
                DynamicParameters = dynamicParamModelList
            };

            var result = await client.ExecuteCorrespondenceBapContractDiscoveryAsync(inputModel).AllowingNull();

            if (result != null)
            {
                // The reader rejects any document type declaration and resolves no external
                // resources, so only the XML text itself is read. Read moves the reader to the
                // first node before ReadXml consumes it, and XmlReadMode.Auto lets the DataSet use
                // an embedded schema or infer one from the data.
                using (var xmlTextReader = new XmlTextReader(new StringReader(result.XmlSerializedDataSet)))
                {
                    xmlTextReader.DtdProcessing = DtdProcessing.Prohibit;
                    xmlTextReader.XmlResolver = null;
                    xmlTextReader.Read();
                    var dataSet = new DataSet();
                    dataSet.ReadXml(xmlTextReader, XmlReadMode.Auto);
                    return dataSet;
                }
            }
            return null;
        }

        /// <summary>
        /// Builds the dialog parameters in three passes. It starts with the contract's own dynamic
        /// parameters. It then adds each context parameter that is a contract input but not a
        /// dynamic parameter. Finally it adds contract inputs that still have no parameter. Every
        /// added parameter gets a negative position counting down from -1, so three additions get
        /// -1, -2 and -3 in the order they are added.
        /// </summary>
        public async override Task<DynamicUIParameterList<DynamicUIParameter>> GetBapParameterDefinitionAsync(string contractName, SystemContextParameterList systemParameters)
        {
            var client = GetClient<TemplateEditor_TemplatesClient>();

            // Get the Contract Dynamic Parameters and populate into return object.
            var parameterModels = await client.GetBapContractDynamicParametersAsync(contractName);
            var parametersToReturn = new DynamicUIParameterList<DynamicUIParameter>(parameterModels);

            // Also get the Contract Inputs. This lets us detect the hidden "context" parameters to add to the dynamic parameters
            var contractInputModels = await client.GetBapContractInputsAsync(contractName);
            int dynId = -1;

            // Detect any context values
            foreach (SystemContextParameter parameter in systemParameters.ContextParameters)
            {
                // The name checks here are case sensitive: a context parameter is added only when
                // no dynamic parameter has exactly its name and some contract input does.
                if ((!parameterModels.Any(a => a.Name == parameter.Name)) && (contractInputModels.Any(a => a.Name == parameter.Name)))
                {
                    // Add it to the returned set of parameters
                    var dynParameter = new DynamicUIParameter
                    {
                        Id = Guid.NewGuid(),
                        Name = parameter.Name,
                        DataType = { Value = SeltetecDataTypeEnum.Int32 },
                        Category = DynamicUIParameterCategory.CustomDialog,
                        DisplayField = "CodeValue",
                        KeyField = "CodeKey",
                        DisplayName = parameter.ParamType.ToString(),
                        SubCategory = parameter.DialogType.ToString(),
                        Position = dynId--
                    };
                    parametersToReturn.Add(dynParameter);
                }
            }

            // Detect any client titled inputs
            List<String> clientTitledInputs = new List<String>();
            // This check ignores case, so an input named "fundkey" counts as covered by a
            // parameter named "FundKey" and is not added again.
            foreach (var input in contractInputModels)
            {
                if (!parametersToReturn.Any(a => String.Compare(a.Name, input.Name, true) == 0))
                {
                    clientTitledInputs.Add(input.Name);
                }
            }

            // Fix up each input parameter
            foreach (var inputName in clientTitledInputs)
            {
                // Input names ending in "Key" in any case become Int32 text boxes whether or not
                // they are optional. The display name gets a space before every capital except the
                // first character, so "AccountPartyKey" shows as "Account Party Key".
                if (System.Text.RegularExpressions.Regex.IsMatch(inputName, ".*Key$", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                {
                    // this is probably an int
                    var dynParameter = new DynamicUIParameter
                    {
                        Id = Guid.NewGuid(),
                        Name = inputName,
                        DataType = { Value = SeltetecDataTypeEnum.Int32 },
                        Category = DynamicUIParameterCategory.TextBox,
                        DisplayName = System.Text.RegularExpressions.Regex.Replace(inputName, "(?!^)([A-Z])", " $1"),
                        SubCategory = "",
                        Position = dynId--
                    };
                    parametersToReturn.Add(dynParameter);
                }
                else
                {
                    // Other inputs are added as string text boxes only when they are mandatory;
                    // optional ones are left out. This lookup matches the name exactly, including
                    // case.
                    var input = contractInputModels.Where(a => a.Name == inputName).FirstOrDefault();
                    if ((input != null) && (!input.Optional))
                    {
                        // This is a manadtory string
                        var dynParameter = new DynamicUIParameter
                        {
                            Id = Guid.NewGuid(),
                            Name = inputName,
                            DataType = { Value = SeltetecDataTypeEnum.String },
                            Category = DynamicUIParameterCategory.TextBox,
                            DisplayName = System.Text.RegularExpressions.Regex.Replace(inputName, "(?!^)([A-Z])", " $1"),
                            SubCategory = "",
                            Position = dynId--
                        };
                        parametersToReturn.Add(dynParameter);
                    }
                }

            }

            return parametersToReturn;
        }

        /// <summary>
        /// Returns the input names sorted alphabetically.
        /// </summary>
        public async override Task<IEnumerable<String>> GetFacadeContractInputNamesAsync(String contractName)
        {
            var client = GetClient<TemplateEditor_TemplatesClient>();
            var inputs = await client.GetFacadeContractInputsAsync(contractName);

            return inputs.Select(input => input.Name).OrderBy(a => a);
        }

        /// <summary>
        /// Only keys that have a value are sent, under the fixed names FundKey, AccountPartyKey,
        /// EmployerKey and VendorKey; with fundKey 5 and the rest null, one parameter, FundKey = 5,
        /// is sent. The XML result is read the same way as in ExecuteBapAsync, and a null result
        /// gives null.
        /// </summary>
        public async override Task<DataSet> ExecuteFacadeRetrieveAsync(string contractName, int? fundKey, int? accountPartyKey, int? employerKey, int? vendorKey)
        {
            var client = GetClient<TemplateEditor_TemplatesClient>();
            var parameters = new List<TemplateEditorTemplatesDynamicParameterModel>();
            if (fundKey != null)
            {
                parameters.Add(new TemplateEditorTemplatesDynamicParameterModel { Name = "FundKey", Value = fundKey.Value });
            }
            if (accountPartyKey != null)
            {
                parameters.Add(new TemplateEditorTemplatesDynamicParameterModel { Name = "AccountPartyKey", Value = accountPartyKey.Value });
            }
            if (employerKey != null)
            {
                parameters.Add(new TemplateEditorTemplatesDynamicParameterModel { Name = "EmployerKey", Value = employerKey.Value });
            }
            if (vendorKey != null)
            {
                parameters.Add(new TemplateEditorTemplatesDynamicParameterModel { Name = "VendorKey", Value = vendorKey.Value });
            }

            var inputModel = new TemplateEditorTemplatesFacadeContractRetrieveInputModel
            {
                ContractName = contractName,
                RetrieveParameters = parameters
            };

            var result = await client.ExecuteFacadeContractRetrieveAsync(inputModel).AllowingNull();

            if (result != null)
            {
                using (var xmlTextReader = new XmlTextReader(new StringReader(result.XmlSerializedDataSet)))
                {
                    xmlTextReader.DtdProcessing = DtdProcessing.Prohibit;
                    xmlTextReader.XmlResolver = null;
                    xmlTextReader.Read();
                    var dataSet = new DataSet();
                    dataSet.ReadXml(xmlTextReader, XmlReadMode.Auto);
                    return dataSet;
                }
            }
            return null;
        }

        /// <summary>
        /// Single throws unless the message holds exactly one request. That request's contract name
        /// and parameters, if any, are sent for individual correspondence processing.
        /// </summary>
        public async override Task SendRawFacadeMessageAsync(FacadeMessage message)
        {
            var request = message.Requests.Single();

            var client = GetClient<TemplateEditor_TemplatesClient>();

            var parameters = new List<TemplateEditorTemplatesDynamicParameterModel>();
            if (request.Parameters != null)
            {
                foreach (var parameter in request.Parameters)
                {
                    parameters.Add(new TemplateEditorTemplatesDynamicParameterModel { Name = parameter.Name, Value = parameter.Value });
                }
            }

            var inputModel = new TemplateEditorTemplatesProcessIndividualCorrespondenceInputModel
            {
                ContractName = request.ContractName,
                ExecuteParameters = parameters
            };

            await client.ProcessIndividualCorrespondenceAsync(inputModel);
        }

        /// <summary>
        /// Sends the target's existing document key and update token only when its business
        /// attributes were populated, and otherwise null for both, together with the new document
        /// built from the offline template's metadata and its online ID.
        /// </summary>
        public async override Task PromotionConfigureBusinessAttributeAsync(IOfflineTemplate offlineTemplate, OfflineTemplateBusinessAttributes businessAttributes, Boolean newTemplateInTarget)
        {
            var client = GetClient<TemplateEditor_TemplatesClient>();
            var inputModel = new TemplateEditorTemplatesPromoteDocumentInputModel
            {
                ExistingDocumentKey = businessAttributes.Populated ? businessAttributes.DocumentKey : default(Guid?),
                ExistingDocumentUpdateToken = businessAttributes.Populated ? businessAttributes.SeltetecDataSetID : null,
                NewDocument = new TemplateEditorTemplatesDocumentModel
                {
                    DocumentKey = offlineTemplate.Metadata.BusinessAttributes.DocumentKey,
                    TemplateId = offlineTemplate.OnlineID,
                    ReturnExpected = offlineTemplate.Metadata.BusinessAttributes.ReturnExpectedFlag,
                    ReturnDays = offlineTemplate.Metadata.BusinessAttributes.ReturnDays,
                    External = offlineTemplate.Metadata.BusinessAttributes.ExternalFlag
                }
            };

            await client.PromoteDocumentAsync(inputModel);
        }

        /// <summary>
        /// The indexes are set only when the offline metadata has a positive link key and a
        /// document type code; a null link key fails the comparison and leaves them unset.
        /// </summary>
        public async override Task PromotionConfigureEdmAsync(IOfflineTemplate offlineTemplate, Boolean newTemplateInTarget)
        {
            var inputModel = new TemplateEditorTemplatesPromoteEdmIndexesInputModel
            {
                TemplateId = offlineTemplate.OnlineID
            };

            // Also handle the case where we are over writing an existing template that no longer has EDM indexes set
            if ((offlineTemplate.Metadata.EDMIndexTemplateLinkKey > 0) && (offlineTemplate.Metadata.ImagingConfiguration.EdmDocumentTypeCd != null))
            {
                inputModel.EdmIndexes = new TemplateEditorTemplatesEdmIndexTemplateLinkModel
                {
                    EdmIndexTemplateLinkKey = offlineTemplate.Metadata.EDMIndexTemplateLinkKey.Value,
                    TemplateId = offlineTemplate.OnlineID,
                    DocumentType = new CodeValue { Key = offlineTemplate.Metadata.ImagingConfiguration.EdmDocumentTypeCd.Value },
                    EdmDocumentInfoKey = offlineTemplate.Metadata.ImagingConfiguration.EdmDocumentInfoKey,
                };
            }

            // Skip when this is a new template in target and there are no EDM Indexes to add
            if (!(newTemplateInTarget && (inputModel.EdmIndexes == null)))
            {
                var client = GetClient<TemplateEditor_TemplatesClient>();
                await client.PromoteEdmIndexesAsync(inputModel);
            }
        }

        /// <summary>
        /// For a template new in the target, every offline category becomes a link to create.
        /// Otherwise the categories currently linked online are loaded through the editor's
        /// adapter, keyed by category ID, and diffed against the offline set. Links to delete carry
        /// the online link and category keys, and links to create carry the offline TemplateLinkID.
        /// </summary>
        public async override Task PromotionConfigureTemplateLinksAsync(IOfflineTemplate offlineTemplate, Boolean newTemplateInTarget)
        {
            IEnumerable<OfflineTemplateCategory> categoriesToInsert = null;
            var targetCategories = offlineTemplate.Metadata.Categories;

            var inputModel = new TemplateEditorTemplatesPromoteTemplateCategoriesInputModel
            {
                CategoryLinksToDelete = new List<TemplateEditorTemplateCategoryLinkModel>(),
                CategoryLinksToCreate = new List<TemplateEditorTemplateCategoryLinkModel>()
            };

            if (!newTemplateInTarget)
            {
                // Get the categories assigned to the template online
                var persistedCategories = await this.templateEditor.GetAdapter().GetTemplateCategoryLoader().GetTemplateCategoriesAsync(offlineTemplate.OnlineID, false);

                // Delete any categories that are no longer in the template
                var inPersistentCategoriesNotInFormSet = persistedCategories.Where(c => targetCategories.Any(t => t.CategoryID == c.Key) == false).Select(c => c.Key);
                // This query is lazy and is evaluated by the loop below, after the persisted
                // categories have been loaded.
                categoriesToInsert = targetCategories.Where(c => !persistedCategories.ContainsKey(c.CategoryID));

                foreach (var categoryIDToRemove in inPersistentCategoriesNotInFormSet)
                {
                    inputModel.CategoryLinksToDelete.Add(new TemplateEditorTemplateCategoryLinkModel
                    {
                        TemplateCategoryLinkKey = persistedCategories[categoryIDToRemove].LinkID,
                        TemplateCategoryKey = persistedCategories[categoryIDToRemove].CategoryID
                    });
                }
            }
            else
            {
                categoriesToInsert = targetCategories;
            }

            foreach (var category in categoriesToInsert)
            {
                inputModel.CategoryLinksToCreate.Add(new TemplateEditorTemplateCategoryLinkModel
                {
                    TemplateCategoryLinkKey = category.TemplateLinkID,
                    TemplateCategoryKey = category.CategoryID,
                    TemplateId = offlineTemplate.OnlineID,
                });
            }

            // Only call the client API if we have to
            if (inputModel.CategoryLinksToDelete.Any() || inputModel.CategoryLinksToCreate.Any())
            {
                var client = GetClient<TemplateEditor_TemplatesClient>();
                await client.PromoteTemplateCategoriesAsync(inputModel);
            }
        }

        /// <summary>
        /// An empty or null update token marks a new template in the target, which is then sent
        /// with the fixed AssemblyClassID GUID and no token; an existing one is sent with an empty
        /// AssemblyClassID and the given token. Both cases keep the offline template's online ID
        /// and send its raw document as Base64 text.
        /// </summary>
        public async override Task PromotionInsertOrUpdateTemplateAsync(IOfflineTemplate offlineTemplate, string updateToken)
        {
            var client = GetClient<TemplateEditor_TemplatesClient>();
            bool isNewTemplate = String.IsNullOrEmpty(updateToken);
            var inputModel = new TemplateEditorTemplateModel
            {
                TemplateId = offlineTemplate.OnlineID,
                AssemblyClassID = (isNewTemplate ? new Guid("39cd899d-cf98-48be-92fc-70be7173e36c") : Guid.Empty),
                Name = offlineTemplate.Metadata.Name,
                Description = offlineTemplate.Metadata.Description,
                TemplateData = Convert.ToBase64String(offlineTemplate.RawDocument),
                DataContract = offlineTemplate.Metadata.DataContract,
                SystemFlag = offlineTemplate.Metadata.SystemFlag,
                RetainHours = offlineTemplate.Metadata.RetainHours,
                UpdateToken = (isNewTemplate ? null : updateToken),
            };

            await client.SaveTemplateAsync(inputModel);
        }
    }
}
