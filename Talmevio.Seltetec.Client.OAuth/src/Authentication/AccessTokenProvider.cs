/*
 * Defines the base for providers that return an access token string. GetAccessTokenAsync takes an
 * async lock named by the secret store's internal identifier, then calls the subclass's
 * GetAccessTokenCoreAsync. Concurrent requests for the same profile therefore run one after
 * another, while different profiles proceed in parallel.
 */
using Talmevio.Seltetec.Client.Profiles.Security;
using Talmevio.Seltetec.Client.OAuth.Threading;
using Talmevio.Seltetec.Common.Services;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Talmevio.Seltetec.Client.OAuth.Authentication
{
    public abstract class AccessTokenProvider
    {
        public AccessTokenProvider(IHostInformation hostInformation,
            IProfileSecretStore profileSecretStore)
        {
            HostInformation = hostInformation ?? throw new ArgumentNullException(nameof(hostInformation));
            ProfileSecretStore = profileSecretStore ?? throw new ArgumentNullException(nameof(profileSecretStore));
        }

        public abstract bool HasNonExpiredToken();

        protected IHostInformation HostInformation { get; }

        protected IProfileSecretStore ProfileSecretStore { get; }

        static SemaphoreSlim semaphore = new SemaphoreSlim(1);
        
        public async Task<string> GetAccessTokenAsync(CancellationToken cancellationToken = default)
        {
            // The cancellation token is not passed to the lock, so a caller waiting here cannot
            // cancel until the lock is granted.
            var lease = await AsyncNamedLocker.LockAsync(ProfileSecretStore.GetInternalIdentifier());
            try
            {
                return await GetAccessTokenCoreAsync(cancellationToken);
            }
            finally
            {
                // Released in finally so that a failing or cancelled core call does not leave the
                // profile's lock held and block every later caller.
                lease.Release();
            }
        }

        protected abstract Task<string> GetAccessTokenCoreAsync(CancellationToken cancellationToken = default);
    }
}
