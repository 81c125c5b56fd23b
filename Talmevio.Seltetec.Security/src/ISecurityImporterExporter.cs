using System.Collections.Generic;
using System.Security;

namespace Talmevio.Seltetec.Security;

/// <summary>
/// The stateless store behind SecurityImportDriver: it receives the users, groups,
/// rights and securable resources read from the import XML.
/// </summary>
public interface ISecurityImporterExporter {
    void DeleteUsers();
    void DeleteSecurableResources();
    void DeleteRights();
    void ImportSELTETECRequiredContainers();
    void ImportGroup(string groupName);
    void CreateGroup(string groupName);
    void ImportGroupToGroup(string parentGroupName, string childGroupName);
    void ImportUserToGroup(string groupName, string userName);
    void ImportUser(string userName, SecureString password, List<KeyValuePair<string, object>> userProperties);
    void ImportRight(string rightName, string description);
    void ImportGrantDenyAccess(bool grant, string rightName, string trusteeName, string location, bool inheritable);
    void ImportSecurableResource(string location, string name, string description);
}
