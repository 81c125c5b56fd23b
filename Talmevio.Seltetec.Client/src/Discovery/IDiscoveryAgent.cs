/*
 * Contract for filling a connection profile from a server's discovery document. applicationName
 * selects which advertised OAuth client settings are applied, and one overload adds a cancellation
 * token.
 */
using Talmevio.Seltetec.Client.Profiles;
using System.Threading;
using System.Threading.Tasks;

namespace Talmevio.Seltetec.Client.Discovery
{
    public interface IDiscoveryAgent
    {
        Task<DiscoveryResult> DiscoverConnectionAsync(ISeltetecConnectionProfile profile, string applicationName = null);
        Task<DiscoveryResult> DiscoverConnectionAsync(ISeltetecConnectionProfile profile, string applicationName, CancellationToken cancellationToken);
    }
}
