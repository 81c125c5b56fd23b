using System;
using System.Linq;
using System.Windows.Forms;
using Extensibility;
using Microsoft.Office.Core;
using Microsoft.Win32;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Forms;
using WordHost.Model;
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

    internal static Connect StartAddIn()
    {
        var connect = new Connect();
        Array custom = new object[0];
        connect.OnConnection(new WordApplication(), ext_ConnectMode.ext_cm_Startup, null, ref custom);
        connect.CTPFactoryAvailable(null);
        connect.OnRibbonLoaded(new Ribbon());
        return connect;
    }

    /// <summary>
    /// Answers the dialogs the way a user would, on each idle turn of their message loops.
    /// </summary>
    private static void AnswerDialogs(Action<Form> answer, Action run)
    {
        EventHandler idle = (s, e) => { foreach (var form in Application.OpenForms.Cast<Form>().ToList()) answer(form); };
        Application.Idle += idle;
        try { run(); }
        finally { Application.Idle -= idle; }
    }

    private static void Click(Form form, string button) => ((Button)form.Controls.Find(button, true)[0]).PerformClick();

    private static void Type(Form form, string field, string text) => form.Controls.Find(field, true)[0].Text = text;

    [Fact(Skip = "being mended")]
    public void ProfileAddedInTheProfilesFormIsListedAndBecomesActive()
    {
        var connect = StartAddIn();
        bool added = false;
        AnswerDialogs(form =>
        {
            if (form is ConnectionProfileForm)
            {
                Type(form, "nameTextBox", "Local Test");
                Type(form, "facadeUrlTextBox", "http://127.0.0.1:9/Facade");
                Click(form, "okButton");
            }
            else if (form is ConnectionProfilesForm)
            {
                Click(form, added ? "closeButton" : "addButton");
                added = true;
            }
        }, () => connect.EditProfilesClick(new RibbonControl { Id = "editProfilesButton" }));

        var menu = connect.GetAvailableProfiles(new RibbonControl { Id = "profileMenu" });
        Assert.Contains("tag=\"Local Test\"", menu);
        Assert.DoesNotContain("ServerConnection", menu);

        connect.SetActiveProfileClick(new RibbonControl { Id = "selectProfile0", Tag = "Local Test" });
        Assert.StartsWith("Local Test (", connect.GetCurrentProfileLabel(null));
        Assert.Contains("ServerConnection", connect.GetAvailableProfiles(new RibbonControl { Id = "profileMenu" }));
    }
}
