/*
 * Reverses Encryptor's hybrid scheme on a base-64 payload that holds a 16-bit key length, the
 * RSA-OAEP-encrypted AES key, a one-block IV, then the CBC ciphertext. The RSA key comes from the
 * named key container, and the result is decoded as UTF-8.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Talmevio.Seltetec.Security.Cryptography;

public class Decryptor : CryptographyBase {
  public string Decrypt(string keyContainerName, string base64EncodedPayload) {
    var containerManager = new KeyContainerManager(false);
    KeyContainer container = containerManager.GetContainer(keyContainerName);
    RSACryptoServiceProvider rsa = container.RSACryptoServiceProvider;

    var inBytes = Convert.FromBase64String(base64EncodedPayload);

    BinaryReader inReader = new BinaryReader(new MemoryStream(inBytes, false));
    short encryptedSymmetricKeyLength = inReader.ReadInt16();
    byte[] encryptedSymmetricKey = inReader.ReadBytes(encryptedSymmetricKeyLength);

    RijndaelManaged symmetricKey = initSymmetricKey();
    // The IV is the same size as the block size, which
    // for AES/Rijndael is 128 (16 bytes)
    var ivSize = symmetricKey.BlockSize / 8;
    symmetricKey.IV = inReader.ReadBytes(ivSize);

    // read what remains as the ciphertext
    var ciphertextLength = inBytes.Length - 2 - encryptedSymmetricKeyLength - ivSize;
    // For a 306-byte payload with a 256-byte encrypted key and a 16-byte IV, this reads 306 - 2 -
    // 256 - 16 = 32 bytes, which is two AES blocks.
    byte[] ciphertext = inReader.ReadBytes(ciphertextLength);

    // Decrypt the symmetric key
    symmetricKey.Key = rsa.Decrypt(encryptedSymmetricKey, USE_OAEP);

    // Decrypt cipher
    byte[] plaintext = symmetricKey.CreateDecryptor().TransformFinalBlock(ciphertext, 0, ciphertext.Length);

    return Encoding.UTF8.GetString(plaintext);
  }

  /// <summary>
  /// Splits "name|payload" at the first DELIMITER, returns the name and leaves the rest in the ref
  /// argument; for example "keys|QUJD" returns "keys" and leaves "QUJD".
  /// </summary>
  internal static string pickOffKeyContainerName(ref string base64EncodedPayload) {
    var containerIndex = base64EncodedPayload.IndexOf(DELIMITER);
    var containerName = base64EncodedPayload.Substring(0, containerIndex);
    base64EncodedPayload = base64EncodedPayload.Substring(containerIndex + 1);
    return containerName;
  }

}
