/*
 * Lists the users and the resource whose security stamps an operation affects; ClearSecurityStamp
 * defaults to true.
 */
using System.Collections.Generic;

namespace Talmevio.Seltetec.Security.Operations
{
  public class SecurityStampImpact
  {
    public bool ClearSecurityStamp { get; set; } = true;
    public List<int> SeltetecUserIds { get; set; } = new List<int>();
    public string SecurableResource { get; set; } = "";
  }
}
