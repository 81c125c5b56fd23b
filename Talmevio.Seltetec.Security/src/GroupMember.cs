namespace Talmevio.Seltetec.Security;

/// <summary>
/// This class simplifies specifying the required parameter
/// into the UpdateGroupMembership method.
/// </summary>
public class GroupMember {
    private string name;
    private bool user;

    /// <summary>
    /// False means the member is a group. This is fixed at construction, while Name stays settable.
    /// </summary>
    public bool IsUser => this.user;

    public string Name { get => this.name; set => this.name = value; }

    public GroupMember(string name, bool isUser) {
        this.name = name;
        this.user = isUser;
    }
}
