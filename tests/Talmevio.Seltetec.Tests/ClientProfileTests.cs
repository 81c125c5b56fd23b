/*
 * Tests the connection profile service and its encryption provider against the real current-user
 * registry. Each test works under its own key: the constructor creates it and Dispose deletes its
 * whole tree. NewService initializes the encryption provider before the profile service that is
 * given it, and each call reads again from the registry. This lets a test check what a second
 * service reads back.
 */
using System;
using Microsoft.Win32;
using Talmevio.Seltetec.Client.Profiles;
using Talmevio.Seltetec.Client.Profiles.Security;
using Talmevio.Seltetec.Client.Registry;
using Xunit;

public class ClientProfileTests : IDisposable
{
    /// <summary>
    /// The "N" format gives the Guid as 32 hex digits with no hyphens. xUnit makes a new instance
    /// for each test, so no test sees another test's profiles.
    /// </summary>
    private readonly string subKey = @"Software\SeltetecTests\" + Guid.NewGuid().ToString("N");
    private readonly RegistryService registry = new RegistryService();

    private string UserRoot => @"HKEY_CURRENT_USER\" + subKey;
    private string PolicyRoot => UserRoot + @"\Policy";

    public ClientProfileTests() { Registry.CurrentUser.CreateSubKey(subKey).Dispose(); }

    /// <summary>
    /// With false as the second argument, DeleteSubKeyTree does not throw if the key is already
    /// gone.
    /// </summary>
    public void Dispose() { Registry.CurrentUser.DeleteSubKeyTree(subKey, false); }

    private SeltetecConnectionProfileService NewService()
    {
        var encryption = new ProfileEncryptionProvider(registry, UserRoot, Convert.ToBase64String(new byte[32]));
        encryption.Initialize();
        var service = new SeltetecConnectionProfileService(registry, encryption, UserRoot, PolicyRoot);
        service.Initialize();
        return service;
    }

    [Fact]
    public void CreatedProfileAndActiveProfileAreReadBack()
    {
        var service = NewService();
        var created = new SeltetecConnectionProfile { Name = "Dev", Url = "http://127.0.0.1/app", WindowsAuth = false, Username = "ann" };
        service.CreateProfile(created);
        service.ActiveProfile = service.GetProfile("Dev");
        // The test expects names to clash without regard to case: "dev" is refused once "Dev"
        // exists.
        Assert.Throws<InvalidOperationException>(() => service.CreateProfile(new SeltetecConnectionProfile { Name = "dev" }));

        // A second service, built fresh over the same roots, must find the active profile in the
        // registry rather than in the first service's memory.
        var read = NewService().ActiveProfile;
        Assert.Equal("Dev", read.Name);
        Assert.Equal("http://127.0.0.1/app", read.Url);
        Assert.Equal("ann", read.Username);
        Assert.False(read.WindowsAuth);
        Assert.False(read.IsManaged);
    }

    [Fact]
    public void PolicyRootGivesManagedProfilesAndCanForbidUserProfiles()
    {
        // The user profile CustomProfile1 should be hidden by PreventUserProfiles = 1. The
        // user-side ManagedProfile1 holds only FacadeUrl, and the policy-side key of the same name
        // gives its Name. The asserts expect one profile merged from both.
        using (var user = Registry.CurrentUser.CreateSubKey(subKey + @"\Profiles\CustomProfile1"))
            user.SetValue("Name", "Mine");
        using (var options = Registry.CurrentUser.CreateSubKey(subKey + @"\Profiles\ManagedProfile1"))
            options.SetValue("FacadeUrl", "http://127.0.0.1/facade");
        using (var policy = Registry.CurrentUser.CreateSubKey(subKey + @"\Policy"))
        {
            policy.SetValue("PreventUserProfiles", 1);
            using (var managed = policy.CreateSubKey(@"Profiles\ManagedProfile1"))
                managed.SetValue("Name", "Corporate");
        }

        var service = NewService();
        var profile = Assert.Single(service.GetProfiles());
        Assert.Equal("Corporate", profile.Name);
        Assert.True(profile.IsManaged);
        Assert.Equal("http://127.0.0.1/facade", profile.FacadeUrl);
        Assert.False(service.AllowUserProfiles);
        Assert.Throws<InvalidOperationException>(() => service.CreateProfile(new SeltetecConnectionProfile { Name = "Other" }));
    }

    [Fact]
    public void EncryptionProviderRoundTripsWithTheStoredIV()
    {
        var key = Convert.ToBase64String(new byte[32]);
        var first = new ProfileEncryptionProvider(registry, UserRoot, key);
        first.Initialize();
        // A second provider over the same root and key must decrypt this. The test's name puts
        // that down to the IV the first provider stored there.
        var cipher = first.Encrypt("p@ss");
        Assert.NotEqual("p@ss", cipher);

        var second = new ProfileEncryptionProvider(registry, UserRoot, key);
        second.Initialize();
        Assert.Equal("p@ss", second.Decrypt(cipher));
    }
}
