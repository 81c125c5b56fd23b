/*
 * Supplies template categories from the public API for the TemplateCategoryLoader base class, both
 * the full list and the ones linked to one template.
 */
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi {
    public class PublicApiTemplateCategoryLoader : TemplateCategoryLoader {
        private TemplateEditor_TemplatesClient client;

        public PublicApiTemplateCategoryLoader(TemplateEditor_TemplatesClient client) {
            this.client = client;
        }

        /// <summary>
        /// The added entry has the key Guid.Empty and no name, and it gives callers a "no category"
        /// choice.
        /// </summary>
        protected override async Task<Dictionary<Guid, TemplateCategory>> GetAllCategoriesCoreAsync() {
            // Get all template categories and add an empty category at the top.
            var allCategories = (await client.GetTemplateCategoriesAsync()).Prepend(
                new TemplateEditorTemplateCategoryModel {
                    TemplateCategoryKey = Guid.Empty
                });

            // ToDictionary throws on duplicate keys, so a server category whose key is Guid.Empty
            // would collide with the added entry.
            return allCategories.ToDictionary(
                category => category.TemplateCategoryKey,
                category => new TemplateCategory(category.TemplateCategoryKey, category.TemplateCategoryName,
                                    category.ParentTemplateCategoryKey));
        }

        protected override async Task<Dictionary<Guid, TemplateCategory>> GetTemplateCategoriesCoreAsync(Guid templateID) {
            var linkedTemplateCategories = new Dictionary<Guid, TemplateCategory>();

            IEnumerable<TemplateEditorTemplateCategoryLinkModel> categoryLinks =
                await client.GetTemplateCategoryLinksByTemplateIdAsync(templateID);

            // Each link is resolved with its own awaited call, one after the other. If two links
            // point to the same category, the later link's key replaces the earlier one in the
            // result.
            foreach (var templateCategoryLink in categoryLinks) {
                // Looks up the category through the base loader, then records the link key on it.
                TemplateCategory templateCategory = await GetCategoryAsync(templateCategoryLink.TemplateCategoryKey);
                templateCategory.LinkID = templateCategoryLink.TemplateCategoryLinkKey;
                linkedTemplateCategories[templateCategory.CategoryID] = templateCategory;
            }

            return linkedTemplateCategories;
        }
    }
}
