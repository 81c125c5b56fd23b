using System;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Security
{
    /// <summary>
    /// Turns the "p:" code of a ribbon control tag into a TemplateEditorPermission.
    /// </summary>
    public static class TemplateEditorPermissionsUtility
    {
        /// <summary>
        /// A code is a permission name, compared ignoring case, or the short form "Edit" for
        /// EditDocument. Any other code gives None, which requires no right.
        /// </summary>
        public static TemplateEditorPermission GetPermission(string code)
        {
            if (string.Compare(code, "Edit", StringComparison.InvariantCultureIgnoreCase) == 0)
                return TemplateEditorPermission.EditDocument;

            return Enum.TryParse(code, true, out TemplateEditorPermission permission) ? permission : TemplateEditorPermission.None;
        }
    }
}
