// Stands in for the back end's Public API: the routes the add-in's Public API clients call (listed in their
// WebApiClientBase.cs), each answered through the Facade contracts that the Facade stand-in's service serves
// over its store, on behalf of the user of the bearer token. A request without a valid access token of the
// sign-in stand-in is refused with 401; "not found" is 204, except for a BAP contract by name (JSON null).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Xml.Linq;
using FacadeServer;
using Talmevio.Seltetec.Facade.Interface;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients;

namespace PublicApiServer
{
    public class PublicApi
    {
        public const string RoutePrefix = "api/template-editor/";

        private const string AssemblyClassId = "39cd899d-cf98-48be-92fc-70be7173e36c";
        private const int DocumentHistoryOptionCd = 80707;
        private static readonly object NoContent = new object();

        private readonly FacadeService facade;
        private readonly SignIn signIn;
        private readonly List<Route> routes = new List<Route>();

        public PublicApi(FacadeService facade, SignIn signIn)
        {
            this.facade = facade;
            this.signIn = signIn;

            Add("GET", "users", call => Rows(call, "AppUser", Request("AppUser"))
                .Select(row => new TemplateEditorUserModel { UserId = Field<int>(row, "SeltetecUserId"), DisplayName = Field<string>(row, "DisplayName") }).ToList());
            Add("GET", "templates", SearchTemplates);
            Add("POST", "templates", SaveTemplate);
            Add("POST", "templates/detail", SaveTemplateDetail);
            Add("POST", "templates/render", RenderTemplate);
            Add("GET", "templates/{templateId}", GetTemplate);
            Add("DELETE", "templates/{templateId}", DeleteTemplate);
            Add("GET", "templates/{templateId}/can-delete", call => Send(call,
                    Request("DistributionHistory_TempId", "Retrieve", null, "TemplateID", call.Key("templateId")),
                    Request("EventAssociation", "Retrieve", "EventAssociation", "LinkType", 0, "LinkKey", call.Key("templateId")),
                    Request("TemplatePackageCRUD", "Retrieve", "TemplatePackageLink", "TemplateID", call.Key("templateId")))
                .All(response => response.Body.Tables[0].Rows.Count == 0));
            Add("GET", "templates/{templateId}/document", GetTemplateDocument);
            Add("GET", "templates/{templateId}/edm-index-link", GetEdmIndexTemplateLink);
            Add("GET", "templates/{templateId}/category-links", call => CategoryLinks(call, "TemplateID", call.Key("templateId")));
            Add("GET", "template-categories", call => Rows(call, "TemplateCategory", Request("Template Category", "Retrieve", "TemplateCategory"))
                .Select(row => new TemplateEditorTemplateCategoryModel
                {
                    TemplateCategoryKey = Field<Guid>(row, "TemplateCategoryKey"),
                    ParentTemplateCategoryKey = Field<Guid?>(row, "ParentTemplateCategoryKey"),
                    TemplateCategoryName = Field<string>(row, "TemplateCategoryName"),
                    TemplateCategoryDescription = Field<string>(row, "Description")
                }).ToList());
            Add("POST", "template-categories", call => new TemplateEditorTemplatesCreateTemplateCategoryResultModel
            {
                TemplateCategoryKey = Field<Guid>(Send(call, CategoryRequest("Create", call.Read<TemplateEditorTemplateCategoryModel>()))[0].Body.Tables["TemplateCategory"].Rows[0], "TemplateCategoryKey")
            });
            Add("PUT", "template-categories", call => Send(call, CategoryRequest("Update", call.Read<TemplateEditorTemplateCategoryModel>())) != null);
            Add("DELETE", "template-categories/{templateCategoryKey}", call =>
                Send(call, Request("Template Category", "Delete", "TemplateCategory", "TemplateCategoryKey", call.Key("templateCategoryKey"))) != null);
            Add("GET", "template-categories/{templateCategoryKey}/template-links", call => CategoryLinks(call, "TemplateCategoryKey", call.Key("templateCategoryKey")));
            Add("GET", "bap-contracts", call => BapContracts(call, null).Select(row => new TemplateEditorTemplatesBapContractModel { ContractName = Field<string>(row, "ContractName") }).ToList());
            Add("POST", "bap-contracts/discovery", ExecuteBapContractDiscovery);
            Add("GET", "bap-contracts/{contractName}", call => BapContracts(call, call.Values["contractName"])
                .Select(row => new TemplateEditorTemplatesBapContractModel { ContractName = Field<string>(row, "ContractName") }).FirstOrDefault());
            Add("GET", "bap-contracts/{contractName}/inputs", call => ContractDiscovery(call, "ContractInputs")
                .Select(row => new TemplateEditorTemplatesBapContractInputModel { Name = Field<string>(row, "Name"), Optional = Field<bool>(row, "Optional") }).ToList());
            Add("GET", "bap-contracts/{contractName}/dynamic-parameters", call => ContractDiscovery(call, "DynamicParameters")
                .Select(row => new TemplateEditorTemplatesBapContractDynamicParameterModel
                {
                    Id = Field<Guid>(row, "Id"),
                    DependentId = Field<Guid?>(row, "DependentId"),
                    Name = Field<string>(row, "Name"),
                    DisplayName = Field<string>(row, "DisplayName"),
                    DataType = Field<string>(row, "DataType"),
                    Category = Field<string>(row, "Category"),
                    SubCategory = Field<string>(row, "SubCategory"),
                    DisplayField = Field<string>(row, "DisplayField"),
                    KeyField = Field<string>(row, "KeyField"),
                    FilterField = Field<string>(row, "FilterField"),
                    Position = Field<int>(row, "Position")
                }).ToList());
            Add("GET", "facade-contracts/{contractName}/inputs", call => ContractDiscovery(call, "ContractInputs")
                .Select(row => new TemplateEditorTemplatesFacadeContractInputModel { Name = Field<string>(row, "Name") }).ToList());
            Add("POST", "facade-contracts/retrieve", call =>
            {
                TemplateEditorTemplatesFacadeContractRetrieveInputModel input = call.Read<TemplateEditorTemplatesFacadeContractRetrieveInputModel>();
                return new TemplateEditorTemplatesFacadeContractRetrieveResultModel { XmlSerializedDataSet = Xml(Send(call, WithParameters(Request(input.ContractName), "", input.RetrieveParameters))[0].Body) };
            });
            Add("POST", "correspondence/individual", call =>
            {
                TemplateEditorTemplatesProcessIndividualCorrespondenceInputModel input = call.Read<TemplateEditorTemplatesProcessIndividualCorrespondenceInputModel>();
                Send(call, WithParameters(new FacadeRequest(input.ContractName), "", input.ExecuteParameters));
                return NoContent;
            });
            Add("POST", "promotion/document", PromoteDocument);
            Add("POST", "promotion/template-categories", call =>
            {
                TemplateEditorTemplatesPromoteTemplateCategoriesInputModel input = call.Read<TemplateEditorTemplatesPromoteTemplateCategoriesInputModel>();
                return Send(call, LinkRequests(input.CategoryLinksToDelete, input.CategoryLinksToCreate).ToArray()) != null;
            });
            Add("POST", "promotion/edm-indexes", call =>
            {
                TemplateEditorTemplatesPromoteEdmIndexesInputModel input = call.Read<TemplateEditorTemplatesPromoteEdmIndexesInputModel>();
                return Send(call, EdmRequests(input.TemplateId, input.EdmIndexes).ToArray()) != null;
            });
            Add("GET", "code-values", call => Rows(call, "CodeValues", Request("CodeValues", "Retrieve", null, "CodeGroupName", call.Text("codeGroup")))
                .Select(row => new TemplateEditorCodeValueModel { Key = Field<int>(row, "CodeKey"), Name = Field<string>(row, "CodeValue") }).ToList());
            Add("GET", "code-values/{codeValueKey}", call => Found(Rows(call, "CodeValues", Request("CodeValues", "Retrieve", null, "CodeKey", call.Number("codeValueKey")))
                .Select(row => new TemplateEditorCodeValueModel { Key = Field<int>(row, "CodeKey"), Name = Field<string>(row, "CodeValue") })));
            Add("GET", "funds", call => Rows(call, "Fund", Request("Fund"))
                .Select(row => new TemplateEditorFundModel { FundKey = Field<int>(row, "FundKey"), FundName = Field<string>(row, "FundName") }).ToList());
            Add("GET", "funds/{fundKey}", call => Found(Rows(call, "Fund", Request("Fund", "Retrieve", null, "FundKey", call.Number("fundKey")))
                .Select(row => new TemplateEditorFundModel { FundKey = Field<int>(row, "FundKey"), FundName = Field<string>(row, "FundName") })));
            Add("GET", "employers", call => Rows(call, "SearchEmployer", Request("SearchEmployer", "Retrieve", null,
                    "EmployerName", call.Text("employerName"), "EmployerID", call.Text("employerId"), "EmployerFEIN", call.Text("employerFein"), "FundKey", call.Text("fundKey")))
                .Select(row => new TemplateEditorEmployerSearchResultModel
                {
                    EmployerKey = Field<int>(row, "EmployerKey"),
                    EmployerName = Field<string>(row, "EmployerName"),
                    EmployerId = Field<string>(row, "EmployerID"),
                    EmployerFEIN = Field<string>(row, "EmployerFEIN"),
                    FundKey = Field<int?>(row, "FundKey")
                }).ToList());
            Add("GET", "employers/{employerKey}", call => Found(Rows(call, "Employer", Request("Employer", "Retrieve", null, "EmployerKey", call.Number("employerKey")))
                .Select(row => new TemplateEditorEmployerModel { EmployerName = Field<string>(row, "EmployerName") })));
            Add("GET", "vendors", call => Rows(call, "SearchVendor", Request("SearchVendor", "Retrieve", null,
                    "Name", call.Text("businessName"), "FirstName", call.Text("firstName"), "LastName", call.Text("lastName"), "FundKey", call.Text("fundKey")))
                .Select(row => new TemplateEditorVendorSearchResultModel
                {
                    VendorName = Field<string>(row, "Name"),
                    VendorPartyKey = Field<int>(row, "VendorPartyKey"),
                    VendorAssocKey = Field<int>(row, "VendorAssocKey"),
                    VendorType = new CodeValue { Key = Field<int>(row, "VendorTypeCd") },
                    VendorCategory = new CodeValue { Key = Field<int>(row, "VendorCategoryCd") },
                    FundKey = Field<int?>(row, "FundKey")
                }).ToList());
            Add("GET", "vendors/{vendorPartyKey}", call => Found(Send(call, Request("Vendor", "Retrieve", "Vendor", "VendorPartyKey", call.Number("vendorPartyKey")))[0].Body.Tables
                .Cast<DataTable>().Where(table => table.Rows.Count > 0)
                .Select(table => new TemplateEditorVendorModel { VendorName = Convert.ToString(table.Rows[0][0]), VendorPartyKey = call.Number("vendorPartyKey") })));
            Add("GET", "participants", SearchParticipants);
            Add("GET", "participants/{accountPartyKey}", call => Found(Rows(call, "Person", Request("PersonNonPersonForAccountParty", "Retrieve", null, "AccountPartyKey", call.Number("accountPartyKey")))
                .Select(row => new TemplateEditorParticipantModel { ParticipantName = Field<string>(row, "CompositeName") })));
            Add("GET", "printers", call => Rows(call, "PrinterList", Request("SystemPrinters"))
                .Select(row => new TemplateEditorPrinterModel { PrinterName = Field<string>(row, "PrinterList") }).ToList());
            Add("GET", "edm/document-infos", call => EdmDocumentInfos(call, "AssociatedEDMDocumentTypeCd", call.Text("documentTypeCd")).ToList());
            Add("GET", "edm/document-infos/{edmDocumentInfoKey}", call => Found(EdmDocumentInfos(call, "EDMDocumentInfoKey", call.Number("edmDocumentInfoKey"))));
            Add("GET", "permissions", call => new TemplateEditorAccessInfo
            {
                PermissionXml = (string)Rows(call, "seltetec:DiscoverAccess", Request("Seltetec:DiscoverAccess", "Retrieve", null, "seltetecUserId", call.UserId, "resource", call.Text("resourceRoot"), "depth", -1)).First()[0]
            });
        }

