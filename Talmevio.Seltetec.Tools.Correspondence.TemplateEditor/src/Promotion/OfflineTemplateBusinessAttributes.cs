namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Promotion
{
    /// <summary>
    /// Business attributes of an offline template. Populated stays false until they are loaded or
    /// read back from Metadata.xml.
    /// </summary>
    public class OfflineTemplateBusinessAttributes : TemplateBusinessAttributes, IOfflineTemplateBusinessAttributes
    {
    }
}
