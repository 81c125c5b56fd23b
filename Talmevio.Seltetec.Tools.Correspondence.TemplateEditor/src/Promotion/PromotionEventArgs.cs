/*
 * Event data carrying one template's promotion context, set at construction and read-only
 * afterwards.
 */
using System;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Promotion
{
    public class PromotionEventArgs : EventArgs
    {
        private TemplatePromotionContext context;
        public TemplatePromotionContext PromotionContext { get { return context; } }
        public PromotionEventArgs(TemplatePromotionContext context)
        {
            this.context = context;
        }
    }
}