        /// <summary>
        /// Runs the route matching the method and path (below RoutePrefix) for the user of the bearer token.
        /// </summary>
        public void Handle(HttpListenerContext context, string path)
        {
            string authorization = context.Request.Headers["Authorization"];
            Dictionary<string, JsonElement> claims = authorization != null && authorization.StartsWith("Bearer ") ? signIn.Validate(authorization.Substring(7), "access") : null;
            if (claims == null)
            {
                context.Response.Headers["WWW-Authenticate"] = "Bearer";
                Program.Write(context.Response, 401, "text/plain", "A valid access token is required.");
                return;
            }

            string[] segments = path.Split('/');
            foreach (Route route in routes)
            {
                Dictionary<string, string> values = route.Match(context.Request.HttpMethod, segments);
                if (values != null)
                {
                    Call call = new Call { UserId = claims["seltetec_user_id"].GetInt32(), Values = values, Query = context.Request.QueryString, Body = Program.ReadBody(context.Request) };
                    object result;
                    try
                    {
                        result = route.Handler(call);
                    }
                    catch (FacadeErrorException ex)
                    {
                        Program.Write(context.Response, 400, "text/plain", ex.Message);
                        return;
                    }

                    if (result == NoContent)
                    {
                        context.Response.StatusCode = 204;
                    }
                    else
                    {
                        Program.Write(context.Response, 200, "application/json", JsonSerializer.Serialize(result, result?.GetType() ?? typeof(object)));
                    }

                    return;
                }
            }

            Program.Write(context.Response, 404, "text/plain", "No such route.");
        }

