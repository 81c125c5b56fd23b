using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Threading;
using System.Threading.Tasks;

namespace Talmevio.Seltetec.Client.Security
{
	/// <summary>
	/// Manages security on an 'SELTETEC root', eg, CE, FM, AX, etc.
	/// </summary>
	public class SecurityManager
	{
	    private List<SecurableResource> securableResources = new List<SecurableResource>();
		/// <summary>
		/// This is manual-reset: once set, every wait passes until the next Initialize call resets
		/// it. Until then, lookups block for up to 10 seconds.
		/// </summary>
		private ManualResetEvent initialized = new ManualResetEvent(false);

		public Exception InitializationException { get; private set; }

	    private string securityRoot = "";

		public SecurityManager(string securityRoot)
		{
			if (String.IsNullOrEmpty(securityRoot))
				throw new ArgumentException("securityRoot cannot be null or empty.", "securityRoot");

			this.securityRoot = securityRoot;
		}

        /// <summary>
        /// Asynchronously Retrieves SecurableResources for a specific instance root.
        /// </summary>
        /// <param name="retriever">IPermissionsRetriever instance.</param>
        /// <returns>
        /// True if the retrieval succeeds.
        /// False if an exception occurred.
        /// If returns false see the InitializationException for details.
        /// </returns>
        public async Task<bool> InitializeAsync(IPermissionsRetriever retriever)
        {
            bool success = false;
            // Resetting before clearing makes concurrent lookups wait instead of reading a list
            // that is only partly loaded.
            initialized.Reset();
            securableResources.Clear();
            
            try
            {
                await RetrieveSecurityAccessAsync(retriever);
                // The exception is cleared only on success. After a failure the event stays reset,
                // so GetResource waits the full timeout and throws.
                InitializationException = null;
                initialized.Set();
                success = true;
            }
            catch (Exception ex)
            {
                InitializationException = ex;
            }

            return success;
        }

		/// <summary>
		/// Retrieves SecurableResources for a specific instance root.
		/// </summary>
		/// <param name="retriever">IPermissionsRetriever instance.</param>
		/// <returns>True if the retrieval succeeds. False if an exception occured. If returns false see the InitializationException for details.</returns>
		public bool Initialize(IPermissionsRetriever retriever)
		{
			bool success = false;
			initialized.Reset();
			securableResources.Clear();
			try
			{
				RetrieveSecurityAccess(retriever);
				InitializationException = null;
				initialized.Set();
				success = true;
			}
			catch (Exception ex)
			{
				InitializationException = ex;
			}

			return success;
		}

	    private void RetrieveSecurityAccess(IPermissionsRetriever retriever)
	    {
            LoadSecurableResources(retriever.DiscoverAccess(securityRoot));
	    }

