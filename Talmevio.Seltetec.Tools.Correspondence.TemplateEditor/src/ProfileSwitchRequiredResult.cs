/*
 * Carries two flags: whether a profile switch is required and whether one can be made.
 */
namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor
{
   public class ProfileSwitchRequiredResult
   {
      public bool Required { get; set; }
      public bool CanSwitch { get; set; }
   }
}