        private object SearchTemplates(Call call)
        {
            return Rows(call, "Template", Request("TemplateList_BasicInfo", "Retrieve", null, "AssemblyClassID", AssemblyClassId, "Name", call.Text("query")))
                .Select(row => new TemplateEditorTemplateSearchResultModel
                {
                    TemplateId = Field<Guid>(row, "TemplateID"),
                    Name = Field<string>(row, "Name"),
                    CreationDate = Field<DateTimeOffset>(row, "CreateDate").ToUniversalTime(),
                    UserId = Field<int>(row, "UserID")
                }).ToList();
        }

        private object GetTemplate(Call call)
        {
            DataSet body = Send(call, Request("Template", "Retrieve", null, "TemplateID", call.Key("templateId"), "CacheResults", call.ForUpdate ? (object)true : null))[0].Body;
            DataRow row = body.Tables["Template"]?.Rows.Cast<DataRow>().FirstOrDefault();
            if (row == null)
            {
                return NoContent;
            }

            return new TemplateEditorTemplateModel
            {
                TemplateId = Field<Guid>(row, "TemplateID"),
                AssemblyClassID = Field<Guid>(row, "AssemblyClassID"),
                Name = Field<string>(row, "Name"),
                Description = Field<string>(row, "Description"),
                TemplateData = Field<string>(row, "TemplateData"),
                DataContract = Field<string>(row, "DataContract"),
                SystemFlag = Field<bool>(row, "SystemFlag"),
                RetainHours = Field<int>(row, "RetainHours"),
                UpdateToken = UpdateToken(body)
            };
        }

