/*
 * Kinds of system context a parameter may refer to; None is the default.
 */
namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Utility
{
    public enum SystemContextParameterType
    {
        None,
        AccountParty,
        Fund,
        Employer,
        Vendor
    }
}
