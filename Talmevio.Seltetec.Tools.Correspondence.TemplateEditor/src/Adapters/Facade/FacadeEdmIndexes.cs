/*
 * Loads the EDM index link of one template and turns its keys into display details through facade
 * Retrieve requests. LoadAsync must run first: it reads the link row for a template ID and fills
 * EdmIndexTemplateLinkKey, EdmDocumentTypeCd and EdmDocumentInfoKey. GetDetailsAsync then reads
 * those keys to fetch the document name and form number, and the document type name, each with its
 * own request. Every method does its work synchronously and returns an already completed task.
 * Lookups that find no row give empty strings.
 */
using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Talmevio.Seltetec.Facade.Interface;
using Talmevio.Seltetec.Facade.Interface.Client;
using Talmevio.Seltetec.Facade.Interface.Client.ErrorHandling;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.Facade
{
    /// <summary>
    /// The three keys set in LoadAsync are the only values the detail lookups read, so the order of
    /// calls decides whether details come back filled or empty.
    /// </summary>
    public class FacadeEdmIndexes : EdmIndexes
    {
        private FacadeUtility facadeUtility;

        /// <summary>
        /// A null facade utility is rejected here, so LoadAsync and GetDocumentNameAsync can build
        /// messages from it without checks.
        /// </summary>
        public FacadeEdmIndexes(FacadeUtility facadeUtility)
        {
            this.facadeUtility = facadeUtility ?? throw new ArgumentNullException(nameof(facadeUtility));
        }

        /// <summary>
        /// Sends one Retrieve for the template's link and copies keys from the first returned row.
        /// If there is no response, no table or no row, the properties keep whatever values they
        /// had.
        /// </summary>
        internal Task LoadAsync(Guid templateId)
        {
            var requestMessage = this.facadeUtility.CreateMessage();
            requestMessage.Requests.Add(new FacadeRequest("EDMIndexTemplateLink"));
            requestMessage.Requests[0].ActionType = "Retrieve";
            requestMessage.Requests[0].Context = "EDMIndexTemplateLink";
            requestMessage.Requests[0].Parameters.AddWithValue("TemplateID", templateId);
            var responseMessage = this.facadeUtility.SendMessage(requestMessage, FacadeErrorHandler.WithDescriptiveText);
            if (responseMessage.Count > 0)
            {
                var ds = responseMessage[0].Body;
                // With a null body, ds?.Tables.Count is null, and null > 0 is false, so the block
                // is skipped without an exception.
                if (ds?.Tables.Count > 0 && ds.Tables.Contains("EDMIndexTemplateLink"))
                {
                    // Only the first link row is used. Any further rows are ignored.
                    var edmIndexTemplateLinkRow = ds.Tables["EDMIndexTemplateLink"].AsEnumerable().FirstOrDefault();
                    if (edmIndexTemplateLinkRow != null)
                    {
                        // The link key is read without a DBNull check, so a row whose link key is
                        // null throws here.
                        EdmIndexTemplateLinkKey = edmIndexTemplateLinkRow.Field<int>("EDMIndexTemplateLinkKey");
                        // The info key is read only inside the type-code branch. A row with an
                        // info key but no type code leaves EdmDocumentInfoKey unset.
                        if (edmIndexTemplateLinkRow["EDMDocumentTypeCd"] != DBNull.Value)
                        {
                            EdmDocumentTypeCd = edmIndexTemplateLinkRow.Field<int>("EDMDocumentTypeCd");
                            if (edmIndexTemplateLinkRow["EDMDocumentInfoKey"] != DBNull.Value)
                            {
                                EdmDocumentInfoKey = edmIndexTemplateLinkRow.Field<int>("EDMDocumentInfoKey");
                            }
                        }
                    }
                }
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Looks up the display name of EdmDocumentTypeCd in the "EDM Document Type" code group. It
        /// returns the CodeValue of the first row, or an empty string when there is no type code or
        /// no matching row.
        /// </summary>
        private Task<string> GetDocumentTypeNameAsync()
        {
            if (EdmDocumentTypeCd.HasValue)
            {
                var requestMessage = FacadeUtility.Instance.CreateMessage();
                requestMessage.Requests.Add(new FacadeRequest("CodeValues"));
                requestMessage.Requests[0].ActionType = "Retrieve";
                requestMessage.Requests[0].Parameters.AddWithValue("CodeGroupName", "EDM Document Type");
                requestMessage.Requests[0].Parameters.AddWithValue("CodeKey", EdmDocumentTypeCd.Value);
                var responseMessage = FacadeUtility.Instance.SendMessage(requestMessage, FacadeErrorHandler.WithDescriptiveText);
                if (responseMessage.Count > 0)
                {
                    var ds = responseMessage[0].Body;
                    // DataTableCollection's string indexer returns null for a missing table name,
                    // which makes these checks safe before the row read.
                    if (ds != null && ds.Tables.Count > 0 && ds.Tables["CodeValues"] != null && ds.Tables["CodeValues"].Rows.Count > 0)
                    {
                        return Task.FromResult(ds.Tables["CodeValues"].Rows[0]["CodeValue"].ToString());
                    }
                }
            }
            return Task.FromResult(string.Empty);
        }

        /// <summary>
        /// Fetches the form number and document name for EdmDocumentInfoKey and returns them as
        /// (document name, form number). Both stay empty when there is no key, no row, or any
        /// exception while sending.
        /// </summary>
        private Task<(string documentName, string formNumber)> GetDocumentNameAsync()
        {
            string docName = string.Empty;
            string formNo = string.Empty;
            if (EdmDocumentInfoKey.HasValue)
            {
                var requestMessage = facadeUtility.CreateMessage();
                requestMessage.Requests.Add(new FacadeRequest("EDMDocumentInfo"));
                requestMessage.Requests[0].ActionType = "Retrieve";
                requestMessage.Requests[0].Parameters.AddWithValue("EDMDocumentInfoKey", EdmDocumentInfoKey.Value);
                try
                {
                    // This send passes no error handler, and the empty catch below drops any
                    // exception, so a failed lookup looks the same as a missing row.
                    var facadeResponse = FacadeUtility.Instance.SendMessage(requestMessage);
                    if (facadeResponse.Count > 0)
                    {
                        var ds = facadeResponse[0].Body;
                        if (ds != null && ds.Tables.Count > 0 && ds.Tables["EDMDocumentInfo"] != null && ds.Tables["EDMDocumentInfo"].Rows.Count > 0)
                        {
                            formNo = ds.Tables["EDMDocumentInfo"].Rows[0]["FormNumber"].ToString();
                            docName = ds.Tables["EDMDocumentInfo"].Rows[0]["DocumentName"].ToString();
                        }
                    }
                }
                catch { }
            }
            return Task.FromResult((docName, formNo));
        }

        /// <summary>
        /// Runs the name lookup, then the type-name lookup, one after the other. If LoadAsync has
        /// not set the keys, all three detail fields come back empty.
        /// </summary>
        public override async Task<EdmDocumentDetails> GetDetailsAsync()
        {
            var (documentName, formNumber) = await GetDocumentNameAsync();
            var details = new EdmDocumentDetails
            {                
                DocumentName = documentName,
                FormNumber = formNumber,
                DocumentTypeName = await GetDocumentTypeNameAsync()
            };
            return details;
        }
    }
}
