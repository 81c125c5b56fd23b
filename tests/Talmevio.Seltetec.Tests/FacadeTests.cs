using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Extensibility;
using Microsoft.Win32;
using Talmevio.Seltetec.Client.Profiles;
using Talmevio.Seltetec.Client.Profiles.Security;
using Talmevio.Seltetec.Facade.Interface.Client;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor;
using WordHost.Model;
using Xunit;

/// <summary>
/// The add-in connecting through a Facade profile to the Facade stand-in (stubs/FacadeServer), started
/// here as its own process on a free port with an empty store.
/// </summary>
[Collection("Word add-in")]
public class FacadeTests : IDisposable
{
    /// <summary>
    /// The text after the first backslash is the path below the hive. For example,
    /// "HKEY_CURRENT_USER\Software\X" gives "Software\X", which the code then deletes under
    /// CurrentUser.
    /// </summary>
    private static readonly string RegistrySubKey = Connect.RegistryRoot.Substring(Connect.RegistryRoot.IndexOf('\\') + 1);
    internal readonly string store = Path.Combine(Path.GetTempPath(), "FacadeStore" + Guid.NewGuid().ToString("N"));
    private readonly Process server;
    private readonly int port;

    internal string FacadeUrl => $"http://127.0.0.1:{port}/FacadeService";

    public FacadeTests()
    {
        // Deleting first means profiles left by an earlier run cannot change which profile is
        // active. The false argument keeps it from throwing when the key is absent.
        Registry.CurrentUser.DeleteSubKeyTree(RegistrySubKey, false);
        server = StartServer(store, "", out port);
    }

    internal static string Root
    {
        get
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // The loop walks up from the test's base directory to the first folder holding
            // Seltetec.slnx. With no such folder above it, GetDirectoryName reaches null and
            // Path.Combine throws.
            while (!File.Exists(Path.Combine(root, "Seltetec.slnx")))
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            return root;
        }
    }

    /// <summary>
    /// Starts the Facade stand-in on a free port with the store folder given and, in arguments, any other settings.
    /// </summary>
    internal static Process StartServer(string store, string arguments, out int port)
    {
        // Binding to port 0 lets the system pick a free port. The listener is stopped at once so
        // the server can bind that number itself.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        string exe = Path.Combine(Root, "stubs", "FacadeServer", "bin", "Debug", "FacadeServer.exe");
        var server = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" --port {port} --store \"{store}\" {arguments}") { UseShellExecute = false, RedirectStandardOutput = true });
        // ReadLine blocks until the server prints its first line, so this doubles as the wait for
        // it to be ready. Any other first line fails the test.
        Assert.StartsWith("Facade stand-in listening", server.StandardOutput.ReadLine());
        return server;
    }

    /// <summary>
    /// Add-ins started earlier in this test process left their handlers on the shared FacadeUtility.
    /// </summary>
    internal static void ResetFacadeUtility()
    {
        // A field-like event keeps its handlers in a private field of the same name. Setting that
        // field to null drops the handlers that earlier add-ins left on the singleton.
        foreach (string eventName in new[] { "GetOptions", "ConnectionStateChanged" })
            typeof(FacadeUtility).GetField(eventName, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(FacadeUtility.Instance, null);
        FacadeUtility.Instance.Disconnect();
    }

    public void Dispose()
    {
        server.Kill();
        server.WaitForExit();
        FacadeUtility.Instance.Disconnect();
        Registry.CurrentUser.DeleteSubKeyTree(RegistrySubKey, false);
        if (Directory.Exists(store))
            Directory.Delete(store, true);
    }

    /// <summary>
    /// Starts the add-in in Word with an active Facade profile for the user (at this server unless another
    /// URL is given) and waits for its connection to end.
    /// </summary>
    internal Connect ConnectAs(string userName, string password, WordApplication word = null, string facadeUrl = null)
    {
        ResetFacadeUtility();

        var connect = new Connect();
        // The private fields are read so the profile is written through the same service and
        // encryption provider that the add-in itself reads from.
        var profiles = (SeltetecConnectionProfileService)typeof(Connect).GetField("profileService", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(connect);
        var encryption = (IProfileEncryptionProvider)typeof(Connect).GetField("encryptionProvider", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(connect);
        profiles.CreateProfile(new SeltetecConnectionProfile(null, encryption)
        {
            Name = "Local Facade", FacadeUrl = facadeUrl ?? FacadeUrl, WindowsAuth = false, Username = userName, Password = password
        });
        profiles.ActiveProfile = profiles.GetProfile("Local Facade");

        // OnConnection takes its custom array by ref, so an empty array is passed in a local.
        Array custom = new object[0];
        connect.OnConnection(word ?? new WordApplication(), ext_ConnectMode.ext_cm_Startup, null, ref custom);
        var ended = new ManualResetEventSlim();
        // The handler is attached before CTPFactoryAvailable and OnRibbonLoaded run. Any state
        // other than Connecting sets the event, so both success and failure end the wait.
        FacadeUtility.Instance.ConnectionStateChanged += (s, e) =>
        {
            if (FacadeUtility.Instance.FacadeConnectionState != ConnectionState.Connecting)
                ended.Set();
        };
        connect.CTPFactoryAvailable(null);
        connect.OnRibbonLoaded(new ProfileTests.Ribbon());
        // A connection that has not ended within 60 seconds fails the test with this message.
        Assert.True(ended.Wait(TimeSpan.FromSeconds(60)), "the connection did not end");
        return connect;
    }

    [Fact]
    public void FacadeProfileConnectsAndTheStatusShowsTheServerAndUser()
    {
        var connect = ConnectAs("alice", "alice-pw");

        Assert.Equal("Connected to Facade stand-in", connect.GetConnectionText(null));
        Assert.Equal("Connected to Facade stand-in : as Alice Author", connect.GetConnectionSupertip(null));
        Assert.False(connect.GetConnectionErrorVisible(null));
        var newTemplate = new ProfileTests.RibbonControl { Id = "newTemplateButton", Tag = "p:Author" };
        // Access may become known after the connection state changes. SpinUntil polls for up to 30
        // seconds and returns false on timeout, leaving the Assert below to fail.
        SpinWait.SpinUntil(() => connect.UserHasAccess(newTemplate), TimeSpan.FromSeconds(30));
        Assert.True(connect.UserHasAccess(newTemplate));
        Assert.True(connect.GetRibbonButtonsEnabled(newTemplate));
    }

    [Fact]
    public void WrongPasswordIsRefusedAndShownAsTheConnectionError()
    {
        var connect = ConnectAs("alice", "not-her-password");

        Assert.Equal("Not Connected", connect.GetConnectionText(null));
        Assert.True(connect.GetConnectionErrorVisible(null));
        Assert.Contains("Unable to authenticate user 'alice'", connect.GetConnectionSupertip(null));
        // With a null control, buttons are expected to be disabled while the add-in is not
        // connected.
        Assert.False(connect.GetRibbonButtonsEnabled(null));
    }
}