        /// <summary>
        /// Creates the template when no template has its id (an empty id, or a promoted template new to this
        /// server), else updates it; a template sent without TemplateData keeps its stored document.
        /// </summary>
        private object SaveTemplate(Call call)
        {
            TemplateEditorTemplateModel template = call.Read<TemplateEditorTemplateModel>();
            bool exists = template.TemplateId != Guid.Empty && Rows(call, "Template", Request("Template", "Retrieve", "Template", "TemplateID", template.TemplateId)).Any();
            FacadeRequest request = Request("Template", exists ? "Update" : "Create", "Template", "TemplateID", template.TemplateId, "Name", template.Name, "Description", template.Description,
                "TemplateData", template.TemplateData, "DataContract", template.DataContract, "SystemFlag", template.SystemFlag, "RetainHours", template.RetainHours);
            if (!exists)
            {
                request.Parameters.AddWithValue("AssemblyClassID", template.AssemblyClassID == Guid.Empty ? AssemblyClassId : template.AssemblyClassID.ToString());
                request.Parameters.AddWithValue("UserID", call.UserId);
                request.Parameters.AddWithValue("CreateDate", DateTime.Now);
            }

            DataSet body = Send(call, request)[0].Body;
            return new TemplateEditorTemplatesSaveTemplateResultModel { TemplateID = Field<Guid>(body.Tables["Template"].Rows[0], "TemplateID"), UpdateToken = UpdateToken(body) };
        }

        private object DeleteTemplate(Call call)
        {
            Guid templateId = call.Key("templateId");
            if (!Rows(call, "Template", Request("Template", "Retrieve", "Template", "TemplateID", templateId)).Any())
            {
                return false;
            }

