/*
 * Describes one connection: the URL that discovery starts from, the facade URL and certificate
 * settings that discovery fills in, authentication choices and credentials, and a public API
 * profile. ICloneable lets callers take copies.
 */
using Talmevio.Seltetec.Client.Profiles.Security;
using System;

namespace Talmevio.Seltetec.Client.Profiles
{
    public interface ISeltetecConnectionProfile : ICloneable
    {
        string Name { get; set; }
        string Url { get; set; }
        string FacadeUrl { get; set; }
        Boolean WindowsAuth { get; set; }
        /// <summary>
        /// When true, discovery halts on an authentic document that advertises no Api element.
        /// </summary>
        Boolean OAuth { get; set; }
        string AutoDiscoverySignature { get; set; }
        string Username { get; set; }
        string Password { get; set; }
        string EncryptedPassword { get; set; }

        Boolean IsManaged { get; }
        string StorageIdentifier { get; set; }

        string CertificateValidationMode { get; set; }
        string CertificateValidationValue { get; set; }

        PublicApiProfile PublicApiProfile { get; set; }

        IProfileSecretStore SecretStore { get; set; }
    }
}
