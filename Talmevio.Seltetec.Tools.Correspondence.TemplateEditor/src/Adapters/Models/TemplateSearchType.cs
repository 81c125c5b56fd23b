/*
 * Lists matching modes for a template search: prefix, substring, suffix or whole value.
 */
namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.Models
{
    public enum TemplateSearchType
    {
        StartsWith,
        Contains,
        EndsWith,
        Exact
    }
}
