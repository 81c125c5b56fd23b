namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Promotion
{
    /// <summary>
    /// Business attributes carried with an offline template; they are the same attributes a
    /// template holds online, so the adapters load and write them through either interface.
    /// </summary>
    public interface IOfflineTemplateBusinessAttributes : ITemplateBusinessAttributes
    {
    }
}
