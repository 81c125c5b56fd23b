namespace Talmevio.Seltetec.Security;

/// <summary>
/// The form a user name is written in: plain, user@domain or domain\user.
/// </summary>
public enum UserFormat {
    None,
    Email,
    Domain
}
