/*
 * Builds a tree of named resources from XML, where each resource maps right names to Allow or
 * Deny. Load reads the name attribute of each node the iterator gives, then the node's allow and
 * deny children in the schema namespace, then recurses into its resource children. GetAccess then
 * answers for a single right.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;

namespace Talmevio.Seltetec.Client.Security
{
	[Serializable]
	public class SecurableResource
	{
		#region DataMembers

		private List<SecurableResource> securableResources = new List<SecurableResource>();
		private string name = "";

		private Dictionary<String, SecurityAccess> rights =
			new Dictionary<string, SecurityAccess>();

		#endregion

		#region Members

		public string Name
		{
			get { return name; }
		}

		public SecurableResource[] Resources
		{
			// Returns a new array each time, so callers cannot add to the child list.
			get { return securableResources.ToArray(); }
		}

		#endregion

		/// <summary>
		/// This is a static Load function, called recursively for child resources.
		/// </summary>
		/// <returns>Array of SecurableResource objects</returns>
		public static SecurableResource[] Load(XPathNodeIterator iterator)
		{
			List<SecurableResource> securableResources = new List<SecurableResource>();

		    foreach (XPathNavigator navigator in iterator)
			{
				SecurableResource securableResource = new SecurableResource();

				// XPathNavigator.GetAttribute returns an empty string when the attribute is
				// missing, so an unnamed node gets the name "".
				securableResource.name = navigator.GetAttribute("name", String.Empty);

                // Load the securityAccess elements
                foreach (XPathNavigator securityAccess in navigator.SelectChildren("allow", "http://www.talmevio.com/schemas/edison"))
				{
					var right = securityAccess.GetAttribute("right", String.Empty);
					// A repeated allow for the same right just overwrites the same entry.
					securableResource.rights[right] = SecurityAccess.Allow;
				}

                // Load the securityAccess elements
                foreach (XPathNavigator securityAccess in navigator.SelectChildren("deny", "http://www.talmevio.com/schemas/edison"))
                {
                    var right = securityAccess.GetAttribute("right", String.Empty);
                    // Deny children are read after allow, so a right listed under both ends as
                    // Deny.
                    securableResource.rights[right] = SecurityAccess.Deny;
                }

                var childIterator = navigator.SelectChildren("resource", "http://www.talmevio.com/schemas/edison");
                securableResource.securableResources.AddRange(Load(childIterator));

				securableResources.Add(securableResource);
			}
			return securableResources.ToArray();
		}

		public SecurableResource()
		{
		}

		
		public SecurityAccess GetAccess(string rightName)
		{
			// Keys use the dictionary's default case-sensitive comparison, so "Read" and "read"
			// are different rights; a right with no entry gives Undefined.
			if (rights.ContainsKey(rightName))
				return rights[rightName];

			return SecurityAccess.Undefined;
		}
	}
}
