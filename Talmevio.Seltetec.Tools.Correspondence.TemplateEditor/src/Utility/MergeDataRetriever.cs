/*
 * Loads merge data for a template by running its data contract through the editor's adapter, and
 * previews a rendered letter as a PDF. Parameter definitions are fetched per data contract and
 * cached on the template together with the contract name. They are reused unless the contract
 * changes or a dialog is forced. The user fills the values in a prompt before the query runs.
 * Errors are shown over Word's window rather than thrown to callers.
 */
using System;
using System.Windows.Forms;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Forms;
using Talmevio.Seltetec.Client;
using System.Data;
using System.Threading.Tasks;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Utility
{
	public static class MergeDataRetriever
	{
		/// <summary>
		/// One shared instance is passed to every parameter-definition request.
		/// </summary>
		static readonly SystemContextParameterList systemParameters;
		static MergeDataRetriever()
		{
			systemParameters = new SystemContextParameterList();
        
			SetAsposeLicense();
		}

		/// <summary>
		/// Any exception is swallowed, so a missing or invalid license file does not stop the class
		/// from initializing.
		/// </summary>
		static void SetAsposeLicense()
		{
			try
			{
				Aspose.Words.License license = new Aspose.Words.License();
                license.SetLicense("Aspose.Total.lic");
			}
			catch { }
		}

		/// <summary>
		/// Loads data without forcing the prompt, then renders the template with the cached
		/// parameters. It shows a PDF, or an error message when rendering returns no bytes.
		/// </summary>
		public async static Task PreviewLetterAsync(TemplateEditor templateEditor, TemplateRecord template)
		{
			try
			{
				object previousData = template.MergeDatabase;
				await LoadDataForTemplateAsync(template, templateEditor, false);
				// A cancelled prompt or a failed load leaves the merge data as it was.
				if (template.MergeDatabase == null || ReferenceEquals(template.MergeDatabase, previousData))
					return;

				byte[] documentBytes = await templateEditor.GetAdapter().RenderTemplateAsync(template, template.LastUsedParameters);

				if (documentBytes == null)
				{
					ErrorMessageBox.Show("PensionGold - Preview Error", "There was an error generating the document preview. Please check the system audit log for details."
						, null, Connect.WordCurrentWindow);
					return;
				}

				ShowPDF(documentBytes);
			}
			catch(Exception except)
			{
				ErrorMessageBox.Show(except, Connect.WordCurrentWindow);
			}
		}

		private static void ShowPDF(byte[] documentBytes)
		{
			// Aspose loads the rendered bytes from memory before converting them to PDF.
			Aspose.Words.Document previewDocument = new Aspose.Words.Document(new System.IO.MemoryStream(documentBytes));
			
			// GetTempFileName creates a .tmp file; appending ".pdf" gives a separate path such as
			// "tmp1A.tmp.pdf" for the PDF.
			string temporaryName = System.IO.Path.GetTempFileName() + ".pdf";
			previewDocument.Save(temporaryName, Aspose.Words.SaveFormat.Pdf);
						
			// Opens the PDF with the shell's default handler for that extension.
			System.Diagnostics.Process.Start(temporaryName);
		}

		public static async Task LoadDataForTemplateAsync(ITemplateRecord template, TemplateEditor templateEditor, bool forceDialog)
		{
			try
			{
				// Stays false unless cached parameters can be reused, and false means the prompt
				// is shown.
				bool alreadyHaveParams = false;
                if (!string.IsNullOrEmpty(template.DataContract))
				{
					// reset template.LastUsedDataContract and template.LastUsedParameters when these are significantly different
					if ((template.LastUsedDataContract == null)
						|| (string.Compare(template.LastUsedDataContract, template.DataContract, true) != 0)
                        || (template.LastUsedParameters == null)
						)
					{
						template.LastUsedDataContract = template.DataContract;
                        // Fresh definitions always lead to the prompt, because alreadyHaveParams
                        // remains false in this branch.
                        template.LastUsedParameters = await templateEditor.GetAdapter().GetBapParameterDefinitionAsync(template.DataContract, systemParameters);
                    }
					else
					{
						// Example: last contract "a" and current "A" compare equal ignoring case,
						// so the cached values are reused silently unless forceDialog is true.
						alreadyHaveParams = forceDialog ? false : true;
					}
					// A cancelled prompt returns before the query runs, leaving MergeDatabase
					// unchanged.
					if (!alreadyHaveParams && !await GetParameterValuesAsync(templateEditor, template.LastUsedParameters))
						return;
                    
                    DataSet mergeData = await templateEditor.GetAdapter().ExecuteBapAsync(template.DataContract, template.LastUsedParameters);
					// Replaces the template's merge data; ContextMenuManager builds its Data
					// Fields menu from this set.
					template.MergeDatabase = mergeData;
				}
				else
				{
					ErrorMessageBox.Show("PensionGold - No Data Source", "No data source is defined for this template. Please select a data source on the Edit Template form.", null, Connect.WordCurrentWindow);
				}
			}
			catch (Exception exception)
			{
				// Exceptions are shown and swallowed, so callers only see that MergeDatabase did
				// not change.
				ErrorMessageBox.Show(exception, Connect.WordCurrentWindow);
			}
		}

		static async Task<bool> GetParameterValuesAsync(TemplateEditor templateEditor, DynamicUIParameterList<DynamicUIParameter> parameters)
		{
			// With nothing to ask, the result is true without showing a dialog.
			if (parameters == null || parameters.Count == 0)
				return true;

			using (ParameterPromptForm prompt = await ParameterPromptForm.CreateAsync(templateEditor, parameters))
			{
				prompt.Enabled = true;
				// Modal and owned by Word's current window; only OK lets the query run.
				DialogResult result = prompt.ShowDialog(Connect.WordCurrentWindow);
				return (result == DialogResult.OK);
			}
		}
	}
}
