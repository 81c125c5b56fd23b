/*
 * Holds one template's backend fields plus UI-only merge state that callers copy over when a
 * record is reloaded. Changing DataContract discards the cached merge DataSet, and the context
 * menu manager is bound to this instance when it is constructed.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.Data;
using System.Runtime.InteropServices;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Utility;
using Microsoft.Office.Core;


#endregion

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor
{
    [ComVisible(false)]
    public class TemplateRecord : ITemplateRecord
    {
        private ContextMenuManager contextMenuManager;

        public TemplateRecord(Microsoft.Office.Interop.Word.Application applicationObject)
        {
            contextMenuManager = new ContextMenuManager(this);
        }

        /// <summary>
        /// Word compatibility mode set when the template is opened and refreshed on save. A value
        /// of 0 or less turns off upgrade detection during saves.
        /// </summary>
        public int CompatibilityMode { get; set; }

        public Guid TemplateID { get; set; }

        public Guid DocumentKey { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Base64 of the Word file bytes, decoded when the template is opened or downloaded for
        /// comparison.
        /// </summary>
        public string TemplateData { get; set; }

        public string UpdateToken { get; set; }

        private string dataContract;
        public string DataContract
        {
            get
            {
                return dataContract;
            }
            set
            {
                // Only a real change clears MergeDatabase, so assigning the same contract again
                // keeps the cached merge data.
                if (value != dataContract)
                {
                    dataContract = value;
                    MergeDatabase = null;
                }
            }
        }

        public bool SystemFlag { get; set; }

        public int RetainHours { get; set; }

        /// <summary>
        /// Settable only within the assembly. The compare download returns null when this is false.
        /// </summary>
        public bool Loaded { get; internal set; }

        #region system/ui only

        public string LastUsedDataContract { get; set; }
        public DynamicUIParameterList<DynamicUIParameter> LastUsedParameters { get; set; }
        public DataSet MergeDatabase { get; set; }
        public event EventHandler Updated;

        public void ClearLastParameters()
        {
            LastUsedDataContract = string.Empty;
            if (LastUsedParameters != null)
            {
                LastUsedParameters = null;
            }
        }

        /// <summary>
        /// Carries the UI state across when a record is reloaded, so the merge parameters
        /// survive a refresh; the context menu made with this record stays bound to it.
        /// </summary>
        public void CopySystemDataFrom(TemplateRecord template)
        {
            LastUsedParameters = template.LastUsedParameters;
            LastUsedDataContract = template.LastUsedDataContract;
            // Assigns the same DataSet instance, so both records share merge data until one of
            // them is given another.
            MergeDatabase = template.MergeDatabase;
        }

        public void NotifyUpdated()
        {
            EventHandler handler = Updated;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns an empty customUI menu element when no manager is present.
        /// </summary>
        public string GetPgContextMenuRibbonXml(IRibbonControl ribbonControl)
        {
            if (contextMenuManager == null)
            {
                return @"<menu xmlns=""http://schemas.microsoft.com/office/2009/07/customui"" />";
            }
            return contextMenuManager.GetMenuRibbonXml(ribbonControl);
        }

        #endregion
    }
}
