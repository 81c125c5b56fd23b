using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using Application = System.Windows.Forms.Application;
using Talmevio.Seltetec.Client.Profiles;
using Talmevio.Seltetec.Client.Profiles.Security;
using Talmevio.Seltetec.Document.OfficeInteroperability;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Forms;
using Talmevio.Seltetec.Tools.CorrespondenceSamples;
using WordHost.Model;
using WordHost.Shell;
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
    /// <summary>
    /// Set only by Ribbon.Invalidate when the call comes from the open handler, so a test can wait
    /// for the permission check itself rather than for any ribbon refresh.
    /// </summary>
    private readonly ManualResetEventSlim permissionChecked = new ManualResetEventSlim();

    /// <summary>
    /// Tells when the open handler's permission check has refreshed the ribbon.
    /// </summary>
    private class Ribbon : ProfileTests.Ribbon, IRibbonUI
    {
        public ManualResetEventSlim Checked;
        /// <summary>
        /// Only an Invalidate whose stack trace names a delegate inside OnDocumentOpen sets the
        /// event; refreshes from anywhere else are ignored.
        /// </summary>
        void IRibbonUI.Invalidate() { if (Environment.StackTrace.Contains("<OnDocumentOpen>b__")) Checked.Set(); }
    }

    public CorrespondenceTests()
    {
        samples = CorrespondenceSamples.Write(folder, facade.FacadeUrl, "http://pg.test.example.org/");
    }

    public void Dispose()
    {
        facade.Dispose();
        Directory.Delete(folder, true);
    }

    private Connect Start(string userName, string facadeUrl = null)
    {
        // Clears any context an earlier test left on this thread, so the connection and the
        // permission spin below run with no synchronization context.
        SynchronizationContext.SetSynchronizationContext(null);
        var connect = facade.ConnectAs(userName, userName + "-pw", word, facadeUrl);
        if (facadeUrl == null)
            Assert.True(SpinWait.SpinUntil(() => connect.UserHasAccess(new ProfileTests.RibbonControl { Id = "reviewed", Tag = "p:ReviewDocument" }), TimeSpan.FromSeconds(30)));
        // From here on this thread is Word's UI thread: the add-in's continuations and dialogs run on its messages.
        WordThreadContext.Install();
        // The field is found by name, so if it is renamed GetField returns null and SetValue
        // throws a NullReferenceException.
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
        // Past the time allowed, every dialog is closed so that none is left waiting.
        var watch = Stopwatch.StartNew();
        // For 60 seconds each open form is handed to answer; after that every form is closed, so a
        // modal loop cannot keep the test waiting forever.
        EventHandler idle = (s, e) =>
        {
            foreach (var form in Application.OpenForms.Cast<Form>().ToList())
                if (watch.Elapsed < TimeSpan.FromSeconds(60)) answer?.Invoke(form); else form.Close();
        };
        // A timer answers the dialogs of this thread, modal ones included; the idle event those of others.
        var timer = new System.Windows.Forms.Timer { Interval = 50 };
        timer.Tick += idle;
        timer.Start();
        Application.Idle += idle;
        try
        {
            run?.Invoke();
            // Each turn pumps the queued messages with DoEvents and sleeps 20 ms, and the loop
            // stops once the condition holds or 60 seconds have passed.
            for (; !condition() && watch.Elapsed < TimeSpan.FromSeconds(60); Thread.Sleep(20))
                Application.DoEvents();
        }
        finally
        {
            Application.Idle -= idle;
            timer.Dispose();
        }
        // Checked once more after the loop, so a timeout fails the test here.
        Assert.True(condition());
    }

    private static void Click(Form form, string button) => ((Button)form.Controls.Find(button, true)[0]).PerformClick();

    /// <summary>
    /// Opens the sample as the user does and waits until the add-in has made it editable.
    /// </summary>
    private Microsoft.Office.Interop.Word.Document OpenEditable(string path)
    {
        var document = word.Documents.Open(path);
        Until(() => document.ProtectionType == WdProtectionType.wdNoProtection);
        return document;
    }

    /// <summary>
    /// Answers the send form the way a user does: Save and Review on the version 2 form, OK on the others.
    /// </summary>
    internal static void Send(Form form)
    {
        // Until calls this on every turn, so a form that is disabled for now is simply tried again
        // later.
        if (!form.Enabled) return;
        if (form is SendCorrespondenceFormV2)
        {
            var methods = (ComboBox)form.Controls.Find("distributionMethodComboBox", true)[0];
            // The method is left as the form chose it once its list was filled.
            if (methods.Items.Count == 0) return;
            Click(form, "okButton");
        }
        else if (form is SendCorrespondenceForm || form is OldSendCorrespondenceForm)
            Click(form, "sendButton");
    }

    /// <summary>
    /// The one distribution message the Facade replacement kept, and the text of the document it carried.
    /// </summary>
    private string[] Delivered()
    {
        // Single throws unless exactly one distribution folder exists, so a missing or repeated
        // delivery fails the test.
        string received = Directory.GetDirectories(Path.Combine(facade.store, "Distributions")).Single();
        using (var package = new ZipArchive(File.OpenRead(Path.Combine(received, "Document.docx"))))
        using (var reader = new StreamReader(package.GetEntry("word/document.xml").Open()))
            return new[] { File.ReadAllText(Path.Combine(received, "Message.xml")), reader.ReadToEnd() };
    }

    [Fact]
    public void OpeningSwitchesToTheDocumentsProfileAndLeavesItEditableForAnEditor()
    {
        var connect = Start("alice", "http://127.0.0.1:9/FacadeService");
        var encryption = (IProfileEncryptionProvider)typeof(Connect).GetField("encryptionProvider", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(connect);
        Profiles(connect).CreateProfile(new SeltetecConnectionProfile(null, encryption) { Name = "Correspondence", FacadeUrl = facade.FacadeUrl, WindowsAuth = false, Username = "alice", Password = "alice-pw" });

        var document = word.Documents.Open(samples[0]);
        // Right after opening, the document is still read-only; the wait that follows needs the
        // add-in, working with the new profile, to lift the protection.
        Assert.Equal(WdProtectionType.wdAllowOnlyReading, document.ProtectionType);
        Until(() => document.ProtectionType == WdProtectionType.wdNoProtection);
        Assert.Equal("Correspondence", Profiles(connect).ActiveProfile.Name);
    }

    [Fact]
    public void UserWhoMayNotEditDocumentsKeepsItReadOnly()
    {
        Start("carol");
        var document = word.Documents.Open(samples[0]);
        // Waiting for the permission check first matters: without it, the read-only assertion
        // would pass before the add-in had even decided.
        Assert.True(permissionChecked.Wait(TimeSpan.FromSeconds(60)));
        Assert.Equal(WdProtectionType.wdAllowOnlyReading, document.ProtectionType);
    }

    [Fact]
    public void DocumentOfAnEnvironmentWithNoProfileOffersOneNamedForItAndSwitchesToIt()
    {
        var connect = Start("alice", "http://127.0.0.1:9/FacadeService");
        string offeredName = null;
        // The answer fills the ConnectionProfileForm only once, guarded by offeredName, with this
        // server's URL and Alice's credentials, then the opened document must end up unprotected.
        Until(() => word.Documents.Count == 1 && word.ActiveDocument.ProtectionType == WdProtectionType.wdNoProtection, form =>
        {
            if (!(form is ConnectionProfileForm) || offeredName != null) return;
            offeredName = form.Controls.Find("nameTextBox", true)[0].Text;
            form.Controls.Find("facadeUrlTextBox", true)[0].Text = facade.FacadeUrl;
            ((CheckBox)form.Controls.Find("windowsAuthCheckBox", true)[0]).Checked = false;
            form.Controls.Find("userNameTextBox", true)[0].Text = "alice";
            form.Controls.Find("passwordTextBox", true)[0].Text = "alice-pw";
            Click(form, "okButton");
        }, () => word.Documents.Open(samples[0]));

        // The name the add-in offered for the sample's environment is kept as the new active
        // profile's name, along with the URL typed into the form.
        Assert.Equal("pg test example", offeredName);
        Assert.Equal(facade.FacadeUrl, Profiles(connect).ActiveProfile.FacadeUrl);
        Assert.Equal("pg test example", Profiles(connect).ActiveProfile.Name);
    }

    [Theory]
    [InlineData(0, typeof(SendCorrespondenceFormV2), "2004")]
    [InlineData(1, typeof(SendCorrespondenceForm), "Mailroom Printer")]
    [InlineData(2, typeof(OldSendCorrespondenceForm), "P150")]
    public void SendingBackOpensTheFormOfItsMessageVersionAndDeliversTheMessageWithTheDocument(int sample, Type form, string sent)
    {
        var connect = Start("alice");
        OpenEditable(samples[sample]);
        Type opened = null;
        // opened keeps the first form whose type name contains "Send", and every form is also
        // answered by Send until the document has closed.
        Until(() => word.Documents.Count == 0, f => { opened = opened ?? (f.GetType().Name.Contains("Send") ? f.GetType() : null); Send(f); },
            () => connect.OnSaveToPensionGold(new ProfileTests.RibbonControl { Id = "saveToPensionGoldButton" }));

        Assert.Equal(form, opened);
        var delivered = Delivered();
        // Each row expects its own text in Message.xml, and the document part of the delivered
        // .docx must contain the sample's salutation.
        Assert.Contains(sent, delivered[0]);
        Assert.Contains("Dear Sample Member,", delivered[1]);
    }

    [Fact]
    public void ClosingAnUnsentCorrespondenceAsksToSendItAndYesSendsIt()
    {
        Start("alice");
        var document = OpenEditable(samples[2]);
        bool asked = false;
        // The question is put in Word's main window, which the Word stand-in publishes for FindWindow.
        using (var wordWindow = new Form())
        {
            wordWindow.Show();
            Environment.SetEnvironmentVariable(WordHost.Shell.WordForm.MainWindowVariable, wordWindow.Handle.ToInt64().ToString());
            try
            {
                Until(() => word.Documents.Count == 0, form =>
                {
                    var yes = form.Controls.OfType<Button>().FirstOrDefault(button => button.Text.Replace("&", "") == "Yes");
                    // The close question is recognised as a form with exactly three buttons, one
                    // reading Yes once the mnemonic "&" is removed, and it is answered only once.
                    if (yes != null && !asked && form.Controls.OfType<Button>().Count() == 3) { asked = true; yes.PerformClick(); }
                    // Send runs on every form too, so the send form that follows the Yes is
                    // answered as well.
                    Send(form);
                }, () => document.Close());
            }
            finally { Environment.SetEnvironmentVariable(WordHost.Shell.WordForm.MainWindowVariable, null); }
        }

        Assert.True(asked);
        Assert.Contains("Dear Sample Member,", Delivered()[1]);
    }

    [Fact]
    public void PrintingRecordsHasPrintedAndTheSendIsThenToHistoryOnly()
    {
        var connect = Start("alice");
        var document = OpenEditable(samples[1]);
        Assert.True(((WordDocument)document).PrintOut());
        Assert.Equal("True", OfficeDocumentUtility.Instance.GetCustomProperty(document, "HasPrinted"));

        Until(() => word.Documents.Count == 0, Send, () => connect.OnSaveToPensionGold(new ProfileTests.RibbonControl { Id = "saveToPensionGoldButton" }));
        // After printing, the delivered message must contain "History".
        Assert.Contains("History", Delivered()[0]);
    }
}
