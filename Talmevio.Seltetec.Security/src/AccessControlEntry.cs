/*
 * Holds one permission entry, a right allowed or denied for a trustee with inheritance flags;
 * SecurableResource reads RightName and AccessType when checking rights and exporting XML.
 */
namespace Talmevio.Seltetec.Security;

public class AccessControlEntry {
    private bool isInherited;
    private bool isInheritable;
    public bool IsInherited { get => this.isInherited; set => this.isInherited = value; }
    public bool IsInheritable { get => this.isInheritable; set => this.isInheritable = value; }
    private string rightName;
    public string RightName { get => this.rightName; set => this.rightName = value; }
    private AccessType accessType;
    public Talmevio.Seltetec.Security.AccessType AccessType { get => this.accessType; set => this.accessType = value; }
    /// <summary>
    /// Trustee starts as an empty string, while RightName stays null until it is set.
    /// </summary>
    private string trustee = "";
    public string Trustee { get => this.trustee; set => this.trustee = value; }
}