            Send(call, new[]
            {
                Request("Template", "Delete", "Template", "TemplateID", templateId),
                Request("Documents", "Delete", "Documents", "TemplateID", templateId),
                Request("Template Category", "Delete", "TemplateCategoryLink", "TemplateID", templateId)
            }.Concat(EdmRequests(templateId, null)).ToArray());
            return true;
        }

        private object GetTemplateDocument(Call call)
        {
            DataSet body = Send(call, Request("Documents", "Retrieve", null, "TemplateID", call.Key("templateId"), "CacheResults", call.ForUpdate ? (object)true : null))[0].Body;
            DataRow row = body.Tables["Documents"]?.Rows.Cast<DataRow>().FirstOrDefault();
            if (row == null)
            {
                return NoContent;
            }

            return new TemplateEditorTemplatesDocumentModel
            {
                DocumentKey = Field<Guid>(row, "DocumentKey"),
                TemplateId = Field<Guid>(row, "TemplateID"),
                External = Field<bool>(row, "ExternalFlag"),
                ReturnExpected = Field<bool>(row, "ReturnExpectedFlag"),
                ReturnDays = Field<int>(row, "ReturnDays"),
                UpdateToken = UpdateToken(body)
            };
        }

        private object GetEdmIndexTemplateLink(Call call)
        {
            return Found(Rows(call, "EDMIndexTemplateLink", Request("EDMIndexTemplateLink", "Retrieve", "EDMIndexTemplateLink", "TemplateID", call.Key("templateId")))
                .Select(row => new TemplateEditorTemplatesEdmIndexTemplateLinkModel
                {
                    EdmIndexTemplateLinkKey = Field<int>(row, "EDMIndexTemplateLinkKey"),
                    TemplateId = Field<Guid>(row, "TemplateID"),
                    DocumentType = row.IsNull("EDMDocumentTypeCd") ? null : new CodeValue { Key = Field<int>(row, "EDMDocumentTypeCd") },
                    EdmDocumentInfoKey = Field<int?>(row, "EDMDocumentInfoKey")
                }));
        }

        /// <summary>
        /// Saves the template's document (created when it has none yet), its category links and its EDM link
        /// (none when EdmIndexes is null) in one message.
        /// </summary>
        private object SaveTemplateDetail(Call call)
        {
            TemplateEditorTemplatesSaveTemplateDetailInputModel input = call.Read<TemplateEditorTemplatesSaveTemplateDetailInputModel>();
            bool exists = input.Document.DocumentKey != Guid.Empty && Rows(call, "Documents", Request("Documents", "Retrieve", null, "DocumentKey", input.Document.DocumentKey)).Any();
            FacadeResponseCollection responses = Send(call, new[] { DocumentRequest(exists ? "Update" : "Create", input.Document) }
                .Concat(LinkRequests(input.CategoryLinksToDelete, input.CategoryLinksToCreate))
                .Concat(EdmRequests(input.Document.TemplateId, input.EdmIndexes)).ToArray());
            return new TemplateEditorTemplatesSaveTemplateDetailResultModel { DocumentKey = Field<Guid>(responses[0].Body.Tables["Documents"].Rows[0], "DocumentKey") };
        }

        /// <summary>
        /// The stored template of the correspondence name, merged with the data of its contract for the
        /// parameters sent.
        /// </summary>
        private object RenderTemplate(Call call)
        {
            TemplateEditorTemplatesRenderTemplateInputModel input = call.Read<TemplateEditorTemplatesRenderTemplateInputModel>();
            DataRow template = Rows(call, "Template", Request("Template", "Retrieve", "Template", "Name", input.CorrespondenceName)).FirstOrDefault();
            if (template == null)
            {
                return NoContent;
            }

            FacadeRequest request = Request("RenderIndividualCorrespondence", "Execute", null, "TemplateID", template["TemplateID"], "CorrespondenceName", input.CorrespondenceName);
            DataTable document = Send(call, WithParameters(request, "DataQueryParameters$", input.DynamicParameters))[0].Body.Tables["Document"];
            return new TemplateEditorTemplatesRenderTemplateResultModel { Data = Field<string>(document.Rows[0], "Data") };
        }

        private object ExecuteBapContractDiscovery(Call call)
        {
            TemplateEditorTemplatesBapContractDiscoveryInputModel input = call.Read<TemplateEditorTemplatesBapContractDiscoveryInputModel>();
            if (!BapContracts(call, input.ContractName).Any())
            {
                return NoContent;
            }

