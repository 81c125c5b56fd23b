using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Talmevio.Seltetec.Security.Cryptography;

/// <summary>
/// Hybrid encryption. Each call uses a fresh AES key that is wrapped with the RSA public key, and
/// the result is one base-64 string.
/// </summary>
public class Encryptor : CryptographyBase {
    private RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();

    public Encryptor(string publicKeyXmlParams) {
        // Create a new RSACryptoServiceProvider using the public key xml that was passed in.
        // Assume the caller knows what they are doing.
        rsa.FromXmlString(publicKeyXmlParams);
    }

    public string Encrypt(string plaintext) {
        RijndaelManaged symmetricKey = initSymmetricKey();
        // Generate a random 256-bit key.
        symmetricKey.GenerateKey();
        // Now an IV.  It's size is the block size, in bytes, not bits like the key!
        symmetricKey.GenerateIV();

        // The saved key and IV are the foundation of the combined ciphertext.
        // The key is encrypted using asymmetric encryption, while the IV is stored as is.
        byte[] cipher_iv = symmetricKey.IV;

        // Now encrypt the plaintext input per the encryption settings, key & IV established above.
        byte[] inBytes = Encoding.UTF8.GetBytes(plaintext);
        byte[] cypherBytes = symmetricKey.CreateEncryptor().TransformFinalBlock(inBytes, 0, inBytes.Length);

        // Encrypt the symmetric key.
        byte[] encryptedKey = rsa.Encrypt(symmetricKey.Key, USE_OAEP);

        // Layout is a 2-byte key length, the RSA-encrypted key, a 16-byte IV, then the ciphertext.
        // For example, a 2048-bit RSA key and 5 bytes of text give 2 + 256 + 16 + 16 = 290 bytes.
        byte[] outBytes = new byte[2 + encryptedKey.Length + cipher_iv.Length + cypherBytes.Length];
        BinaryWriter outWriter = new BinaryWriter(new MemoryStream(outBytes));
        // BinaryWriter writes this Int16 little-endian. Readers take the first two bytes as the
        // encrypted-key length.
        outWriter.Write((Int16)encryptedKey.Length);
        outWriter.Write(encryptedKey);
        outWriter.Write(cipher_iv);
        outWriter.Write(cypherBytes);
        outWriter.Close();
        return Convert.ToBase64String(outBytes);
    }
}
