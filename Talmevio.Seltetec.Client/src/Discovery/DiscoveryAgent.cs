/*
 * Finds a signed discovery XML document for a server URL and copies the connection settings it
 * advertises into a connection profile. DiscoverConnectionAsync builds an ordered list of probe
 * URIs from the profile URL and fetches each one through the injected IDiscoverySource. Each
 * fetched document is checked against the embedded schemas and then against the embedded RSA
 * public key before any of it is read. The first document that passes both checks supplies the
 * facade URL and certificate settings, and for version 2.0 or later with an application name it
 * also supplies the public API and OAuth settings. Every probe tried is recorded in the returned
 * DiscoveryResult, and the latest plan stays in a field exposed as DiscoveryPlan.
 */
using Talmevio.Seltetec.Client.Profiles;
using Talmevio.Seltetec.Security.Cryptography;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Schema;

namespace Talmevio.Seltetec.Client.Discovery
{
    public class DiscoveryAgent : IDiscoveryAgent
    {
        /// <summary>
        /// Wraps whichever list the field holds right now; it is empty before the first discovery
        /// call. A wrapper taken earlier still views the old list after a later call replaces the
        /// field.
        /// </summary>
        public IList<Uri> DiscoveryPlan
        {
            get { return discoveryPlan.AsReadOnly(); }
        }
        /// <summary>
        /// Replaced on each discovery call, so it holds the probes of the most recent call only.
        /// </summary>
        private List<Uri> discoveryPlan = new List<Uri>();

        /// <summary>
        /// Used for both the probe fetches and the facade WSDL check in SelectFacadeUrl.
        /// </summary>
        private IDiscoverySource discoverySource;

        public DiscoveryAgent(IDiscoverySource discoverySource)
        {
            this.discoverySource = discoverySource;
        }

        /// <summary>
        /// Delegates with CancellationToken.None, so probe fetches from this overload cannot be
        /// cancelled.
        /// </summary>
        public async Task<DiscoveryResult> DiscoverConnectionAsync(ISeltetecConnectionProfile profile, string applicationName = null)
        {
            return await DiscoverConnectionAsync(profile, applicationName, CancellationToken.None);
        }

