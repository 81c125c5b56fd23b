using System.Collections.Generic;
using System.Xml;

namespace Talmevio.Seltetec.Security;

/// <summary>
/// Represents a securable resource in the security domain.  This
/// object provides methods to export it as XML and has a list of
/// AccessControlEntry objects to model the permission associated
/// with the resource.
/// </summary>
public class SecurableResource {
    // The name of the securable resource.
    private string name;

    public string Name { get => this.name; set => this.name = value; }
    // The access control entries associated with
    // this resource.
    private List<AccessControlEntry> accessEntries = new List<AccessControlEntry>();

    public List<AccessControlEntry> AccessEntries => this.accessEntries;

    // Child resources.
    private List<SecurableResource> children = new();
    public List<SecurableResource> Children => this.children;

    /// <summary>
    /// The ToXml method performs the actual export to XML.
    /// </summary>
    /// <param name="node"></param>
    private void ToXml(XmlNode node) {
        XmlAttribute resAttr = node.OwnerDocument.CreateAttribute("name");
        resAttr.Value = this.name;
        node.Attributes.Append(resAttr);
        foreach (var ace in this.accessEntries) {
            XmlElement accessElement = null;
            if (ace.AccessType == AccessType.Allow) {
                accessElement = node.OwnerDocument.CreateElement("allow", "http://schemas.example/security");
            } else if (ace.AccessType == AccessType.Deny) {
                accessElement = node.OwnerDocument.CreateElement("deny", "http://schemas.example/security");
            }
            XmlAttribute right = node.OwnerDocument.CreateAttribute("right");
            right.Value = ace.RightName;
            accessElement.Attributes.Append(right);
            node.AppendChild(accessElement);
        }
        foreach (var resource in this.children) {
            XmlElement subresource = node.OwnerDocument.CreateElement("resource", "http://schemas.example/security");
            resource.ToXml(subresource);
            node.AppendChild(subresource);
        }
    }

    /// <summary>
    /// Exports the securable resource and all of its children
    /// as an XML document.
    /// </summary>
    /// <returns>
    /// A string containing the XML.
    /// </returns>
    public string ToXml() {
        NameTable nt = new NameTable();
        nt.Add("http://schemas.example/security");
        XmlDocument xmlDocument = new XmlDocument(nt);
        xmlDocument.Prefix = "";


        // Elements use the lowercase names resource, allow and deny, not the SecurableResource and
        // Grant shape read by the import driver.
        XmlElement root = xmlDocument.CreateElement("resource", "http://schemas.example/security");
        ToXml(root);

        xmlDocument.AppendChild(root);
        return xmlDocument.OuterXml;
    }

    /// <summary>
    /// Return a child object by name.
    /// </summary>
    /// <param name="childName"></param>
    /// <returns></returns>
    public SecurableResource GetChildResource(string childName) {
        // Matching ignores case and returns the first match, or null when there is none.
        foreach (var child in this.children) {
            if (string.Compare(child.Name, childName, true) == 0) {
                return child;
            }
        }
        return null;
    }

    /// <summary>
    /// Determines if the passed child is contained within the
    /// Children collection.
    /// </summary>
    /// <param name="childName"></param>
    /// <returns></returns>
    public bool ContainsChildResource(string childName) {
        // Culture-sensitive and case-sensitive. "Reports" is not found for a child named
        // "reports", although GetChildResource would find it.
        foreach (var child in this.children) {
            if (string.Compare(child.Name, childName) == 0) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Determines if the passed right is specified in the
    /// access list.  It only determines if 'Grant' has been
    /// specified, and if the right explicitly exists.  It does
    /// not evaluate explicit deny entries (although there are
    /// none at the time of this writing) and if the right is
    /// granted via inheritance into the domain.
    /// </summary>
    /// <param name="rightName"></param>
    /// <returns></returns>
    public bool HasRight(string rightName) {
        // The first entry whose right name matches, ignoring case, decides the answer. Allow gives
        // true, any other type gives false, and later entries are never consulted.
        foreach (AccessControlEntry ace in this.accessEntries) {
            if (string.Compare(rightName, ace.RightName, true) == 0) {
                return ace.AccessType == AccessType.Allow;
            }
        }
        return false;
    }
}
