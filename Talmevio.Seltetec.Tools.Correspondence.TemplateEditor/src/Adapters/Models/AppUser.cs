/*
 * User record with an assembly-only settable id and a display name.
 */
namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.Models
{
    public class AppUser
    {
        public int SeltetecUserId { get; internal set; }
        public string DisplayName { get; set; }
    }
}
