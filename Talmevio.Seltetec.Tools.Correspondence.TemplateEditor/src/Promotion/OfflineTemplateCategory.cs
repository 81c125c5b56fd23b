using System;
using System.Text.RegularExpressions;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Promotion
{
    /// <summary>
    /// A category link of an offline template. Path is the fully qualified path written by
    /// TemplateCategoryLoader, one "name:id" segment per level separated by backslashes, for
    /// example "Individual Correspondence:{guid}\A:{guid}".
    /// </summary>
    public class OfflineTemplateCategory
    {
        /// <summary>
        /// One match per path segment, root first; group "name" holds the category name and group
        /// "id" its key. The name runs up to the last colon of the segment.
        /// </summary>
        public static Regex CategoryRegex = new Regex(@"(?<name>[^\\]+):(?<id>[^\\:]*)");

        public Guid CategoryID { get; set; }

        public Guid TemplateLinkID { get; set; }

        public string Path { get; set; }
    }
}
