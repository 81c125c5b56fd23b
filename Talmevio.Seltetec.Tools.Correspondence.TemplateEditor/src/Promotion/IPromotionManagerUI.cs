/*
 * Contract for promotion UI: settable links to the promotion manager, profile service, profile
 * switcher and editor, a refresh hook, and the display scale factor.
 */
using System.Drawing;
using Talmevio.Seltetec.Client.Profiles;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Promotion
{
    internal interface IPromotionManagerUI
    {
        PromotionManager PromotionManager { get; set; }

        ISeltetecConnectionProfileService ProfileService { get; set; }

        IConnectionProfileSwitcher ProfileSwitcher { get; set; }

        TemplateEditor TemplateEditor { get; set; }

        void RefreshUI();

        SizeF EffectiveScaleFactor { get; }
    }
}
