/*
 * Holds one account's id, name, a list of named properties and an attribute map whose keys ignore
 * case; Clone builds new collections that hold the same values.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Talmevio.Seltetec.Security;

public class SeltetecIdentity : ICloneable {
    private int seltetecUserId;
    private string userName;
    public string UserName { get => this.userName; set => this.userName = value; }
    private List<KeyValuePair<string, object>> userProperties = new();
    public List<KeyValuePair<string, object>> UserProperties { get => this.userProperties; set => this.userProperties = value; }
    private Dictionary<string, object> accountAttributes = new(StringComparer.InvariantCultureIgnoreCase);
    public Dictionary<string, object> AccountAttributes { get => this.accountAttributes; set => this.accountAttributes = value; }
    public int SeltetecUserId { get => this.seltetecUserId; set => this.seltetecUserId = value; }

    public bool IsDomainUser() {
        // Throws KeyNotFoundException when no objectClass attribute is present and
        // InvalidCastException when that attribute is not a string.
        return ((string)accountAttributes["objectClass"]).Contains("userProxy");
    }

    public SeltetecIdentity() {
    }

    private SeltetecIdentity(SeltetecIdentity toCopy) {
        this.seltetecUserId = toCopy.seltetecUserId;
        this.userName = toCopy.userName;
        this.userProperties = new(toCopy.userProperties);
        this.accountAttributes = new(toCopy.accountAttributes);
    }

    public object Clone() {
        return new SeltetecIdentity(this);
    }

    public bool IsAccountLocked() {
        // Matches the key "accountlocked" exactly. A missing entry gives a default pair with a
        // null Value, so the result is false, as it is for any value that is not a bool.
        var lockedProperty = UserProperties.FirstOrDefault(kvp => kvp.Key == SeltetecIdentityPropertyNames.AccountLocked);
        return lockedProperty.Value is bool isLocked ? isLocked : false;
    }
}
