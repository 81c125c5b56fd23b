/*
 * Supplies fixed product and registry names for the template editor host by overriding the base
 * host information properties with constant strings.
 */
namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor
{
    class TemplateEditorHostInformation : Talmevio.Seltetec.Common.SeltetecHostInformation
    {
        public override string ProductInternalName { get { return "PensionGold Template Editor"; } }

        public override string ProductLongName { get { return "PensionGold Template Editor"; } }

        public override string ProductShortName { get { return "Template Editor"; } }

        public override string RegistryCompanyName { get { return "Example Software, Inc."; } }
    }
}
