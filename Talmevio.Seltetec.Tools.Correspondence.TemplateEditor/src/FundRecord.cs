namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor
{
   /// <summary>
   /// Represents a single fund record
   /// </summary>
   public class FundRecord
   {
      public FundRecord()
      {
         // -1 marks a record with no fund set yet.
         FundKey = -1;
         FundName = string.Empty;
      }

      public int FundKey { get; set; }
      public string FundName { get; set; }
   }
}