        /// <summary>
        /// Mutates the given profile in place and returns a history of what each probe found.
        /// Probes run strictly one after another, and the loop stops at the first success or the
        /// first Halted probe, so URIs after that point get no history entry. Success stays false
        /// when no probe both validates and authenticates. A URL that is not a valid absolute URI
        /// throws UriFormatException from CreateProbeUris.
        /// </summary>
        public async Task<DiscoveryResult> DiscoverConnectionAsync(ISeltetecConnectionProfile profile, string applicationName, CancellationToken cancellationToken)
        {
            if (profile == null)
            {
                throw new ArgumentNullException("profile");
            }

            if (String.IsNullOrEmpty(profile.Url))
            {
                throw new ArgumentException("The url provided for discovery cannot be empty.");
            }


            DiscoveryResult result = new DiscoveryResult();
            result.Success = false;

            // Assigned before probing, so DiscoveryPlan shows the full plan even when probing
            // stops early or throws.
            List<Uri> plan = CreateProbeUris(profile.Url);
            discoveryPlan = plan;

            foreach(Uri probeUri in plan)
            {
                string probeDetail = string.Empty;

                DiscoveryResult.ProbeResult probeResult = DiscoveryResult.ProbeResult.NotFound;
                // A null or empty body, which UrlDiscoverySource returns on any failure, leaves
                // the result as NotFound.
                string content = await discoverySource.Fetch(probeUri, cancellationToken);

                if (!String.IsNullOrEmpty(content))
                {
                    // Schema validation runs on the raw string first, so LoadXml below only
                    // receives content that has already been read through fully once. The
                    // signature is checked only after that.
                    if (IsValid(content))
                    {
                        XmlDocument doc = new XmlDocument();

                        // Disallow any external resources
                        doc.XmlResolver = null;

                        doc.LoadXml(content);
                        if (IsAuthentic(doc))
                        {
                            // A profile that wants OAuth but gets an authentic document with no
                            // Api element marks this probe Halted. The check at the end of the
                            // loop then stops all further probing, even though Success stays
                            // false.
                            if(profile.OAuth && !PublicApiAvailable(doc))
                            {
                                probeDetail = "This environment does not support an external identity provider.";
                                probeResult = DiscoveryResult.ProbeResult.Halted;
                            }
                            else
                            {
                                // Exceptions from here, such as a missing required node or an
                                // unparsable version, propagate out of discovery and can leave the
                                // profile partly updated.
                                await PopulateProfileAsync(doc, applicationName, profile);
                                result.Success = true;
                                probeResult = DiscoveryResult.ProbeResult.ValidAndAuthentic;
                            }
                        }
                        else
                        {
                            probeResult = DiscoveryResult.ProbeResult.NotAuthentic;
                        }
                    }
                    else
                    {
                        probeResult = DiscoveryResult.ProbeResult.NotValid;
                    }
                }                

                // Exactly one entry is written per probe tried, including probes that returned
                // nothing.
                result.AddHistory(probeUri, probeResult, probeDetail);

                if(result.Success || probeResult == DiscoveryResult.ProbeResult.Halted)
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Matches the same Discovery/Api path that PopulateProfileAsync later reads API settings
        /// from.
        /// </summary>
        private Boolean PublicApiAvailable(XmlDocument discoveryDocument)
        {
            XmlNamespaceManager xmlNamespaceManager = GetNamespaceManager(discoveryDocument);

            XmlNode node = discoveryDocument.SelectSingleNode("seltetec:Discovery/seltetec:Api", xmlNamespaceManager);
            return node == null ? false : true;
        }

        /// <summary>
        /// Returns false when the XML is malformed, throws while being read, or raises an
        /// Error-severity validation event; warnings are ignored. The schemas are reloaded from
        /// embedded resources on every call. Because LoadSchema runs outside the try, a missing
        /// schema resource throws FileNotFoundException out of discovery instead of returning
        /// false.
        /// </summary>
        private bool IsValid(string xmlBlob)
        {
            XmlSchema xmldSig = LoadSchema("XmlSig.xsd");
            XmlSchema schema = LoadSchema("Discovery.xsd");

            
            bool valid = true;
            try
            {

                XmlReaderSettings rs = new XmlReaderSettings();                
                rs.Schemas.Add(xmldSig);
                rs.Schemas.Add(schema);
                rs.ValidationType = ValidationType.Schema;

                // Validation errors arrive through this handler rather than as exceptions, so they
                // only clear the flag. The empty Read loop below exists only to push the whole
                // document through the validator.
                rs.ValidationEventHandler += new ValidationEventHandler(
                    delegate(object o, ValidationEventArgs e)
                    {
                        if (e.Severity == XmlSeverityType.Error)
                        {
                            valid = false;
                        }
                    });

                using (TextReader sreader = new StringReader(xmlBlob))
                {
                    using (XmlReader xreader = XmlReader.Create(sreader, rs))
                    {
                        while (xreader.Read()) ;
                    }
                }
            }
            catch 
            {
                valid = false;
            }
            return valid;
        }

        private XmlSchema LoadSchema(string schemaFile)
        {
            // This GetManifestResourceStream overload scopes the name by the namespace of the
            // given type. For this class, "Schemas.Discovery.xsd" therefore resolves to the
            // Talmevio.Seltetec.Client.Discovery.Schemas.Discovery.xsd resource.
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(this.GetType(), String.Format("Schemas.{0}", schemaFile)))
            {
                if (stream == null)
                    throw new FileNotFoundException(String.Format("Unable to locate embedded resource for schema '{0}'", schemaFile));

                // A null validation handler makes XmlSchema.Read throw on a malformed schema.
                return XmlSchema.Read(stream, null);
            }
        }


        /// <summary>
        /// Reads nodes without null checks, so a document lacking any of them throws. The version
        /// attribute is parsed invariantly, so for example "2.0" becomes 2.0M.
        /// </summary>
        private async Task PopulateProfileAsync(XmlDocument discoveryDocument, string applicationName, ISeltetecConnectionProfile profile)
        {
            XmlNamespaceManager xmlNamespaceManager = GetNamespaceManager(discoveryDocument);

            decimal version =  Decimal.Parse(discoveryDocument.DocumentElement.Attributes["version"].Value, CultureInfo.InvariantCulture);

            string internalFacadeUrl = discoveryDocument.SelectSingleNode("seltetec:Discovery/seltetec:Facade/seltetec:InternalUrl", xmlNamespaceManager).InnerText;
            string externalFacadeUrl = discoveryDocument.SelectSingleNode("seltetec:Discovery/seltetec:Facade/seltetec:ExternalUrl", xmlNamespaceManager).InnerText;

            // An absolute path here and the relative paths above both resolve from the document
            // root to the same Discovery element.
            XmlNode certificate = discoveryDocument.SelectSingleNode("/seltetec:Discovery/seltetec:Facade/seltetec:Certificate", xmlNamespaceManager);
            string certificateValidationMode = certificate.Attributes["validationMode"].InnerText;
            string certificateValue = certificate.InnerText;

            // May issue an extra fetch to confirm the external facade URL before using it.
            profile.FacadeUrl = await SelectFacadeUrl(internalFacadeUrl, externalFacadeUrl);
            profile.CertificateValidationMode = certificateValidationMode;
            profile.CertificateValidationValue = certificateValue;

            // API settings are read only for version 2.0 and above with a non-empty application
            // name. For a version such as 1.5, any existing PublicApiProfile is left unchanged.
            if (version >= 2.0M && !String.IsNullOrEmpty(applicationName))
            {
                // Reusing the existing profile means fields this document does not set keep their
                // previous values, for example the client id when no Application matches.
                PublicApiProfile apiProfile = profile.PublicApiProfile ?? (new PublicApiProfile());

                XmlNode apiNode = discoveryDocument.SelectSingleNode("seltetec:Discovery/seltetec:Api", xmlNamespaceManager);
                if(apiNode != null)
                {
                    apiProfile.Url = await SelectApiUrlAsync(apiNode.SelectSingleNode("seltetec:InternalUrl", xmlNamespaceManager).InnerText, apiNode.SelectSingleNode("seltetec:ExternalUrl", xmlNamespaceManager).InnerText);

                    // An Azure element takes precedence over an OAuth element. When neither
                    // exists, the provider type is left as it was, but Url is still updated and
                    // the profile is still assigned.
                    XmlNode azureNode = apiNode.SelectSingleNode("seltetec:Azure", xmlNamespaceManager);

                    if(azureNode != null)
                    {
                        apiProfile.OAuthProviderType = OAuthProviderType.Azure;
                        apiProfile.OAuthAdvertisedName = azureNode.SelectSingleNode("seltetec:DisplayName", xmlNamespaceManager).InnerText;
                        apiProfile.AzureInstance = azureNode.SelectSingleNode("seltetec:Instance", xmlNamespaceManager).InnerText;
                        apiProfile.OAuthAuthority = azureNode.SelectSingleNode("seltetec:Domain", xmlNamespaceManager).InnerText;
                        apiProfile.AzureTenantId = azureNode.SelectSingleNode("seltetec:TenantId", xmlNamespaceManager).InnerText;

                        PopulateClient(azureNode, xmlNamespaceManager, applicationName, apiProfile);
                    }
                    else
                    {
                        XmlNode oauthNode = apiNode.SelectSingleNode("seltetec:OAuth", xmlNamespaceManager);
                        if(oauthNode != null)
                        {
                            apiProfile.OAuthProviderType = OAuthProviderType.Generic;
                            apiProfile.OAuthAdvertisedName = oauthNode.SelectSingleNode("seltetec:DisplayName", xmlNamespaceManager).InnerText;
                            apiProfile.OAuthAuthority = oauthNode.SelectSingleNode("seltetec:Authority", xmlNamespaceManager).InnerText;
                            PopulateClient(oauthNode, xmlNamespaceManager, applicationName, apiProfile);
                        }
                    }

                    profile.PublicApiProfile = apiProfile;
                }
            }            
        }

        private void PopulateClient(XmlNode oauthNode, XmlNamespaceManager nsManager, string applicationName, PublicApiProfile apiProfile)
        {
            // Uses the first Application whose id attribute equals applicationName with
            // case-sensitive string equality. When none matches, the client id, scopes and URL
            // parameters are left untouched.
            XmlNode client = oauthNode.SelectNodes("seltetec:Applications/seltetec:Application", nsManager).Cast<XmlNode>().FirstOrDefault(node => node.Attributes["id"] != null && node.Attributes["id"].Value == applicationName);
            if (client != null)
            {
                apiProfile.OAuthClientId = client.SelectSingleNode("seltetec:ClientID", nsManager).InnerText;

                // Empty entries are removed before trimming, so "read, ,write" becomes ["read",
                // "", "write"], while "read,write," becomes ["read", "write"].
                apiProfile.OAuthScopes = client.SelectSingleNode("seltetec:Scopes", nsManager).InnerText.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(e => e.Trim()).ToArray();
                // Splits on '&', so for example "a=1&b=2" becomes ["a=1", "b=2"].
                apiProfile.OAuthUrlParameters = client.SelectSingleNode("seltetec:UrlParameters", nsManager).InnerText.Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries).Select(e => e.Trim()).ToArray();
            }
        }

