namespace Talmevio.Seltetec.Security;

/// <summary>
/// How SecurityUtilities finds the SID of a login: through the account management API,
/// or through a WinNT:// directory entry.
/// </summary>
public enum SidLookupMethod {
    AccountManagementApi,
    WinNT
}
