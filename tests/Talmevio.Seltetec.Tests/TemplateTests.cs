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
        Environment.SetEnvironmentVariable(WordHost.Shell.WordForm.MainWindowVariable, mainWindow.Handle.ToString());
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
        var answered = new HashSet<Form>();
        var deadline = DateTime.Now.AddSeconds(20);
        using (new System.Threading.Timer(state =>
        {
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
        word.Selection.TypeText("Changed");
        var name = document.Name;

        // Yes is refused for want of the Author permission: the denial is acknowledged, the
        // changes are dropped and the close goes ahead.
        Answer(new Queue<DialogResult>(new[] { answer, DialogResult.OK }), () => connect.OnCloseTemplate(new ProfileTests.RibbonControl { Id = "closeTemplateButton" }));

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
    private readonly string store = Path.Combine(Path.GetTempPath(), "TemplateStore" + Guid.NewGuid().ToString("N"));
    private readonly Process server;
    private readonly WordApplication word = new WordApplication();
    private readonly AddInLoader loader;
    private readonly Connect connect;
    private readonly TemplateEditor editor;
    private readonly List<string> messages = new List<string>();

    public TemplateFacadeTests()
    {
        Registry.CurrentUser.DeleteSubKeyTree(RegistrySubKey, false);
        WordThreadContext.Install();
        server = FacadeTests.StartServer(store, "", out int port);
        var setup = new Connect();
        var profiles = (SeltetecConnectionProfileService)typeof(Connect).GetField("profileService", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(setup);
        var encryption = (IProfileEncryptionProvider)typeof(Connect).GetField("encryptionProvider", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(setup);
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
        // Connected, with alice's permissions loaded.
        var newTemplate = new ProfileTests.RibbonControl { Id = "newTemplateButton", Tag = "p:Author" };
        ProfileTests.AnswerDialogs(form => { }, () => { }, () => connect.GetCurrentProfileLabel(null) == "Local (connected)" && connect.UserHasAccess(newTemplate));
    }

    public void Dispose()
    {
        loader.Shutdown();
        server.Kill();
        server.WaitForExit();
        FacadeTests.ResetFacadeUtility();
        Registry.CurrentUser.DeleteSubKeyTree(RegistrySubKey, false);
        if (Directory.Exists(store))
            Directory.Delete(store, true);
    }

    private T Wait<T>(Task<T> task)
    {
        ProfileTests.AnswerDialogs(form => { }, () => { }, () => task.IsCompleted);
        return task.GetAwaiter().GetResult();
    }

    /// <summary>
    /// Saves a template as the settings form does.
    /// </summary>
    private TemplateRecord SaveTemplate(string name)
    {
        var template = new TemplateRecord(word) { Name = name, TemplateData = TemplateCloseTests.BlankDocument(word) };
        Wait(editor.SaveTemplateAsync(template, new TemplateBusinessAttributes(), new TemplateLegacyOptions(), new TemplateCategory[0], new TemplateCategory[0], null, true));
        return template;
    }

    /// <summary>
    /// A message box is acknowledged and its text kept.
    /// </summary>
    private bool Acknowledge(Form form)
    {
        if (form.GetType().Assembly != typeof(Form).Assembly)
            return false;
        messages.Add(string.Join("|", form.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Where(f => f.FieldType == typeof(string)).Select(f => f.GetValue(form))));
        form.DialogResult = DialogResult.OK;
        return true;
    }

    internal static TreeNode Node(TreeNodeCollection nodes, string text) =>
        nodes.Cast<TreeNode>().Select(node => node.Text == text ? node : Node(node.Nodes, text)).FirstOrDefault(node => node != null);

    private static bool Open<T>() => System.Windows.Forms.Application.OpenForms.OfType<T>().Any();

    [Fact]
    public void NameAlreadyTakenIsRefused()
    {
        SaveTemplate("Taken Letter");
        ProfileTests.AnswerDialogs(form =>
        {
            if (Acknowledge(form) || !(form is EditTemplateForm))
                return;
            if (messages.Count > 0)
                ProfileTests.Click(form, "cancelButton");
            else if (form.Controls.Find("nameTextBox", true)[0].Text == "")
            {
                ProfileTests.Type(form, "nameTextBox", "Taken Letter");
                ProfileTests.Click(form, "saveButton");
            }
        }, () => connect.OnNewTemplate(new ProfileTests.RibbonControl { Id = "newTemplateButton" }), () => messages.Count > 0 && !Open<EditTemplateForm>());

        Assert.Contains("Template name already in use", Assert.Single(messages));
        Assert.Single(Wait(editor.GetAdapter().SearchTemplatesAsync("Taken Letter", Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.Models.TemplateSearchType.Exact)));
    }
}