        private Task<String> SelectApiUrlAsync(string internalUrl, string externalUrl)
        {
            // Prefers the external URL whenever it is non-empty, without the reachability check
            // that the facade URL gets.
            return (String.IsNullOrEmpty(externalUrl) ? Task.FromResult(internalUrl) : Task.FromResult(externalUrl));
        }

        private static XmlNamespaceManager GetNamespaceManager(XmlDocument discoveryDocument)
        {
            XmlNamespaceManager xmlNamespaceManager = new XmlNamespaceManager(discoveryDocument.NameTable);
            // Every XPath in this class uses this prefix, so the document's elements must be in
            // this exact namespace URI for any lookup to match.
            xmlNamespaceManager.AddNamespace("seltetec", "http://www.talmevio.com/pensiongold/seltetec/Discovery.xsd");

            return xmlNamespaceManager;
        }

        /// <summary>
        /// Chooses the external URL only when fetching externalUrl + "?wsdl" returns XML whose root
        /// has a name attribute equal to "FacadeService", ignoring case. Any other outcome falls
        /// back to the internal URL. This fetch carries no cancellation token. A non-empty
        /// externalUrl that is not an absolute URI throws from the Uri constructor, which sits
        /// outside the try.
        /// </summary>
        private async Task<String> SelectFacadeUrl(string internalUrl, string externalUrl)
        {
            string effectiveFacadeUrl = internalUrl;

            if (!String.IsNullOrEmpty(externalUrl))
            {
                string doc = await discoverySource.Fetch(new Uri(externalUrl + "?wsdl"));
                if (!String.IsNullOrEmpty(doc))
                {
                    try
                    {
                        XmlDocument xdoc = new XmlDocument();
                        xdoc.XmlResolver = null;
                        xdoc.LoadXml(doc);

                        if (String.Compare("FacadeService", xdoc.DocumentElement.GetAttribute("name"), true) == 0)
                        {
                            effectiveFacadeUrl = externalUrl;
                        }
                    }
                    catch 
                    {
                        // kinda doesn't matter for these purposes.
                    }
                }
            }

            return effectiveFacadeUrl;
        }

