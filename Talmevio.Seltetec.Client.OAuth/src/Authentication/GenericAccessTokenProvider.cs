/*
 * Obtains OpenID Connect tokens with IdentityModel's OidcClient and keeps them in a TokenInfo,
 * held in memory and stored as JSON in the profile secret store under "_token".
 * GetAccessTokenCoreAsync loads stored tokens on demand and returns the current access token while
 * it is valid. Once past half its lifetime it tries a refresh, and otherwise falls back to a
 * browser login. That login opens the system browser and waits on an HttpListener bound to a
 * localhost port for the redirect. Failed logins and failed required refreshes clear both the
 * memory and the stored tokens.
 */
using IdentityModel.Client;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;
using Talmevio.Seltetec.Client.Profiles.Security;
using Talmevio.Seltetec.Common.Services;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Talmevio.Seltetec.Client.OAuth.Authentication
{
    public class GenericAccessTokenProvider : AccessTokenProvider
    {
        public GenericAccessTokenProvider(IHostInformation hostInformation, 
            IProfileSecretStore profileSecretStore,
            string authority, 
            string clientId,
            string[] scopes, 
            Dictionary<string, string> urlParameters) 
            : base(hostInformation, profileSecretStore)
        {
            this.hostInformation = hostInformation ?? throw new ArgumentNullException(nameof(hostInformation));
            this.authority = authority ?? throw new ArgumentNullException(nameof(authority));
            this.clientId = clientId ?? throw new ArgumentNullException(nameof(clientId));
            this.scopes = scopes ?? throw new ArgumentNullException(nameof(scopes));
            // These extra parameters are sent with both the login requests and the refresh
            // request.
            this.urlParameters = urlParameters ?? throw new ArgumentNullException(nameof(urlParameters));
        }

        /// <summary>
        /// Reads the store on every call rather than the in-memory copy. True only when the stored
        /// expiration is strictly in the future; for example, expiration 10:00 UTC at 09:59 UTC
        /// leaves one minute, so the result is true.
        /// </summary>
        public override bool HasNonExpiredToken()
        {
            var persisted = LoadPersistedTokens();
            return persisted != null && persisted.AccessTokenExpiration - DateTimeOffset.UtcNow > TimeSpan.Zero;
        }

        protected override async Task<string> GetAccessTokenCoreAsync(CancellationToken cancellationToken = default)
        {
            // The store is read only while the in-memory copy is null, so after a reset the next
            // call reads the store again.
            if (tokenInfo == null)
            {
                tokenInfo = LoadPersistedTokens();
            }

            // No tokens anywhere, so the user must sign in through the browser.
            if (tokenInfo == null)
            {
                return await LoginAsync(cancellationToken);
            }

            // True means tokenInfo now holds a usable token, possibly a freshly refreshed one;
            // false forces a new login.
            if (await EnsureAccessTokenValidAsync(cancellationToken))
            {
                return tokenInfo.AccessToken;
            }

            return await LoginAsync(cancellationToken);
        }

        /// <summary>
        /// Validate the token, refres if necessary
        /// </summary>
        private async Task<bool> EnsureAccessTokenValidAsync(CancellationToken cancellationToken = default)
        {
            if (tokenInfo == null)
            {
                return false;
            }

            // Lifetime is measured from the locally recorded issue time. For example, issued 10:00
            // and expiring 11:00 gives 60 minutes. At 10:40 the remaining 20 minutes is under
            // half, so a refresh is tried. At 10:20 the remaining 40 minutes skips it and returns
            // true.
            var validFor = tokenInfo.AccessTokenExpiration - tokenInfo.AccessTokenIssued;
            var remaining = tokenInfo.AccessTokenExpiration - DateTimeOffset.UtcNow;
            if (remaining.Ticks < validFor.Ticks / 2)
            {
                // Refresh if expired or running at half of the time
                var refreshRequired = remaining.Ticks < 0;
                var refreshed = false;

                // Attempt refresh
                if (!string.IsNullOrEmpty(tokenInfo.RefreshToken))
                {
                    // Without a refresh token no refresh is attempted, and refreshed stays false.
                    refreshed = await TryRefreshAccessTokenAsync(tokenInfo.RefreshToken, refreshRequired);
                }

                if (refreshed)
                {
                    SaveToken(tokenInfo);
                }

                // A token past half its life but not yet expired is still returned when the
                // refresh fails. Only an expired token with a failed refresh yields false.
                return !refreshRequired || refreshed;
            }

            return true;
        }

        private async Task<bool> TryRefreshAccessTokenAsync(string refreshToken, bool refreshRequired)
        {
            var oidcClient = CreateOidcClient();
            // Refresh needs no redirect, so the client is created without a port.
            var tokenResult = await oidcClient.RefreshTokenAsync(refreshToken, new Parameters(urlParameters));
            if (!tokenResult.IsError)
            {
                // The issue time is the local receipt time. It is the start point for the
                // half-life check above.
                tokenInfo = new TokenInfo
                {
                    AccessToken = tokenResult.AccessToken,
                    AccessTokenExpiration = tokenResult.AccessTokenExpiration,
                    AccessTokenIssued = DateTimeOffset.Now,

                    // Sometimes a new refresh token is issued
                    RefreshToken = tokenResult.RefreshToken ?? refreshToken
                };
                // Persisted immediately, so a stored refresh token rotated by the server is not
                // lost.
                SaveToken(tokenInfo);
                return true;
            }
            else if (refreshRequired)
            {
                // The existing refresh token is invalid so reset
                tokenInfo = null;
                // Only a required refresh clears the tokens. Writing null to the store means the
                // next call loads nothing and goes to login.
                SaveToken(tokenInfo);
            }
            return false;

        }

        private void SaveToken(TokenInfo tokenInfo)
        {
            // A null tokenInfo stores a null secret, so later loads return null; otherwise the
            // JSON text is stored.
            ProfileSecretStore.WriteSecret(tokenSecretKey, tokenInfo is {} 
                ? JsonSerializer.Serialize(tokenInfo) 
                : null);
        }

        private TokenInfo LoadPersistedTokens()
        {
            var str = ProfileSecretStore.ReadSecret(tokenSecretKey);
            if (str != null)
            {
                // Property names match TokenInfo, which SaveToken serialized with the same
                // serializer.
                return JsonSerializer.Deserialize<TokenInfo>(str);
            }
            return null;
        }

        /// <summary>
        /// port is null for refresh. For login it sets a loopback redirect whose trailing slash
        /// matches the listener prefix. LoadProfile false skips the user info request.
        /// </summary>
        private OidcClient CreateOidcClient(int? port = null)
        {
            var options = new OidcClientOptions
            {
                ClientId = clientId,
                Authority = authority,
                Scope = string.Join(" ", scopes),
                LoadProfile = false,
                RefreshDiscoveryDocumentForLogin = true
            };

            if (port != null)
            {
                options.RedirectUri = $"http://localhost:{port}/";
            }

            return new OidcClient(options);
        }

        private async Task<string> LoginAsync(CancellationToken cancellationToken)
        {
            // Request or create the necessary listener on localhost to service the OAuth login
            if (!TryCreateHttpLocalhostListener(
                60_000,
                out HttpListener listener,
                out int port))
            {
                // Reached when starting a listener failed on every port from 60000 up to 65534.
                throw new InvalidOperationException("Unable to open a port for the OpenID Connect login");
            }

            try
            {
                // The redirect carries the listener's port, so the browser's return request
                // reaches this listener.
                var oidcClient = CreateOidcClient(port);


                // The same parameter instance is used to prepare the login and to process its
                // response.
                Parameters backChannelParameters = new Parameters(urlParameters);
                // Returns the state needed later by ProcessResponseAsync, along with the StartUrl
                // opened in the browser.
                var loginState = await oidcClient.PrepareLoginAsync(backChannelParameters);

                // Open the default browser to open the web page to login
                Process.Start(loginState.StartUrl);

                // Waits for the browser to hit the loopback redirect. Cancelling the token closes
                // the listener, which ends the pending GetContextAsync.
                HttpListenerContext context;
                // Cancelling closes the listener, which ends the pending wait; disposing the
                // registration stops later cancellation from reaching it.
                using (cancellationToken.Register(() => listener.Close()))
                {
                    try
                    {
                        // Without cancellation this waits until some request arrives on the port.
                        context = await listener.GetContextAsync();
                    }
                    catch (Exception) when (cancellationToken.IsCancellationRequested)
                    {
                        // Turns the exception from the closed listener into a cancellation; other
                        // exceptions still propagate when no cancellation was requested.
                        throw new OperationCanceledException(cancellationToken);
                    }
                }
                try
                {
                    // RawUrl carries the authorization response query; ProcessResponseAsync checks
                    // it against loginState and exchanges it for tokens.
                    var loginResult = await oidcClient.ProcessResponseAsync(context.Request.RawUrl, loginState, backChannelParameters);
                    if (!loginResult.IsError)
                    {
                        // Write the final success page so the user can continue
                        await WriteEmbeddedResourceAsync(successHtml, context.Response);

                        // Replaces any previous tokens in memory and in the store.
                        tokenInfo = new TokenInfo
                        {
                            AccessToken = loginResult.AccessToken,
                            AccessTokenIssued = DateTimeOffset.Now,
                            AccessTokenExpiration = loginResult.AccessTokenExpiration,
                            RefreshToken = loginResult.RefreshToken,
                        };
                        SaveToken(tokenInfo);

                        // The the caller that we have a valid token
                        return loginResult.AccessToken;
                    }

                    // An error result sends 500 to the browser and falls through to clearing the
                    // tokens below.
                    context.Response.StatusCode = 500;
                }
                catch (Exception)
                {
                    // Any exception while processing the response is swallowed here and also
                    // handled as a failed login.
                    context.Response.StatusCode = 500;
                }
            }
            finally
            {
                // Runs on every path, including the successful return, so the port is always
                // freed.
                listener.Close();
            }

            // A failed login clears the stored tokens and returns an empty string rather than
            // throwing.
            tokenInfo = null;
            SaveToken(tokenInfo);
            return string.Empty;
        }

        private async Task WriteEmbeddedResourceAsync(string embeddedHtml, HttpListenerResponse response, bool closeResponse = true)
        {
            // This overload prefixes the name with the namespace of GetType(), the runtime type,
            // to find the resource.
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(GetType(), embeddedHtml))
            {
                response.ContentType = "text/html";
                await stream.CopyToAsync(response.OutputStream);
            }

            if (closeResponse)
            {
                // Closing the output stream completes the response so the browser shows the page.
                response.OutputStream.Close();
            }
        }

        private const int IAnaMinPort = 49215;        // 49215..63445 are not standard ports (except MQS is 49450)
        private const int IAnaMaxPort = 65535;

        /// <summary>
        /// Searches from 49215 upward.
        /// </summary>
        public static bool TryCreateHttpLocalhostListener(
            out HttpListener httpListener, out int port) => 
                TryCreateHttpLocalhostListener(IAnaMinPort, out httpListener, out port);

        /// <summary>
        /// Uses the IANA approved assignements for dynamic/private ports: https://en.wikipedia.org/wiki/Dynamic_Ports
        /// </summary>
        public static bool TryCreateHttpLocalhostListener(int startingPort, 
            out HttpListener httpListener, out int port)
        {
            // A startingPort of exactly 65535 passes this check, but the loop below never runs for
            // it, so the method returns false.
            if (startingPort > IAnaMaxPort)
            {
                throw new ArgumentOutOfRangeException(nameof(startingPort), $"{nameof(startingPort)} must be less than {IAnaMaxPort}");
            }

            // From IANA port list from 49215..65535
            // https://en.wikipedia.org/wiki/Dynamic_Ports
            port = startingPort;
            // Ports are tried one at a time in ascending order up to 65534. Any failure to start,
            // such as a port already in use, moves on to the next.
            while (port < IAnaMaxPort)
            {
                var httpListenerAttempt = new HttpListener();
                httpListenerAttempt.Prefixes.Add($"http://localhost:{port}/");
                try
                {
                    // On success the started listener is returned, and the caller must close it.
                    httpListenerAttempt.Start();
                    httpListener = httpListenerAttempt;
                    return true;
                }
                catch
                {
                    // Try next port...
                    port++;
                    continue;
                }
            }

            // Reached only when no port worked; both outputs are reset.
            port = 0;
            httpListener = default;
            return false;
        }

        /// <summary>
        /// Resource name, resolved against this type's namespace by WriteEmbeddedResourceAsync.
        /// </summary>
        const string successHtml = "OAuthSuccess.html";
        const string tokenFile = ".oauth";
        /// <summary>
        /// The secret-store key for the JSON-serialized TokenInfo.
        /// </summary>
        const string tokenSecretKey = "_token";

        readonly IHostInformation hostInformation;
        readonly string authority;
        readonly string clientId;
        readonly string[] scopes;
        readonly Dictionary<string, string> urlParameters;
        /// <summary>
        /// Changed by the token methods reached from GetAccessTokenCoreAsync, which the base class
        /// runs under the per-profile lock.
        /// </summary>
        TokenInfo tokenInfo;

        /// <summary>
        /// Public getters and setters let JsonSerializer write and rebuild it. The issue time is
        /// recorded on this machine, not taken from the server.
        /// </summary>
        private class TokenInfo
        {
            public string AccessToken { get; set; }
            public DateTimeOffset AccessTokenIssued { get; set; }
            public DateTimeOffset AccessTokenExpiration { get; set; }
            public string RefreshToken { get; set; }
        }
    }
}
