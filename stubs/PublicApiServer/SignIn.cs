// Stands in for the OpenID Connect provider of the Generic OAuth profiles: discovery document, key set, an
// authorization endpoint that approves the configured user without asking, and a token endpoint for the
// authorization_code (PKCE S256) and refresh_token grants. Every token is a JWT signed RS256 with a key kept in
// the store folder, so tokens stay valid across a restart.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using FacadeServer;

namespace PublicApiServer
{
    public class SignIn
    {
        private static readonly TimeSpan CodeLifetime = TimeSpan.FromMinutes(5);
        private static readonly TimeSpan RefreshTokenLifetime = TimeSpan.FromDays(30);

        private readonly FacadeStore store;
        private readonly string clientId;
        private readonly TimeSpan accessTokenLifetime;
        private readonly RSACryptoServiceProvider key = new RSACryptoServiceProvider(2048) { PersistKeyInCsp = false };
        private readonly string keyId;
        private readonly ConcurrentDictionary<string, Authorization> authorizations = new ConcurrentDictionary<string, Authorization>();

        public SignIn(FacadeStore store, string authority, string userName, string clientId, TimeSpan accessTokenLifetime)
        {
            this.store = store;
            this.clientId = clientId;
            this.accessTokenLifetime = accessTokenLifetime;
            Authority = authority;
            UserName = userName;

            string keyFile = Path.Combine(store.Folder, "SigningKey.xml");
            if (File.Exists(keyFile))
            {
                key.FromXmlString(File.ReadAllText(keyFile));
            }
            else
            {
                Directory.CreateDirectory(store.Folder);
                File.WriteAllText(keyFile, key.ToXmlString(true));
            }

            keyId = Base64Url(Hash(key.ExportParameters(false).Modulus)).Substring(0, 16);
        }

        /// <summary>
        /// The issuer of the tokens, and the OAuthAuthority a profile names.
        /// </summary>
        public string Authority { get; }

        /// <summary>
        /// The user every authorization request is approved for.
        /// </summary>
        public string UserName { get; }

        public void Handle(HttpListenerContext context, string path)
        {
            switch (path)
            {
                case ".well-known/openid-configuration":
                    // The discovery document lists neither userinfo_endpoint nor scopes_supported,
                    // which OpenID Connect Discovery recommends a provider publish.
                    WriteJson(context.Response, 200, new Dictionary<string, object>
                    {
                        ["issuer"] = Authority,
                        ["authorization_endpoint"] = Authority + "/authorize",
                        ["token_endpoint"] = Authority + "/token",
                        ["jwks_uri"] = Authority + "/jwks",
                        ["response_types_supported"] = new[] { "code" },
                        ["subject_types_supported"] = new[] { "public" },
                        ["id_token_signing_alg_values_supported"] = new[] { "RS256" },
                        ["code_challenge_methods_supported"] = new[] { "S256" },
                        ["grant_types_supported"] = new[] { "authorization_code", "refresh_token" },
                        ["token_endpoint_auth_methods_supported"] = new[] { "none" }
                    });
                    break;
                case "jwks":
                    RSAParameters publicKey = key.ExportParameters(false);
                    WriteJson(context.Response, 200, new Dictionary<string, object>
                    {
                        ["keys"] = new[] { new Dictionary<string, string> { ["kty"] = "RSA", ["use"] = "sig", ["alg"] = "RS256", ["kid"] = keyId, ["n"] = Base64Url(publicKey.Modulus), ["e"] = Base64Url(publicKey.Exponent) } }
                    });
                    break;
                case "authorize":
                    Authorize(context);
                    break;
                case "token":
                    Token(context);
                    break;
                default:
                    Program.Write(context.Response, 404, "text/plain", "No such address.");
                    break;
            }
        }

