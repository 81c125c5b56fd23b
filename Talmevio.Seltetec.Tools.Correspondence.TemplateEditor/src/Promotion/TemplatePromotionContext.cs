/*
 * Holds the state of one template promotion; every assignment to Status raises StatusChanged with
 * this context in PromotionEventArgs, even when the value is unchanged, while the other properties
 * raise nothing.
 */
using System;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Promotion
{
    public class TemplatePromotionContext
    {
        public event EventHandler<PromotionEventArgs> StatusChanged;

        private string status;

        public IOfflineTemplate Template { get; set; }

        public bool InError { get; set; }

        public bool PromotionComplete { get; set; }

        public string Status
        {
            get { return status; }
            set
            {
                status = value;
                StatusChanged?.Invoke(this, new PromotionEventArgs(this));
            }
        }

        public string UpdateToken { get; set; }
    }
}
