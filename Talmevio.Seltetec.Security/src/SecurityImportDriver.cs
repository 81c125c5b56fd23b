using System;
using System.Collections.Generic;
using System.Security;
using System.Xml;

namespace Talmevio.Seltetec.Security;

/// <summary>
/// This class provides a driver for SELTETEC XML security import.  It models
/// this process after the schema found in the file ImportSchema.xsd.
/// It handles basic exceptions and basic UI callbacks to present status
/// updated and achieve progress reporting.
/// </summary>
public class SecurityImportDriver {
    // The stateless implementation of ISecurityImporterExporter that
    // provides the actual API-level support for import.
    private ISecurityImporterExporter importer;
    // Controls whether users are deleted before import
    private bool deleteUsersAndGroups;
    // Controls whether security model is deleted before import
    private bool deleteSecurityModel;

    // An Xml Namespace manager used to simplify queries for import data.
    private XmlNamespaceManager nsManager;

    // Various variables to track progress of the import.
    private int maxCount;
    private int count;

    public event EventHandler<StatusEventArgs> Status;

    public event EventHandler<ProgressEventArgs> Progress;

    // A name table used by the XmlNamespaceManager.
    private NameTable nametable = new NameTable();

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="importer"></param>
    /// <param name="deleteUsersAndGroups"></param>
    /// <param name="deleteSecurityModel"></param>
    /// <exception cref="ArgumentNullException"></exception>
    public SecurityImportDriver(ISecurityImporterExporter importer, bool deleteUsersAndGroups, bool deleteSecurityModel) {
        this.importer = importer ?? throw new ArgumentNullException(nameof(importer));
        this.deleteSecurityModel = deleteSecurityModel;
        this.deleteUsersAndGroups = deleteUsersAndGroups;

        nsManager = new XmlNamespaceManager(nametable);
        nsManager.AddNamespace("seltetec", "http://schemas.example/security");
    }

    /// <summary>
    /// The main entry point for performing SELTETEC security import
    /// to the currently active implementation.  The parameter
    /// should contain SELTETEC security XML conforming to the SELTETEC
    /// import schema.
    /// </summary>
    /// <param name="importXml"></param>
    public void ImportSecurityXml(string importXml) {
        // Deletions run before the XML is parsed, so they happen even if LoadXml then throws.
        if (deleteUsersAndGroups) {
            OnStatus("Deleting existing Users...");
            importer.DeleteUsers();
        }

        if (deleteSecurityModel) {
            OnStatus("Deleting existing Security Model...");
            OnStatus("   Deleting Securable Resources...");
            importer.DeleteSecurableResources();
            OnStatus("   Deleting Rights...");
            importer.DeleteRights();
        }

        // Runs on every call, whether or not anything was deleted.
        OnStatus("Create required SELTETEC Containers...");
        importer.ImportSELTETECRequiredContainers();

        OnStatus("Loading Import File...");
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(importXml);

        // Counts only the top-level nodes that each import step reports progress for.
        maxCount = GetImportCount(doc.DocumentElement);

        // Users come before groups because ImportGroups adds users to groups by name.
        OnStatus("Importing Users...");
        ImportUsers(doc.DocumentElement);
        OnStatus("Importing Groups...");
        ImportGroups(doc.DocumentElement);

        // Rights come before resources because Grant and Deny entries name rights.
        OnStatus("Importing Security Model...");
        OnStatus("   Importing Rights...");
        ImportRights(doc.DocumentElement);
        OnStatus("   Importing Securable Resources...");
        ImportSecurableResources(doc.DocumentElement);
    }

