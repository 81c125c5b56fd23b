using System;
using System.Text.RegularExpressions;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor
{
  /// <summary>
  /// Represents a category alias that can be used as a flag/property in the template.
  /// </summary>
  public class CategoryAlias
  {
    private TemplateCategory category;
    private string displayName;

    /// <summary>
    /// Gets the category this alias is based on.
    /// </summary>
    public TemplateCategory Category => category;

    /// <summary>
    /// Gets the ID of this alias (the category name).
    /// </summary>
    public string ID => category.Name;

    /// <summary>
    /// Gets the display name for this alias.
    /// </summary>
    public string DisplayName
    {
      get
      {
        if (this.displayName == null)
        {
          // Puts a space before every capital letter except the first, so "TemplateFlags" shows as
          // "Template Flags". It is computed once and cached on first read.
          this.displayName = Regex.Replace(this.category.Name, "(?!^)([A-Z])", " $1");
        }
        return this.displayName;
      }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CategoryAlias"/> class.
    /// </summary>
    /// <param name="backingCategory">The category that this alias represents</param>
    public CategoryAlias(TemplateCategory backingCategory)
    {
      // The category is stored as given, so a null category only fails later, when ID or
      // DisplayName is read.
      category = backingCategory;
    }
  }
}
