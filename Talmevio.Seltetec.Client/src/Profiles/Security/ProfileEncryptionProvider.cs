/*
 * Encrypts and decrypts strings with AES, using a base64 key passed to the constructor and an IV
 * kept as base64 under the registry root. Initialize must run before Encrypt or Decrypt: it loads
 * the stored IV, or creates one and stores it, so all later calls on the instance use that one IV.
 * Encrypt returns base64 cipher text; Decrypt reverses it and returns an empty string when
 * decryption raises a CryptographicException.
 */
using Talmevio.Seltetec.Client.Registry;
using System;
using System.IO;
using System.Security.Cryptography;

namespace Talmevio.Seltetec.Client.Profiles.Security
{
    /// <summary>
    /// Provides encryption and decryption services for Profile password persistence
    /// </summary>
    public class ProfileEncryptionProvider : IProfileEncryptionProvider
    {
        /// <summary>
        /// Registry value name, under registryRoot, that holds the base64 IV.
        /// </summary>
        private const string encryptionIVValueName = "CredentialIV";

        /// <summary>
        /// Kept as base64 text and decoded on every Encrypt and Decrypt call, so a malformed key
        /// fails there rather than in the constructor.
        /// </summary>
        private string encryptionKey;

        private IRegistryService registryService;

        private string registryRoot;

        /// <summary>
        /// Set only by Initialize, so text encrypted here decrypts only with the same key and the
        /// same stored IV.
        /// </summary>
        private byte[] userIV;

        public ProfileEncryptionProvider(IRegistryService registryService, string registryRoot, string applicationKey)
        {
            if (registryService == null)
            {
                throw new ArgumentNullException("registryService");
            }
            if (String.IsNullOrEmpty(registryRoot))
            {
                throw new ArgumentException("registryRoot cannot be null or empty", "registryRoot");
            }
            if (String.IsNullOrEmpty(applicationKey))
            {
                throw new ArgumentException("applicationKey cannot be null or empty.", "applicationKey");
            }

            this.registryService = registryService;
            this.registryRoot = registryRoot;
            this.encryptionKey = applicationKey;
        }

        /// <summary>
        /// Secures for this client.
        /// </summary>
        public void Initialize()
        {
            // Opened writable because a missing IV is written back to this same key.
            using (var rootKey = this.registryService.OpenKey(this.registryRoot, writeable: true))
            {
                // A value that is not a string is treated as missing and gets replaced.
                var storedIv = (rootKey.GetValue(encryptionIVValueName, null) as string);
                if (storedIv == null)
                {
                    this.GenerateUserEncryptionDetails();
                    rootKey.SetValue(encryptionIVValueName, Convert.ToBase64String(this.userIV));
                }
                else
                {
                    // A malformed stored value throws FormatException here.
                    this.userIV = Convert.FromBase64String(storedIv);
                }
            }
        }

        private void GenerateUserEncryptionDetails()
        {
            // A new provider comes with a random IV; only the IV is kept, and the key it generated
            // is discarded with the provider.
            using (var crypto = new AesCryptoServiceProvider())
            {
                this.userIV = crypto.IV;
            }
        }

        /// <summary>
        /// Encrypts the specified plain text.
        /// </summary>
        /// <param name="plainText">
        /// The plain text.
        /// </param>
        /// <returns>
        /// Encrypted and base64 encoded result.
        /// </returns>
        public string Encrypt(string plainText)
        {
            using (AesCryptoServiceProvider csp = new AesCryptoServiceProvider())
            {
                // The decoded key must be a valid AES key length (16, 24 or 32 bytes), or
                // CreateEncryptor throws.
                var key = Convert.FromBase64String(this.encryptionKey);
                using (ICryptoTransform encryptor = csp.CreateEncryptor(key, userIV))
                {
                    using (MemoryStream msEncrypt = new MemoryStream())
                    {
                        using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                        {

                            // Disposing the writer also disposes the CryptoStream, which writes
                            // the final padded block. For example, "abc" becomes 3 UTF-8 bytes, is
                            // padded to one 16-byte block, and yields 24 base64 characters.
                            using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
                            {
                                //Write all data to the stream.
                                swEncrypt.Write(plainText);
                            }

                            // Read after the writer block closes so the padded final block is
                            // included; MemoryStream.ToArray still works after disposal.
                            string result = Convert.ToBase64String(msEncrypt.ToArray());
                            return result;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decrypts the specified encrypted and base64 encoded cipher text.
        /// </summary>
        /// <param name="cipherText">
        /// The cipher text.
        /// </param>
        /// <returns>
        /// Text decrypted from first param.
        /// </returns>
        public string Decrypt(string cipherText)
        {
            // Only CryptographicException is caught; cipher text that is not valid base64 throws
            // FormatException to the caller.
            try
            {
                using (AesCryptoServiceProvider csp = new AesCryptoServiceProvider())
                {
                    var key = Convert.FromBase64String(this.encryptionKey);
                    using (ICryptoTransform decryptor = csp.CreateDecryptor(key, userIV))
                    {
                        // The whole cipher text is decoded into memory before decryption starts.
                        using (MemoryStream msDecrypt = new MemoryStream(Convert.FromBase64String(cipherText)))
                        {

                            using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                            {
                                using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                                {
                                    return srDecrypt.ReadToEnd();
                                }
                            }
                        }
                    }
                }
            }
            catch (CryptographicException)
            {
                // exception is likely thrown due to profile pwd change or other action. Return a natural failed state rather than unhandled exception.
                return "";
            }
        }

    }
}
