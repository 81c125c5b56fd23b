using System.Windows.Forms;
using System.Threading.Tasks;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.PE
{
    /// <summary>
    /// Provides a normalized interface for Custom Dialog searching (the high-level class XYZSelector
    /// will implement this interface, so the return types will be from the MultiSelectGridDialog).
    /// </summary>
    interface ICustomDialog
    {
        /// <summary>
        /// Key of the chosen item; object because each dialog kind uses its own key type.
        /// </summary>
        object Key { get; }

        string DisplayValue { get; }

        /// <summary>
        /// Opens the search dialog; Key and DisplayValue are read after it returns.
        /// </summary>
        System.Windows.Forms.DialogResult ShowCustomDialog();

        /// <summary>
        /// Looks up display text for a key outside the dialog.
        /// </summary>
        Task<string> GetDisplayValueAsync(object Key);

        void Dispose();
    }
}
