// Stands in for the back end's Facade service: answers every contract the add-in sends from the store
// and the values sent, one response per request (children after their parent), Body never null, errors
// as a SeltetecErrorTable; a message whose requests raised an error leaves the store as it was.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using Talmevio.Seltetec.Facade.Interface;
using Talmevio.Seltetec.Facade.Interface.Client.FacadeServiceReference;

namespace FacadeServer
{
    /// <summary>
    /// One service object answers every call (InstanceContextMode.Single), and calls may run at the
    /// same time (ConcurrencyMode.Multiple). ProcessMessage therefore does all its store work under
    /// a lock on store.Data, and the failed flag is only touched inside that lock.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class FacadeService : IFacadeService
    {
        /// <summary>
        /// Namespace of every element in the access description. Access and Inherit look up
        /// resource elements under this namespace only.
        /// </summary>
        private static readonly XNamespace AccessNamespace = "http://www.talmevio.com/schemas/edison";

        /// <summary>
        /// Tables no contract of their own name may read.
        /// </summary>
        private static readonly string[] PrivateTables = { "User", "Permission", "ServiceName", "Template", "Documents", "Distribution" };

        /// <summary>
        /// The shared store. Its DataSet Data is both the lock object and the change log that each
        /// message accepts or rejects as a whole.
        /// </summary>
        private readonly FacadeStore store;
        private readonly PasswordValidator validator;
        /// <summary>
        /// Set by Process when a request at any depth raises. ProcessMessage clears it before each
        /// message and reads it once Process returns.
        /// </summary>
        private bool failed;

        /// <summary>
        /// Without a validator no credentials are checked: for callers in the same process that signed
        /// the user in themselves.
        /// </summary>
        public FacadeService(FacadeStore store, PasswordValidator validator = null)
        {
            this.store = store;
            this.validator = validator;
        }

        public FacadeResponseCollection ProcessMessage(FacadeMessage message)
        {
            // Credentials are checked before the lock. A refused call returns null, and the 401
            // reply is the one Refused has already put in the outgoing message properties.
            if (Refused())
            {
                return null;
            }

            lock (store.Data)
            {
                // The service instance is shared, so the flag left by the previous message is
                // cleared here.
                failed = false;
                // Top-level requests have no parent response. A ParentRequest source at this level
                // therefore finds no table and keeps the value that was sent.
                FacadeResponseCollection responses = Process(message, message.Requests, null);
                if (failed)
                {
                    // Undoes every row added, changed or deleted since the last AcceptChanges,
                    // including those made by requests that succeeded. Their responses still go
                    // back with their bodies. Files written by Distribute stay on disk.
                    store.Data.RejectChanges();
                }
                else if (store.Data.HasChanges())
                {
                    // Deleted rows are removed for good and the other rows marked Unchanged. As a
                    // result, the next message's HasChanges and RejectChanges see only that
                    // message's own edits, and EdmLinkContract's search of deleted rows only finds
                    // rows deleted earlier in the same message.
                    store.Data.AcceptChanges();
                    // Save runs only when the message changed something, so read-only messages
                    // never rewrite the stored data.
                    store.Save();
                }

                return responses;
            }
        }

        public IAsyncResult BeginProcessMessage(FacadeMessage message, AsyncCallback callback, object asyncState)
        {
            // Only the synchronous ProcessMessage and Ping are served; each Begin/End pair throws.
            throw new NotSupportedException();
        }

        public FacadeResponseCollection EndProcessMessage(IAsyncResult result)
        {
            throw new NotSupportedException();
        }

        public string Ping()
        {
            // A refused Ping gets null and the 401 set by Refused, the same as ProcessMessage.
            return Refused() ? null : "Facade";
        }

        public IAsyncResult BeginPing(AsyncCallback callback, object asyncState)
        {
            throw new NotSupportedException();
        }

        public string EndPing(IAsyncResult result)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The Basic credentials are checked here rather than by Mono's HTTP listener, whose own 401
        /// challenge at times loses the connection while the request body is unread. A request without
        /// credentials gets the challenge, one with wrong credentials a bare 401.
        /// </summary>
        private bool Refused()
        {
            // With no validator, every call is let through.
            if (validator == null)
            {
                return false;
            }

            // The Authorization header is read from the HTTP request property of the incoming
            // message.
            HttpRequestMessageProperty request = (HttpRequestMessageProperty)OperationContext.Current.IncomingMessageProperties[HttpRequestMessageProperty.Name];
            string authorization = request.Headers[HttpRequestHeader.Authorization];
            // Check gives null for accepted credentials. Otherwise it gives a reason, which is
            // only written to the console.
            string reason = validator.Check(authorization);
            if (reason == null)
            {
                return false;
            }

            HttpResponseMessageProperty response = new HttpResponseMessageProperty { StatusCode = HttpStatusCode.Unauthorized };
            // No header at all gets the Basic challenge so the client can send credentials. Wrong
            // credentials are logged and get no challenge.
            if (authorization == null)
            {
                response.Headers[HttpResponseHeader.WwwAuthenticate] = "Basic realm=\"Facade\"";
            }
            else
            {
                Console.WriteLine($"Refused a request: {reason}.");
            }

            // Putting this property on the outgoing message makes WCF send the 401 status and
            // headers in place of the normal reply.
            OperationContext.Current.OutgoingMessageProperties[HttpResponseMessageProperty.Name] = response;
            return true;
        }

        /// <summary>
        /// Requests are answered in order, and each request's children are answered right after it
        /// with its response as their parent. A child can therefore read its parent's body and the
        /// bodies of its own earlier siblings. An exception ends only that request: its children
        /// are not processed, later siblings still run, and the whole message is rolled back.
        /// </summary>
        private FacadeResponseCollection Process(FacadeMessage message, FacadeRequestCollection requests, FacadeResponse parent)
        {
            FacadeResponseCollection responses = new FacadeResponseCollection();
            // A null request collection gives an empty response collection, so leaf requests get
            // an empty Responses collection.
            foreach (FacadeRequest request in requests ?? new FacadeRequestCollection())
            {
                // The request's Tag is copied so the client can pair each response with its
                // request.
                FacadeResponse response = new FacadeResponse { Tag = request.Tag };
                try
                {
                    // At this point responses holds only the siblings answered so far, so a source
                    // can only name an earlier sibling or the parent.
                    ResolveSources(request, responses, parent);
                    response.Body = Answer(message, request);
                    // Children run after Body is set, so ResolveSources in the children can
                    // already read this response's tables.
                    response.Responses = Process(message, request.Requests, response);
                }
                catch (Exception ex)
                {
                    failed = true;
                    // The body becomes the error table, and Responses is never assigned for this
                    // request because the throw skipped that step.
                    response.Body = Body(ErrorTable(ex.Message));
                }

                responses.Add(response);
            }

            return responses;
        }

        /// <summary>
        /// A parameter whose Source names another response takes its value from SourceName
        /// ("Table.Column"): the nearest earlier sibling response holding that table, or the parent's.
        /// </summary>
        private static void ResolveSources(FacadeRequest request, FacadeResponseCollection siblings, FacadeResponse parent)
        {
            // Parameters with a Value source, or with no SourceName, keep the value sent.
            foreach (FacadeRequestParameter parameter in request.Parameters.Where(p => p.Source != FacadeRequestParameterSource.Value && !string.IsNullOrEmpty(p.SourceName)))
            {
                // "Employer.EmployerKey" gives the table Employer and the column EmployerKey.
                string[] source = parameter.SourceName.Split('.');
                // A ParentRequest source looks only at the parent. Any other source looks at
                // siblings from the latest back, then the parent: with siblings A and B under
                // parent P, the order is B, A, P.
                IEnumerable<FacadeResponse> candidates = parameter.Source == FacadeRequestParameterSource.ParentRequest ? new[] { parent } : siblings.Reverse().Concat(new[] { parent });
                // The first candidate whose body holds a table of that name with at least one row
                // wins. Null candidates, such as the missing parent at top level, are skipped.
                DataTable table = candidates.Where(response => response?.Body != null).Select(response => response.Body.Tables[source[0]]).FirstOrDefault(found => found != null && found.Rows.Count > 0);
                // If no table is found, or the table lacks the column, the parameter keeps its
                // sent value.
                if (table != null && table.Columns.Contains(source[1]))
                {
                    // Only the first row of the table is used.
                    parameter.Value = table.Rows[0][source[1]];
                }
            }
        }

        private DataSet Answer(FacadeMessage message, FacadeRequest request)
        {
            // Any request carrying DocumentParameters$Data is handled as a distribution, whatever
            // its contract name. This check comes before the switch.
            if (request.Parameters["DocumentParameters$Data"] != null)
            {
                return Distribute(message, request);
            }

            // The switch compares contract names exactly, including case.
            switch (request.ContractName)
            {
                case "seltetec:GetSeltetecUserID":
                    // The user is looked up with FindUser, using the text of the AuthorizedUserID
                    // parameter.
                    return Authentication(Text(request, "AuthorizedUserID"));
                case "seltetec:Group":
                    // An unknown user, or a user with no Groups value, gives an empty GroupName
                    // table.
                    return Body(Table("seltetec:Group", new[] { "GroupName" }, Groups(store.FindUser(Text(request, "UserName"))).Select(group => new object[] { group })));
                case "ServiceName":
                    // Rows whose ServiceKey matches the Service parameter give their Service
                    // value.
                    return Body(Table("ServiceName", new[] { "Service" }, store.Live("ServiceName").Where(row => Same(row["ServiceKey"], Value(request, "Service"))).Select(row => new[] { row["Service"] })));
                case "Seltetec:DiscoverAccess":
                    // The whole access XML is returned as one string cell.
                    return Body(Table("seltetec:DiscoverAccess", new[] { "Access" }, new[] { new object[] { Access(request) } }));
                case "AppUser":
                    // Lists every user row that store.Live gives for User; no parameter filters
                    // it.
                    return Body(Table("AppUser", new[] { "SeltetecUserId:Int32", "DisplayName" }, store.Live("User").Select(row => new[] { row["SeltetecUserId"], row["DisplayName"] })));
                case "SystemPrinters":
                    // Printers are read from the Printer table but returned under the table name
                    // PrinterList.
                    return Body(Select("Printer", request, "PrinterList"));
                case "Template":
                    return TemplateContract(request);
                case "TemplateList_BasicInfo":
                    return TemplateList(request);
                case "Documents":
                    return Crud(request, "Documents", "DocumentKey");
                case "Template Category":
                    // A Template Category request goes to the link table when its Context is
                    // TemplateCategoryLink, or when it has no Context but sends a TemplateID.
                    // Otherwise it works on the category table itself.
                    return request.Context == "TemplateCategoryLink" || (request.Context == null && request.Parameters["TemplateID"] != null)
                        ? Crud(request, "TemplateCategoryLink", "TemplateCategoryLinkKey")
                        : CategoryContract(request);
                case "EDMIndexTemplateLink":
                    return EdmLinkContract(request);
                case "DistributionHistory_TempId":
                    return Body(Select("Distribution", request, "DistributionHistory"));
                case "TemplatePackageCRUD":
                    return Body(Select("TemplatePackageLink", request));
                case "TemplateEditorTransaction":
                    // Answered with an empty body; nothing is stored.
                    return Body();
                case "List-Fund":
                    // Funds are returned as a code/value list: FundKey as CodeKey and FundName as
                    // CodeValue.
                    return Body(Table("List", new[] { "CodeKey:Int32", "CodeValue" }, store.Live("Fund").Select(row => new[] { row["FundKey"], row["FundName"] })));
                case "SearchEmployer":
                    // The search uses the contains mode of Select, so string columns match on a
                    // part of their text.
                    return Body(Select("Employer", request, "SearchEmployer", true));
                case "SearchPerson":
                    return Body(WithFundName(Select("AccountParty", request, "SearchAccountParty", true)));
                case "PersonNonPersonForAccountParty":
                    // Matching account parties are returned as Person rows holding only their Name
                    // as CompositeName.
                    return Body(Table("Person", new[] { "CompositeName" }, Select("AccountParty", request).Rows.Cast<DataRow>().Select(row => new[] { row["Name"] })));
                case "SearchVendor":
                    return Body(WithFundName(Select("Vendor", request, "SearchVendor", true)));
                case "Vendor":
                    return VendorName(request);
                case "seltetec:SingleContractDiscovery":
                    return ContractDiscovery(request);
                case "seltetec:CorrespondenceContractDiscovery":
                    // Parameters are looked up under the plain input names here. Render looks them
                    // up with a DataQueryParameters$ prefix instead.
                    return MergeData(Text(request, "ContractName"), name => Value(request, name));
                case "RenderIndividualCorrespondence":
                    return Render(request);
            }

            // Other contracts read the store table of their own name (Fund, Employer, CodeValues,
            // EDMDocumentInfo, BapContract, EventAssociation, sample tables...), filtered by the
            // parameters named as its columns.
            if (request.ContractName != null && store[request.ContractName] != null && !PrivateTables.Contains(request.ContractName))
            {
                // The request's parameters act as equality filters on the columns of the same
                // name.
                return Body(Select(request.ContractName, request));
            }

            // This exception reaches Process, so the response carries it in an error table and the
            // message is rolled back.
            throw new InvalidOperationException($"The contract '{request.ContractName}' is not available on this server.");
        }

        private DataSet Authentication(string userName)
        {
            // An unknown user gives a body with no tables rather than an error.
            DataRow user = store.FindUser(userName);
            if (user == null)
            {
                return Body();
            }

            // The five account flags are always false. A DomainUserName that is not a string, such
            // as DBNull, is sent as an empty string.
            return Body(Table("Authentication",
                new[] { "SeltetecUserId:Int32", "displayname", "emailaddress1", "domainusername", "isUserProxy:Boolean", "accountdisabled:Boolean", "accountlocked:Boolean", "passwordexpired:Boolean", "dontexpirepassword:Boolean" },
                new[] { new[] { user["SeltetecUserId"], user["DisplayName"], user["EmailAddress"], user["DomainUserName"] is string domainUserName ? domainUserName : "", false, false, false, false, false } }));
        }

        private static IEnumerable<string> Groups(DataRow user)
        {
            // "Admins, Editors" gives "Admins" and "Editors". A missing user or a null Groups
            // value gives no groups.
            return user == null || user.IsNull("Groups") ? Enumerable.Empty<string>() : ((string)user["Groups"]).Split(',').Select(group => group.Trim());
        }

        /// <summary>
        /// The access description of the requested resource root for the user's groups: one resource
        /// element per permission path under the root, each with its allow and deny rights.
        /// </summary>
        private string Access(FacadeRequest request)
        {
            string root = Text(request, "resource");
            // A user who is not found has no groups, so the result is the bare root resource with
            // no rights.
            DataRow user = store.Live("User").FirstOrDefault(row => Same(row["SeltetecUserId"], Value(request, "seltetecUserId")));
            List<string> groups = Groups(user).ToList();
            XElement access = new XElement(AccessNamespace + "resource", new XAttribute("name", root));
            // Group names are compared without regard to case.
            foreach (DataRow permission in store.Live("Permission").Where(row => groups.Contains((string)row["GroupName"], StringComparer.OrdinalIgnoreCase)))
            {
                // A permission such as "Templates\Letters\Draft" applies only when its first part
                // equals the requested root, compared without regard to case.
                string[] path = ((string)permission["Resource"]).Split('\\');
                if (!string.Equals(path[0], root, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                XElement resource = access;
                // Each further path part finds or creates a nested resource element. For
                // "Templates\Letters\Draft" that is Letters under the root, then Draft under
                // Letters. Names here are compared with case.
                foreach (string name in path.Skip(1))
                {
                    XElement child = resource.Elements(AccessNamespace + "resource").FirstOrDefault(element => (string)element.Attribute("name") == name);
                    if (child == null)
                    {
                        child = new XElement(AccessNamespace + "resource", new XAttribute("name", name));
                        resource.Add(child);
                    }

                    resource = child;
                }

                foreach (string kind in new[] { "Allow", "Deny" })
                {
                    // Rights are comma-separated and trimmed. AddFirst puts them ahead of child
                    // resource elements. Several permissions on the same path add their rights to
                    // the same element.
                    foreach (string right in Convert.ToString(permission[kind]).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        resource.AddFirst(new XElement(AccessNamespace + kind.ToLowerInvariant(), new XAttribute("right", right.Trim())));
                    }
                }
            }

            // Inheritance runs only after all permissions are placed, so every element already
            // holds its own rights when Inherit compares against them.
            Inherit(access);
            return access.ToString();
        }

        /// <summary>
        /// The client reads the rights of the nearest resource on a path only, so each resource carries
        /// the rights of its parent that it does not set itself.
        /// </summary>
        private static void Inherit(XElement parent)
        {
            // A right counts as the child's own by its name alone, whether allowed or denied. A
            // child that denies Write therefore does not receive the parent's allow of Write.
            foreach (XElement child in parent.Elements(AccessNamespace + "resource"))
            {
                List<string> own = child.Elements().Where(right => right.Name != AccessNamespace + "resource").Select(right => (string)right.Attribute("right")).ToList();
                // The recursion works top-down, so the parent already holds what it inherited. If
                // the root allows Read and Letters denies Write, Letters gains allow Read, and
                // Draft beneath Letters gains both rights.
                foreach (XElement right in parent.Elements().Where(right => right.Name != AccessNamespace + "resource" && !own.Contains((string)right.Attribute("right"))).ToList())
                {
                    // The right is copied rather than moved, so the parent keeps its own element.
                    child.AddFirst(new XElement(right));
                }

                Inherit(child);
            }
        }

        private DataSet TemplateContract(FacadeRequest request)
        {
            if (request.ActionType == "Create" || request.ActionType == "Update")
            {
                string name = Text(request, "Name");
                Guid templateId = Key(request, "TemplateID");
                // Names must be unique regardless of case among other template IDs, so an Update
                // that keeps its own name passes. A Create without TemplateID compares against
                // Guid.Empty, so any template with the same name conflicts.
                if (store.Live("Template").Any(row => string.Equals((string)row["Name"], name, StringComparison.OrdinalIgnoreCase) && (Guid)row["TemplateID"] != templateId))
                {
                    throw new InvalidOperationException($"A template named '{name}' already exists.");
                }

                DataSet body = Crud(request, "Template", "TemplateID");
                // Create and Update answers also carry a new SeltetecDataSetInfo table.
                body.Tables.Add(DataSetInfo());
                return body;
            }

            return Crud(request, "Template", "TemplateID");
        }

        /// <summary>
        /// Templates of the assembly class, by a name pattern in which % stands for any text.
        /// </summary>
        private DataSet TemplateList(FacadeRequest request)
        {
            // % becomes any text and _ any single character; a missing Name matches everything.
            // "Letter%" gives "^Letter.*$". Regex.Escape leaves % and _ untouched, so the
            // replacements still find them.
            string pattern = "^" + Regex.Escape(Text(request, "Name") ?? "%").Replace("%", ".*").Replace("_", ".") + "$";
            // Name is left out of the equality filters because it is a pattern, but other
            // parameters still filter the rows.
            DataTable templates = Select("Template", request, null, false, "Name");
            foreach (DataRow row in templates.Rows.Cast<DataRow>().Where(row => !Regex.IsMatch((string)row["Name"], pattern, RegexOptions.IgnoreCase)).ToList())
            {
                templates.Rows.Remove(row);
            }

            // The answer keeps only four columns, in a table named Template.
            return Body(templates.DefaultView.ToTable("Template", false, "TemplateID", "UserID", "Name", "CreateDate"));
        }

        private DataSet CategoryContract(FacadeRequest request)
        {
            if (request.ActionType == "Delete")
            {
                Guid categoryKey = Key(request, "TemplateCategoryKey");
                // A category that is still used by a link row, or is the parent of another
                // category, cannot be deleted.
                if (store.Live("TemplateCategoryLink").Any(row => (Guid)row["TemplateCategoryKey"] == categoryKey)
                    || store.Live("TemplateCategory").Any(row => !row.IsNull("ParentTemplateCategoryKey") && (Guid)row["ParentTemplateCategoryKey"] == categoryKey))
                {
                    throw new InvalidOperationException("The category still holds templates or categories and cannot be deleted.");
                }
            }

            return Crud(request, "TemplateCategory", "TemplateCategoryKey");
        }

        /// <summary>
        /// Link key -1 on Create stands for "the template's link key": the one of its existing (or just
        /// deleted) link, or a new one.
        /// </summary>
        private DataSet EdmLinkContract(FacadeRequest request)
        {
            // A key that is missing counts as -1, so it is treated the same as a key of 0 or less.
            if (request.ActionType == "Create" && Convert.ToInt32(Value(request, "EDMIndexTemplateLinkKey") ?? -1) <= 0)
            {
                DataTable links = store["EDMIndexTemplateLink"];
                Guid templateId = Key(request, "TemplateID");
                // Current values cannot be read from a deleted row, so deleted rows are read
                // through their Original version. Since each message ends with AcceptChanges, only
                // rows deleted earlier in this message are found this way. A delete followed by a
                // create of the same template's link therefore keeps its key.
                DataRow previous = links.Rows.Cast<DataRow>().FirstOrDefault(row => (Guid)row["TemplateID", row.RowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Current] == templateId);
                int key = previous != null
                    ? (int)previous["EDMIndexTemplateLinkKey", previous.RowState == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Current]
                    : store.Live("EDMIndexTemplateLink").Select(row => (int)row["EDMIndexTemplateLinkKey"]).DefaultIfEmpty(0).Max() + 1;
                request.Parameters.Remove(request.Parameters["EDMIndexTemplateLinkKey"]);
                // The parameter is replaced so that Crud sees a positive key and stores it as
                // sent.
                request.Parameters.AddWithValue("EDMIndexTemplateLinkKey", key);
            }

            return Crud(request, "EDMIndexTemplateLink", "EDMIndexTemplateLinkKey");
        }

        /// <summary>
        /// Retrieve, Create, Update and Delete of one store table: Create takes the key sent or a new
        /// one for an empty key, Create and Update set the columns named by parameters, Delete takes the
        /// key or, without one, the rows matching the other parameters.
        /// </summary>
        private DataSet Crud(FacadeRequest request, string tableName, string keyColumn)
        {
            DataTable table = store[tableName];
            object key = Value(request, keyColumn);
            // A key counts as empty when it is null, Guid.Empty, or an integer of 0 or less.
            bool emptyKey = key == null || key.Equals(Guid.Empty) || (key is int number && number <= 0);
            switch (request.ActionType)
            {
                case "Create":
                    DataRow created = table.NewRow();
                    // Assign runs first, so the key set on the next line replaces any key value
                    // Assign copied from the parameters.
                    Assign(created, request);
                    created[keyColumn] = emptyKey ? Guid.NewGuid() : ToColumnType(table.Columns[keyColumn], key);
                    table.Rows.Add(created);
                    // The answer is a copy of the new row in a table of its own, not the stored
                    // row.
                    return Body(Copy(created));
                case "Update":
                    DataRow updated = store.Live(tableName).FirstOrDefault(row => Same(row[keyColumn], key)) ?? throw new InvalidOperationException($"{tableName} {key} was not found.");
                    Assign(updated, request);
                    return Body(Copy(updated));
                case "Delete":
                    // With an empty key, the key parameter is ignored so that the other parameters
                    // choose the rows.
                    string[] ignored = emptyKey ? new[] { keyColumn } : new string[0];
                    // Select with no filters matches every row, so a Delete with no usable filter
                    // is refused instead.
                    if (!request.Parameters.Any(parameter => parameter.Value != null && table.Columns.Contains(BaseName(parameter.Name)) && !ignored.Contains(BaseName(parameter.Name))))
                    {
                        throw new InvalidOperationException($"Nothing names the {tableName} rows to delete.");
                    }

                    DataTable deleted = Select(tableName, request, null, false, ignored);
                    // Filter matches are copies, so the live rows to delete are found again by
                    // their key value.
                    foreach (DataRow row in store.Live(tableName).Where(row => deleted.Rows.Cast<DataRow>().Any(match => Same(match[keyColumn], row[keyColumn]))).ToList())
                    {
                        row.Delete();
                    }

                    return Body();
                default:
                    DataTable found = Select(tableName, request);
                    // A true CacheResults adds a new SeltetecDataSetInfo table to the answer.
                    return Convert.ToBoolean(Value(request, "CacheResults") ?? false) ? Body(found, DataSetInfo()) : Body(found);
            }
        }

        private static void Assign(DataRow row, FacadeRequest request)
        {
            // Parameter names must match column names as sent. Unlike Select, no $ suffix is
            // removed.
            foreach (FacadeRequestParameter parameter in request.Parameters.Where(parameter => row.Table.Columns.Contains(parameter.Name)))
            {
                DataColumn column = row.Table.Columns[parameter.Name];
                // Null or Guid.Empty stores DBNull; any other value is converted to the column's
                // type.
                row[column] = parameter.Value == null || parameter.Value.Equals(Guid.Empty) ? DBNull.Value : ToColumnType(column, parameter.Value);
            }
        }

        private DataSet VendorName(FacadeRequest request)
        {
            DataSet body = Body();
            foreach (DataRow vendor in Select("Vendor", request).Rows)
            {
                // The vendor's kind chooses the table name. A null kind, or any kind not listed,
                // gives NonPerson.
                switch (vendor["VendorKind"] as string)
                {
                    case "FinancialInstitution":
                        body.Tables.Add(Table("FinancialInstitution", new[] { "FinInstitutionName" }, new[] { new[] { vendor["Name"] } }));
                        break;
                    case "Person":
                        body.Tables.Add(Table("Person", new[] { "CompositeName" }, new[] { new[] { vendor["Name"] } }));
                        break;
                    default:
                        body.Tables.Add(Table("NonPerson", new[] { "Name" }, new[] { new[] { vendor["Name"] } }));
                        break;
                }
            }

            return body;
        }

        private DataSet ContractDiscovery(FacadeRequest request)
        {
            string contractName = Text(request, "ContractName");
            // Only the Name and Optional columns of the contract's inputs are kept.
            DataTable inputs = Select("ContractInputs", request).DefaultView.ToTable("ContractInputs", false, "Name", "Optional");
            // A contract that reads a store table (a list of a parameter prompt) may take no inputs.
            if (inputs.Rows.Count == 0 && !store.Live("BapContract").Any(row => Same(row["ContractName"], contractName))
                && (store[contractName] == null || PrivateTables.Contains(contractName)))
            {
                throw new InvalidOperationException($"The contract '{contractName}' was not found.");
            }

            // The body holds the DynamicParameters rows first, then the inputs.
            return Body(Select("DynamicParameters", request), inputs);
        }

        /// <summary>
        /// The data of a correspondence contract: every source table it names, with the rows whose
        /// columns equal the parameters sent under the same names; a required input not sent is refused.
        /// </summary>
        private DataSet MergeData(string contractName, Func<string, object> parameter)
        {
            DataRow contract = store.Live("BapContract").FirstOrDefault(row => Same(row["ContractName"], contractName))
                ?? throw new InvalidOperationException($"The data contract '{contractName}' was not found.");
            // A required input counts as missing when its value is null or empty text.
            foreach (DataRow input in store.Live("ContractInputs").Where(row => Same(row["ContractName"], contractName) && !(bool)row["Optional"]))
            {
                if (string.IsNullOrEmpty(Convert.ToString(parameter((string)input["Name"]))))
                {
                    throw new InvalidOperationException($"{input["Name"]} is required");
                }
            }

            DataSet data = Body();
            // A Sources value of "Employer, Fund" gives two tables, in that order.
            foreach (string source in Convert.ToString(contract["Sources"]).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(source => source.Trim()))
            {
                // Clone copies the table's columns but none of its rows.
                DataTable table = store[source].Clone();
                foreach (DataRow row in store.Live(source))
                {
                    // A column filters only when a parameter of its name has a non-empty value.
                    // With EmployerKey=5 sent, Employer rows whose EmployerKey reads "5" are kept,
                    // and a source without that column keeps all its rows.
                    if (table.Columns.Cast<DataColumn>().All(column => string.IsNullOrEmpty(Convert.ToString(parameter(column.ColumnName))) || Same(row[column.ColumnName], parameter(column.ColumnName))))
                    {
                        table.ImportRow(row);
                    }
                }

                data.Tables.Add(table);
            }

            return data;
        }

        /// <summary>
        /// The stored template merged with its data contract's data for the DataQueryParameters sent.
        /// </summary>
        private DataSet Render(FacadeRequest request)
        {
            DataRow template = store.Live("Template").FirstOrDefault(row => Same(row["TemplateID"], Value(request, "TemplateID")))
                ?? throw new InvalidOperationException($"Template {Value(request, "TemplateID")} was not found.");
            string contractName = template["DataContract"] as string;
            // A template without a DataContract merges with an empty DataSet. Otherwise the
            // contract's inputs are read from parameters named DataQueryParameters$ followed by
            // the input name.
            DataSet data = string.IsNullOrEmpty(contractName) ? new DataSet() : MergeData(contractName, name => Value(request, "DataQueryParameters$" + name));
            // The template is stored as Base64 text, and the merged document is returned as Base64
            // text.
            byte[] document = TemplateRenderer.Merge(Convert.FromBase64String((string)template["TemplateData"]), data);
            return Body(Table("Document", new[] { "Name", "Data" }, new[] { new object[] { Text(request, "CorrespondenceName"), Convert.ToBase64String(document) } }));
        }

        /// <summary>
        /// A distribution message (a correspondence document sent back) is kept with its document in
        /// a folder of its own under Distributions, and listed in the Distribution table.
        /// </summary>
        private DataSet Distribute(FacadeMessage message, FacadeRequest request)
        {
            Guid key = Guid.NewGuid();
            // The folder name combines the local time with the new key, so two distributions never
            // share a folder.
            string folder = Path.Combine(store.Folder, "Distributions", $"{DateTime.Now:yyyyMMdd-HHmmss}-{key:N}");
            Directory.CreateDirectory(folder);
            byte[] document = Convert.FromBase64String(Text(request, "DocumentParameters$Data"));
            // Data starting with the zip signature "PK" is saved as .docx, since .docx files are
            // zip packages; anything else is saved as .doc.
            File.WriteAllBytes(Path.Combine(folder, document.Length > 1 && document[0] == 'P' && document[1] == 'K' ? "Document.docx" : "Document.doc"), document);
            using (XmlWriter writer = XmlWriter.Create(Path.Combine(folder, "Message.xml"), new XmlWriterSettings { Indent = true }))
            {
                // The whole message, with all its requests, is saved beside the document.
                new DataContractSerializer(typeof(FacadeMessage)).WriteObject(writer, message);
            }

            // Values are given by position, so they must follow the column order of the
            // Distribution table. TemplateID is stored as text.
            DataRow row = store["Distribution"].Rows.Add(key, request.ContractName, Text(request, "DistributionMethod"), Text(request, "ReviewStatusCd"),
                Text(request, "TemplateID"), DateTime.Now, message.SeltetecUser, folder);
            return Body(Copy(row));
        }

        /// <summary>
        /// Copies the store rows whose columns equal (or, with contains, hold) every parameter named as
        /// one of them, a "$..." suffix of the parameter name left out; an SSN or TIN is held by its digits.
        /// </summary>
        private DataTable Select(string tableName, FacadeRequest request, string resultName = null, bool contains = false, params string[] ignored)
        {
            DataTable result = store[tableName].Clone();
            result.TableName = resultName ?? tableName;
            // A parameter filters only when its base name is a column, is not in the ignored list
            // (compared without regard to case), and has a non-null value.
            List<FacadeRequestParameter> filters = request.Parameters
                .Where(parameter => result.Columns.Contains(BaseName(parameter.Name)) && !ignored.Contains(BaseName(parameter.Name), StringComparer.OrdinalIgnoreCase) && parameter.Value != null)
                .ToList();
            foreach (DataRow row in store.Live(tableName))
            {
                // In contains mode, only string cells use substring matching, without regard to
                // case. For SSN and TIN columns, the non-digits are removed first, so a stored
                // "123-45-6789" holds a sent "456". Every other cell is compared with Same.
                if (filters.All(filter => contains && row[BaseName(filter.Name)] is string text
                    ? (Regex.IsMatch(BaseName(filter.Name), "^(SSN|TIN)$") ? Regex.Replace(text, @"\D", "") : text).IndexOf(Convert.ToString(filter.Value, CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase) >= 0
                    : Same(row[BaseName(filter.Name)], filter.Value)))
                {
                    result.ImportRow(row);
                }
            }

            return result;
        }

        private DataTable WithFundName(DataTable table)
        {
            // The column is added to the table passed in, which is then returned.
            table.Columns.Add("FundName", typeof(string));
            foreach (DataRow row in table.Rows)
            {
                // A FundKey with no matching fund leaves FundName as DBNull.
                row["FundName"] = store.Live("Fund").Where(fund => Same(fund["FundKey"], row["FundKey"])).Select(fund => fund["FundName"]).FirstOrDefault() ?? DBNull.Value;
            }

            return table;
        }

        private static DataTable Copy(DataRow row)
        {
            DataTable table = row.Table.Clone();
            table.ImportRow(row);
            return table;
        }

        /// <summary>
        /// A table of columns "Name[:Type]" (String by default) holding the rows given.
        /// </summary>
        private static DataTable Table(string tableName, string[] columns, IEnumerable<object[]> rows)
        {
            DataTable table = new DataTable(tableName);
            foreach (string[] column in columns.Select(column => column.Split(':')))
            {
                // "SeltetecUserId:Int32" gives an Int32 column through
                // Type.GetType("System.Int32"); a name alone gives a string column.
                table.Columns.Add(column[0], column.Length > 1 ? Type.GetType("System." + column[1]) : typeof(string));
            }

            foreach (object[] row in rows)
            {
                table.Rows.Add(row);
            }

            return table;
        }

        private static DataTable DataSetInfo()
        {
            // Each call creates a new Guid.
            return Table("SeltetecDataSetInfo", new[] { "SeltetecDataSetID:Guid" }, new[] { new object[] { Guid.NewGuid() } });
        }

        private static DataTable ErrorTable(string message)
        {
            // The error always has code 0. The message is carried in a Properties XML string as a
            // Name/Value pair.
            return Table("SeltetecErrorTable", new[] { "Code:Int32", "Properties" },
                new[] { new object[] { 0, new XElement("Properties", new XElement("Property", new XElement("Name", "Message"), new XElement("Value", message))).ToString() } });
        }

        private static DataSet Body(params DataTable[] tables)
        {
            DataSet body = new DataSet("Body");
            body.Tables.AddRange(tables);
            return body;
        }

        private static string BaseName(string parameterName)
        {
            // "SSN$Like" gives "SSN"; only the text before the first $ is kept.
            return parameterName.Split('$')[0];
        }

        private static object Value(FacadeRequest request, string parameterName)
        {
            // A parameter that is not present gives null.
            return request.Parameters[parameterName]?.Value;
        }

        private static string Text(FacadeRequest request, string parameterName)
        {
            object value = Value(request, parameterName);
            return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static Guid Key(FacadeRequest request, string parameterName)
        {
            object value = Value(request, parameterName);
            // A Guid is returned as it is, and null or empty text gives Guid.Empty. Any other
            // value is parsed as Guid text.
            return value is Guid key ? key : string.IsNullOrEmpty(value as string) ? Guid.Empty : new Guid((string)value);
        }

        private static object ToColumnType(DataColumn column, object value)
        {
            // Guid columns get a Guid parsed from the value's text. Every other column type is
            // converted using the invariant culture.
            return column.DataType == typeof(Guid) ? (value is Guid ? value : new Guid(Convert.ToString(value))) : Convert.ChangeType(value, column.DataType, CultureInfo.InvariantCulture);
        }

        private static bool Same(object stored, object sent)
        {
            // Values are compared as invariant text without regard to case, so 5 matches "5". A
            // null sent value never matches. A stored DBNull reads as empty text, so it matches a
            // sent empty string.
            return sent != null && string.Equals(Convert.ToString(stored, CultureInfo.InvariantCulture), Convert.ToString(sent, CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase);
        }
    }
}
