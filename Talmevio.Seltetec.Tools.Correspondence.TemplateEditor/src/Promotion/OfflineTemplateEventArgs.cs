using System;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Promotion
{
    /// <summary>
    /// Tells which offline template a container change concerns and whether it was added or
    /// removed.
    /// </summary>
    public class OfflineTemplateEventArgs : EventArgs
    {
        private IOfflineTemplateInfo template;
        private TemplateContainerAction action;
        public IOfflineTemplateInfo Template { get { return template; } }
        public TemplateContainerAction Action { get { return action; } }
        public OfflineTemplateEventArgs(IOfflineTemplateInfo template, TemplateContainerAction action)
        {
            this.template = template;
            this.action = action;
        }
    }
}
