/*
 * Holds a category's identifiers, optional parent ID, name and path as public fields; ToString
 * shows Path before Name, and Clone copies every field into a new instance.
 */
using System;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor
{
    public class TemplateCategory
    {
        public Guid? ParentCategoryID;
        public string Name;
        public string Path;
        public Guid CategoryID = Guid.Empty;
        public Guid LinkID = Guid.Empty;

        public TemplateCategory(Guid id, string name, Guid? parentId)
        {
            CategoryID = id;
            Name = name;
            ParentCategoryID = parentId;
        }

        /// <summary>
        /// Used only by Clone, whose object initializer sets every field itself.
        /// </summary>
        private TemplateCategory()
        {
        }

        /// <summary>
        /// Never returns null: falls back to Name, then to an empty string.
        /// </summary>
        public override string ToString() => Path ?? Name ?? string.Empty;

        // create a shallow copy
        public TemplateCategory Clone()
        {
            // All copied fields are Guids or strings, so the copy shares no mutable state with the
            // source.
            return new TemplateCategory
            {
                CategoryID = this.CategoryID,
                ParentCategoryID = this.ParentCategoryID,
                Name = this.Name,
                Path = this.Path,
                LinkID = this.LinkID
            };
        }
    }
}
