using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;
using IdentityModel.OidcClient;
using Microsoft.Win32;
using Talmevio.Seltetec.Client.Profiles;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Security;
using Xunit;

/// <summary>
/// The Public API replacement and its sign-in (stubs/PublicApiServer), started per test class.
/// </summary>
public class PublicApiServer : IDisposable
{
    private readonly Process process;

    public PublicApiServer()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        StoreFolder = Path.Combine(Path.GetTempPath(), "PublicApiTests-" + Guid.NewGuid().ToString("N"));
        string root = AppDomain.CurrentDomain.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "Seltetec.slnx")))
            root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
        string exe = Path.Combine(root, "stubs", "PublicApiServer", "bin", "Debug", "PublicApiServer.exe");
        process = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" --port {Port} --store \"{StoreFolder}\"") { UseShellExecute = false, RedirectStandardOutput = true });
        Assert.StartsWith("Public API stand-in listening", process.StandardOutput.ReadLine());
        Task.Run(() => process.StandardOutput.ReadToEnd());
    }

    public int Port { get; }

    public string StoreFolder { get; }

    public string Authority => $"http://127.0.0.1:{Port}/signin";

    public void Dispose()
    {
        process.Kill();
        process.WaitForExit();
        Directory.Delete(StoreFolder, true);
    }
}

[Collection("Word add-in")]
public class PublicApiTests : IDisposable, IClassFixture<PublicApiServer>
{
    private const string ProfileName = "Public API Test";
    private static readonly string RegistrySubKey = Connect.RegistryRoot.Substring(Connect.RegistryRoot.IndexOf('\\') + 1);
    private readonly PublicApiServer server;
    private readonly Connect connect;
    private readonly ISeltetecConnectionProfile profile;

    public PublicApiTests(PublicApiServer server)
    {
        this.server = server;
        Dispose();
        using (var key = Registry.CurrentUser.CreateSubKey(RegistrySubKey + @"\Profiles\PublicApiTest"))
        using (var api = key.CreateSubKey("PublicApi"))
        {
            key.SetValue("Name", ProfileName);
            key.SetValue("OAuth", 1);
            api.SetValue("Url", $"http://127.0.0.1:{server.Port}/");
            api.SetValue("OAuthProviderType", "Generic");
            api.SetValue("OAuthAuthority", server.Authority);
            api.SetValue("OAuthClientId", "template-editor");
            api.SetValue("OAuthScopes", "openid,template-editor");
        }

        connect = ProfileTests.StartAddIn();
        profile = Field<ISeltetecConnectionProfileService>("profileService").GetProfile(ProfileName);
    }

    public void Dispose() { Registry.CurrentUser.DeleteSubKeyTree(RegistrySubKey, false); }

    /// <summary>
    /// Runs the steps on the thread pool: the add-in's start gave this thread a Windows Forms
    /// context whose messages nothing pumps here.
    /// </summary>
    private static void Run(Func<Task> steps) => Task.Run(steps).GetAwaiter().GetResult();

    private T Field<T>(string name) => (T)typeof(Connect).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(connect);

    private TemplateEditor Editor => Field<TemplateEditor>("templateEditor");

    private string StoredToken => profile.SecretStore.ReadSecret("_token");

    /// <summary>
    /// Signs in at the replacement as 001's GenericAccessTokenProvider does, doing the browser's part
    /// (following the authorization redirect) here, since Mono 6.8's Process.Start opens no address;
    /// the tokens are stored for the profile as the provider stores them, issued at the time given.
    /// </summary>
    private async Task<Dictionary<string, object>> SignInAsync(DateTimeOffset issued)
    {
        var client = new OidcClient(new OidcClientOptions { ClientId = "template-editor", Authority = server.Authority, Scope = "openid template-editor", LoadProfile = false, RedirectUri = "http://localhost:60000/" });
        var state = await client.PrepareLoginAsync();
        Uri redirect;
        using (var browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
            redirect = (await browser.GetAsync(state.StartUrl)).Headers.Location;
        var result = await client.ProcessResponseAsync(redirect.PathAndQuery, state);
        Assert.False(result.IsError, result.Error);
        return StoreToken(result.AccessToken, issued, issued + (result.AccessTokenExpiration - DateTimeOffset.Now), result.RefreshToken);
    }

    private Dictionary<string, object> StoreToken(string accessToken, DateTimeOffset issued, DateTimeOffset expiration, string refreshToken)
    {
        var token = new Dictionary<string, object> { ["AccessToken"] = accessToken, ["AccessTokenIssued"] = issued, ["AccessTokenExpiration"] = expiration, ["RefreshToken"] = refreshToken };
        profile.SecretStore.WriteSecret("_token", JsonSerializer.Serialize(token));
        return token;
    }

    [Fact]
    public void GenericProfileConnectsWithItsStoredTokenAsTheSignedInUser() => Run(async () =>
    {
        await SignInAsync(DateTimeOffset.Now);

        Assert.True(await connect.SetActiveProfileAsync(profile));
        Assert.Equal(ProfileName + " (connected)", connect.GetCurrentProfileLabel(null));
        var security = Field<SecurityService>("securityService");
        Assert.True(security.Authorized(TemplateEditorPermission.Author));
        Assert.False(await security.AuthorizedAsync(@"TemplateEditor\Categories\Payroll", TemplateEditorPermission.Author));
    });

    [Fact]
    public void TokenPastHalfItsLifeIsRefreshedAndStoredEncrypted() => Run(async () =>
    {
        var old = await SignInAsync(DateTimeOffset.Now.AddMinutes(-50));
        await connect.SetActiveProfileAsync(profile);

        var refreshed = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(StoredToken)["AccessToken"].GetString();
        Assert.NotEqual(old["AccessToken"], refreshed);
        Assert.Contains(await Editor.GetUsersAsync(), user => user.DisplayName == "Alice Author");
        string raw = (string)Registry.CurrentUser.OpenSubKey(RegistrySubKey + @"\Profiles\PublicApiTest\PublicApi").GetValue("_token");
        Assert.DoesNotContain(refreshed.Substring(0, 20), raw);
    });

    [Fact]
    public void ExpiredTokenWhoseRefreshFailsIsDroppedForANewSignIn() => Run(async () =>
    {
        StoreToken("expired", DateTimeOffset.Now.AddHours(-2), DateTimeOffset.Now.AddHours(-1), "revoked");

        // The new sign-in opens the browser; Mono 6.8 cannot open it, so this throws there.
        try { await connect.SetActiveProfileAsync(profile); } catch (Win32Exception) { }
        Assert.DoesNotContain("revoked", StoredToken ?? "");
    });
}
