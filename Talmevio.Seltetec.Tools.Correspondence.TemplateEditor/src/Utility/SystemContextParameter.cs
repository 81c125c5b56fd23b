using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.PE;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Utility
{
    /// <summary>
    /// A context key (account party, fund, employer or vendor) that contracts take as an input and
    /// that the user picks with the search dialog of DialogType; a Value of 0 or less means unset.
    /// </summary>
    public class SystemContextParameter
    {
        public string Name { get; set; }

        public SystemContextParameterType ParamType { get; set; }

        public CustomDialogType DialogType { get; set; }

        public int Value { get; set; }
    }
}
