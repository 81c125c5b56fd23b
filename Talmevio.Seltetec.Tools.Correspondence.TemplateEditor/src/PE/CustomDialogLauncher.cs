/*
 * Maps a CustomDialogType to its search form and awaits that form's CreateAsync, so the dialog is
 * built and its data preloaded before it is returned as an ICustomDialog.
 */
using System;
using System.Threading.Tasks;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.PE
{
    internal static class CustomDialogLauncher
    {
        public static async Task<ICustomDialog> CreateDialogAsync(TemplateEditor templateEditor,
            CustomDialogType dialogType)
        {
            // A dialog type with no matching case leaves this null, so the caller gets null back
            // rather than an exception.
            ICustomDialog dialog = null;
            switch (dialogType)
            {
                case CustomDialogType.PersonSearch:
                    dialog = await PersonSearchForm.CreateAsync(templateEditor);
                    break;

                case CustomDialogType.FundSearch:
                    dialog = await FundSearchForm.CreateAsync(templateEditor);
                    break;

                case CustomDialogType.EmployerSearch:
                    dialog = await EmployerSearchForm.CreateAsync(templateEditor);
                    break;

                case CustomDialogType.VendorSearch:
                    dialog = await VendorSearchForm.CreateAsync(templateEditor);
                    break;
            }

            return dialog;
        }
    }
}
