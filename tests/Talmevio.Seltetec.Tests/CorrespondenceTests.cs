using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using Talmevio.Seltetec.Client.Profiles;
using Talmevio.Seltetec.Client.Profiles.Security;
using Talmevio.Seltetec.Document.OfficeInteroperability;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Forms;
using Talmevio.Seltetec.Tools.CorrespondenceSamples;
using WordHost.Model;
using Xunit;

/// <summary>
/// Correspondence documents (opened, printed, sent back) in the Word stand-in against the Facade
/// replacement, with the samples tools/CorrespondenceSamples writes for this server.
/// </summary>
[Collection("Word add-in")]
public class CorrespondenceTests : IDisposable
{
    private readonly FacadeTests facade = new FacadeTests();
    private readonly WordApplication word = new WordApplication();
    private readonly string folder = Path.Combine(Path.GetTempPath(), "Correspondence" + Guid.NewGuid().ToString("N"));
    private readonly string[] samples;
    private readonly ManualResetEventSlim permissionChecked = new ManualResetEventSlim();

    /// <summary>
    /// Tells when the open handler's permission check has refreshed the ribbon.
    /// </summary>
    private class Ribbon : ProfileTests.Ribbon, IRibbonUI
    {
        public ManualResetEventSlim Checked;
        void IRibbonUI.Invalidate() { if (Environment.StackTrace.Contains("<OnDocumentOpen>b__")) Checked.Set(); }
    }

    public CorrespondenceTests()
    {
        // Word's UI thread: the add-in's continuations and dialogs run on this thread's messages.
        SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
        samples = CorrespondenceSamples.Write(folder, facade.FacadeUrl, "http://pg.test.example.org/");
    }

    public void Dispose()
    {
        facade.Dispose();
        Directory.Delete(folder, true);
    }

    private Connect Start(string userName, string facadeUrl = null)
    {
        var connect = facade.ConnectAs(userName, userName + "-pw", word, facadeUrl);
        typeof(Connect).GetField("templateRibbon", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(connect, new Ribbon { Checked = permissionChecked });
        return connect;
    }

    private static SeltetecConnectionProfileService Profiles(Connect connect) =>
        (SeltetecConnectionProfileService)typeof(Connect).GetField("profileService", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(connect);

    /// <summary>
    /// Runs the action, then this thread's messages, answering each open dialog on every turn (modal
    /// ones included), until the condition holds.
    /// </summary>
    private static void Until(Func<bool> condition, Action<Form> answer = null, System.Action run = null)
    {
        EventHandler idle = (s, e) => { foreach (var form in Application.OpenForms.Cast<Form>().ToList()) answer?.Invoke(form); };
        Application.Idle += idle;
        try
        {
            run?.Invoke();
            for (var watch = Stopwatch.StartNew(); !condition() && watch.Elapsed < TimeSpan.FromSeconds(60); Thread.Sleep(20))
            {
                Application.DoEvents();
                idle(null, EventArgs.Empty);
            }
        }
        finally { Application.Idle -= idle; }
        Assert.True(condition());
    }

    private static void Click(Form form, string button) => ((Button)form.Controls.Find(button, true)[0]).PerformClick();

    [Fact]
    public void OpeningSwitchesToTheDocumentsProfileAndLeavesItEditableForAnEditor()
    {
        var connect = Start("alice", "http://127.0.0.1:9/FacadeService");
        var encryption = (IProfileEncryptionProvider)typeof(Connect).GetField("encryptionProvider", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(connect);
        Profiles(connect).CreateProfile(new SeltetecConnectionProfile(null, encryption) { Name = "Correspondence", FacadeUrl = facade.FacadeUrl, WindowsAuth = false, Username = "alice", Password = "alice-pw" });

        var document = word.Documents.Open(samples[0]);
        Assert.Equal(WdProtectionType.wdAllowOnlyReading, document.ProtectionType);
        Until(() => document.ProtectionType == WdProtectionType.wdNoProtection);
        Assert.Equal("Correspondence", Profiles(connect).ActiveProfile.Name);
    }

    [Fact]
    public void UserWhoMayNotEditDocumentsKeepsItReadOnly()
    {
        Start("carol");
        var document = word.Documents.Open(samples[0]);
        Assert.True(permissionChecked.Wait(TimeSpan.FromSeconds(60)));
        Assert.Equal(WdProtectionType.wdAllowOnlyReading, document.ProtectionType);
    }

    [Fact]
    public void DocumentOfAnEnvironmentWithNoProfileOffersOneNamedForItAndSwitchesToIt()
    {
        var connect = Start("alice", "http://127.0.0.1:9/FacadeService");
        string offeredName = null;
        Until(() => word.Documents.Count == 1 && word.ActiveDocument.ProtectionType == WdProtectionType.wdNoProtection, form =>
        {
            if (!(form is ConnectionProfileForm) || offeredName != null) return;
            offeredName = form.Controls.Find("nameTextBox", true)[0].Text;
            form.Controls.Find("facadeUrlTextBox", true)[0].Text = facade.FacadeUrl;
            form.Controls.Find("userNameTextBox", true)[0].Text = "alice";
            form.Controls.Find("passwordTextBox", true)[0].Text = "alice-pw";
            Click(form, "okButton");
        }, () => word.Documents.Open(samples[0]));

        Assert.Equal("pg test example", offeredName);
        Assert.Equal(facade.FacadeUrl, Profiles(connect).ActiveProfile.FacadeUrl);
        Assert.Equal("pg test example", Profiles(connect).ActiveProfile.Name);
    }
}
