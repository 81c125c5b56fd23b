using System.Security.Cryptography;

namespace Talmevio.Seltetec.Security.Cryptography;

/// <summary>
/// Opens named RSA key containers from the user's or the machine's key store.
/// </summary>
public class KeyContainerManager {
    private bool useMachineKeyStore;

    public KeyContainerManager(bool useMachineKeyStore) {
        this.useMachineKeyStore = useMachineKeyStore;
    }

    public KeyContainer GetContainer(string keyContainerName) {
        CspParameters parameters = new CspParameters();
        parameters.KeyContainerName = keyContainerName;
        if (useMachineKeyStore) {
            parameters.Flags = CspProviderFlags.UseMachineKeyStore;
        }
        return new KeyContainer(new RSACryptoServiceProvider(parameters));
    }
}
