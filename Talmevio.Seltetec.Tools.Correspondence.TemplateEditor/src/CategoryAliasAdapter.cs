using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Talmevio.Seltetec.Document.OfficeInteroperability;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor
{
    /// <summary>
    /// An adapter to work with <see cref="CategoryAlias"/> names.
    /// </summary>
    public class CategoryAliasAdapter
    {
        private IDictionary<Guid, TemplateCategory> categories;
        private List<CategoryAlias> aliases = new List<CategoryAlias>();

        /// <summary>
        /// Initializes a new instance of the <see cref="CategoryAliasAdapter"/> class.
        /// </summary>
        public CategoryAliasAdapter() { }

        /// <summary>
        /// Gets the categories under the individual and group correspondence folders.
        /// </summary>
        public IEnumerable<TemplateCategory> UserCategories
        {
            get
            {
                List<TemplateCategory> userCategories = new List<TemplateCategory>();
                // This throws if read before SetCategories or InitializeAsync has supplied the
                // dictionary.
                foreach (var category in categories.Values)
                {
                    // Paths are matched both with and without the "Categories\" prefix, ignoring
                    // case. Any path that merely begins with either folder name also matches.
                    if (category.Path.StartsWith("Individual Correspondence", StringComparison.InvariantCultureIgnoreCase)
                        || category.Path.StartsWith(@"Categories\Individual Correspondence",
                            StringComparison.InvariantCultureIgnoreCase)
                        || category.Path.StartsWith("Group Correspondence", StringComparison.InvariantCultureIgnoreCase)
                        || category.Path.StartsWith(@"Categories\Group Correspondence",
                            StringComparison.InvariantCultureIgnoreCase))
                    {
                        userCategories.Add(category);
                    }
                }

                return userCategories;
            }
        }

        /// <summary>
        /// Gets the collection of available flag aliases.
        /// </summary>
        public IEnumerable<CategoryAlias> AvailableFlags => aliases.ToArray();

        /// <summary>
        /// Sets the collection of categories to use when determining flag states.
        /// </summary>
        /// <param name="selectedCategories">The categories to use.</param>
        public void SetCategories(IDictionary<Guid, TemplateCategory> selectedCategories)
        {
            // The dictionary is kept by reference, so flag changes add to or remove from the
            // caller's own dictionary.
            categories = selectedCategories;
        }

        /// <summary>
        /// Gets or sets a flag by its ID.
        /// </summary>
        /// <param name="flagID">The ID of the flag.</param>
        /// <returns>True if the flag is set; otherwise, false.</returns>
        public bool this[string flagID]
        {
            get => IsFlagSet(flagID);
            set => SetFlag(flagID, value);
        }

        /// <summary>
        /// Sets a flag to enabled or disabled.
        /// </summary>
        /// <param name="flagID">The ID of the flag to set.</param>
        /// <param name="isSet">True to enable the flag; false to disable it.</param>
        private void SetFlag(string flagID, bool isSet)
        {
            // Flag IDs are matched against alias IDs ignoring case. An unknown ID is silently
            // ignored.
            CategoryAlias selectedFlag = aliases.FirstOrDefault(a => string.Compare(flagID, a.ID, true) == 0);
            if (selectedFlag != null)
            {
                // The key check keeps an already-set flag from being added again, which would make
                // Add throw.
                if (isSet && categories.ContainsKey(selectedFlag.Category.CategoryID) == false)
                {
                    categories.Add(selectedFlag.Category.CategoryID, selectedFlag.Category);
                }
                else if (!isSet && categories.ContainsKey(selectedFlag.Category.CategoryID))
                {
                    categories.Remove(selectedFlag.Category.CategoryID);
                }
            }
        }

        /// <summary>
        /// Checks if a flag is currently enabled.
        /// </summary>
        /// <param name="flagID">The ID of the flag to check.</param>
        /// <returns>True if the flag is set; otherwise, false.</returns>
        private bool IsFlagSet(string flagID)
        {
            CategoryAlias alias = aliases.FirstOrDefault(a => string.Compare(flagID, a.ID, true) == 0);
            // This matches on the CategoryID inside each value, not on the dictionary key, so it
            // agrees with SetFlag only while the keys equal their values' CategoryIDs.
            return alias != null && categories.Any(p => p.Value.CategoryID == alias.Category.CategoryID);
        }

        /// <summary>
        /// Initializes the adapter asynchronously.
        /// </summary>
        public async Task InitializeAsync(IDictionary<Guid, TemplateCategory> categories, TemplateEditor templateEditor)
        {
            // The assignment happens before the await, so the categories can be used even if
            // loading the flags fails.
            this.categories = categories;

            IReadOnlyDictionary<Guid, TemplateCategory> allCategories =
                await templateEditor.GetAdapter().GetTemplateCategoryLoader().GetAllCategoriesAsync();

            // The flags category must be a root category, with an empty parent, named "Template
            // Flags" in any case. If there is none, no flags are available.
            TemplateCategory flagsCategory = allCategories.Values.FirstOrDefault(c =>
                string.Compare(c.Name, "Template Flags", true) == 0 && c.ParentCategoryID == Guid.Empty);

            if (flagsCategory != null)
            {
                // Only direct children become flags. Deeper descendants are not included.
                IEnumerable<TemplateCategory> propertyList =
                    allCategories.Values.Where(c => c.ParentCategoryID == flagsCategory.CategoryID);
                foreach (TemplateCategory propCategory in propertyList)
                {
                    // Aliases are appended, so calling this more than once produces duplicate
                    // flags.
                    aliases.Add(new CategoryAlias(propCategory));
                }
            }
        }
    }
}