    /// <summary>
    /// Handles import of all group objects.
    /// </summary>
    /// <param name="xmlElement"></param>
    private void ImportGroups(XmlElement xmlElement) {
        System.Xml.XmlNodeList groupListNode = xmlElement.SelectNodes("seltetec:Groups/seltetec:Group", nsManager);

        foreach (XmlNode node in groupListNode) {
            // Create the top-level group.  If the object already exists
            // log the error and skip it.
            string groupName = String.Empty;
            // A failure here is reported but membership processing continues. groupName may still
            // be empty if the Name attribute was missing.
            try {
                var nameAttr = node.Attributes["Name"];
                groupName = nameAttr.Value;

                importer.ImportGroup(groupName);
            } catch (Exception e) {
                OnStatus("ERROR: " + String.Format("Unable to add group {0}: {1}.", groupName, e.InnerException == null ? e.Message : e.InnerException.Message));
            }

            // Process any child groups into the group.
            var children = node.SelectNodes("seltetec:Group", nsManager);
            foreach (XmlNode childNode in children) {
                // A Name attribute is required. A missing one is not caught here and ends the
                // whole import.
                string childGroupName = childNode.Attributes["Name"].Value;
                try {
                    importer.CreateGroup(childGroupName);
                } catch (System.InvalidOperationException) {
                    // Do nothing, the group already exists.
                } catch (Exception e) {
                    OnStatus("ERROR: " + String.Format("Unable to add group {0}: {1}.", childGroupName, e.InnerException == null ? e.Message : e.InnerException.Message));
                }
                try {
                    importer.ImportGroupToGroup(groupName, childGroupName);
                } catch (System.InvalidOperationException) {
                    // Do nothing, the member's already in the group.
                } catch (Exception e) {
                    OnStatus("ERROR: " + String.Format("Unable to add group {0} to group {1}: {2}.", childGroupName, groupName, e.InnerException == null ? e.Message : e.InnerException.Message));
                }
            }

            // Process any child users into the group.
            var users = node.SelectNodes("seltetec:User", nsManager);
            foreach (XmlNode userNode in users) {
                string userName = userNode.Attributes["UserName"].Value;

                try {
                    // Remove any domain qualifier via the \ character.
                    int index = userName.IndexOf("\\");
                    if (index >= 0) {
                        userName = userName.Split('\\')[1];
                    }
                    importer.ImportUserToGroup(groupName, userName);
                } catch (System.InvalidOperationException) {
                    // Do nothing, the member's already in the group.
                } catch (Exception e) {
                    OnStatus("ERROR: " + String.Format("Unable to add user {0} to group {1}: {2}.", userName, groupName, e.InnerException == null ? e.Message : e.InnerException.Message));
                }
            }

            // Counted once per top-level group, after all its members, even when the group itself
            // failed.
            OnProgress();
        }
    }

    /// <summary>
    /// Handles importing users into SELTETEC.
    /// </summary>
    /// <param name="xmlElement"></param>
    private void ImportUsers(XmlElement xmlElement) {
        System.Xml.XmlNodeList usersNode = xmlElement.SelectNodes("seltetec:Users/seltetec:User", nsManager);

        foreach (XmlNode node in usersNode) {
            string userName = String.Empty;
            try {
                int? seltetecUserId = null;
                if (node.Attributes["SeltetecUserId"] != null) {
                    seltetecUserId = int.Parse(node.Attributes["SeltetecUserId"].Value);
                }
                userName = node.Attributes["UserName"].Value;

                string displayName = null;
                if (node.Attributes["DisplayName"] != null) {
                    displayName = node.Attributes["DisplayName"].Value;
                }
                string firstName = null;
                if (node.Attributes["FirstName"] != null) {
                    firstName = node.Attributes["FirstName"].Value;
                }
                string lastName = null;
                if (node.Attributes["LastName"] != null) {
                    lastName = node.Attributes["LastName"].Value;
                }
                string emailAddress1 = null;
                if (node.Attributes["EmailAddress"] != null) {
                    emailAddress1 = node.Attributes["EmailAddress"].Value;
                }
                // With no Password attribute, an empty SecureString is passed.
                SecureString password = new SecureString();
                if (node.Attributes["Password"] != null) {
                    string passwordString = node.Attributes["Password"].Value;
                    foreach (var c in passwordString) {
                        password.AppendChar(c);
                    }
                }

                bool dontExpirePassword = false;
                if (node.Attributes["DontExpirePassword"] != null) {
                    // Convert.ToBoolean accepts only "true" or "false" in any case. Values like
                    // "1" throw, and the user is skipped.
                    dontExpirePassword = Convert.ToBoolean(node.Attributes["DontExpirePassword"].Value);
                }
                bool accountDisabled = false;
                if (node.Attributes["AccountDisabled"] != null) {
                    accountDisabled = Convert.ToBoolean(node.Attributes["AccountDisabled"].Value);
                }

                // Optional properties are added only when non-empty, so an empty attribute is
                // treated as absent.
                List<KeyValuePair<string, object>> userProps = new List<KeyValuePair<string, object>>();
                if (seltetecUserId != null) {
                    userProps.Add(new KeyValuePair<string, object>("seltetecUserId", seltetecUserId));
                }
                if (!string.IsNullOrEmpty(displayName)) {
                    userProps.Add(new KeyValuePair<string, object>("displayName", displayName));
                }
                if (!string.IsNullOrEmpty(emailAddress1)) {
                    userProps.Add(new KeyValuePair<string, object>("mail", emailAddress1));
                }
                if (!string.IsNullOrEmpty(firstName)) {
                    userProps.Add(new KeyValuePair<string, object>("firstname", firstName));
                }
                if (!string.IsNullOrEmpty(lastName)) {
                    userProps.Add(new KeyValuePair<string, object>("lastname", lastName));
                }

                // These two flags are always sent and default to false.
                userProps.Add(new KeyValuePair<string, object>("msDS-UserDontExpirePassword", dontExpirePassword));
                userProps.Add(new KeyValuePair<string, object>("msDS-UserAccountDisabled", accountDisabled));

                importer.ImportUser(userName, password, userProps);
            } catch (Exception e) {
                // The full stack trace is included in the status text.
                OnStatus("ERROR: " + String.Format("Unable to import user \"{0}\": {1}.  \r\nStack Trace:\r\n{2}", userName, e.Message, e.StackTrace));
            } finally {
                // In finally so progress advances even for users that failed.
                OnProgress();
            }
        }
    }

