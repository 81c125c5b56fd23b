/*
 * Holds the settings for one connection and keeps the password in one field, which is encrypted
 * through the provider when one is given. The Password property passes reads and writes through
 * the provider's Decrypt and Encrypt. EncryptedPassword reads and writes that same field directly,
 * bypassing the provider. Clone copies every field memberwise, so the secret store and provider
 * references are shared, but it gives the copy its own PublicApiProfile.
 */
using System;
using Talmevio.Seltetec.Client.Profiles.Security;

namespace Talmevio.Seltetec.Client.Profiles
{
	public class SeltetecConnectionProfile : ISeltetecConnectionProfile, ICloneable
	{
        private string encryptedPassword = "";
        private IProfileEncryptionProvider encryptionProvider;

        public string StorageIdentifier { get; set; }

		public string Name { get; set; }
		public string Url { get; set; }
		public string FacadeUrl { get; set; }
		public bool WindowsAuth { get; set; }
		public string AutoDiscoverySignature { get; set; }
		public string Username { get; set; }

        public string Password {
		    // With no provider, Password and EncryptedPassword return the same stored string.
		    get => encryptionProvider != null ? encryptionProvider.Decrypt(encryptedPassword) : encryptedPassword;
		    set {
                if (encryptionProvider != null) encryptedPassword = encryptionProvider.Encrypt(value);
                else encryptedPassword = value;
            }
		}

		public string EncryptedPassword {
            get => encryptedPassword;
            set => encryptedPassword = value;
		}

        public bool IsManaged { get; set; }
        
        public string CertificateValidationMode {get; set;}
        public string CertificateValidationValue {get; set;}

        public PublicApiProfile PublicApiProfile { get; set; } = new PublicApiProfile();

        /// <summary>
        /// Unlike the public constructor, this one leaves FacadeUrl and the other strings null and
        /// WindowsAuth false, but it sets StorageIdentifier.
        /// </summary>
        internal SeltetecConnectionProfile(IProfileSecretStore secretStore, IProfileEncryptionProvider encryptionProvider, string storageIdentifier)
        {
            StorageIdentifier = storageIdentifier;
            SecretStore = secretStore;
            this.encryptionProvider = encryptionProvider;
        }

        public SeltetecConnectionProfile(IProfileSecretStore secretStore, IProfileEncryptionProvider encryptionProvider)
		{          
            SecretStore = secretStore;
            FacadeUrl = "";
            AutoDiscoverySignature = "";
            CertificateValidationMode = "";
            CertificateValidationValue = "";
            WindowsAuth = true;
            this.encryptionProvider = encryptionProvider;
        }

        public bool OAuth { get; set; }

        /// <summary>
        /// The secret store in which the Secure Token secret is stored. 
        /// </summary>
        public IProfileSecretStore SecretStore { get; set; }
        
        /// <summary>
        /// Passing nulls means the password is kept as given, without encryption.
        /// </summary>
        public SeltetecConnectionProfile() : this (null, null)
        {
        }

        public object Clone()
        {
            var newProfile = this.MemberwiseClone() as SeltetecConnectionProfile;
            // Without this line, the copy and the original would share one PublicApiProfile, so a
            // change through either would show in both.
            newProfile.PublicApiProfile = this.PublicApiProfile.Clone() as PublicApiProfile;
            return newProfile;
        }
	}
}
