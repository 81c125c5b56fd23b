namespace Talmevio.Seltetec.Security;

/// <summary>
/// This class defines the names of all of the supported
/// properties in the SeltetecIdentity objects that are
/// returned from various methods in the service.
/// </summary>
public class SeltetecIdentityPropertyNames {
    public const string IsUserProxy = "isUserProxy";
    public const string Username = "UserName";
    public const string Displayname = "displayname";
    public const string Firstname = "firstname";
    public const string Lastname = "lastname";
    public const string EmailAddress1 = "emailaddress1";
    public const string AccountDisabled = "accountdisabled";
    public const string AccountLocked = "accountlocked";
    public const string PasswordExpired = "passwordexpired";
    public const string DontExpirePassword = "dontexpirepassword";
    public const string DomainUserName = "domainusername";
    public const string LastLogonTimestamp = "lastlogonTimestamp";
}
