/*
 * Names the rights the template editor can check, with None as the zero default.
 */
namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Security
{
    public enum TemplateEditorPermission
    {
        None,
        Author,
        Configure,
        EditDocument,
        ReviewDocument,
        SendDocument,
        ManageCategories,
        PromoteDownload,
        PromoteUpload
    }
}
