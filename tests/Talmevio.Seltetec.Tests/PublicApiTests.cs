/*
 * Tests the add-in against a separate Public API server process. PublicApiServer starts that
 * process on a free port, can register a registry profile for it, and is shared within each test
 * class through IClassFixture. DiscoveryTests fetch its Discovery.xml directly, once as served and
 * once altered after signing. PublicApiTests loads the add-in into a WordApplication per test and
 * presses ribbon callbacks through AddInLoader.Invoke, answering dialogs with
 * ProfileTests.AnswerDialogs. Each press waits until a condition holds and ClickGuard no longer
 * lists the control as running. The partial PromotionTests adds a promotion from the Source Facade
 * environment to this server, reusing that class's Download and Promote.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Office.Interop.Word;
using Microsoft.Win32;
using Talmevio.Seltetec.Client.Discovery;
using Talmevio.Seltetec.Client.Profiles;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Forms;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Utility;
using WordHost.Model;
using WordHost.Shell;
using Xunit;
using Task = System.Threading.Tasks.Task;

/// <summary>
/// The Public API replacement and its sign-in (stubs/PublicApiServer), started per test class.
/// </summary>
public class PublicApiServer : IDisposable
{
    /// <summary>
    /// The server process; Dispose kills it and waits for it to exit before deleting its store.
    /// </summary>
    private readonly Process process;

    public PublicApiServer() : this(Path.Combine(Path.GetTempPath(), "PublicApiTests-" + Guid.NewGuid().ToString("N")))
    {
    }

    /// <summary>
    /// Starts the stand-in on a free port with its store in the folder given, seeded with the Facade
    /// stand-in's data.
    /// </summary>
    internal PublicApiServer(string storeFolder)
    {
        // Binding to port 0 lets the OS choose a free loopback port, which is read and released so
        // the server can bind it.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        StoreFolder = storeFolder;
        string exe = Path.Combine(FacadeTests.Root, "stubs", "PublicApiServer", "bin", "Debug", "PublicApiServer.exe");
        // Runs the server under mono with its port, its store folder and the Facade URL it is to
        // publish; standard output is redirected so the ready line can be read.
        process = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" --port {Port} --store \"{StoreFolder}\" --facade-url {FacadeUrl}") { UseShellExecute = false, RedirectStandardOutput = true });
        // Blocks until the first output line, which must announce listening, so tests begin only
        // once the server is up.
        Assert.StartsWith("Public API stand-in listening", process.StandardOutput.ReadLine());
        // The remaining output is drained in the background, so the server does not stall writing
        // to a full pipe.
        Task.Run(() => process.StandardOutput.ReadToEnd());
    }

    public int Port { get; }

    public string StoreFolder { get; }

    public string Authority => $"http://127.0.0.1:{Port}/signin";

    public string FacadeUrl => $"http://127.0.0.1:{Port}/FacadeService";

    /// <summary>
    /// Adds a Generic OAuth profile for this stand-in to the add-in's profiles in the registry.
    /// </summary>
    internal void AddProfile(string name)
    {
        // The key name is the display name without spaces under Profiles; for example, "Public API
        // Test" becomes PublicAPITest, the same path the token test reads back.
        using (var key = Registry.CurrentUser.CreateSubKey(Connect.RegistryRoot.Substring(Connect.RegistryRoot.IndexOf('\\') + 1) + @"\Profiles\" + name.Replace(" ", "")))
        using (var api = key.CreateSubKey("PublicApi"))
        {
            key.SetValue("Name", name);
            key.SetValue("OAuth", 1);
            key.SetValue("FacadeUrl", FacadeUrl);
            api.SetValue("Url", $"http://127.0.0.1:{Port}/");
            api.SetValue("OAuthProviderType", "Generic");
            api.SetValue("OAuthAuthority", Authority);
            api.SetValue("OAuthClientId", "template-editor");
            // The scopes are stored as one comma-separated string.
            api.SetValue("OAuthScopes", "openid,template-editor");
        }
    }

    public void Dispose()
    {
        process.Kill();
        process.WaitForExit();
        // Deleting the store folder also removes the .docx files and browser logs that tests wrote
        // into it.
        Directory.Delete(StoreFolder, true);
    }
}

/// <summary>
/// Talmevio.Seltetec.Client's discovery of a profile's settings from the replacement's signed Discovery.xml.
/// </summary>
public class DiscoveryTests : IClassFixture<PublicApiServer>
{
    private readonly PublicApiServer server;

    public DiscoveryTests(PublicApiServer server) { this.server = server; }

    [Fact]
    public async Task DiscoverFillsTheFacadeUrlFromTheServersDiscoveryDocument()
    {
        // Only the server's base URL is given. The test expects discovery to find the document
        // from it and write FacadeUrl onto this same profile object.
        var profile = new SeltetecConnectionProfile { Url = $"http://127.0.0.1:{server.Port}/" };
        var result = await new DiscoveryAgent(new UrlDiscoverySource()).DiscoverConnectionAsync(profile);

        Assert.True(result.Success);
        Assert.Equal(server.FacadeUrl, profile.FacadeUrl);
    }

    [Fact]
    public async Task ADocumentChangedAfterItWasSignedIsRefused()
    {
        // Here the URL names Discovery.xml itself, so the single probe fetches the altered
        // document.
        var profile = new SeltetecConnectionProfile { Url = $"http://127.0.0.1:{server.Port}/Discovery.xml" };
        var result = await new DiscoveryAgent(new ChangedSource()).DiscoverConnectionAsync(profile);

        Assert.False(result.Success);
        Assert.Equal(DiscoveryResult.ProbeResult.NotAuthentic, Assert.Single(result.ProbeHistory).ProbeResult);
        // A refused document is expected to leave FacadeUrl as an empty string.
        Assert.Equal("", profile.FacadeUrl);
    }

    /// <summary>
    /// The server's document with another Facade URL in place of the one signed.
    /// </summary>
    private class ChangedSource : IDiscoverySource
    {
        /// <summary>
        /// The overload without a token delegates with CancellationToken.None.
        /// </summary>
        public System.Threading.Tasks.Task<string> Fetch(Uri uri) => Fetch(uri, CancellationToken.None);

        /// <summary>
        /// Fetches the real document and changes only the Facade path, so ".../FacadeService&lt;"
        /// becomes ".../OtherService&lt;" while the signature stays as it was signed; the "&lt;"
        /// ties the match to the element's end.
        /// </summary>
        public async System.Threading.Tasks.Task<string> Fetch(Uri uri, CancellationToken cancellationToken) =>
            (await new UrlDiscoverySource().Fetch(uri, cancellationToken)).Replace("/FacadeService<", "/OtherService<");
    }
}

/// <summary>
/// The add-in in the Word stand-in with a Generic OAuth profile pointing at the replacement: the
/// sign-in through the browser stand-in, the token's rules, and the jobs over the Public API.
/// </summary>
[Collection("Word add-in")]
public class PublicApiTests : IDisposable, IClassFixture<PublicApiServer>
{
    private const string ProfileName = "Public API Test";
    private static readonly string RegistrySubKey = Connect.RegistryRoot.Substring(Connect.RegistryRoot.IndexOf('\\') + 1);
    private readonly WordApplication word = new WordApplication();
    private readonly PublicApiServer server;
    private readonly AddInLoader loader;
    private readonly Connect connect;
    /// <summary>
    /// Taken from the add-in's own profile service, so token reads and writes go through the same
    /// secret store the add-in uses.
    /// </summary>
    private readonly ISeltetecConnectionProfile profile;

    public PublicApiTests(PublicApiServer server)
    {
        this.server = server;
        // loader is still null here, so Dispose only clears XDG_OPEN_LOG_DIR and the registry left
        // by an earlier test.
        Dispose();
        // A handler an earlier test left unfinished (its thread pumps no more messages) would keep
        // ClickGuard ignoring its control.
        RunningHandlers.Clear();
        server.AddProfile(ProfileName);

        loader = new AddInLoader(word);
        loader.Start(typeof(Connect).Assembly.Location);
        connect = (Connect)loader.AddIn;
        // Read after Start through the private profileService field, so this is the profile loaded
        // from the registry entry added above.
        profile = Field<ISeltetecConnectionProfileService>("profileService").GetProfile(ProfileName);
    }

    public void Dispose()
    {
        loader?.Shutdown();
        Environment.SetEnvironmentVariable("XDG_OPEN_LOG_DIR", null);
        Registry.CurrentUser.DeleteSubKeyTree(RegistrySubKey, false);
    }

    /// <summary>
    /// Reads a private instance field of the started Connect by name.
    /// </summary>
    private T Field<T>(string name) => (T)typeof(Connect).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(connect);

    private TemplateEditor Editor => Field<TemplateEditor>("templateEditor");

    private TemplateEditorAdapterBase Api => Editor.GetAdapter();

    /// <summary>
    /// A .docx made in the Word stand-in, "Dear «field»,", in base64 as a template holds it.
    /// </summary>
    private string Letter(string field)
    {
        // end = 5 is the position just after "Dear " (five characters), where the merge field
        // goes, giving "Dear «field»,"; the file is written in the store folder that the fixture
        // deletes.
        object missing = Type.Missing, path = Path.Combine(server.StoreFolder, Guid.NewGuid() + ".docx"), end = 5, type = WdFieldType.wdFieldMergeField, name = field;
        var document = word.Documents.Add(ref missing, ref missing, ref missing, ref missing);
        document.Range(ref missing, ref missing).Text = "Dear ,";
        document.Fields.Add(document.Range(ref end, ref end), ref type, ref name, ref missing);
        document.SaveAs2(ref path);
        document.Close(WdSaveOptions.wdDoNotSaveChanges);
        return Convert.ToBase64String(File.ReadAllBytes((string)path));
    }

    /// <summary>
    /// The log of the browser stand-in, in a folder of its own.
    /// </summary>
    private string BrowserLog()
    {
        // Each call makes a fresh subfolder, so each log starts empty; Dispose clears
        // XDG_OPEN_LOG_DIR again.
        string folder = Directory.CreateDirectory(Path.Combine(server.StoreFolder, Guid.NewGuid().ToString("N"))).FullName;
        Environment.SetEnvironmentVariable("XDG_OPEN_LOG_DIR", folder);
        return Path.Combine(folder, "xdg-open.log");
    }

    /// <summary>
    /// Deserializes the token JSON held as the _token secret. A missing secret becomes "null" and
    /// so a null dictionary, on which the indexers used below throw.
    /// </summary>
    private Dictionary<string, JsonElement> StoredToken => JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(profile.SecretStore.ReadSecret("_token") ?? "null");

    private void StoreToken(string accessToken, DateTimeOffset issued, DateTimeOffset expiration, string refreshToken)
    {
        // Writes the four token fields in the shape StoredToken reads, which lets a test choose
        // the issue and expiry times.
        var token = new Dictionary<string, object> { ["AccessToken"] = accessToken, ["AccessTokenIssued"] = issued, ["AccessTokenExpiration"] = expiration, ["RefreshToken"] = refreshToken };
        profile.SecretStore.WriteSecret("_token", JsonSerializer.Serialize(token));
    }

    private static T Wait<T>(System.Threading.Tasks.Task<T> task)
    {
        Pump(() => task.IsCompleted);
        // The task is pumped to completion first because its continuations run on this thread's
        // messages; GetResult then rethrows any failure without wrapping it in AggregateException.
        return task.GetAwaiter().GetResult();
    }

    /// <summary>
    /// The controls whose handlers ClickGuard holds as running.
    /// </summary>
    private static System.Collections.IDictionary RunningHandlers =>
        (System.Collections.IDictionary)typeof(ClickGuard).GetField("activeGuards", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

    /// <summary>
    /// Presses the ribbon control as Word does, answering dialogs until the condition holds and the
    /// control's handler has ended: xunit waits for async void handlers, whose ends run on this
    /// thread's messages.
    /// </summary>
    private void Press(string callback, string id, Action<Form> answer, Func<bool> until, string tag = null) => Press(loader, callback, id, answer, until, tag);

    /// <summary>
    /// Ends only when the condition holds and the Id has left ClickGuard's activeGuards, so the
    /// handler's trailing work finishes before the test goes on; the callback is invoked by name
    /// through the loader.
    /// </summary>
    internal static void Press(AddInLoader loader, string callback, string id, Action<Form> answer, Func<bool> until, string tag = null) =>
        Pump(() => until() && !RunningHandlers.Contains(id), answer, () => loader.Invoke(callback, new ProfileTests.RibbonControl { Id = id, Tag = tag }));

    /// <summary>
    /// Runs the step, answering dialogs, and pumps this thread's messages until the condition holds
    /// and a little longer, for the ends of the handlers that made it hold.
    /// </summary>
    private static void Pump(Func<bool> until, Action<Form> answer = null, Action run = null)
    {
        // Dialogs are answered until the condition holds or 30 seconds pass. Ten more passes of
        // about 10 ms each then let handlers finish, and after that the condition must still hold.
        ProfileTests.AnswerDialogs(answer ?? (form => { }), run ?? (() => { }), until);
        for (int pass = 0; pass < 10; pass++, Thread.Sleep(10))
            System.Windows.Forms.Application.DoEvents();
        Assert.True(until());
    }

    /// <summary>
    /// Chooses the profile in the ribbon's profile menu, as a user does, and waits until its
    /// permissions are loaded.
    /// </summary>
    private void ChooseProfile()
    {
        var author = new ProfileTests.RibbonControl { Id = "newTemplateButton", Tag = "p:Author" };
        // selectProfile0, with the profile name as its tag, picks the profile from the menu, and
        // access to p:Author is taken as the sign that its permissions are loaded.
        Press("SetActiveProfileClick", "selectProfile0", form => { }, () => connect.UserHasAccess(author), ProfileName);
        Assert.Equal(ProfileName + " (connected)", connect.GetCurrentProfileLabel(null));
    }

    [Fact]
    public void FirstConnectionSignsInThroughTheBrowserAndARestartUsesTheStoredToken()
    {
        // The log is set up before the first connection, so the browser launch for sign-in is
        // recorded.
        string browserLog = BrowserLog();
        ChooseProfile();
        Assert.StartsWith(server.Authority + "/authorize?", File.ReadAllText(browserLog));

        // A second add-in in a new WordApplication reads the same registry profile. The log still
        // holding one line shows that it connected with the stored token instead of opening the
        // browser again.
        var restarted = new AddInLoader(new WordApplication());
        restarted.Start(typeof(Connect).Assembly.Location);
        var author = new ProfileTests.RibbonControl { Id = "newTemplateButton", Tag = "p:Author" };
        Pump(() => ((Connect)restarted.AddIn).UserHasAccess(author));
        restarted.Shutdown();
        Assert.Single(File.ReadAllLines(browserLog));
    }

    [Fact]
    public void TokenPastHalfItsLifeIsRefreshedAndStoredEncrypted()
    {
        ChooseProfile();
        string first = StoredToken["AccessToken"].GetString();
        // Issued 50 minutes ago and expiring in 10, the token is past half its 60-minute life (50
        // of 60) but still valid, so the next API call is expected to refresh it.
        StoreToken(first, DateTimeOffset.Now.AddMinutes(-50), DateTimeOffset.Now.AddMinutes(10), StoredToken["RefreshToken"].GetString());

        Assert.Contains(Wait(Editor.GetUsersAsync()), user => user.DisplayName == "Alice Author");
        string refreshed = StoredToken["AccessToken"].GetString();
        Assert.NotEqual(first, refreshed);
        string raw = (string)Registry.CurrentUser.OpenSubKey(RegistrySubKey + @"\Profiles\" + ProfileName.Replace(" ", "") + @"\PublicApi").GetValue("_token");
        // The raw registry value must not contain the last 20 characters of the new access token,
        // so the token is not stored there as plain text.
        Assert.DoesNotContain(refreshed.Substring(refreshed.Length - 20), raw);
    }

    [Fact]
    public void ExpiredTokenWhoseRefreshFailsIsReplacedByANewSignIn()
    {
        // Set before connecting: issued 2 hours ago, expired 1 hour ago, with a refresh token the
        // server is expected to reject, so connecting has to fall back to a new sign-in.
        StoreToken("expired", DateTimeOffset.Now.AddHours(-2), DateTimeOffset.Now.AddHours(-1), "revoked");

        ChooseProfile();
        Assert.NotEqual("revoked", StoredToken["RefreshToken"].GetString());
    }

    [Fact]
    public void TemplateMadeThroughTheRibbonIsSavedEditedAndOpenedAgain()
    {
        ChooseProfile();
        string name = "Api Letter " + Guid.NewGuid().ToString("N");
        // The answers come from TemplateFacadeTests; the template counts as created once its name
        // is a key of Editor.OpenTemplates.
        Press("OnNewTemplate", "newTemplateButton", TemplateFacadeTests.NewTemplateAnswer(name), () => Editor.OpenTemplates.ContainsKey(name));
        // The blank data is kept so that the save below is detected by a change in TemplateData.
        string blank = Editor.OpenTemplates[name].TemplateData;
        word.Selection.TypeText("Dear member,");
        Press("OnSaveTemplate", "saveTemplateButton", form => { }, () => Editor.OpenTemplates[name].TemplateData != blank);
        Press("OnEditTemplate", "editTemplateButton", TemplateFacadeTests.DescriptionAnswer("Member letter"),
            () => Editor.OpenTemplates[name].Description == "Member letter");
        // Closing without saving before reopening means the text checked below has to come from
        // the saved template.
        word.ActiveDocument.Close(WdSaveOptions.wdDoNotSaveChanges);

        Press("OnOpenTemplate", "openTemplateButton", TemplateFacadeTests.ChooserAnswer(name), () => Editor.OpenTemplates.ContainsKey(name));
        Assert.Equal("Dear member,", ((WordDocument)word.ActiveDocument).Text.TrimEnd('\r'));
        Assert.Equal("Member letter", Editor.OpenTemplates[name].Description);
    }

    [Fact]
    public void CategoryAddedAndNamedInTheCategoriesDialogIsLinkedToTheNewTemplate()
    {
        ChooseProfile();
        string name = "Api Notice " + Guid.NewGuid().ToString("N");
        // The answer runs once per timer tick, and these flags carry the dialog's progress from
        // one tick to the next.
        bool adding = false, chosen = false;
        Press("OnNewTemplate", "newTemplateButton", form =>
        {
            if (form is ViewTemplateCategories)
            {
                // The new category's name is typed into the label editor it opens in. Add is clicked
                // in the timer's tick, as from Word's message loop: a posted call runs under Mono with
                // no Windows Forms context, so the handler would go on off this thread.
                var tree = (TreeView)form.Controls.Find("categoryTreeView", true)[0];
                TreeNode added = TemplateFacadeTests.Node(tree.Nodes, "[New Category]");
                TextBox label = tree.Controls.OfType<TextBox>().FirstOrDefault(box => box.Visible);
                // The assignment inside the condition selects Benefits, so Add creates the new
                // category beneath it.
                if (!adding && (tree.SelectedNode = TemplateFacadeTests.Node(tree.Nodes, "Benefits")) != null)
                {
                    adding = true;
                    ((ToolStrip)form.Controls.Find("toolStrip", true)[0]).Items["addToolStripButton"].PerformClick();
                }
                else if (added != null && label != null)
                {
                    label.Text = "Notices";
                    // EndEdit(false) commits rather than cancels the label edit, so the new node
                    // takes the typed name.
                    added.EndEdit(false);
                }
                else if (TemplateFacadeTests.Node(tree.Nodes, "Notices") is TreeNode notices && !chosen)
                {
                    // Checking Notices makes it the template's category; chosen stops a second
                    // check and OK on later ticks and lets the edit form be saved.
                    notices.Checked = chosen = true;
                    ProfileTests.Click(form, "okButton");
                }
            }
            else if (form is EditTemplateForm && form.Controls.Find("nameTextBox", true)[0].Text == "")
            {
                // An empty name marks the edit form's first visit: the name is typed and the
                // category dialog is opened. After a category is chosen, the next visit saves.
                ProfileTests.Type(form, "nameTextBox", name);
                ProfileTests.Click(form, "selectCategoriesButton");
            }
            else if (form is EditTemplateForm && chosen)
                ProfileTests.Click(form, "saveButton");
        }, () => Editor.OpenTemplates.ContainsKey(name));

        // The links are read back from the server through the adapter, and the single one must
        // carry the full path with Notices under Benefits.
        var categories = Wait(Api.GetTemplateCategoryLoader().GetTemplateCategoriesAsync(Editor.OpenTemplates[name].TemplateID));
        Assert.Equal(@"Individual Correspondence\Benefits\Notices", Assert.Single(categories.Values).Path);
    }

    [Fact]
    public void PreviewMergesTheSampleDataOfTheValuesGivenIntoAPdf()
    {
        ChooseProfile();
        // Letter("Name") places a Name merge field in the template for the preview to fill from
        // sample data.
        var template = new TemplateRecord(word) { Name = "Api Preview " + Guid.NewGuid().ToString("N"), DataContract = "MemberBenefitLetter", TemplateData = Letter("Name") };
        // ContinueWith turns the untyped save task into a Task<bool>, so Wait can pump for it.
        Wait(Editor.SaveTemplateAsync(template).ContinueWith(saved => true));
        // The opened document is marked as having no unsaved changes before the preview runs.
        Editor.OpenTemplate(template).Saved = true;
        // Existing Parameter_ options are dropped and only FundKey 1 and AccountPartyKey 100 are
        // set, so the parameter prompt holds these values when OK is pressed.
        var options = OptionsUtility.GetOptions().Where(option => !option.Key.StartsWith("Parameter_")).ToDictionary(option => option.Key, option => option.Value);
        options["Parameter_FundKey"] = 1;
        options["Parameter_AccountPartyKey"] = 100;
        OptionsUtility.SaveOptions(options);
        string browserLog = BrowserLog();

        Press("OnPreviewLetter", "previewLetterButton", form =>
        {
            if (form is ParameterPromptForm)
                ProfileTests.Click(form, "okButton");
        }, () => File.Exists(browserLog));
        // The log's single line is the path of the opened PDF, whose text must contain the merged
        // greeting as a PDF text operator.
        string pdf = File.ReadAllText(File.ReadAllLines(browserLog).Single());
        Assert.Contains("(Dear John Smith,) Tj", pdf);
    }

    [Fact]
    public void CorrespondenceOfThisEnvironmentIsSentBackWithItsDocument()
    {
        ChooseProfile();
        // The samples carry this server's Facade URL, so they belong to this environment; the
        // first one is opened.
        string[] samples = Talmevio.Seltetec.Tools.CorrespondenceSamples.CorrespondenceSamples.Write(Path.Combine(server.StoreFolder, Guid.NewGuid().ToString("N")), $"http://127.0.0.1:{server.Port}/FacadeService", "http://pg.test.example.org/");
        var document = word.Documents.Open(samples[0]);
        // Waits until the opened document is no longer protected before it is sent.
        Pump(() => document.ProtectionType == WdProtectionType.wdNoProtection);

        // Sending ends with the document closed, and the server is then expected to hold exactly
        // one distribution folder with the message and the document.
        Press("OnSaveToPensionGold", "saveToPensionGoldButton", CorrespondenceTests.Send, () => word.Documents.Count == 0);
        string sent = Assert.Single(Directory.GetDirectories(Path.Combine(server.StoreFolder, "Distributions")));
        Assert.Contains(">Review<", File.ReadAllText(Path.Combine(sent, "Message.xml")));
        Assert.True(File.Exists(Path.Combine(sent, "Document.docx")));
    }
}

/// <summary>
/// Promotion from the Facade environment of the "Source" profile to the environment of a Generic
/// OAuth profile, the Public API replacement.
/// </summary>
public partial class PromotionTests
{
    [Fact]
    public void TemplateIsPromotedToTheEnvironmentOfAnOAuthProfile()
    {
        // The server's store sits in the test's folder, so Rows reads it as Api/Store.xml next to
        // the Source and Target stores.
        using (var api = new PublicApiServer(Path.Combine(folder, "Api")))
        {
            // This profile is written straight to the registry, alongside Source and Target, which
            // the constructor created through the profile service.
            api.AddProfile("Api");
            var pane = Download(Letter);

            // A single promotion to an environment without the letter gives an add status and then
            // "Complete!".
            Assert.Equal(new[] { "The template will be added to the environment.", "Complete!" }, Promote(pane, "Api").Select(s => s.Split(new[] { ": " }, StringSplitOptions.None).Last()));
            Assert.Equal(Rows("Source", "Template", Letter).Single()["TemplateData"], Rows("Api", "Template", Letter).Single()["TemplateData"]);
            Assert.Equal(30, Rows("Api", "Documents", Letter).Single()["ReturnDays"]);
            Assert.Equal(new[] { Benefits, Pensions }, Rows("Api", "TemplateCategoryLink", Letter).Select(row => row["TemplateCategoryKey"].ToString()).OrderBy(key => key));
            Assert.Equal(1001, Rows("Api", "EDMIndexTemplateLink", Letter).Single()["EDMDocumentTypeCd"]);
        }
    }
}
