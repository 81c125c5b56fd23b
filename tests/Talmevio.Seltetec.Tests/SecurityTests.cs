/*
 * Checks the client's access rules and password encryption. Two tests load a fixed permission tree
 * into a SecurityManager through an in-memory retriever and query it path by path. A third
 * encrypts with FacadeClient and decrypts with a private key imported into a throwaway key
 * container.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Xml;
using Talmevio.Seltetec.Client.Security;
using Talmevio.Seltetec.Facade.Interface.Client;
using Talmevio.Seltetec.Security.Cryptography;
using Xunit;

public class SecurityTests
{
    /// <summary>
    /// Returns the same tree for any root: AX allows Read, and its child INVOICE denies Read and
    /// allows Edit. The async form just wraps the sync answer.
    /// </summary>
    private class XmlRetriever : IPermissionsRetriever
    {
        public string DiagnosticDetail => "";
        public string DiscoverAccess(string resourceRoot) =>
            "<resource xmlns='http://www.talmevio.com/schemas/edison' name='AX'><allow right='Read'/>" +
            "<resource name='INVOICE'><deny right='Read'/><allow right='Edit'/></resource></resource>";
        public Task<string> DiscoverAccessAsync(string resourceRoot) => Task.FromResult(DiscoverAccess(resourceRoot));
    }

    [Fact]
    public void SecurityManagerAppliesAllowDenyAndNearestAncestor()
    {
        var manager = new SecurityManager("AX");
        Assert.True(manager.Initialize(new XmlRetriever()));
        Assert.True(manager.Authorized("AX", "Read", true));
        // INVOICE's deny overrides the Read allowed on AX.
        Assert.False(manager.Authorized(@"AX\INVOICE", "Read", true));
        // PAY has no entry of its own, so INVOICE's rules decide: Edit is allowed, and Read below
        // it stays denied.
        Assert.True(manager.Authorized(@"AX\INVOICE\PAY", "Edit", false));
        Assert.False(manager.Authorized(@"AX\INVOICE\PAY", "Read", false));
        // No level of the tree grants Edit on AX, so the answer is no.
        Assert.False(manager.Authorized("AX", "Edit", true));
    }

    [Fact]
    public void SecurityManagerAllowsUnknownFirstSegmentExceptLogon()
    {
        var manager = new SecurityManager("AX");
        manager.Initialize(new XmlRetriever());
        Assert.True(manager.Authorized(@"GL\JOURNAL", "Read", false));
        Assert.False(manager.Authorized("Logon", "Read", false));
    }

    [Fact]
    public void PasswordEncryptedWithShippedKeyDecryptsWithPrivateHalf()
    {
        var privateKey = new XmlDocument();
        privateKey.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AuthenticationKey.private.xml"));
        // A fresh container name on each run keeps keys left by other runs or tests out of the
        // way.
        var containerName = "SeltetecTest" + Guid.NewGuid().ToString("N");
        var container = new RSACryptoServiceProvider(new CspParameters { KeyContainerName = containerName });
        try
        {
            container.FromXmlString(privateKey.DocumentElement.OuterXml);
            container.PersistKeyInCsp = true; // Mono saves an imported key only when this is set
            var payload = FacadeClient.Encrypt("s3cret");
            Assert.Equal("s3cret", new Decryptor().Decrypt(containerName, payload));
        }
        finally
        {
            // Turning persistence off before Clear removes the imported key from the machine's key
            // store instead of leaving it there.
            container.PersistKeyInCsp = false;
            container.Clear();
        }
    }
}
