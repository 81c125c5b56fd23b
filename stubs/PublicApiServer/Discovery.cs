// Stands in for the back end's web server's discovery document, read by Talmevio.Seltetec.Client's DiscoveryAgent at
// http://127.0.0.1:<Port>/Discovery.xml: the Facade URL and the Public API with its sign-in, from this stand-in's
// settings, valid against Talmevio.Seltetec.Client's Schemas/Discovery.xsd and signed (enveloped XML signature) with the private half
// of the key pair whose public half Talmevio.Seltetec.Client embeds as Discovery/Keys/SELTETECSignature.xml.
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;
using System.Xml.Linq;

namespace PublicApiServer
{
    public static class Discovery
    {
        private static readonly XNamespace Ns = "http://www.talmevio.com/pensiongold/seltetec/Discovery.xsd";

        /// <summary>
        /// The signed document naming the Facade URL, the Public API URL and the sign-in of the application given.
        /// </summary>
        public static string Document(string facadeUrl, string apiUrl, string authority, string application, string clientId, string scopes, string keyFile)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(new XElement(Ns + "Discovery", new XAttribute("version", "2.0"),
                new XElement(Ns + "Facade", new XElement(Ns + "InternalUrl", facadeUrl), new XElement(Ns + "ExternalUrl", ""),
                    new XElement(Ns + "Certificate", new XAttribute("validationMode", ""))),
                new XElement(Ns + "Api", new XElement(Ns + "InternalUrl", apiUrl), new XElement(Ns + "ExternalUrl", ""),
                    new XElement(Ns + "OAuth", new XElement(Ns + "DisplayName", "Sign-in stand-in"), new XElement(Ns + "Authority", authority),
                        new XElement(Ns + "Applications", new XElement(Ns + "Application", new XAttribute("id", application),
                            new XElement(Ns + "ClientID", clientId), new XElement(Ns + "Scopes", scopes), new XElement(Ns + "UrlParameters", "")))))).ToString());

            XmlDocument key = new XmlDocument();
            key.Load(keyFile);
            using (RSA rsa = RSA.Create())
            {
                rsa.FromXmlString(key.DocumentElement.OuterXml);
                SignedXml signedXml = new SignedXml(document) { SigningKey = rsa };
                Reference reference = new Reference("");
                reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
                signedXml.AddReference(reference);
                signedXml.ComputeSignature();
                document.DocumentElement.AppendChild(document.ImportNode(signedXml.GetXml(), true));
            }

            return document.OuterXml;
        }
    }
}
