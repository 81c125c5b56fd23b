/*
 * Holds one person's name, SSN, birth date, account party, account and fund keys, fund name, role
 * and status as settable properties. The constructor gives the keys -1, the birth date
 * DateTime.MinValue and the SSN a fixed placeholder.
 */
using System;
using System.Linq;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor
{
   /// <summary>
   /// Represents a single person record from AccountParty table
   /// </summary>
   public class PersonRecord
   {
      public PersonRecord()
      {
         // FundName, Role and Status get no default, so they stay null until assigned.
         Name = string.Empty;
         SSN = "000-00-0000";
         BirthDate = DateTime.MinValue;
         AccountPartyKey = -1;
         AccountKey = -1;
         FundKey = -1;
      }

      public string Name { get; set; }
      public string SSN { get; set; }
      public DateTime BirthDate { get; set; }
      public int AccountPartyKey { get; set; }
      public int AccountKey { get; set; }
      public int FundKey { get; set; }
      public string FundName { get; set; }
      public string Role { get; set; }
      public string Status { get; set; }
   }
}
