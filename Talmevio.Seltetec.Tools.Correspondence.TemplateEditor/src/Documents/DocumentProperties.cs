namespace Talmevio.Seltetec.Common.Documents
{
    /// <summary>
    /// Names under which SELTETEC data is kept inside a Word document: custom XML parts
    /// (DistributeCorrespondenceMessage, TemplateID) and the custom property that marks a template.
    /// </summary>
    public static class DocumentProperties
    {
        public const string DistributeCorrespondenceMessagePackagePrefix = "DistributeCorrespondenceMessage";
        public const string TemplateID = "TemplateID";
        public const string SELTETECTemplate = "SELTETECTemplate";
    }
}