        private void LoadSecurableResources(string accessXml)
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                using (StreamWriter streamWriter = new StreamWriter(memoryStream))
                {
                    // The XML text goes through a stream so that XmlReader can be given the
                    // settings below.
                    streamWriter.Write(accessXml);
                    streamWriter.Flush();
                    memoryStream.Position = 0;

                    // A DOCTYPE causes XmlException here. Initialize catches it and returns false.
                    XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                    using (XmlReader reader = XmlReader.Create(memoryStream, settings))
                    {
                        XPathDocument document = new XPathDocument(reader);
                        XPathNavigator selector = document.CreateNavigator();
                        XmlNamespaceManager nsmgr = new XmlNamespaceManager(selector.NameTable);
                        nsmgr.AddNamespace("seltetec", "http://www.talmevio.com/schemas/edison");

                        // This is selected from the document root, so the document element itself
                        // must be a resource element in this namespace. Otherwise nothing loads
                        // and every lookup finds nothing.
                        var iterator = selector.Select("seltetec:resource", nsmgr);
                        securableResources.AddRange(SecurableResource.Load(iterator));
                    }
                }
            }
        }

        private async Task RetrieveSecurityAccessAsync(IPermissionsRetriever retriever)
        {
            LoadSecurableResources(await retriever.DiscoverAccessAsync(securityRoot));
        }

	    /// <summary>
		/// Checks authorization for a specific seltetec resource.
		/// </summary>
		/// <param name="exactMatch">Specifies whether or not an exact match is required. If exactMatch==false, then the security checks down to the nearest to the given resource path (AX, then INVOICE, then PAY, eg).</param>
		public bool Authorized(string resource, string right, bool exactMatch)
		{
			// After a failed initialization this denies at once without waiting on the event.
			if (InitializationException != null) return false;

			EnsureInitialized();
			// For example, "AX\INVOICE\PAY" becomes ["AX", "INVOICE", "PAY"], matched from the top
			// level down.
			string[] resources = resource.Split('\\');
			SecurableResource securableResource = null;

			if (exactMatch)
				securableResource = FindResource(securableResources.ToArray(), resources);
			else
				securableResource = FindNearestResource(securableResources.ToArray(), resources);

			// When no resource matches, every resource except "Logon" (compared case-insensitively
			// on the whole string) is allowed. In non-exact mode this happens only when the first
			// segment matches nothing.
			if (securableResource == null)
                return String.Compare(resource, "Logon", true) != 0;

			// Deny and Undefined both give false.
			return securableResource.GetAccess(right) == SecurityAccess.Allow;
		}

		public SecurableResource GetResource (string resource)
		{
			EnsureInitialized();

			string[] resources = resource.Split ('\\');
            return FindResource(securableResources.ToArray(), resources);
		}

		#region Authorization lookup helpers

		/// <summary>
		/// This returns the deepest matched prefix. For example, if AX\INVOICE exists but PAY does
		/// not, "AX\INVOICE\PAY" resolves to INVOICE. The first sibling whose name matches
		/// case-insensitively is used, and later siblings are not searched.
		/// </summary>
		private SecurableResource FindNearestResource(SecurableResource[] currentResources, string[] resources)
		{
			EnsureInitialized();
			string findResourceName = resources[0];
			foreach (SecurableResource securableResource in currentResources)
			{
                if (String.Compare(securableResource.Name, findResourceName, true) == 0)
				{
					if (resources.Length == 1) // We are at the end
						return securableResource;

					// Not at the end, more resources specified, recurse down
					string[] nextResources = new string[resources.Length - 1];
					Array.Copy(resources, 1, nextResources, 0, nextResources.Length);

					SecurableResource childSecurableResource = FindNearestResource(securableResource.Resources, nextResources);
					if (childSecurableResource == null)
						return securableResource;

					return childSecurableResource;
				}
			}

			return null; // Not found in current resource
		}

		private SecurableResource FindResource(SecurableResource[] currentResources, string[] resources)
		{
			EnsureInitialized();
			string findResourceName = resources[0];
			foreach (SecurableResource securableResource in currentResources)
			{
                if (String.Compare(securableResource.Name, findResourceName, true) == 0)
				{
					if (resources.Length == 1) // We are at the end
						return securableResource;

					// Not at the end, more resources specified, recurse down
					string[] nextResources = new string[resources.Length - 1];
					Array.Copy(resources, 1, nextResources, 0, nextResources.Length);

					// Any segment without a match makes the whole lookup return null.
					return FindResource(securableResource.Resources, nextResources);
				}
			}

			return null; // Not found in current resource
		}
		#endregion
		
		/// <summary>
        /// Ensures that the security manager has initialized.
		/// </summary>
		private void EnsureInitialized()
		{
            int secondsToWait = 10;
            // This throws InvalidOperationException after 10 seconds, for example while
            // initialization is still running or after it failed.
            if (!initialized.WaitOne(secondsToWait * 1000))
                throw new InvalidOperationException("Timeout expired waiting for SecurityManager to be Initialized.");
		}
	}
}
