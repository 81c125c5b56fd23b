using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using Talmevio.Seltetec.Client.Profiles;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor;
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

    private Dictionary<string, JsonElement> StoredToken => JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(profile.SecretStore.ReadSecret("_token") ?? "null");

    private void StoreToken(string accessToken, DateTimeOffset issued, DateTimeOffset expiration, string refreshToken)
    {
        var token = new Dictionary<string, object> { ["AccessToken"] = accessToken, ["AccessTokenIssued"] = issued, ["AccessTokenExpiration"] = expiration, ["RefreshToken"] = refreshToken };
        profile.SecretStore.WriteSecret("_token", JsonSerializer.Serialize(token));
    }

    [Fact]
    public void FirstConnectionSignsInThroughTheBrowserAndARestartUsesTheStoredToken() => Run(async () =>
    {
        string browserLog = Path.Combine(server.StoreFolder, "xdg-open.log");
        Environment.SetEnvironmentVariable("XDG_OPEN_LOG_DIR", server.StoreFolder);
        Assert.True(await connect.SetActiveProfileAsync(profile));

        Assert.Equal(ProfileName + " (connected)", connect.GetCurrentProfileLabel(null));
        Assert.StartsWith(server.Authority + "/authorize?", File.ReadAllText(browserLog));
        var author = new ProfileTests.RibbonControl { Id = "newTemplateButton", Tag = "p:Author" };
        Assert.True(connect.UserHasAccess(author));

        var restarted = ProfileTests.StartAddIn();
        Assert.True(SpinWait.SpinUntil(() => restarted.UserHasAccess(author), TimeSpan.FromSeconds(30)));
        Assert.Single(File.ReadAllLines(browserLog));
    });

    [Fact]
    public void TokenPastHalfItsLifeIsRefreshedAndStoredEncrypted() => Run(async () =>
    {
        await connect.SetActiveProfileAsync(profile);
        string first = StoredToken["AccessToken"].GetString();
        StoreToken(first, DateTimeOffset.Now.AddMinutes(-50), DateTimeOffset.Now.AddMinutes(10), StoredToken["RefreshToken"].GetString());

        Assert.Contains(await Editor.GetUsersAsync(), user => user.DisplayName == "Alice Author");
        string refreshed = StoredToken["AccessToken"].GetString();
        Assert.NotEqual(first, refreshed);
        string raw = (string)Registry.CurrentUser.OpenSubKey(RegistrySubKey + @"\Profiles\PublicApiTest\PublicApi").GetValue("_token");
        Assert.DoesNotContain(refreshed.Substring(refreshed.Length - 20), raw);
    });

    [Fact]
    public void ExpiredTokenWhoseRefreshFailsIsReplacedByANewSignIn() => Run(async () =>
    {
        StoreToken("expired", DateTimeOffset.Now.AddHours(-2), DateTimeOffset.Now.AddHours(-1), "revoked");

        Assert.True(await connect.SetActiveProfileAsync(profile));
        Assert.NotEqual("revoked", StoredToken["RefreshToken"].GetString());
    });
}
