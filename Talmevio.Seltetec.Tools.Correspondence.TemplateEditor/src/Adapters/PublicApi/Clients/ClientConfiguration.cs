using System;
using System.Threading;
using System.Threading.Tasks;
using Talmevio.Seltetec.Client.OAuth.Authentication;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients
{
    /// <summary>
    /// Shared by the clients of one call: the profile's token provider, whose token is sent as the
    /// bearer token of every request, and the action told of any failure to get that token.
    /// </summary>
    public class ClientConfiguration
    {
        private Action<Exception> onTokenException;

        public ClientConfiguration(Action<Exception> onTokenException)
        {
            this.onTokenException = onTokenException;
        }

        public AccessTokenProvider AccessTokenProvider { get; set; }

        /// <summary>
        /// A failure is handed to the action and then rethrown, so the request is not sent.
        /// </summary>
        public async Task<string> GetAccessTokenAsync(CancellationToken cancellationToken = default)
        {
            try
            {
                return await AccessTokenProvider.GetAccessTokenAsync(cancellationToken).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                onTokenException?.Invoke(ex);
                throw;
            }
        }
    }
}
