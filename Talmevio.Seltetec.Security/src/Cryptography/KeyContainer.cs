/*
 * Wraps one RSA provider bound to a key container, exposing it through a getter only.
 */
using System.Security.Cryptography;

namespace Talmevio.Seltetec.Security.Cryptography;

/// <summary>
/// A named key container opened by KeyContainerManager.
/// </summary>
public class KeyContainer {
    private RSACryptoServiceProvider rsaCryptoServiceProvider;

    /// <summary>
    /// Returns the instance given to the constructor.
    /// </summary>
    public RSACryptoServiceProvider RSACryptoServiceProvider => this.rsaCryptoServiceProvider;

    public KeyContainer(RSACryptoServiceProvider rsaCryptoServiceProvider) {
        this.rsaCryptoServiceProvider = rsaCryptoServiceProvider;
    }
}
