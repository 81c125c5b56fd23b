/*
 * Holds one SystemContextParameter per SystemContextParameterType, keyed by type. The constructor
 * fills four entries, each carrying the contract input name it fills, the search dialog that picks
 * it and a Value of -1, which counts as unset.
 */
using System.Collections.Generic;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.PE;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Utility
{
    /// <summary>
    /// The four context keys, each named as the contract input it fills and unset at first.
    /// </summary>
    public class SystemContextParameterList
    {
        private readonly Dictionary<SystemContextParameterType, SystemContextParameter> parameters =
            new Dictionary<SystemContextParameterType, SystemContextParameter>();

        public SystemContextParameterList()
        {
            Add("AccountPartyKey", SystemContextParameterType.AccountParty, CustomDialogType.PersonSearch);
            Add("FundKey", SystemContextParameterType.Fund, CustomDialogType.FundSearch);
            Add("EmployerKey", SystemContextParameterType.Employer, CustomDialogType.EmployerSearch);
            Add("VendorKey", SystemContextParameterType.Vendor, CustomDialogType.VendorSearch);
        }

        public IEnumerable<SystemContextParameter> ContextParameters
        {
            // Gives the same instances the indexer returns, so a Value set through one is seen
            // through the other.
            get { return parameters.Values; }
        }

        public SystemContextParameter this[SystemContextParameterType paramType]
        {
            // A type other than the four added throws KeyNotFoundException rather than giving
            // null.
            get { return parameters[paramType]; }
        }

        private void Add(string name, SystemContextParameterType paramType, CustomDialogType dialogType)
        {
            // Dictionary.Add throws on a repeated type, so each type can be added only once; -1
            // lies in the "0 or less" range that SystemContextParameter treats as unset.
            parameters.Add(paramType, new SystemContextParameter { Name = name, ParamType = paramType, DialogType = dialogType, Value = -1 });
        }
    }
}
