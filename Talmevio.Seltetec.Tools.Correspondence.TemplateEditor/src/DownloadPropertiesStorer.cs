using System;
using System.Collections.Generic;
using Talmevio.Seltetec.Document.OfficeInteroperability;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor
{
    /// <summary>
    /// Keeps the promotion download id items of a template (custom document properties) across a
    /// save to the server: they are read from the active document before the save, kept out of the
    /// stored template, and written back after it.
    /// </summary>
    public class DownloadPropertiesStorer
    {
        public static readonly string[] PromotionDownloadIdItems = { "PromotionDownloadId" };

        private readonly Microsoft.Office.Interop.Word.Application application;
        private readonly Dictionary<string, string> items = new Dictionary<string, string>();
        private Microsoft.Office.Interop.Word.Document document;

        public DownloadPropertiesStorer(Microsoft.Office.Interop.Word.Application application)
        {
            this.application = application ?? throw new ArgumentNullException(nameof(application));
        }

        public void PromotionDownloadIdItemsPersistentStoreRetrieve()
        {
            document = application.ActiveDocument;
            items.Clear();
            foreach (string name in PromotionDownloadIdItems)
            {
                string value = OfficeDocumentUtility.Instance.GetCustomProperty(document, name);
                if (value != null)
                    items[name] = value;
            }
        }

        internal void RemoveItems(Microsoft.Office.Interop.Word.Document document)
        {
            foreach (string name in items.Keys)
                OfficeDocumentUtility.Instance.RemoveCustomProperty(document, name);
        }

        /// <summary>
        /// The document keeps its saved state, because the template was just saved.
        /// </summary>
        public void PromotionDownloadIdItemsPersistentStore()
        {
            if (items.Count == 0)
                return;
            bool saved = document.Saved;
            foreach (var item in items)
                OfficeDocumentUtility.Instance.SetCustomProperty(document, item.Key, item.Value);
            document.Saved = saved;
        }
    }
}
