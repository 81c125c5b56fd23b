/*
 * Fetches a resource's text by URI, so DiscoveryAgent depends only on this contract for its
 * network access.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Talmevio.Seltetec.Client.Discovery
{
    public interface IDiscoverySource
    {
        Task<String> Fetch(Uri uri);
        Task<String> Fetch(Uri uri, CancellationToken cancellationToken);
    }
}
