using System;
using System.Collections.Generic;
using System.IO;
using Talmevio.Seltetec.Client.OAuth.Authentication;
using Talmevio.Seltetec.Client.Profiles.Security;
using Talmevio.Seltetec.Common;
using Talmevio.Seltetec.Common.Logging;
using Talmevio.Seltetec.Common.Logging.Log4Net;
using Talmevio.Seltetec.Common.Services;
using Xunit;

public class CommonTests
{
    // A host as the add-in declares one: only the four names.
    private class TestHost : SeltetecHostInformation
    {
        public override string ProductInternalName => "Seltetec Test Internal";
        public override string ProductLongName => "Seltetec Test Long";
        public override string ProductShortName => "SeltetecTest";
        public override string RegistryCompanyName => "SeltetecTestCompany";
    }

    /// <summary>
    /// Secrets live only in this dictionary, and a missing key reads as null, which the provider at
    /// 582 must treat as having no token.
    /// </summary>
    private class SecretStore : IProfileSecretStore
    {
        public readonly Dictionary<string, string> Secrets = new Dictionary<string, string>();
        public string GetInternalIdentifier() => "test";
        public string ReadSecret(string key) => Secrets.TryGetValue(key, out var value) ? value : null;
        public void WriteSecret(string key, string value) => Secrets[key] = value;
    }

    [Fact]
    public void AddInLogStartupWritesHostBannerUnderCompanyFolderAndOnlyChosenLevels()
    {
        var service = new Log4NetLoggingService();
        // The levels are flags, so Info | Error leaves Debug out; that is why "debug-line" must be
        // missing from the file while "error-line" is there.
        service.Initialize(new TestHost(), new SeltetecRuntimeDetails(), LogLevel.Info | LogLevel.Error);
        var logger = service.GetLogger("CommonTests");
        logger.Debug("debug-line");
        logger.Error("error-line");
        service.Dispose();

        string file = Directory.GetFiles(service.Location)[0];
        string text;
        // FileShare.ReadWrite lets the read succeed even if a writer still holds the log file
        // open.
        using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            text = reader.ReadToEnd();
        // The company folder under CommonApplicationData is deleted before the assertions, so it
        // is removed even when one of them fails; 570 checks that Location really lies below it.
        Directory.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "SeltetecTestCompany"), true);

        Assert.Contains(Path.Combine("SeltetecTestCompany", "SeltetecTest", "Log"), service.Location);
        Assert.Contains("Starting SeltetecTest", text);
        Assert.Contains("Host: Seltetec Test Long (Seltetec Test Internal)", text);
        Assert.Contains("error-line", text);
        Assert.DoesNotContain("debug-line", text);
    }

    [Fact]
    public void StoredTokenCountsAsConnectedOnlyBeforeItsExpiry()
    {
        var store = new SecretStore();
        var provider = new GenericAccessTokenProvider(new TestHost(), store, "http://127.0.0.1/", "client", new string[0], new Dictionary<string, string>());
        Assert.False(provider.HasNonExpiredToken());

        // The token JSON carries only an AccessTokenExpiration, written in round-trip "o" format
        // five minutes ahead; the same key five minutes in the past at 587 must read as not
        // connected.
        store.Secrets["_token"] = "{\"AccessTokenExpiration\":\"" + DateTimeOffset.UtcNow.AddMinutes(5).ToString("o") + "\"}";
        Assert.True(provider.HasNonExpiredToken());

        store.Secrets["_token"] = "{\"AccessTokenExpiration\":\"" + DateTimeOffset.UtcNow.AddMinutes(-5).ToString("o") + "\"}";
        Assert.False(provider.HasNonExpiredToken());
    }

    private class Owned : IOwnable<CommonTests>
    {
        public CommonTests Parent { get; set; }
    }

    [Fact]
    public void ClearingAnOwnedDictionaryReleasesEachValueAndRaisesItsRemove()
    {
        // Parent is this test instance, so the assertion at 608 shows that Clear sets the value's
        // Parent back to null.
        var values = new ParentDictionary<CommonTests, string, Owned> { Parent = this };
        var value = new Owned();
        values.Add("first", value);
        var removed = new List<string>();
        // The handler is attached after Add, so only removals are recorded, and Clear must raise
        // exactly one for "first".
        values.AfterRemove += (sender, e) => removed.Add(e.Value);

        values.Clear();

        Assert.Empty(values);
        Assert.Null(value.Parent);
        Assert.Equal(new[] { "first" }, removed);
    }
}
