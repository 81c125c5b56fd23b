using System;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Microsoft.Win32;
using Talmevio.Seltetec.Document.OfficeInteroperability;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Forms;
using WordHost.Model;
using WordHost.Shell;
using Xunit;

[Collection("Word add-in")]
public class ProfileTests : IDisposable
{
    internal class RibbonControl : IRibbonControl
    {
        public string Id { get; set; }
        public object Context { get; set; }
        public string Tag { get; set; }
    }

    internal class Ribbon : IRibbonUI
    {
        public void Invalidate() { }
        public void InvalidateControl(string ControlID) { }
        public void ActivateTab(string ControlID) { }
    }

    private static readonly string RegistrySubKey = Connect.RegistryRoot.Substring(Connect.RegistryRoot.IndexOf('\\') + 1);

    public ProfileTests() { Dispose(); }

    public void Dispose() { Registry.CurrentUser.DeleteSubKeyTree(RegistrySubKey, false); }

    /// <summary>
    /// The add-in as the Word stand-in starts it, with no profile defined.
    /// </summary>
    internal static Connect StartAddIn(WordApplication word)
    {
        var loader = new AddInLoader(word);
        loader.Start(typeof(Connect).Assembly.Location);
        return (Connect)loader.AddIn;
    }

    /// <summary>
    /// Answers the topmost dialog the way a user would, on each tick of a timer that runs inside
    /// the dialogs' message loops, and pumps messages until the condition holds. After 30 seconds
    /// every dialog is cancelled, so nothing hangs.
    /// </summary>
    internal static void AnswerDialogs(Action<Form> answer, Action run, Func<bool> until = null)
    {
        // The add-in runs with the context of Word's thread, not the one xunit gives the test.
        WordThreadContext.Install();
        var deadline = DateTime.Now.AddSeconds(30);
        using (var timer = new Timer { Interval = 100 })
        {
            timer.Tick += (s, e) =>
            {
                var form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal);
                if (form == null) return;
                if (DateTime.Now > deadline) form.DialogResult = DialogResult.Cancel;
                else answer(form);
            };
            timer.Start();
            run();
            while (until != null && !until() && DateTime.Now < deadline)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }
    }

    /// <summary>
    /// The click is posted, so a dialog it opens runs its loop outside the timer's tick.
    /// </summary>
    internal static void Click(Form form, string button)
    {
        var target = (Button)form.Controls.Find(button, true)[0];
        form.BeginInvoke((Action)target.PerformClick);
    }

    internal static void Type(Form form, string field, string text) => form.Controls.Find(field, true)[0].Text = text;

    /// <summary>
    /// Adds a profile through Edit Profiles..., as a user does.
    /// </summary>
    private static void AddProfile(Connect connect, string name = "Local Test")
    {
        bool added = false;
        AnswerDialogs(form =>
        {
            if (form is ConnectionProfileForm)
            {
                Type(form, "nameTextBox", name);
                Type(form, "facadeUrlTextBox", "http://127.0.0.1:9/Facade");
                Click(form, "okButton");
            }
            else if (form is ConnectionProfilesForm)
            {
                Click(form, added ? "closeButton" : "addButton");
                added = true;
            }
        }, () => connect.EditProfilesClick(new RibbonControl { Id = "editProfilesButton" }));
    }

    [Fact]
    public void ProfileAddedInTheProfilesFormIsListedAndBecomesActive()
    {
        var connect = StartAddIn(new WordApplication());
        AddProfile(connect);

        var menu = connect.GetAvailableProfiles(new RibbonControl { Id = "profileMenu" });
        Assert.Contains("tag=\"Local Test\"", menu);
        Assert.DoesNotContain("ServerConnection", menu);

        connect.SetActiveProfileClick(new RibbonControl { Id = "selectProfile0", Tag = "Local Test" });
        Assert.Contains("ServerConnection", connect.GetAvailableProfiles(new RibbonControl { Id = "profileMenu" }));
    }

    [Fact]
    public void SwitchWithATemplateOfTheOldEnvironmentOpenAsksFirstAndCancelKeepsTheProfile()
    {
        var word = new WordApplication();
        var connect = StartAddIn(word);
        AddProfile(connect);
        AddProfile(connect, "Other");
        // ClickGuard holds a click per control Id while its connect runs, across tests: Ids of its own.
        connect.SetActiveProfileClick(new RibbonControl { Id = "selectProfile2", Tag = "Local Test" });
        object missing = System.Type.Missing;
        OfficeDocumentUtility.Instance.SetCustomProperty(word.Documents.Add(ref missing, ref missing, ref missing, ref missing), "SELTETECTemplate", string.Empty);

        bool asked = false;
        AnswerDialogs(form =>
        {
            asked |= form is CloseTemplatesForm;
            Click(form, "cancelButton");
        }, () => connect.SetActiveProfileClick(new RibbonControl { Id = "selectProfile3", Tag = "Other" }));

        Assert.True(asked);
        Assert.StartsWith("Local Test", connect.GetCurrentProfileLabel(null));
        Assert.Equal(1, word.Documents.Count);
    }
}
