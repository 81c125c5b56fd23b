/*
 * Stores offline templates: it lists their summaries, fetches a full template by offline ID, adds
 * and deletes templates, and writes log messages tied to a template.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Promotion
{
    [ComVisible(false)]
    public interface ITemplateContainer
    {
        IEnumerable<IOfflineTemplateInfo> GetTemplates();

        IOfflineTemplate GetTemplate(Guid offlineId);

        void AddTemplate(IOfflineTemplate templateToAdd);

        /// <summary>
        /// This overload also takes a log source, matching IOfflineTemplate.ExportTo.
        /// </summary>
        void AddTemplate(IOfflineTemplate templateToAdd, string logSource);

        void DeleteTemplate(IOfflineTemplateInfo templateToDelete);

        void Log(IOfflineTemplateInfo relatedTo, string logMessage, params string[] parameters);
    }

    public enum TemplateContainerAction
    {
        Add,
        Remove
    }
}
