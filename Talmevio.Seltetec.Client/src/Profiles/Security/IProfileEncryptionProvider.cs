/*
 * One reversible string transform for profile secrets, with Decrypt undoing Encrypt.
 */
using System.Security.Cryptography;

namespace Talmevio.Seltetec.Client.Profiles.Security
{
    public interface IProfileEncryptionProvider
    {
        string Encrypt(string plainText);        
        string Decrypt(string cipherText);
    }
}
