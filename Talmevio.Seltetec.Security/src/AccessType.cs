namespace Talmevio.Seltetec.Security;

/// <summary>
/// Whether an access control entry grants or denies its right.
/// </summary>
public enum AccessType {
    Allow,
    Deny
}