        /// <summary>
        /// The claims of a token this sign-in issued for the use given ("access" or "refresh"), or null for a
        /// token that is malformed, signed otherwise, of another use or expired.
        /// </summary>
        public Dictionary<string, JsonElement> Validate(string token, string use)
        {
            string[] parts = (token ?? "").Split('.');
            try
            {
                if (parts.Length != 3 || !key.VerifyData(Encoding.ASCII.GetBytes(parts[0] + "." + parts[1]), FromBase64Url(parts[2]), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1))
                {
                    return null;
                }

                Dictionary<string, JsonElement> claims = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(FromBase64Url(parts[1]));
                return claims["iss"].GetString() == Authority && claims["token_use"].GetString() == use && claims["exp"].GetInt64() > DateTimeOffset.UtcNow.ToUnixTimeSeconds()
                    ? claims
                    : null;
            }
            catch (Exception ex) when (ex is FormatException || ex is JsonException || ex is KeyNotFoundException || ex is InvalidOperationException)
            {
                return null;
            }
        }

        /// <summary>
        /// Answers a known client with a loopback redirect address by redirecting the browser back to it with
        /// a one-time code (or an error) and the state it sent.
        /// </summary>
        private void Authorize(HttpListenerContext context)
        {
            NameValueCollection query = context.Request.QueryString;
            string redirectUri = query["redirect_uri"];
            if (query["client_id"] != clientId || !Uri.TryCreate(redirectUri, UriKind.Absolute, out Uri redirect) || redirect.Scheme != "http" || !redirect.IsLoopback)
            {
                Program.Write(context.Response, 400, "text/plain", "Unknown client or redirect address.");
                return;
            }

            string result;
            if (query["response_type"] != "code")
            {
                result = "error=unsupported_response_type";
            }
            else if (query["code_challenge_method"] != "S256" || string.IsNullOrEmpty(query["code_challenge"]))
            {
                result = "error=invalid_request";
            }
            else if (FindUser(UserName) == null)
            {
                result = "error=access_denied";
            }
            else
            {
                string code = Base64Url(Guid.NewGuid().ToByteArray()) + Base64Url(Guid.NewGuid().ToByteArray());
                authorizations[code] = new Authorization
                {
                    UserName = UserName,
                    RedirectUri = redirectUri,
                    CodeChallenge = query["code_challenge"],
                    Nonce = query["nonce"],
                    Scope = query["scope"],
                    Expires = DateTime.UtcNow + CodeLifetime
                };
                result = "code=" + Uri.EscapeDataString(code);
            }

            // The redirect always carries a state parameter, empty when the request sent none,
            // unlike OAuth 2.0, which includes state only when the authorization request had one.
            context.Response.Redirect(redirectUri + (redirectUri.Contains("?") ? "&" : "?") + result + "&state=" + Uri.EscapeDataString(query["state"] ?? ""));
        }

        /// <summary>
        /// A code is taken once, by the client it was given to, with the redirect address and the PKCE
        /// verifier of its request; a refresh token while it is valid. Both give a new access and refresh token.
        /// </summary>
        private void Token(HttpListenerContext context)
        {
            Dictionary<string, string> form = Program.ReadBody(context.Request).Split('&')
                .Select(pair => pair.Split(new[] { '=' }, 2))
                .GroupBy(pair => Unescape(pair[0]))
                .ToDictionary(group => group.Key, group => group.First().Length > 1 ? Unescape(group.First()[1]) : "");
            form.TryGetValue("grant_type", out string grantType);
            form.TryGetValue("client_id", out string requestClientId);
            Dictionary<string, object> tokens = null;
            if (requestClientId == clientId && grantType == "authorization_code" && form.TryGetValue("code", out string code)
                && authorizations.TryRemove(code, out Authorization authorization) && authorization.Expires > DateTime.UtcNow
                && form.TryGetValue("redirect_uri", out string redirectUri) && redirectUri == authorization.RedirectUri
                && form.TryGetValue("code_verifier", out string verifier) && Base64Url(Hash(Encoding.ASCII.GetBytes(verifier))) == authorization.CodeChallenge)
            {
                tokens = Tokens(authorization.UserName, authorization.Scope, authorization.Nonce);
            }
            else if (requestClientId == clientId && grantType == "refresh_token" && form.TryGetValue("refresh_token", out string refreshToken)
                && Validate(refreshToken, "refresh") is Dictionary<string, JsonElement> refresh && refresh["client_id"].GetString() == clientId)
            {
                tokens = Tokens(refresh["sub"].GetString(), refresh["scope"].GetString(), null);
            }

            // Every refused request gets error invalid_grant. OAuth 2.0 uses invalid_client for a
            // wrong client and unsupported_grant_type for an unknown grant_type.
            WriteJson(context.Response, tokens == null ? 400 : 200, tokens ?? new Dictionary<string, object> { ["error"] = "invalid_grant" });
        }