            FacadeRequest request = Request("seltetec:CorrespondenceContractDiscovery", "Execute", null, "ContractName", input.ContractName);
            return new TemplateEditorTemplatesBapContractDiscoveryResultModel { XmlSerializedDataSet = Xml(Send(call, WithParameters(request, "", input.DynamicParameters))[0].Body) };
        }

        /// <summary>
        /// Replaces the target's document of a promoted template by the one promoted.
        /// </summary>
        private object PromoteDocument(Call call)
        {
            TemplateEditorTemplatesPromoteDocumentInputModel input = call.Read<TemplateEditorTemplatesPromoteDocumentInputModel>();
            List<FacadeRequest> requests = new List<FacadeRequest>();
            if (input.ExistingDocumentKey is Guid existingDocumentKey && existingDocumentKey != Guid.Empty)
            {
                requests.Add(Request("Documents", "Delete", "Documents", "DocumentKey", existingDocumentKey));
            }

            requests.Add(DocumentRequest("Create", input.NewDocument));
            return Send(call, requests.ToArray()) != null;
        }

        private object SearchParticipants(Call call)
        {
            Dictionary<int, string> codeValues = Rows(call, "CodeValues", Request("CodeValues"))
                .GroupBy(row => Field<int>(row, "CodeKey")).ToDictionary(group => group.Key, group => Field<string>(group.First(), "CodeValue"));
            return Rows(call, "SearchAccountParty", Request("SearchPerson", "Retrieve", null,
                    "FirstName", call.Text("firstName"), "LastName", call.Text("lastName"), "SSN", call.Text("ssn"), "Name", call.Text("companyName"), "TIN", call.Text("tin")))
                .Select(row => new TemplateEditorParticipantSearchParticipantsResultModel
                {
                    AccountKey = Field<int>(row, "AccountKey"),
                    AccountPartyKey = Field<int>(row, "AccountPartyKey"),
                    FundKey = Field<int>(row, "FundKey"),
                    Name = Field<string>(row, "Name"),
                    Ssn = Field<string>(row, "SSN"),
                    BirthDate = Field<DateTimeOffset?>(row, "BirthDate"),
                    FundName = Field<string>(row, "FundName"),
                    ParticipationType = CodeValue(codeValues, Field<int>(row, "ParticipationTypeCd")),
                    PartyStatus = CodeValue(codeValues, Field<int>(row, "PartyStatusCd"))
                }).ToList();
        }

        private List<TemplateEditorTemplateCategoryLinkModel> CategoryLinks(Call call, string parameterName, Guid key)
        {
            return Rows(call, "TemplateCategoryLink", Request("Template Category", "Retrieve", "TemplateCategoryLink", parameterName, key))
                .Select(row => new TemplateEditorTemplateCategoryLinkModel
                {
                    TemplateCategoryLinkKey = Field<Guid>(row, "TemplateCategoryLinkKey"),
                    TemplateCategoryKey = Field<Guid>(row, "TemplateCategoryKey"),
                    TemplateId = Field<Guid>(row, "TemplateID")
                }).ToList();
        }

        /// <summary>
        /// The correspondence BAP contracts, or the one of the name given.
        /// </summary>
        private IEnumerable<DataRow> BapContracts(Call call, string contractName)
        {
            return Rows(call, "BapContract", Request("BapContract", "Retrieve", null, "ContractType", 1, "Category", "Correspondence", "ContractName", contractName));
        }

        private IEnumerable<DataRow> ContractDiscovery(Call call, string tableName)
        {
            return Rows(call, tableName, Request("seltetec:SingleContractDiscovery", "Execute", null, "ContractName", call.Values["contractName"]));
        }

        private IEnumerable<TemplateEditorEdmDocumentInfoModel> EdmDocumentInfos(Call call, string parameterName, object value)
        {
            return Rows(call, "EDMDocumentInfo", Request("EDMDocumentInfo", "Retrieve", null, parameterName, value))
                .Select(row => new TemplateEditorEdmDocumentInfoModel
                {
                    EdmDocumentInfoKey = Field<int>(row, "EDMDocumentInfoKey"),
                    DocumentName = Field<string>(row, "DocumentName"),
                    FormNumber = Field<string>(row, "FormNumber"),
                    DocumentType = new CodeValue { Key = Field<int>(row, "AssociatedEDMDocumentTypeCd") }
                });
        }