    /// <summary>
    /// Handles import of rights into SELTETEC.
    /// </summary>
    /// <param name="xmlElement"></param>
    private void ImportRights(XmlElement xmlElement) {
        System.Xml.XmlNodeList rightsNode = xmlElement.SelectNodes("seltetec:Rights/seltetec:Right", nsManager);

        foreach (XmlNode node in rightsNode) {
            string rightName = String.Empty;
            try {
                rightName = node.Attributes["Name"].Value;

                string description = null;
                if (node.Attributes["Description"] != null) {
                    description = node.Attributes["Description"].Value;
                }
                importer.ImportRight(rightName, description);
            } catch (Exception e) {
                // Errors whose inner exception is InvalidOperationException are not reported. Any
                // other error, including one with no inner exception, is reported with the outer
                // message.
                if (!(e.InnerException is System.InvalidOperationException)) {
                    OnStatus("ERROR: " + String.Format("Unable to import right \"{0}\": {1}", rightName, e.Message));
                }
            }
            OnProgress();
        }
    }

    /// <summary>
    /// Handles assignment of rights to users and groups.
    /// </summary>
    /// <param name="grant"></param>
    /// <param name="rightNode"></param>
    /// <param name="currentLocation"></param>
    private void AssignRight(bool grant, System.Xml.XmlNode rightNode, string currentLocation) {
        string rightName = rightNode.Attributes["Right"].Value;
        // Inherit defaults to true when absent. bool.Parse throws on anything but "true" or
        // "false", and that error leaves AssignRight and skips the remaining grants and denies of
        // this resource.
        bool inheritable = rightNode.Attributes["Inherit"] == null || bool.Parse(rightNode.Attributes["Inherit"].Value);
        // Each trustee is assigned separately, so one failure does not stop the rest.
        foreach (XmlNode trustee in rightNode.SelectNodes("seltetec:Trustee", nsManager)) {
            string trusteeName = trustee.Attributes["Name"].Value;
            try {
                if (grant) {
                    importer.ImportGrantDenyAccess(grant, rightName, trusteeName, currentLocation, inheritable);
                } else {
                    importer.ImportGrantDenyAccess(grant, rightName, trusteeName, currentLocation, inheritable);
                }
            } catch (Exception e) {
                OnStatus("ERROR: " + String.Format("Unable to assign right {0} to {1}: {2}", rightName, trusteeName, e.InnerException == null ? e.Message : e.InnerException.Message));
            }
        }
    }

