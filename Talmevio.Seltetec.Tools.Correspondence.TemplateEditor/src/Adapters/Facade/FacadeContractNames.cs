/*
 * Groups the facade contract names as compile-time string constants, so each name is written once
 * and referenced by identifier.
 */
namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.Facade
{
    internal static class FacadeContractNames
    {
        public const string AppUser = "AppUser";
        public const string CodeValues = "CodeValues";
        public const string DistributionHistory_TempId = "DistributionHistory_TempId";
        public const string Documents = "Documents";
        public const string EDMIndexTemplateLink = "EDMIndexTemplateLink";
        public const string EDMDocumentInfo = "EDMDocumentInfo";
        public const string EventAssociation = "EventAssociation";
        public const string TemplatePackageCRUD = "TemplatePackageCRUD";
        public const string SystemPrinters = "SystemPrinters";
        public const string Template = "Template";
        /// <summary>
        /// Unlike the other constants, this value is not spelled the same as its identifier: it
        /// contains a space.
        /// </summary>
        public const string TemplateCategory = "Template Category";
        public const string TemplateEditorTransaction = "TemplateEditorTransaction";
        public const string TemplateList_BasicInfo = "TemplateList_BasicInfo";
    }
}
