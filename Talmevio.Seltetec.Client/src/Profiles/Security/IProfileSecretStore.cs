/*
 * Reads and writes secrets by key for a profile; ComVisible(false) hides the interface from COM.
 */
using System.Runtime.InteropServices;

namespace Talmevio.Seltetec.Client.Profiles.Security
{
    [ComVisible(false)]
    public interface IProfileSecretStore
    {
        string GetInternalIdentifier();

        string ReadSecret(string key);
        void WriteSecret(string key, string value);
    }
}