        private static FacadeRequest CategoryRequest(string actionType, TemplateEditorTemplateCategoryModel category)
        {
            return Request("Template Category", actionType, "TemplateCategory", "TemplateCategoryKey", category.TemplateCategoryKey, "ParentTemplateCategoryKey", category.ParentTemplateCategoryKey,
                "Description", category.TemplateCategoryDescription, "TemplateCategoryName", category.TemplateCategoryName);
        }

        private static FacadeRequest DocumentRequest(string actionType, TemplateEditorTemplatesDocumentModel document)
        {
            return Request("Documents", actionType, "Documents", "DocumentKey", document.DocumentKey, "TemplateID", document.TemplateId, "ExternalFlag", document.External,
                "ReturnExpectedFlag", document.ReturnExpected, "ReturnDays", document.ReturnDays,
                "OriginalEntryDate", actionType == "Create" ? (object)DateTime.Now : null, "DocumentHistoryOptionCd", actionType == "Create" ? (object)DocumentHistoryOptionCd : null);
        }

        private static IEnumerable<FacadeRequest> LinkRequests(IEnumerable<TemplateEditorTemplateCategoryLinkModel> linksToDelete, IEnumerable<TemplateEditorTemplateCategoryLinkModel> linksToCreate)
        {
            return (linksToDelete ?? Enumerable.Empty<TemplateEditorTemplateCategoryLinkModel>())
                .Select(link => Request("Template Category", "Delete", "TemplateCategoryLink", "TemplateCategoryLinkKey", link.TemplateCategoryLinkKey))
                .Concat((linksToCreate ?? Enumerable.Empty<TemplateEditorTemplateCategoryLinkModel>())
                .Select(link => Request("Template Category", "Create", "TemplateCategoryLink", "TemplateCategoryLinkKey", link.TemplateCategoryLinkKey, "TemplateCategoryKey", link.TemplateCategoryKey, "TemplateID", link.TemplateId)));
        }

        /// <summary>
        /// The template's EDM link is deleted and, when one is given, created anew (key -1: the key it had).
        /// </summary>
        private static IEnumerable<FacadeRequest> EdmRequests(Guid templateId, TemplateEditorTemplatesEdmIndexTemplateLinkModel link)
        {
            yield return Request("EDMIndexTemplateLink", "Delete", "EDMIndexTemplateLink", "TemplateID", templateId);
            if (link != null)
            {
                yield return Request("EDMIndexTemplateLink", "Create", "EDMIndexTemplateLink", "EDMIndexTemplateLinkKey", link.EdmIndexTemplateLinkKey, "TemplateID", templateId,
                    "EDMDocumentTypeCd", link.DocumentType?.Key, "EDMDocumentInfoKey", link.EdmDocumentInfoKey);
            }
        }

        /// <summary>
        /// Sends the requests as one Facade message of the call's user; an error any of them raised (which
        /// leaves the store as it was) is thrown as a FacadeErrorException.
        /// </summary>
        private FacadeResponseCollection Send(Call call, params FacadeRequest[] requests)
        {
            FacadeMessage message = new FacadeMessage(1, call.UserId);
            foreach (FacadeRequest request in requests)
            {
                message.Requests.Add(request);
            }

            FacadeResponseCollection responses = facade.ProcessMessage(message);
            DataTable error = responses.Select(response => response.Body.Tables["SeltetecErrorTable"]).FirstOrDefault(table => table != null);
            if (error != null)
            {
                throw new FacadeErrorException(XElement.Parse((string)error.Rows[0]["Properties"]).Descendants("Value").Select(value => value.Value).FirstOrDefault());
            }

            return responses;
        }

        private IEnumerable<DataRow> Rows(Call call, string tableName, FacadeRequest request)
        {
            DataTable table = Send(call, request)[0].Body.Tables[tableName];
            return table == null ? Enumerable.Empty<DataRow>() : table.Rows.Cast<DataRow>().ToList();
        }

