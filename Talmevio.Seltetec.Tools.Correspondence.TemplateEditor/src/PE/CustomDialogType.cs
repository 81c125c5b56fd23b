using System.Windows.Forms;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.PE
{
    /// <summary>
    /// Indicates what kind of Custom Dialog we are interested in, this is only meant to 
    /// be used as a means to pass an enumeration to a static method.
    /// </summary>
    public enum CustomDialogType
    {
        /// <summary>
        /// Values pick which search dialog a static method opens.
        /// </summary>
        PersonSearch,
        FundSearch,
        EmployerSearch,
        VendorSearch
    }
}
