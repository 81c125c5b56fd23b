/*
 * Loads all template categories once through a derived class, caches them, and gives each a
 * backslash-separated path built by walking parent IDs. The constructor only sets up the lazy
 * load, and every public lookup awaits that cache first. Categories for one template come from a
 * second abstract loader and take their paths from the cached set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor
{
    public abstract class TemplateCategoryLoader
    {
        public TemplateCategoryLoader() {
            // Only builds the Lazy; no load runs until its Value is first read.
            AllTemplateCategoriesAsync = CreateAllTemplateCategoriesLazy();
        }

        private Lazy<Task<Dictionary<Guid, TemplateCategory>>> CreateAllTemplateCategoriesLazy() {
            // A load that fails replaces the Lazy, so a later access runs the load again;
            // concurrent first calls may each load, and only one result is kept.
            return new Lazy<Task<Dictionary<Guid, TemplateCategory>>>(async () => {
                try {
                    var categories = await GetAllCategoriesCoreAsync();
                    //Populate the path based on the parent category
                    foreach (var item in categories.Values) {
                        // Cached categories always get fully qualified paths, with each segment
                        // written as Name:CategoryID.
                        item.Path = GetCategoryPathAsync(item.CategoryID, true, categories);
                    }
                    return categories;
                } catch {
                    AllTemplateCategoriesAsync = CreateAllTemplateCategoriesLazy();
                    throw;
                }
            }, System.Threading.LazyThreadSafetyMode.PublicationOnly);
        }

        protected abstract Task<Dictionary<Guid, TemplateCategory>> GetAllCategoriesCoreAsync();

        public async Task<IReadOnlyDictionary<Guid, TemplateCategory>> GetAllCategoriesAsync() {
            // Wraps the cached dictionary without copying it, so callers share the cached category
            // objects but cannot add or remove entries.
            return new ReadOnlyDictionary<Guid, TemplateCategory>(await AllTemplateCategoriesAsync.Value);
        }

        protected abstract Task<Dictionary<Guid, TemplateCategory>> GetTemplateCategoriesCoreAsync(Guid templateID);

        public async Task<Dictionary<Guid, TemplateCategory>> GetTemplateCategoriesAsync(Guid templateID, bool fullyQualifyPaths = false) {
            var allCategories = await AllTemplateCategoriesAsync.Value;
            // Each returned category ID, and every one of its ancestors, must exist in the cached
            // set, or the path lookup throws KeyNotFoundException.
            var templateCategories = await GetTemplateCategoriesCoreAsync(templateID);
            //Populate the full path
            foreach (var category in templateCategories.Values) {
                category.Path = GetCategoryPathAsync(category.CategoryID, fullyQualifyPaths, allCategories);
            }
            return templateCategories;
        }

        protected async Task<TemplateCategory> GetCategoryAsync(Guid categoryId) {
            if ((await AllTemplateCategoriesAsync.Value).TryGetValue(categoryId,out var category)) {
                // Returns a clone instead of the cached entry; an unknown ID yields null.
                return category.Clone();
            }
            return null;
        }

        /// <summary>
        /// Builds the path from the category up to the first ancestor whose parent ID is null or
        /// Guid.Empty. Example: Letters under Forms gives Forms\Letters, or Forms:{id}\Letters:{id}
        /// when fully qualified.
        /// </summary>
        protected string GetCategoryPathAsync(Guid categoryID, bool fullyQualifyPaths, Dictionary<Guid, TemplateCategory> availableCategories) {
            //The base category becomes the initial path to start
            string CategoryPath = fullyQualifyPaths ? $"{availableCategories[categoryID].Name}:{availableCategories[categoryID].CategoryID}" : availableCategories[categoryID].Name;
            Guid? parentCategoryID = availableCategories[categoryID].ParentCategoryID;

            while (parentCategoryID != null && parentCategoryID != Guid.Empty) {
                if (fullyQualifyPaths) {
                    CategoryPath = $"{availableCategories[parentCategoryID.Value].Name}:{availableCategories[parentCategoryID.Value].CategoryID}\\{CategoryPath}";
                } else {
                    CategoryPath = availableCategories[parentCategoryID.Value].Name + "\\" + CategoryPath;
                }
                
                parentCategoryID = availableCategories[parentCategoryID.Value].ParentCategoryID;
            }

            return CategoryPath;
        }

        /// <summary>
        /// Shared cache for every lookup; it is reassigned when a load fails, so the next access
        /// retries the load.
        /// </summary>
        protected Lazy<Task<Dictionary<Guid, TemplateCategory>>> AllTemplateCategoriesAsync;
    }
}
