/*
 * Reads one template category through the facade and, if it is found, queues an Update request for
 * it that resends its key, its current name and a data set ID. The Retrieve is sent at once, but
 * the Update is only added to the caller's collection, which the caller sends later. Any exception
 * from sending or reading is shown in a message box and not rethrown, so no Update is queued.
 */
using Talmevio.Seltetec.Facade.Interface;
using Talmevio.Seltetec.Facade.Interface.Client;
using Talmevio.Seltetec.Facade.Interface.Client.ErrorHandling;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Forms;
using System;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.Facade {
    public static class FacadeTemplateCategoryUtility {
        /// <summary>
        /// Adds nothing when the body is null or the TemplateCategory table does not hold exactly
        /// one row, for example when the key is unknown.
        /// </summary>
        public static void AddCategoryTouchToRequest(FacadeRequestCollection requests, Guid categoryKey) {
            FacadeMessage message = FacadeUtility.Instance.CreateMessage();

            message.Requests.Add(new FacadeRequest("Template Category"));
            message.Requests[0].ActionType = "Retrieve";
            message.Requests[0].Context = "TemplateCategory";
            message.Requests[0].Parameters.AddWithValue("TemplateCategoryKey", categoryKey);
            message.Requests[0].Parameters.AddWithValue("CacheResults", true);

            try {
                // The Retrieve is the only request in the message, so response index 0 answers it.
                FacadeResponseCollection responses = FacadeUtility.Instance.SendMessage(message, FacadeErrorHandler.WithDescriptiveText);

                if(responses[0].Body != null &&
                    responses[0].Body.Tables["TemplateCategory"].Rows.Count == 1) {
                    // Construct a Update request.
                    string temmplateCategoryName =
                        responses[0].Body.Tables["TemplateCategory"].Rows[0]["TemplateCategoryName"].ToString();
                    // Takes the first SeltetecDataSetInfo row. The Update request carries this value
                    // alongside the name.
                    Guid seltetecDataSetID =
                        new Guid(responses[0].Body.Tables["SeltetecDataSetInfo"].Rows[0]["SeltetecDataSetID"].ToString());

                    // The Update repeats the name it just read, so the category's stored values
                    // stay the same.
                    FacadeRequest request = new FacadeRequest("Template Category");
                    request.ActionType = "Update";
                    request.Context = "TemplateCategory";
                    request.Parameters.AddWithValue("TemplateCategoryKey", categoryKey);
                    request.Parameters.AddWithValue("TemplateCategoryName", temmplateCategoryName);
                    request.Parameters.AddWithValue("SeltetecDataSetID", seltetecDataSetID);

                    requests.Add(request);
                }
            } catch (Exception ex) {
                // Shown against the current Word window. The caller gets no signal that the Update
                // was skipped.
                ErrorMessageBox.Show(ex, Connect.WordCurrentWindow);
            }
        }
    }
}
