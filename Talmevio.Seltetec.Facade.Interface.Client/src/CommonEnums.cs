/*
 * Enumerations selecting how certificates are validated and which login type applies.
 */
namespace Talmevio.Seltetec.Facade.Interface.Client
{
    public enum CertificateValidation
    {
        Dns,
        EncodedCertificate
    }

    public enum LoginTypeEnum
    {
        Standard = 0,
        Integrated = 1
    }
}