        /// <summary>
        /// Any exception, including a missing key resource, is turned into false, which the caller
        /// records as NotAuthentic. The key is disposed as soon as verification finishes.
        /// </summary>
        private Boolean IsAuthentic(XmlDocument discoveryXmlDocument)
        {
            try
            {
                using (RSA seltetecPublicKey = LoadSELTETECPublicKey())
                {
                    XmlAuthenticity signature = new XmlAuthenticity(seltetecPublicKey);
                    return signature.VerifySignature(discoveryXmlDocument, true);
                }
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads an RSA key in XML key format from the embedded "Keys.SELTETECSignature.xml"
        /// resource, scoped by this type's namespace. The caller owns the returned key and must
        /// dispose it.
        /// </summary>
        private RSA LoadSELTETECPublicKey()
        {
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(this.GetType(), "Keys.SELTETECSignature.xml"))
            {
                if (stream == null)
                    throw new InvalidOperationException("Unable to locate SELTETECSignature.xml resource in the assembly.");

                using (StreamReader sr = new StreamReader(stream))
                {
                    string publicKey = sr.ReadToEnd();
                    RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
                    rsa.FromXmlString(publicKey);
                    
                    return rsa;
                }
            }
        }

        private List<Uri> CreateProbeUris(string initialUrl)
        {
            List<Uri> uris = new List<Uri>();

            Uri uri = new Uri(initialUrl);
            
            // Tests PathAndQuery, so a query that ends in discovery.xml also makes this URI the
            // only probe.
            if(uri.PathAndQuery.EndsWith("discovery.xml", StringComparison.OrdinalIgnoreCase))
            {
                uris.Add(uri);                
                return uris;
            }

            uris.AddRange(GetDiscoveryHostProbeUrls(uri));

            int depthIndex = uri.Segments.Length - 1;
            if(uri.Segments[depthIndex].Contains("."))
            {
                // The last segment of the path is typically a filename e.g. https://www.google.com/index.html
                depthIndex = Math.Max(0, depthIndex - 1); 
            }

            // Construct a collection of specific URIs we will use to try and locate the Discovery.xml file exposed by the web server
            for(int i = depthIndex; i >= 0; i--)
            {
                uris.Add(ConstructProbeUrl(uri, i));
            }

            return uris;
        }

        /// <summary>
        /// Inserts "-discovery" after the first host label, for example "app.example.com" becomes
        /// "app-discovery.example.com" and "server" becomes "server-discovery". Only the scheme is
        /// kept from the original URI, so port and path are dropped.
        /// </summary>
        private IEnumerable<Uri> GetDiscoveryHostProbeUrls(Uri uri)
        {
            IEnumerable<Uri> BuildHostProbes(string discoveryHost)
            {
                return new Uri[]
                {
                    new Uri(uri.Scheme + "://" + discoveryHost),
                    new Uri(uri.Scheme + "://" + discoveryHost + "/Discovery.xml")
                };
            }

            string[] parts = uri.Host.Split('.');
            return parts.Length == 1 ? 
                BuildHostProbes(parts.First() + "-discovery") :
                BuildHostProbes(parts.First() + "-discovery." + String.Join(".", parts.Skip(1)));
        }

        private Uri ConstructProbeUrl(Uri originalUri, int depthIndex)
        {
            string urlPath = String.Join("", originalUri.Segments, 0, depthIndex + 1);

            // http://server.example/Download?ID=123
            // -> http://server.example/Download/Discovery.xml
            
            if(!urlPath.EndsWith("/"))
            {
                urlPath += "/";
            }

            urlPath += "Discovery.xml";

            // urlPath starts with "/", so resolving it against the original URI keeps scheme, host
            // and port but replaces the path and drops any query.
            return new Uri(originalUri, urlPath);        
        }
    }
}