        /// <summary>
        /// The token response for a user of the store, with an identity token when a code was redeemed.
        /// </summary>
        private Dictionary<string, object> Tokens(string userName, string scope, string nonce)
        {
            DataRow user = FindUser(userName);
            if (user == null)
            {
                return null;
            }

            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            string accessToken = Sign(new Dictionary<string, object>
            {
                ["iss"] = Authority, ["sub"] = userName, ["client_id"] = clientId, ["scope"] = scope, ["token_use"] = "access",
                ["seltetec_user_id"] = user["SeltetecUserId"], ["iat"] = now, ["exp"] = now + (long)accessTokenLifetime.TotalSeconds, ["jti"] = Guid.NewGuid().ToString("N")
            });
            Dictionary<string, object> tokens = new Dictionary<string, object>
            {
                ["access_token"] = accessToken,
                ["token_type"] = "Bearer",
                ["expires_in"] = (long)accessTokenLifetime.TotalSeconds,
                ["scope"] = scope,
                ["refresh_token"] = Sign(new Dictionary<string, object>
                {
                    ["iss"] = Authority, ["sub"] = userName, ["client_id"] = clientId, ["scope"] = scope, ["token_use"] = "refresh",
                    ["iat"] = now, ["exp"] = now + (long)RefreshTokenLifetime.TotalSeconds, ["jti"] = Guid.NewGuid().ToString("N")
                })
            };
            // An identity token is issued only when the authorization request sent a nonce. OpenID
            // Connect issues one for any code request whose scope contains openid and makes nonce
            // optional in the code flow. A request without a nonce therefore gets no id_token
            // here.
            if (nonce != null)
            {
                byte[] accessTokenHash = Hash(Encoding.ASCII.GetBytes(accessToken));
                tokens["id_token"] = Sign(new Dictionary<string, object>
                {
                    ["iss"] = Authority, ["sub"] = userName, ["aud"] = clientId, ["iat"] = now, ["exp"] = now + (long)accessTokenLifetime.TotalSeconds,
                    ["nonce"] = nonce, ["at_hash"] = Base64Url(accessTokenHash.Take(accessTokenHash.Length / 2).ToArray()), ["name"] = user["DisplayName"] as string
                });
            }

            return tokens;
        }

        private DataRow FindUser(string userName)
        {
            lock (store.Data)
            {
                return store.FindUser(userName);
            }
        }

        private string Sign(Dictionary<string, object> claims)
        {
            string header = Base64Url(JsonSerializer.SerializeToUtf8Bytes(new Dictionary<string, string> { ["alg"] = "RS256", ["typ"] = "JWT", ["kid"] = keyId }));
            string signingInput = header + "." + Base64Url(JsonSerializer.SerializeToUtf8Bytes(claims));
            return signingInput + "." + Base64Url(key.SignData(Encoding.ASCII.GetBytes(signingInput), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
        }

        private static void WriteJson(HttpListenerResponse response, int status, object value)
        {
            response.Headers["Cache-Control"] = "no-store";
            Program.Write(response, status, "application/json", JsonSerializer.Serialize(value));
        }

        private static byte[] Hash(byte[] data)
        {
            using (SHA256 sha256 = SHA256.Create())
            {
                return sha256.ComputeHash(data);
            }
        }

        private static string Unescape(string text)
        {
            return Uri.UnescapeDataString(text.Replace('+', ' '));
        }

        private static string Base64Url(byte[] data)
        {
            return Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        private static byte[] FromBase64Url(string text)
        {
            string base64 = text.Replace('-', '+').Replace('_', '/');
            return Convert.FromBase64String(base64 + new string('=', (4 - base64.Length % 4) % 4));
        }

        private class Authorization
        {
            public string UserName { get; set; }
            public string RedirectUri { get; set; }
            public string CodeChallenge { get; set; }
            public string Nonce { get; set; }
            public string Scope { get; set; }
            public DateTime Expires { get; set; }
        }
    }
}
