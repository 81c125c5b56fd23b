/*
 * Reads template categories through facade Retrieve requests, keyed by category Guid, for the
 * TemplateCategoryLoader base. One method loads every category and adds one blank row. The other
 * loads the categories linked to one template, resolving each through the base's GetCategoryAsync
 * and stamping the link key on it. Both run their requests synchronously.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Talmevio.Seltetec.Facade.Interface;
using Talmevio.Seltetec.Facade.Interface.Client;
using Talmevio.Seltetec.Facade.Interface.Client.ErrorHandling;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.Facade
{
    public class FacadeTemplateCategoryLoader : TemplateCategoryLoader
    {
        private FacadeUtility facadeUtility;

        public FacadeTemplateCategoryLoader(FacadeUtility facadeUtility)
        {
            // A null facade utility is rejected at construction, since
            // GetTemplateCategoriesCoreAsync builds its message from it.
            this.facadeUtility = facadeUtility ?? throw new ArgumentNullException(nameof(facadeUtility));
        }

        /// <summary>
        /// Sends one Retrieve in the TemplateCategory context and turns every returned row, plus
        /// one appended blank row, into a TemplateCategory. A null body yields an empty dictionary.
        /// </summary>
        protected override Task<Dictionary<Guid, TemplateCategory>> GetAllCategoriesCoreAsync()
        {
            Dictionary<Guid, TemplateCategory> result = new Dictionary<Guid, TemplateCategory>();

            var request = FacadeUtility.Instance.CreateMessage();
            request.Requests.Add(new FacadeRequest("Template Category"));
            request.Requests[0].ActionType = "Retrieve";
            request.Requests[0].Context = "TemplateCategory";

            var response = FacadeUtility.Instance.SendMessage(request, FacadeErrorHandler.WithDescriptiveText);

            // response[0] throws if the send returned no responses at all.
            if (response[0].Body != null)
            {
                //Add blank category                
                response[0].Body.Tables["TemplateCategory"].Rows.Add(new object[] { "", "", Guid.Empty, Guid.Empty });                
                // The sort applies only to DefaultView. The loop below walks Rows, so the
                // dictionary is filled in the table's stored order.
                response[0].Body.Tables["TemplateCategory"].DefaultView.Sort = "TemplateCategoryName";                
                foreach (DataRow dr in response[0].Body.Tables["TemplateCategory"].Rows)
                {
                    // A DBNull parent key becomes a null parent. Dictionary.Add throws
                    // ArgumentException if two rows carry the same category key.
                    result.Add((Guid)dr["TemplateCategoryKey"], new TemplateCategory((Guid)dr["TemplateCategoryKey"], dr["TemplateCategoryName"].ToString(), dr["ParentTemplateCategoryKey"] == DBNull.Value ? (Guid?)null : (Guid)dr["ParentTemplateCategoryKey"]));
                }
            }

            return Task.FromResult(result);
        }

        /// <summary>
        /// Fetches the template's category links, then resolves each linked category through
        /// GetCategoryAsync and sets its LinkID to that link's key.
        /// </summary>
        protected override async Task<Dictionary<Guid, TemplateCategory>> GetTemplateCategoriesCoreAsync(Guid templateID)
        {
            var persistedCategories = new Dictionary<Guid, TemplateCategory>();

            var requestCategory = new FacadeRequest("Template Category")
            {
                ActionType = "Retrieve",
                Context = "TemplateCategoryLink"
            };
            requestCategory.Parameters.AddWithValue("TemplateID", templateID);
            var message = facadeUtility.CreateMessage();
            message.Requests.Add(requestCategory);

            // Single() throws unless the send returns exactly one response.
            var responseCategory = FacadeUtility.Instance.SendMessage(message, FacadeErrorHandler.WithDescriptiveText).Single();
            var tmpTable = responseCategory.Body.Tables["TemplateCategoryLink"];
            if (tmpTable != null && tmpTable.Rows.Count > 0)
            {
                foreach (DataRow row in tmpTable.Rows)
                {
                    var category = await GetCategoryAsync((Guid)row["TemplateCategoryKey"]);
                    category.LinkID = (Guid)row["TemplateCategoryLinkKey"];
                    // Indexed assignment means a category linked twice keeps only the last link
                    // key instead of throwing.
                    persistedCategories[category.CategoryID] = category;
                }
            }
            return persistedCategories;
        }
    }
}
