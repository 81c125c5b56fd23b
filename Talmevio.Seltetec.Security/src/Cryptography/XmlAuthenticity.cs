using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace Talmevio.Seltetec.Security.Cryptography;

/// <summary>
/// Checks the enveloped XML signature of a document against a known RSA public key.
/// </summary>
public class XmlAuthenticity {
    private RSA publicKey;

    public XmlAuthenticity(RSA publicKey) {
        this.publicKey = publicKey;
    }

    /// <summary>
    /// A document without a signature is authentic only when requireSignature is false.
    /// </summary>
    public bool VerifySignature(XmlDocument document, bool requireSignature) {
        XmlNodeList signatures = document.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
        if (signatures.Count == 0) {
            return !requireSignature;
        }
        SignedXml signedXml = new SignedXml(document);
        signedXml.LoadXml((XmlElement)signatures[0]);
        return signedXml.CheckSignature(this.publicKey);
    }
}
