/*
 * Pairs a template's promotion context with the exception recorded for it.
 */
using System;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Promotion
{
    public class PromotionErrorDetail
    {
        public TemplatePromotionContext TemplatePromotionContext { get; set; }
        public Exception Exception { get; set; }
    }
}