    /// <summary>
    /// Handles import of securable resources.
    /// </summary>
    /// <param name="resourceNode"></param>
    /// <param name="currentLocation"></param>
    private void ImportSecurableResource(XmlNode resourceNode, string currentLocation) {
        if (resourceNode == null) return;

        string name = string.Empty;
        string description = string.Empty;

        // A creation failure is reported, but grants and child resources are still processed under
        // this path.
        try {
            name = resourceNode.Attributes["Name"].Value;
            description = resourceNode.Attributes["Description"] == null ? "" : resourceNode.Attributes["Description"].Value;
            importer.ImportSecurableResource(currentLocation, name, description);
        } catch (Exception e) {
            OnStatus("ERROR: " + String.Format("Unable to create resource {0}: {1}.", name, e.InnerException == null ? e.Message : e.InnerException.Message));
        }

        try {
            // Top-level "Reports" gives the path "Reports", and its child "Monthly" gives
            // "Reports\Monthly".
            if (string.IsNullOrEmpty(currentLocation)) {
                currentLocation = name;
            } else {
                currentLocation += "\\" + name;
            }
            // All Grant entries are applied before any Deny entry.
            foreach (XmlNode grant in resourceNode.SelectNodes("seltetec:Grant", nsManager)) {
                AssignRight(true, grant, currentLocation);
            }
            foreach (XmlNode deny in resourceNode.SelectNodes("seltetec:Deny", nsManager)) {
                AssignRight(false, deny, currentLocation);
            }
        } catch (Exception e) {
            OnStatus("ERROR: " + String.Format("Unable to create Access Rights for resource {0}: {1}.", name, e.InnerException == null ? e.Message : e.InnerException.Message));
        }

        // Recursion depth follows the XML nesting with no limit.
        foreach (XmlNode childResourceNode in resourceNode.SelectNodes("seltetec:SecurableResource", nsManager)) {
            ImportSecurableResource(childResourceNode, currentLocation);
        }
    }

    /// <summary>
    /// Handles import of all securable resources.
    /// </summary>
    /// <param name="xmlElement"></param>
    private void ImportSecurableResources(XmlElement xmlElement) {
        XmlNode resourcesNode = xmlElement.SelectSingleNode("seltetec:SecurableResources", nsManager);
        if (resourcesNode != null) {
            System.Xml.XmlNodeList resources = resourcesNode.SelectNodes("seltetec:SecurableResource", nsManager);
            // Progress counts top-level resources only. Nested ones add nothing, matching
            // GetImportCount.
            foreach (XmlNode resourceNode in resources) {
                ImportSecurableResource(resourceNode, "");
                OnProgress();
            }
        }
    }

    /// <summary>
    /// Counts the nodes in the import XML so progress can be updated.
    /// </summary>
    /// <param name="xmlElement"></param>
    /// <returns></returns>
    private int GetImportCount(XmlElement xmlElement) {
        // These XPaths must stay identical to those of the import loops, or Count and MaxCount
        // will not line up.
        int count = 0;
        count += xmlElement.SelectNodes("seltetec:Users/seltetec:User", nsManager).Count;
        count += xmlElement.SelectNodes("seltetec:Groups/seltetec:Group", nsManager).Count;
        count += xmlElement.SelectNodes("seltetec:Rights/seltetec:Right", nsManager).Count;
        count += xmlElement.SelectNodes("seltetec:SecurableResources/seltetec:SecurableResource", nsManager).Count;

        return count;
    }

    /// <summary>
    /// Notifies listeners of progress.
    /// </summary>
    private void OnProgress() {
        // Incremented before raising the event, so the first event reports 1.
        count++;
        if (Progress != null) {
            Progress(this, new ProgressEventArgs(count, maxCount));
        }
    }

    /// <summary>
    /// Notifies listeners of a status update.
    /// </summary>
    /// <param name="message"></param>
    private void OnStatus(string message) {
        Status?.Invoke(this, new StatusEventArgs(message));
    }
}