        /// <summary>
        /// A request with the parameters given as name, value pairs; a null value adds no parameter.
        /// </summary>
        private static FacadeRequest Request(string contractName, string actionType = "Retrieve", string context = null, params object[] parameters)
        {
            FacadeRequest request = new FacadeRequest(contractName) { ActionType = actionType, Context = context };
            for (int index = 0; index < parameters.Length; index += 2)
            {
                if (parameters[index + 1] != null)
                {
                    request.Parameters.AddWithValue((string)parameters[index], parameters[index + 1]);
                }
            }

            return request;
        }

        private static FacadeRequest WithParameters(FacadeRequest request, string prefix, IEnumerable<TemplateEditorTemplatesDynamicParameterModel> parameters)
        {
            foreach (TemplateEditorTemplatesDynamicParameterModel parameter in parameters ?? Enumerable.Empty<TemplateEditorTemplatesDynamicParameterModel>())
            {
                object value = parameter.Value is JsonElement element ? Value(element) : parameter.Value;
                if (value != null)
                {
                    request.Parameters.AddWithValue(prefix + parameter.Name, value);
                }
            }

            return request;
        }

        private static object Value(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    return element.TryGetInt32(out int number) ? number : (object)element.GetDecimal();
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return element.GetBoolean();
                case JsonValueKind.Null:
                case JsonValueKind.Undefined:
                    return null;
                default:
                    return element.GetRawText();
            }
        }

        private static object Found<T>(IEnumerable<T> models)
        {
            T model = models.FirstOrDefault();
            return model == null ? NoContent : model;
        }

        private static CodeValue CodeValue(Dictionary<int, string> codeValues, int key)
        {
            return new CodeValue { Key = key, Name = codeValues.TryGetValue(key, out string name) ? name : null };
        }

        private static string UpdateToken(DataSet body)
        {
            return body.Tables["SeltetecDataSetInfo"]?.Rows.Cast<DataRow>().Select(row => row["SeltetecDataSetID"].ToString()).FirstOrDefault();
        }

        private static string Xml(DataSet data)
        {
            using (StringWriter writer = new StringWriter(CultureInfo.InvariantCulture))
            {
                data.WriteXml(writer, XmlWriteMode.WriteSchema);
                return writer.ToString();
            }
        }

        private static T Field<T>(DataRow row, string columnName)
        {
            if (!row.Table.Columns.Contains(columnName) || row.IsNull(columnName))
            {
                return default(T);
            }

            Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            object value = row[columnName];
            return (T)(type == typeof(Guid) ? (value is Guid ? value : new Guid(Convert.ToString(value)))
                : type == typeof(DateTimeOffset) ? new DateTimeOffset(Convert.ToDateTime(value, CultureInfo.InvariantCulture))
                : Convert.ChangeType(value, type, CultureInfo.InvariantCulture));
        }

        private void Add(string method, string template, Func<Call, object> handler)
        {
            routes.Add(new Route { Method = method, Segments = template.Split('/'), Handler = handler });
        }

        private class Route
        {
            public string Method { get; set; }

            public string[] Segments { get; set; }

            public Func<Call, object> Handler { get; set; }

            /// <summary>
            /// The values of the {name} segments when the method and path match, else null.
            /// </summary>
            public Dictionary<string, string> Match(string method, string[] path)
            {
                if (method != Method || path.Length != Segments.Length)
                {
                    return null;
                }

                Dictionary<string, string> values = new Dictionary<string, string>();
                for (int index = 0; index < path.Length; index++)
                {
                    if (Segments[index].StartsWith("{"))
                    {
                        values[Segments[index].Trim('{', '}')] = Uri.UnescapeDataString(path[index]);
                    }
                    else if (Segments[index] != path[index])
                    {
                        return null;
                    }
                }

                return values;
            }
        }

        private class Call
        {
            public int UserId { get; set; }

            public Dictionary<string, string> Values { get; set; }

            public NameValueCollection Query { get; set; }

            public string Body { get; set; }

            public bool ForUpdate => Query["forUpdate"] == "true";

            public T Read<T>() => JsonSerializer.Deserialize<T>(Body);

            public Guid Key(string name) => new Guid(Values[name]);

            public int Number(string name) => int.Parse(Values[name], CultureInfo.InvariantCulture);

            /// <summary>
            /// The query value of the name, null when it is missing or empty.
            /// </summary>
            public string Text(string name) => string.IsNullOrEmpty(Query[name]) ? null : Query[name];
        }

        private class FacadeErrorException : Exception
        {
            public FacadeErrorException(string message)
                : base(message)
            {
            }
        }
    }
}
