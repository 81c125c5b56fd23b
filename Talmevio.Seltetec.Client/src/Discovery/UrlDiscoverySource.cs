/*
 * Fetches text for a URI, reading file URIs through WebClient and everything else by HTTP GET
 * using the current user's default credentials. Any exception yields an empty string, which
 * DiscoveryAgent records as NotFound.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Talmevio.Seltetec.Client.Discovery
{
    public class UrlDiscoverySource : IDiscoverySource
    {
        public Task<String> Fetch(Uri resource)
        {
            return Fetch(resource, CancellationToken.None);
        }

        public async Task<String> Fetch(Uri resource, CancellationToken cancellationToken)
        {
            try
            {
                if (resource.Scheme.Equals("file", StringComparison.OrdinalIgnoreCase))
                {
                    WebClient client = new WebClient();
                    // The cancellation token is not passed on this path, so file reads cannot be
                    // cancelled.
                    return await client.DownloadStringTaskAsync(resource);
                }

                using (HttpClientHandler clientHandler = new HttpClientHandler())
                {
                    clientHandler.UseDefaultCredentials = true;
                    using (HttpClient client = new HttpClient(clientHandler))
                    {
                        using (HttpResponseMessage response = await client.GetAsync(resource, cancellationToken).ConfigureAwait(false))
                        {
                            // The body is returned whatever the status code, so an error page
                            // comes back as content and then fails schema validation upstream.
                            return await response.Content.ReadAsStringAsync();
                        }
                    }
                }
            }
            catch
            {
                return "";
            }
        }
    }
}
