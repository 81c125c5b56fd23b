using System.Security.Cryptography;

namespace Talmevio.Seltetec.Security.Cryptography {
  /// <summary>
  /// Shared settings for symmetric encryption. A 256-bit key is 32 bytes; the IV matches the
  /// default 128-bit block size, which is 16 bytes.
  /// </summary>
  public class CryptographyBase {
    protected const int SYMMETRIC_KEY_LENGTH = 256;
    protected const bool USE_OAEP = true;

    /// <summary>
    /// The delimiter character MUST NOT be part of the base-64 alphabet.
    /// The characters are base-64
    /// https://en.wikipedia.org/wiki/Base64
    /// </summary>
    public const char DELIMITER = '|';

    /// <summary>
    /// Instantiates a new RijndaelManaged symmetric key engine,
    /// initializes it with proper key length and mode and returns it.
    /// </summary>
    /// <returns></returns>
    protected static RijndaelManaged initSymmetricKey() {
      RijndaelManaged SymmetricKey = new RijndaelManaged();

      // Allows for a 256-bit key, 32-byte.
      SymmetricKey.KeySize = SYMMETRIC_KEY_LENGTH;
      // Now, our IV here.  Strongly recommended for CBC mode.
      SymmetricKey.Mode = CipherMode.CBC;

      // PKCS7 always adds padding, so ciphertext is 1 to 16 bytes longer than the plaintext, never
      // the same length.
      SymmetricKey.Padding = PaddingMode.PKCS7;

      return SymmetricKey;
    }
  }
}
