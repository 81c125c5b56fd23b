/*
 * Drives template jobs through the add-in's ribbon callbacks with scripted dialog answers.
 * TemplateCloseTests opens a changed template with no profile and answers the save prompt through
 * a timer that sets each message box's result. TemplateFacadeTests starts a server process with a
 * fresh store and creates and activates a profile for it through a setup Connect. It then starts
 * the add-in and waits until it is connected with permissions loaded. Its tests press ribbon
 * buttons and answer forms through handlers that are called for each form shown and keep their own
 * step state. Results are checked by searching the store and asking the security service.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Office.Interop.Word;
using Microsoft.Win32;
using Talmevio.Seltetec.Client.Profiles;
using Talmevio.Seltetec.Client.Profiles.Security;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Forms;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Security;
using WordHost.Model;
using WordHost.Shell;
using Xunit;

/// <summary>
/// Closing a changed template opened in the Word stand-in, with no profile, so no permission.
/// </summary>
[Collection("Word add-in")]
public class TemplateCloseTests
{
    private readonly WordApplication word = new WordApplication();
    private readonly Connect connect;
    private readonly TemplateEditor editor;

    public TemplateCloseTests()
    {
        // Word's main window, which the add-in finds by its class name as owner of its prompts.
        var mainWindow = new Form();
        // Reading Handle creates the window, and its handle is handed to the add-in through
        // WordForm's environment variable.
        Environment.SetEnvironmentVariable(WordHost.Shell.WordForm.MainWindowVariable, mainWindow.Handle.ToString());
        // Clears the add-in's per-user settings, so no profile exists.
        Registry.CurrentUser.DeleteSubKeyTree(Connect.RegistryRoot.Substring(Connect.RegistryRoot.IndexOf('\\') + 1), false);
        connect = ProfileTests.StartAddIn(word);
        editor = (TemplateEditor)typeof(Connect).GetField("templateEditor", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(connect);
    }

    /// <summary>
    /// Answers each message box in turn, whatever thread shows it; after 20 seconds every one is
    /// cancelled, so nothing hangs.
    /// </summary>
    private static void Answer(Queue<DialogResult> answers, System.Action run)
    {
        // answered lets each box be answered once; after the deadline every visible box is
        // answered again on each tick, with the next queued answer or Cancel.
        var answered = new HashSet<Form>();
        var deadline = DateTime.Now.AddSeconds(20);
        // The timer first fires after 100 ms and then every 100 ms, and stops when run returns and
        // the timer is disposed.
        using (new System.Threading.Timer(state =>
        {
            // ToList takes a snapshot, so forms may open or close while it is walked. Only forms
            // from the WinForms assembly itself, the message boxes, are answered; the add-in's own
            // forms are left alone.
            foreach (var form in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToList().Where(f => f.Visible && f.GetType().Assembly == typeof(Form).Assembly && (answered.Add(f) || DateTime.Now > deadline)))
                form.BeginInvoke((System.Action)(() => form.DialogResult = answers.Count > 0 ? answers.Dequeue() : DialogResult.Cancel));
        }, null, 100, 100))
            run();
    }

    /// <summary>
    /// A blank .docx, base64 encoded as templates are stored.
    /// </summary>
    internal static string BlankDocument(WordApplication word)
    {
        object missing = Type.Missing;
        object path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".docx");
        var blank = word.Documents.Add(ref missing, ref missing, ref missing, ref missing);
        blank.SaveAs2(ref path);
        blank.Close(WdSaveOptions.wdDoNotSaveChanges);
        return Convert.ToBase64String(File.ReadAllBytes((string)path));
    }

    [Theory]
    [InlineData(DialogResult.No, false)]
    [InlineData(DialogResult.Cancel, true)]
    [InlineData(DialogResult.Yes, false)]
    public void ClosingAChangedTemplateDoesWhatTheSavePromptAnswers(DialogResult answer, bool staysOpen)
    {
        var template = new TemplateRecord(word) { Name = "Close Test " + Guid.NewGuid().ToString("N"), TemplateData = BlankDocument(word) };
        var document = editor.OpenTemplate(template);
        // Typing marks the document changed, so closing it brings up the save prompt.
        word.Selection.TypeText("Changed");
        // The name is read now because the document object is gone once the close goes through.
        var name = document.Name;

        // Yes is refused for want of the Author permission: the denial is acknowledged, the
        // changes are dropped and the close goes ahead.
        Answer(new Queue<DialogResult>(new[] { answer, DialogResult.OK }), () => connect.OnCloseTemplate(new ProfileTests.RibbonControl { Id = "closeTemplateButton" }));

        // No and Yes both end with the template closed and no longer tracked; Cancel keeps it open
        // in the editor and in Word. With No, the queued OK is never used.
        Assert.Equal(staysOpen, editor.OpenTemplates.ContainsKey(name));
        Assert.Equal(staysOpen, word.Documents.Cast<Document>().Any(d => d.Name == name));
    }
}

/// <summary>
/// Template jobs through a Facade profile, against the Facade stand-in, as alice (TemplateAuthors:
/// Author everywhere but under the Payroll category); dialogs are answered the way a user would.
/// </summary>
[Collection("Word add-in")]
public class TemplateFacadeTests : IDisposable
{
    private static readonly string RegistrySubKey = Connect.RegistryRoot.Substring(Connect.RegistryRoot.IndexOf('\\') + 1);
    /// <summary>
    /// Each test gets its own store directory under the temp path, removed in Dispose.
    /// </summary>
    private readonly string store = Path.Combine(Path.GetTempPath(), "TemplateStore" + Guid.NewGuid().ToString("N"));
    private readonly Process server;
    private readonly WordApplication word = new WordApplication();
    private readonly AddInLoader loader;
    private readonly Connect connect;
    private readonly TemplateEditor editor;
    private readonly SecurityService security;
    private readonly List<string> messages = new List<string>();

    public TemplateFacadeTests()
    {
        Registry.CurrentUser.DeleteSubKeyTree(RegistrySubKey, false);
        WordThreadContext.Install();
        // The server starts on the empty store, and the port it listens on comes back through the
        // out parameter.
        server = FacadeTests.StartServer(store, "", out int port);
        // A separate Connect gives access to the profile service and encryption provider, so the
        // profile is created and made active before the add-in under test starts.
        var setup = new Connect();
        var profiles = (SeltetecConnectionProfileService)typeof(Connect).GetField("profileService", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(setup);
        var encryption = (IProfileEncryptionProvider)typeof(Connect).GetField("encryptionProvider", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(setup);
        // The profile points at the server on the loopback address and signs in by user name and
        // password rather than Windows authentication.
        profiles.CreateProfile(new SeltetecConnectionProfile(null, encryption)
        {
            Name = "Local", FacadeUrl = $"http://127.0.0.1:{port}/FacadeService", WindowsAuth = false, Username = "alice", Password = "alice-pw"
        });
        profiles.ActiveProfile = profiles.GetProfile("Local");

        FacadeTests.ResetFacadeUtility();
        loader = new AddInLoader(word);
        loader.Start(typeof(Connect).Assembly.Location);
        connect = (Connect)loader.AddIn;
        editor = (TemplateEditor)typeof(Connect).GetField("templateEditor", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(connect);
        security = (SecurityService)typeof(Connect).GetField("securityService", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(connect);
        // Connected, with alice's permissions loaded.
        var newTemplate = new ProfileTests.RibbonControl { Id = "newTemplateButton", Tag = "p:Author" };
        // Pumps dialogs without answering any until the label shows the profile as connected and a
        // control tagged p:Author is allowed, which needs the permissions to have loaded.
        ProfileTests.AnswerDialogs(form => { }, () => { }, () => connect.GetCurrentProfileLabel(null) == "Local (connected)" && connect.UserHasAccess(newTemplate));
    }

    public void Dispose()
    {
        loader.Shutdown();
        // Waiting for the process to exit before the store is deleted keeps the server from still
        // holding its files.
        server.Kill();
        server.WaitForExit();
        FacadeTests.ResetFacadeUtility();
        Registry.CurrentUser.DeleteSubKeyTree(RegistrySubKey, false);
        if (Directory.Exists(store))
            Directory.Delete(store, true);
    }

    /// <summary>
    /// Starts the call on Word's thread, with its context rather than xunit's, and pumps until it ends.
    /// </summary>
    private T Wait<T>(Func<Task<T>> call)
    {
        WordThreadContext.Install();
        // The call starts under the context just installed, so its continuations are posted to
        // that context.
        var task = call();
        // Pumping with a no-op answer lets the continuations posted to this thread run until the
        // task finishes.
        ProfileTests.AnswerDialogs(form => { }, () => { }, () => task.IsCompleted);
        // GetResult rethrows a failure's own exception rather than an AggregateException.
        return task.GetAwaiter().GetResult();
    }

    /// <summary>
    /// Saves a template as the settings form does.
    /// </summary>
    private TemplateRecord SaveTemplate(string name)
    {
        var template = new TemplateRecord(word) { Name = name, TemplateData = TemplateCloseTests.BlankDocument(word) };
        // The template is saved with empty business attributes and legacy options and with both
        // category arrays empty.
        Wait(() => editor.SaveTemplateAsync(template, new TemplateBusinessAttributes(), new TemplateLegacyOptions(), new TemplateCategory[0], new TemplateCategory[0], null, true));
        return template;
    }

    /// <summary>
    /// A message box is acknowledged and its text kept.
    /// </summary>
    private bool Acknowledge(Form form)
    {
        // Only WinForms' own forms, the message boxes, are handled; anything else returns false so
        // the caller deals with it.
        if (form.GetType().Assembly != typeof(Form).Assembly)
            return false;
        // The values of the box's private string fields are joined with '|' into one entry, which
        // tests then search for a phrase.
        messages.Add(string.Join("|", form.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Where(f => f.FieldType == typeof(string)).Select(f => f.GetValue(form))));
        form.DialogResult = DialogResult.OK;
        return true;
    }

    /// <summary>
    /// Depth first: each node is checked before its children, and siblings follow in order. The
    /// lazy Select stops at the first hit, and null means no node anywhere has the text.
    /// </summary>
    internal static TreeNode Node(TreeNodeCollection nodes, string text) =>
        nodes.Cast<TreeNode>().Select(node => node.Text == text ? node : Node(node.Nodes, text)).FirstOrDefault(node => node != null);

    private static bool Open<T>() => System.Windows.Forms.Application.OpenForms.OfType<T>().Any();

    private void Press(string callback, string id, Action<Form> answer, Func<bool> until) => PublicApiTests.Press(loader, callback, id, answer, until);

    /// <summary>
    /// With no id this gives every category in the store; with an id, only the template's own
    /// categories.
    /// </summary>
    private IEnumerable<TemplateCategory> Categories(Guid? templateId = null) => templateId == null
        ? Wait(() => editor.GetAdapter().GetTemplateCategoryLoader().GetAllCategoriesAsync()).Values
        : Wait(() => editor.GetAdapter().GetTemplateCategoryLoader().GetTemplateCategoriesAsync(templateId.Value)).Values;

    /// <summary>
    /// Answers the new-template form: the name is typed, and the categories dialog, when a category
    /// is to be chosen, is opened and answered before Save.
    /// </summary>
    internal static Action<Form> NewTemplateAnswer(string name, string category = null)
    {
        // With no category to pick, chosen starts true, so Save follows the name at once.
        bool chosen = category == null;
        return form =>
        {
            // The categories dialog is acted on only once the category shows in its tree; until
            // then the handler waits for another pass.
            if (form is ViewTemplateCategories && !chosen && Node(((TreeView)form.Controls.Find("categoryTreeView", true)[0]).Nodes, category) is TreeNode node)
            {
                node.Checked = chosen = true;
                ProfileTests.Click(form, "okButton");
            }
            else if (form is EditTemplateForm && form.Controls.Find("nameTextBox", true)[0].Text == "")
            {
                ProfileTests.Type(form, "nameTextBox", name);
                if (!chosen)
                    ProfileTests.Click(form, "selectCategoriesButton");
            }
            else if (form is EditTemplateForm && chosen)
                ProfileTests.Click(form, "saveButton");
        };
    }

    /// <summary>
    /// Answers the template settings form: the description is typed into it while it is empty, then Save.
    /// </summary>
    internal static Action<Form> DescriptionAnswer(string description) => form =>
    {
        // Once typed, the box is no longer empty, so Save is clicked only once.
        if (form is EditTemplateForm && form.Controls.Find("descriptionTextBox", true)[0].Text == "")
        {
            ProfileTests.Type(form, "descriptionTextBox", description);
            ProfileTests.Click(form, "saveButton");
        }
    };

    /// <summary>
    /// Answers the template chooser: searches for the text, then opens the template found.
    /// </summary>
    internal static Action<Form> ChooserAnswer(string search) => form =>
    {
        if (!(form is TemplateChooserForm))
            return;
        // Open is enabled once a search has found a template, so the first pass searches and a
        // later pass opens.
        if (form.Controls.Find("openButton", true)[0].Enabled)
            ProfileTests.Click(form, "openButton");
        else if (form.Controls.Find("searchTextBox", true)[0].Text == "")
        {
            ProfileTests.Type(form, "searchTextBox", search);
            ProfileTests.Click(form, "searchButton");
        }
    };

    [Fact]
    public void NameAlreadyTakenIsRefused()
    {
        SaveTemplate("Taken Letter");
        ProfileTests.AnswerDialogs(form =>
        {
            // Message boxes are recorded and closed first, and forms other than the settings form
            // are ignored.
            if (Acknowledge(form) || !(form is EditTemplateForm))
                return;
            // After the refusal is recorded, the form is cancelled instead of being saved again.
            if (messages.Count > 0)
                ProfileTests.Click(form, "cancelButton");
            else if (form.Controls.Find("nameTextBox", true)[0].Text == "")
            {
                ProfileTests.Type(form, "nameTextBox", "Taken Letter");
                ProfileTests.Click(form, "saveButton");
            }
        }, () => connect.OnNewTemplate(new ProfileTests.RibbonControl { Id = "newTemplateButton" }), () => messages.Count > 0 && !Open<EditTemplateForm>());

        // Exactly one message, the refusal, was shown, and the store still holds a single template
        // with that name.
        Assert.Contains("Template name already in use", Assert.Single(messages));
        Assert.Single(Wait(() => editor.GetAdapter().SearchTemplatesAsync("Taken Letter", Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.Models.TemplateSearchType.Exact)));
    }

    [Fact]
    public void TemplateWithACategoryIsSavedFoundByAPartOfItsNameAndReopenedWithItsTextSettingsAndCategory()
    {
        string name = "Benefit Letter " + Guid.NewGuid().ToString("N");
        // The new template is filed under Benefits and left open in the editor.
        Press("OnNewTemplate", "newTemplateButton", NewTemplateAnswer(name, "Benefits"), () => editor.OpenTemplates.ContainsKey(name));
        string blank = editor.OpenTemplates[name].TemplateData;
        word.Selection.TypeText("Dear member,");
        // The save shows as TemplateData no longer matching the blank document's data.
        Press("OnSaveTemplate", "saveTemplateButton", form => { }, () => editor.OpenTemplates[name].TemplateData != blank);
        Press("OnEditTemplate", "editTemplateButton", DescriptionAnswer("Member letter"), () => editor.OpenTemplates[name].Description == "Member letter");
        Guid templateId = editor.OpenTemplates[name].TemplateID;
        // Closing without saving leaves only what is in the store to reopen.
        word.ActiveDocument.Close(WdSaveOptions.wdDoNotSaveChanges);

        // "Benefit Letter " is 15 characters long, so Substring(8, 20) is "Letter " plus the first
        // 13 characters of the GUID, a part from the middle of the name.
        Press("OnOpenTemplate", "openTemplateButton", ChooserAnswer(name.Substring(8, 20)), () => editor.OpenTemplates.ContainsKey(name));
        // The reopened document holds the saved text once Word's final paragraph mark is trimmed.
        Assert.Equal("Dear member,", ((WordDocument)word.ActiveDocument).Text.TrimEnd('\r'));
        Assert.Equal("Member letter", editor.OpenTemplates[name].Description);
        // The single category comes back with Benefits under Individual Correspondence in its
        // path.
        Assert.Equal(@"Individual Correspondence\Benefits", Assert.Single(Categories(templateId)).Path);
    }

    [Fact]
    public void SaveAsGivesASecondTemplateWithTheDocumentsText()
    {
        string name = "Payment Letter " + Guid.NewGuid().ToString("N");
        Press("OnNewTemplate", "newTemplateButton", NewTemplateAnswer(name), () => editor.OpenTemplates.ContainsKey(name));
        word.Selection.TypeText("Your payment is ready.");
        // Save As reuses the new-template answers, with " Copy" appended to the name.
        Press("OnSaveAsTemplate", "saveAsTemplateButton", NewTemplateAnswer(name + " Copy"), () => editor.OpenTemplates.ContainsKey(name + " Copy"));

        // A StartsWith search on the first name matches both it and the copy, so the count is two.
        Assert.Equal(2, Wait(() => editor.GetAdapter().SearchTemplatesAsync(name, Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.Models.TemplateSearchType.StartsWith)).Count());
        Assert.Equal("Your payment is ready.", ((WordDocument)word.ActiveDocument).Text.TrimEnd('\r'));
    }

    [Fact]
    public void NewTemplateLeavesTheTemplateOpenBesideItTracked()
    {
        string name = "Open Letter " + Guid.NewGuid().ToString("N");
        Press("OnNewTemplate", "newTemplateButton", NewTemplateAnswer(name), () => editor.OpenTemplates.ContainsKey(name));
        Press("OnNewTemplate", "newTemplateButton", NewTemplateAnswer(name + " Next"), () => editor.OpenTemplates.ContainsKey(name + " Next"));

        // Opening a second template leaves the first one still tracked.
        Assert.True(editor.OpenTemplates.ContainsKey(name));
    }

    [Fact]
    public void MovingATemplateOutOfADeniedCategoryGivesItsRightsAtOnce()
    {
        string name = "Payroll Letter " + Guid.NewGuid().ToString("N");
        Press("OnNewTemplate", "newTemplateButton", NewTemplateAnswer(name, "Payroll"), () => editor.OpenTemplates.ContainsKey(name));
        Guid templateId = editor.OpenTemplates[name].TemplateID;
        // Filed under Payroll, the template is denied Author for this profile's user.
        Assert.False(Wait(() => security.AuthorizedAsync(templateId, TemplateEditorPermission.Author)));

        bool moved = false;
        Press("OnEditTemplate", "editTemplateButton", form =>
        {
            if (form is ViewTemplateCategories && !moved)
            {
                var nodes = ((TreeView)form.Controls.Find("categoryTreeView", true)[0]).Nodes;
                // Payroll is unchecked and Benefits checked in one pass, then the dialog is
                // confirmed and the settings form saved after it.
                Node(nodes, "Payroll").Checked = false;
                Node(nodes, "Benefits").Checked = moved = true;
                ProfileTests.Click(form, "okButton");
            }
            else if (form is EditTemplateForm)
                ProfileTests.Click(form, moved ? "saveButton" : "selectCategoriesButton");
        }, () => moved && !Open<EditTemplateForm>());

        // The grant holds right after the save, with no reconnect or reload in the test.
        Assert.True(Wait(() => security.AuthorizedAsync(templateId, TemplateEditorPermission.Author)));
    }

    [Fact]
    public void PermissionLoadCutOffByADisconnectIsNoFailure()
    {
        Assert.True(Wait(() =>
        {
            // The disconnect comes while the load is still under way, and the load must still
            // report true.
            var load = security.InitializeAsync();
            editor.GetAdapter().Disconnect();
            return load;
        }));
    }

    [Fact]
    public void LegacyTemplateIsCreatedInTheWord97Format()
    {
        string name = "Legacy Letter " + Guid.NewGuid().ToString("N");
        Press("OnNewLegacyTemplate", "newLegacyTemplateButton", NewTemplateAnswer(name), () => editor.OpenTemplates.ContainsKey(name));

        // wdFormatDocument is Word's 97-2003 .doc format.
        Assert.Equal((int)WdSaveFormat.wdFormatDocument, word.ActiveDocument.SaveFormat);
        Assert.Single(Wait(() => editor.GetAdapter().SearchTemplatesAsync(name, Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.Models.TemplateSearchType.Exact)));
    }

    [Fact]
    public void CategoryIsAddedRenamedAndDeletedButNotWhileATemplateHasIt()
    {
        // The template is saved under Benefits, so that category is in use when its delete is
        // tried.
        var template = new TemplateRecord(word) { Name = "Benefit Notice", TemplateData = TemplateCloseTests.BlankDocument(word) };
        var benefits = Categories().Where(category => category.Name == "Benefits").ToList();
        Wait(() => editor.SaveTemplateAsync(template, new TemplateBusinessAttributes(), new TemplateLegacyOptions(), new TemplateCategory[0], benefits, null, true));
        Task<List<string>> stored = null;
        // step moves the categories dialog through add, rename, wait for the store, delete
        // Benefits, delete the new category and cancel. asked makes the settings form open the
        // categories dialog only once.
        int step = 0;
        bool asked = false;
        ProfileTests.AnswerDialogs(form =>
        {
            if (Acknowledge(form))
                return;
            if (form is ViewTemplateCategories)
            {
                var tree = (TreeView)form.Controls.Find("categoryTreeView", true)[0];
                var tools = ((ToolStrip)form.Controls.Find("toolStrip", true)[0]).Items;
                TreeNode added = Node(tree.Nodes, "[New Category]");
                TextBox label = tree.Controls.OfType<TextBox>().FirstOrDefault(box => box.Visible);
                // Step 0 adds a category while Payroll is selected; it appears as "[New Category]"
                // with its label being edited.
                if (step == 0 && (tree.SelectedNode = Node(tree.Nodes, "Payroll")) != null)
                    tools["addToolStripButton"].PerformClick();
                else if (step == 1 && added != null && label != null)
                {
                    label.Text = "Notices";
                    added.EndEdit(false);
                }
                else if (step == 2 && added == null && (stored == null || stored.IsCompleted && !stored.Result.Contains("Notices")))
                {
                    // The new name is read back from the store until it is there.
                    stored = System.Threading.Tasks.Task.Run(async () => (await editor.GetAdapter().GetTemplateCategoryLoader().GetAllCategoriesAsync()).Values.Select(category => category.Name).ToList());
                    return;
                }
                else if (step == 2 && stored?.IsCompleted == true)
                {
                    tree.SelectedNode = Node(tree.Nodes, "Benefits");
                    tools["deleteToolStripButton"].PerformClick();
                }
                else if (step == 3 && messages.Count > 0)
                {
                    tree.SelectedNode = Node(tree.Nodes, "Notices");
                    tools["deleteToolStripButton"].PerformClick();
                }
                else if (step == 4 && Node(tree.Nodes, "Notices") == null)
                    ProfileTests.Click(form, "cancelButton");
                else
                    return;
                step++;
            }
            else if (form is EditTemplateForm && !asked)
            {
                asked = true;
                ProfileTests.Click(form, "selectCategoriesButton");
            }
            else if (form is EditTemplateForm && step == 5)
                ProfileTests.Click(form, "cancelButton");
        }, () => connect.OnNewTemplate(new ProfileTests.RibbonControl { Id = "newTemplateButton" }), () => step == 5 && !Open<EditTemplateForm>());

        // Only the Benefits delete produced a message. Payroll and Benefits remain, and the added
        // category is gone under both its names.
        Assert.Contains("other templates depend on it", Assert.Single(messages));
        var names = Categories().Select(category => category.Name).ToList();
        Assert.Contains("Benefits", names);
        Assert.Contains("Payroll", names);
        Assert.DoesNotContain("Notices", names);
        Assert.DoesNotContain("[New Category]", names);
    }
}
