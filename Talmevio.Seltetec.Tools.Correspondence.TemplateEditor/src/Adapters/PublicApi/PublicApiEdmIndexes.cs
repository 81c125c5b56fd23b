/*
 * Loads the EDM index link of a template from the public API. It then fills in document details on
 * demand. LoadAsync has to run first, because it sets the keys that the detail lookups read.
 * Lookups that are missing or fail become empty strings instead of errors.
 */
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Forms;
using System;
using System.Threading.Tasks;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi {
    public class PublicApiEdmIndexes : EdmIndexes {
        private ITemplateEditor_TemplatesClient templatesClient;
        private ITemplateEditor_EdmClient edmClient;
        private ITemplateEditor_CodeValuesClient codeValuesClient;

        public PublicApiEdmIndexes(ITemplateEditor_TemplatesClient templatesClient,
            ITemplateEditor_EdmClient edmClient,
            ITemplateEditor_CodeValuesClient codeValuesClient) {
            this.edmClient = edmClient;
            this.templatesClient = templatesClient;
            this.codeValuesClient = codeValuesClient;
        }

        /// <summary>
        /// A 204 response becomes null through AllowingNull, and then all three properties keep
        /// their earlier values.
        /// </summary>
        internal async Task LoadAsync(Guid templateId) {
            TemplateEditorTemplatesEdmIndexTemplateLinkModel edmIndexTemplateLinkModel = 
                await templatesClient.GetEdmIndexTemplateLinkAsync(templateId).AllowingNull();

            if (edmIndexTemplateLinkModel != null) {
                EdmIndexTemplateLinkKey = edmIndexTemplateLinkModel.EdmIndexTemplateLinkKey;
                EdmDocumentTypeCd = edmIndexTemplateLinkModel.DocumentType?.Key;
                EdmDocumentInfoKey = edmIndexTemplateLinkModel.EdmDocumentInfoKey;                
            }
        }

        /// <summary>
        /// Gives an empty string when there is no type code or when the code value is missing
        /// (204).
        /// </summary>
        private async Task<string> GetDocumentTypeNameAsync() {
            if (EdmDocumentTypeCd.HasValue) {
                TemplateEditorCodeValueModel codeValue = 
                    await codeValuesClient.GetCodeValueAsync(EdmDocumentTypeCd.Value).AllowingNull();

                return codeValue?.Name ?? string.Empty;
            }

            return string.Empty;
        }

        /// <summary>
        /// Both fields start empty, so a missing key or a failed call gives ("", "").
        /// </summary>
        private async Task<(string formName, string formNumber)> GetDocumentNameAsync() {
            string formName = string.Empty;
            string formNumber = string.Empty;

            if (EdmDocumentInfoKey.HasValue) {
                try {
                    TemplateEditorEdmDocumentInfoModel edmDocumentInfo =
                        await edmClient.GetEdmDocumentInfoAsync(EdmDocumentInfoKey.Value);
                    // Assumes a non-null model once the call succeeds.
                    formNumber = edmDocumentInfo.FormNumber;                    
                    formName = edmDocumentInfo.DocumentName;

                } catch {
                    // If it throws an exception, assume the DocumentInfo was deleted and act as if we
                    // never had one.
                }
            }

            return (formName, formNumber);
        }

        /// <summary>
        /// Makes the two lookups one after the other: the document name and form number first, then
        /// the type name.
        /// </summary>
        public override async Task<EdmDocumentDetails> GetDetailsAsync() {
            (string DocumentName, string FormNumber) = await GetDocumentNameAsync();
            return new EdmDocumentDetails {
                DocumentName = DocumentName,
                FormNumber = FormNumber,
                DocumentTypeName = await GetDocumentTypeNameAsync()
            };
        }
    }
}
