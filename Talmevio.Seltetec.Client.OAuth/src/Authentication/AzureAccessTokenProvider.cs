/*
 * Gets Azure AD tokens through an InteractiveBrowserCredential from Azure.Identity. The serialized
 * AuthenticationRecord is kept in the profile secret store under "_token". When a record is
 * present, the credential is built with it so the account is already known. Otherwise
 * AuthenticateAsync runs the browser sign-in first and the returned record is stored, so the next
 * call takes the record path. Both paths finish with GetTokenAsync, whose token string is
 * returned.
 */
using Azure.Core;
using Azure.Identity;
using Talmevio.Seltetec.Client.Profiles.Security;
using Talmevio.Seltetec.Common.Services;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Talmevio.Seltetec.Client.OAuth.Authentication
{
    public class AzureAccessTokenProvider : AccessTokenProvider
    {
        public AzureAccessTokenProvider(IHostInformation hostInformation, 
            IProfileSecretStore profileSecretStore,
            string domain,
            string tenantId,
            string clientId,
            string callbackPath,
            string[] scopes) 
            : base(hostInformation, profileSecretStore)
        {
            this.domain = domain ?? throw new ArgumentNullException(nameof(domain));
            this.tenantId = tenantId ?? throw new ArgumentNullException(nameof(tenantId));
            this.clientId = clientId ?? throw new ArgumentNullException(nameof(clientId));
            this.callbackPath = callbackPath ?? throw new ArgumentNullException(nameof(callbackPath));
            this.scopes = scopes ?? throw new ArgumentNullException(nameof(scopes));
        }

        /// <summary>
        /// True whenever any non-empty record text is stored; it does not look at token lifetimes
        /// at all.
        /// </summary>
        public override bool HasNonExpiredToken()
        {
            var tokenSecret = ProfileSecretStore.ReadSecret(tokenSecretKey);
            return tokenSecret != null && tokenSecret.Length > 0;
        }

        protected override async Task<string> GetAccessTokenCoreAsync(CancellationToken cancellationToken = default)
        {
            // Null when nothing is stored under the key, which selects the interactive branch
            // below.
            var authenticationRecord = ReadAuthenticationRecord();

            InteractiveBrowserCredential credential;
            if (authenticationRecord != null)
            {
                // Avoid interactive ui
                credential = CreateBrowserCredentials(authenticationRecord);
            }
            else
            {
                // Needed to request new tokens
                credential = CreateBrowserCredentials();
                // tenantId is passed as the request tenant, and scopes are the scopes
                // authenticated for.
                var requestContext = new TokenRequestContext(scopes, null, null, tenantId);
                // Opens the browser sign-in and returns the record describing the signed-in
                // account.
                var authenticationRecordFreshlyRetrieved = await credential.AuthenticateAsync(requestContext, cancellationToken);
                if (authenticationRecordFreshlyRetrieved != null)
                {
                    // Persisting the record lets later calls, including from a new instance, skip
                    // AuthenticateAsync.
                    WriteAuthenticationRecord(authenticationRecordFreshlyRetrieved);
                }
            }

            // Runs on both branches; with a record attached, the credential requests the token for
            // that known account.
            var requestTokenContext = new TokenRequestContext(scopes, null, null, tenantId);
            var accessToken = await credential.GetTokenAsync(requestTokenContext, cancellationToken);
            return accessToken.Token;
        }

        private InteractiveBrowserCredential CreateBrowserCredentials(AuthenticationRecord record = null)
        {
            // The token cache name joins ProductShortName and domain with two spaces, so each
            // domain gets its own persisted cache; for example "App" and "corp" give "App  corp".
            // Record is null on the first-sign-in path.
            var browserOpts = new InteractiveBrowserCredentialOptions()
            {
                ClientId = clientId,
                TenantId = tenantId,
                // From https://tools.ietf.org/html/rfc8252#appendix-B.1
                // The only difference is that an HTTP loopback redirect URI like http://localhost:49152 doesn't have to be pre-registered when this URI scheme is used on a recent version of Windows
                RedirectUri = new Uri("https://login.microsoftonline.com/common/oauth2/nativeclient"),
                TokenCachePersistenceOptions = new TokenCachePersistenceOptions() { Name = $"{HostInformation.ProductShortName}  {domain}" },
                AuthenticationRecord = record
            };
            return new InteractiveBrowserCredential(browserOpts);
        }

        private AuthenticationRecord ReadAuthenticationRecord()
        {
            // The secret holds the record's serialized text as a plain string.
            var authentiactionRecordCipher = ProfileSecretStore.ReadSecret(tokenSecretKey);
            if (authentiactionRecordCipher != null)
            {
                using (var stream = new MemoryStream())
                using (var writer = new StreamWriter(stream))
                {
                    // StreamWriter buffers, so Flush is needed before rewinding or the stream
                    // would still be empty when deserialized.
                    writer.Write(authentiactionRecordCipher);
                    writer.Flush();
                    // Rewinding lets Deserialize read from the first byte written.
                    stream.Position = 0;

                    return AuthenticationRecord.Deserialize(stream);
                }
            }

            return null;
        }

        private void WriteAuthenticationRecord(AuthenticationRecord record)
        {
            using (var stream = new MemoryStream())
            {
                // Serialize leaves the position at the end, so it is reset before reading the text
                // back.
                record.Serialize(stream);
                stream.Position = 0;
                using (var reader = new StreamReader(stream))
                {
                    // Overwrites any earlier record stored under the same key.
                    ProfileSecretStore.WriteSecret(tokenSecretKey, reader.ReadToEnd());
                }
            }
        }

        /// <summary>
        /// HasNonExpiredToken, ReadAuthenticationRecord and WriteAuthenticationRecord all use this
        /// one key.
        /// </summary>
        const string tokenSecretKey = "_token";

        string domain;
        string tenantId;
        string clientId;
        string callbackPath;
        string[] scopes;
    }
}
