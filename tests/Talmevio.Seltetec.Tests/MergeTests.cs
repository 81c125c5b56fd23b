/*
 * Runs the template editor add-in's merge features end to end. Each back-end test calls
 * OpenTemplate, which resets the saved prompt options, builds a .docx with merge fields, loads the
 * add-in, connects it to a new FacadeTests server, saves the template there and opens it. Ribbon
 * actions are then fired through Choose or Connect's handlers inside Until, which hands each modal
 * dialog to the test's answer callback until a condition holds. OpenTemplate sets the facade,
 * loader and connect fields and Dispose releases them, so each test should call OpenTemplate only
 * once. The prompt-only tests instead build a ParameterPromptForm directly through Prompt and
 * drive it with Answer.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Office.Interop.Word;
using Application = System.Windows.Forms.Application;
using Talmevio.Seltetec.Client.Profiles;
using Talmevio.Seltetec.Client.Profiles.Security;
using Talmevio.Seltetec.Common;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Forms;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.PE;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Promotion;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Utility;
using WordHost.Model;
using WordHost.Shell;
using Xunit;

/// <summary>
/// The merge jobs (fields and regions, sample data, letter preview) through Connect in the Word
/// stand-in against the Facade replacement, and the sample-data prompt's rules; prompts of text
/// boxes need no back end.
/// </summary>
[Collection("Word add-in")]
public class MergeTests : IDisposable
{
    /// <summary>
    /// Set by OpenTemplate and still null in the prompt-only tests, which is why Dispose uses
    /// null-conditional calls.
    /// </summary>
    private FacadeTests facade;
    private AddInLoader loader;
    private Connect connect;

    /// <summary>
    /// Supplies the product names that TemplateEditor's constructor takes in Prompt.
    /// </summary>
    private class Host : SeltetecHostInformation
    {
        public override string ProductInternalName => "Merge Tests";
        public override string ProductLongName => "Merge Tests";
        public override string ProductShortName => "MergeTests";
        public override string RegistryCompanyName => "MergeTests";
    }

    /// <summary>
    /// Profile switcher for the prompt tests' editor: it never raises ProfileSwitched, and each
    /// switch returns false without doing anything.
    /// </summary>
    private class Switcher : IConnectionProfileSwitcher
    {
        public event EventHandler<SwitchedProfileEventArgs> ProfileSwitched;
        public Task<bool> SetActiveProfileAsync(ISeltetecConnectionProfile profile) => Task.FromResult(false);
    }

    /// <summary>
    /// Builds a one-entry list holding an Int32 text box whose name and label are both the given
    /// name. Tests add a Guid to the name because a value accepted on OK prefills later prompts of
    /// the same name.
    /// </summary>
    private static DynamicUIParameterList<DynamicUIParameter> Parameters(string name) =>
        new DynamicUIParameterList<DynamicUIParameter>
        {
            new DynamicUIParameter { Id = Guid.NewGuid(), Name = name, DisplayName = name, DataType = { Value = SeltetecDataTypeEnum.Int32 }, Category = DynamicUIParameterCategory.TextBox }
        };

    /// <summary>
    /// Shows the prompt, types into the parameter's box, presses OK and closes any error box it
    /// raises; returns the error box's title, or null when none was shown.
    /// </summary>
    private static string Answer(ParameterPromptForm prompt, string name, string text)
    {
        // Stays null unless the idle handler finds some form other than the prompt open.
        string errorTitle = null;
        EventHandler idle = (s, e) =>
        {
            // Any open form other than the prompt counts as the error box. ToList copies the forms
            // first, because Close changes Application.OpenForms during the loop.
            foreach (var box in Application.OpenForms.Cast<Form>().Where(form => form != prompt).ToList())
            {
                errorTitle = box.Text;
                box.Close();
            }
        };
        prompt.Show();
        // Field controls are named after the parameter with its spaces removed, plus FieldControl;
        // for example "Member Key abc" gives "MemberKeyabcFieldControl".
        prompt.Controls.Find(name.Replace(" ", "") + "FieldControl", true)[0].Text = text;
        // The handler is attached only around the click. An error box shown modally runs its own
        // message loop, which raises Idle, so it can be closed before PerformClick returns.
        Application.Idle += idle;
        try { ((Button)prompt.Controls.Find("okButton", true)[0]).PerformClick(); }
        finally { Application.Idle -= idle; }
        return errorTitle;
    }

    /// <summary>
    /// Blocks on CreateAsync through Result. The editor gets a profile service built from null and
    /// empty arguments and has no active profile.
    /// </summary>
    private static ParameterPromptForm Prompt(DynamicUIParameterList<DynamicUIParameter> parameters) =>
        ParameterPromptForm.CreateAsync(
            new TemplateEditor(new WordApplication(), new SeltetecConnectionProfileService(null, null, "", ""), new Switcher(), new Host()),
            parameters).Result;

    [Fact]
    public void NumberLeftEmptyIsRefusedAndTheValueIsNotTaken()
    {
        // The fresh Guid keeps values prefilled by other tests out of this prompt.
        var parameters = Parameters("Member Key " + Guid.NewGuid().ToString("N"));
        using (var prompt = Prompt(parameters))
        {
            // An empty Int32 box must raise an error box with this title, leave the dialog result
            // unequal to OK and leave the parameter value unset.
            Assert.Equal("PensionGold", Answer(prompt, parameters[0].Name, ""));
            Assert.NotEqual(DialogResult.OK, prompt.DialogResult);
            Assert.Null(parameters[0].Value);
        }
    }

    [Fact]
    public void ValueGivenOnOkIsTypedAndPrefillsTheNextPrompt()
    {
        string name = "Member Key " + Guid.NewGuid().ToString("N");
        var parameters = Parameters(name);
        using (var prompt = Prompt(parameters))
        {
            // No error box is expected, and the text "42" must be stored as the Int32 42.
            Assert.Null(Answer(prompt, name, "42"));
            Assert.Equal(DialogResult.OK, prompt.DialogResult);
            Assert.Equal(42, parameters[0].Value);
        }

        // A new list with the same name must open with the value accepted above already in its
        // box.
        using (var next = Prompt(Parameters(name)))
        {
            Assert.Equal("42", next.Controls.Find(name.Replace(" ", "") + "FieldControl", true)[0].Text);
        }
    }

    [Fact]
    public void ValuesHeldAsTextAreShownAndAFacadeListOfAnotherShapeDoesNotStopOk()
    {
        // Each name gets its own Guid, so the prefill of one test cannot reach another.
        string key = "Member Key " + Guid.NewGuid().ToString("N"), flag = "Certified " + Guid.NewGuid().ToString("N"), due = "Due " + Guid.NewGuid().ToString("N");
        var parameters = Parameters(key);
        // The Boolean and Date parameters hold their values as strings, which the prompt must show
        // as a ticked check box and as the picker's date.
        parameters.Add(new DynamicUIParameter { Id = Guid.NewGuid(), Name = flag, DisplayName = flag, DataType = { Value = SeltetecDataTypeEnum.String }, Category = DynamicUIParameterCategory.Boolean, Value = "True" });
        parameters.Add(new DynamicUIParameter { Id = Guid.NewGuid(), Name = due, DisplayName = due, DataType = { Value = SeltetecDataTypeEnum.String }, Category = DynamicUIParameterCategory.Date, Value = new DateTime(2026, 12, 31).ToString() });
        // This Facade-category parameter is given no value; the test checks that it does not keep
        // OK from closing the prompt.
        parameters.Add(new DynamicUIParameter { Id = Guid.NewGuid(), Name = "Region", DisplayName = "Region", DataType = { Value = SeltetecDataTypeEnum.Int32 }, Category = DynamicUIParameterCategory.Facade, SubCategory = "Region" });
        using (var prompt = Prompt(parameters))
        {
            Assert.True(((CheckBox)Find(prompt, flag.Replace(" ", "") + "FieldControl")).Checked);
            Assert.Equal(new DateTime(2026, 12, 31), ((DateTimePicker)Find(prompt, due.Replace(" ", "") + "FieldControl")).Value);
            Assert.Null(Answer(prompt, key, "42"));
            Assert.Equal(DialogResult.OK, prompt.DialogResult);
        }
    }

    public void Dispose()
    {
        loader?.Shutdown();
        facade?.Dispose();
    }

    /// <summary>
    /// The Word application that Connect holds in a static field, which is the one the loader
    /// passed in.
    /// </summary>
    private static WordApplication Word => (WordApplication)Connect.applicationObject;

    /// <summary>
    /// Reads Connect's private templateEditor field; it is only meaningful after OpenTemplate has
    /// started the add-in.
    /// </summary>
    private TemplateEditor Editor => (TemplateEditor)typeof(Connect).GetField("templateEditor", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(connect);

    /// <summary>
    /// Looks the field up on the owner's runtime type, where GetField does not return private
    /// fields declared on a base class. A missing field makes GetValue fail.
    /// </summary>
    private static T Get<T>(object owner, string field) => (T)owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);

    /// <summary>
    /// Throws when no control of that name exists anywhere under the form.
    /// </summary>
    private static Control Find(Control form, string name) => form.Controls.Find(name, true)[0];

    /// <summary>
    /// Starts the add-in against the Facade replacement, with the prompt's saved values replaced by
    /// those given, and opens a new template of the data contract saved there; its text shows each
    /// merge field as «name».
    /// </summary>
    private TemplateRecord OpenTemplate(string dataContract, string text = "", Dictionary<string, object> savedValues = null)
    {
        // Drops every saved Parameter_ option and adds the given ones, so prompt prefills come
        // only from savedValues. A key repeated between the two sets would make ToDictionary
        // throw.
        var options = OptionsUtility.GetOptions().Where(option => !option.Key.StartsWith("Parameter_")).Concat(savedValues ?? new Dictionary<string, object>());
        OptionsUtility.SaveOptions(options.ToDictionary(option => option.Key, option => option.Value));
        object missing = Type.Missing;
        object path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".docx");
        var writer = new WordApplication();
        var blank = writer.Documents.Add(ref missing, ref missing, ref missing, ref missing);
        // Regex.Split keeps the captured group, so even indexes are plain text and odd ones are
        // field names; for example "Dear «A»," splits into "Dear ", "A" and ",".
        string[] parts = Regex.Split(text, "«(.*?)»");
        for (int index = 0; index < parts.Length; index++)
        {
            if (index % 2 == 0) writer.Selection.TypeText(parts[index]);
            else MergeFieldUtility.InsertMergeField(writer, parts[index]);
        }
        // The document is saved to a temporary .docx and closed, so its bytes can be read into
        // TemplateData below.
        blank.SaveAs2(ref path);
        blank.Close(WdSaveOptions.wdDoNotSaveChanges);

        // Each call creates a new FacadeTests server, and its FacadeUrl goes into the profile
        // created below.
        facade = new FacadeTests();
        FacadeTests.ResetFacadeUtility();
        loader = new AddInLoader(new WordApplication());
        loader.Start(typeof(Connect).Assembly.Location);
        connect = (Connect)loader.AddIn;
        // The profile is created with the add-in's own profile service and encryption provider,
        // both read from Connect's private fields, so it is stored the way the add-in stores its
        // own profiles.
        var profiles = Get<SeltetecConnectionProfileService>(connect, "profileService");
        profiles.CreateProfile(new SeltetecConnectionProfile(null, Get<IProfileEncryptionProvider>(connect, "encryptionProvider"))
        {
            Name = "Merge Test", FacadeUrl = facade.FacadeUrl, WindowsAuth = false, Username = "alice", Password = "alice-pw"
        });
        Task<bool> connected = null;
        // Until pumps messages while SetActiveProfileAsync runs, answering no dialogs, until the
        // task completes or 30 seconds pass. Result then rethrows any exception the task faulted
        // with.
        Until(() => connected?.IsCompleted == true, form => { }, () => connected = connect.SetActiveProfileAsync(profiles.GetProfile("Merge Test")));
        Assert.True(connected.Result);
        // TemplateData carries the saved .docx bytes as base64.
        var template = new TemplateRecord(Word) { Name = "Merge Test " + Guid.NewGuid().ToString("N"), Description = "Merge test letter", TemplateData = Convert.ToBase64String(File.ReadAllBytes((string)path)), DataContract = dataContract };
        // Task.Run starts the save with no synchronization context, so Wait on this thread cannot
        // hold up the save's continuations.
        Task.Run(() => Editor.GetAdapter().SaveTemplateAsync(template)).Wait();
        Microsoft.Office.Interop.Word.Document document = null;
        Until(() => document != null, form => { }, () => document = Editor.OpenTemplate(template));
        // Marking the document as saved means Word sees no unsaved changes in it.
        document.Saved = true;
        return template;
    }

    /// <summary>
    /// Runs the action under AnswerDialogs, then fails the test if the condition still does not
    /// hold once the 30-second limit has passed.
    /// </summary>
    private static void Until(Func<bool> condition, Action<Form> answer, Action run)
    {
        ProfileTests.AnswerDialogs(answer, run, condition);
        Assert.True(condition());
    }

    /// <summary>
    /// Calls the add-in's action of the first button of the menu XML the test picks, as Word does.
    /// </summary>
    private void Choose(string menu, Func<XElement, bool> button)
    {
        // Descendants walks the XML in document order, so the first matching element wins; First
        // throws when nothing matches.
        XElement chosen = XElement.Parse(menu).Descendants().First(button);
        bool cancelDefault = false;
        // The element's onAction attribute names the callback, and loader.Control builds the
        // ribbon control that is passed to it.
        loader.InvokeControl((string)chosen.Attribute("onAction"), loader.Control(chosen), false, ref cancelDefault);
    }

    /// <summary>
    /// Searches in a person, employer or vendor search dialog, then takes the first row found.
    /// </summary>
    private static void Search(Form dialog, string field, string text)
    {
        // Called on each timer tick. The first call fills the field and searches, and a later
        // tick, once rows are shown, presses OK.
        if (((DataGridView)Find(dialog, "searchResultsDataGridView")).Rows.Count > 0)
        {
            ProfileTests.Click(dialog, "okButton");
            return;
        }

        // The search box is a private field of the dialog, so it is read by reflection rather than
        // found by control name.
        Get<TextBox>(dialog, field).Text = text;
        ProfileTests.Click(dialog, "searchButton");
    }

    [Fact]
    public void FieldsAndRegionsInsertedFromTheMenusAreSavedAsMergeFields()
    {
        var template = OpenTemplate("BenefitPaymentLetter");
        // A merge database with a one-column Benefit table gives the menus a region and a field to
        // offer.
        template.MergeDatabase = new DataSet { Tables = { new DataTable("Benefit") { Columns = { "MonthlyAmount" } } } };
        var menu = new ProfileTests.RibbonControl { Id = "pgFieldsContextMenu" };
        // Puts the cursor at a field's start plus the offset; any negative offset puts it right
        // after the field instead.
        void CursorAt(int field, int offset)
        {
            Word.ActiveDocument.Fields[field].Select();
            int position = offset < 0 ? Word.Selection.End : Word.Selection.Start + offset;
            Word.Selection.SetRange(position, position);
        }

        // The test's work is done once saving changes TemplateData.
        string before = template.TemplateData;
        Until(() => template.TemplateData != before, form =>
        {
            // Only the text input box is answered: choosing Field asks for a name, and FirstName
            // is typed.
            if (!(form is TextInputBoxForm)) return;
            Find(form, "inputTextBox").Text = "FirstName";
            ProfileTests.Click(form, "okButton");
        }, () =>
        {
            // Loading Benefit gives fields 1 and 2, TableStart and TableEnd. MonthlyAmount goes at
            // the start of field 2, so it becomes field 2 with TableEnd as field 3. Offset 1 puts
            // the cursor inside MonthlyAmount for the currency format, and -1 puts it after
            // TableEnd for the free field.
            Choose(connect.GetLoadDataMenu(menu), button => (string)button.Attribute("tag") == "Benefit");
            CursorAt(2, 0);
            Choose(connect.GetPgContextMenuItems(menu), button => (string)button.Attribute("label") == "MonthlyAmount");
            CursorAt(2, 1);
            Choose(loader.CustomUI.ToString(), button => (string)button.Attribute("id") == "formatCurrencyButton");
            CursorAt(3, -1);
            Choose(connect.GetPgContextMenuItems(menu), button => (string)button.Attribute("label") == "Field");
            connect.OnSaveTemplate(new ProfileTests.RibbonControl { Id = "saveTemplateButton" });
        });
        XDocument body;
        // The saved bytes form a .docx package, whose main part word/document.xml holds the field
        // codes.
        using (var package = Package.Open(new MemoryStream(Convert.FromBase64String(template.TemplateData)), FileMode.Open, FileAccess.Read))
            body = XDocument.Load(package.GetPart(new Uri("/word/document.xml", UriKind.Relative)).GetStream());
        // Field codes come either from instrText elements of complex fields or from instr
        // attributes of simple fields. Other elements yield null, which Concat joins as nothing.
        string codes = string.Concat(body.Descendants().Select(element => element.Name.LocalName == "instrText" ? element.Value : (string)element.Attributes().FirstOrDefault(a => a.Name.LocalName == "instr")));
        // In Word's numeric picture "$,0.00;($,0.00)" the part after the semicolon formats
        // negative amounts, in parentheses.
        Assert.Matches(@"^\s*MERGEFIELD TableStart:Benefit\s+MERGEFIELD MonthlyAmount \\# ""\$,0\.00;\(\$,0\.00\)""\s+MERGEFIELD TableEnd:Benefit\s+MERGEFIELD FirstName\s*$", codes);
    }

    [Fact]
    public void SampleDataIsLoadedThroughThePromptAndItsSearchDialogs()
    {
        var template = OpenTemplate("BenefitPaymentLetter");
        // The ParagraphKey control last acted on, so each rebuilt prompt is handled only once.
        Control built = null;
        Until(() => template.MergeDatabase != null, form =>
        {
            switch (form)
            {
                // The fund dialog takes its first entry; each search dialog is answered over two
                // ticks through Search.
                case FundSearchForm fund:
                    Get<ComboBox>(fund, "fundNameComboBox").SelectedIndex = 0;
                    ProfileTests.Click(fund, "okButton");
                    break;
                case PersonSearchForm person: Search(person, "lastNameTextBox", "Smith"); break;
                case EmployerSearchForm employer: Search(employer, "nameTextBox", "Acme"); break;
                case VendorSearchForm vendor: Search(vendor, "businessNameTextBox", "First National"); break;
                case ParameterPromptForm prompt:
                    // Each dialog's choice rebuilds the prompt: its last control is new once it is done.
                    Control last = prompt.Controls.Find("ParagraphKeyFieldControl", true).SingleOrDefault();
                    if (last == null || last == built) break;
                    built = last;
                    // The first of the four selectors that still shows [Not Selected] is clicked
                    // to open its search dialog. Only when all four are set are the other fields
                    // filled and OK pressed.
                    var unset = new[] { "FundKey", "AccountPartyKey", "EmployerKey", "VendorPartyKey" }.Select(name => Find(prompt, name + "FieldControl")).FirstOrDefault(label => label.Text == "[Not Selected]");
                    if (unset != null)
                    {
                        // OnClick is protected, so it is called through reflection. BeginInvoke
                        // posts the call, so the search dialog's loop runs outside this tick.
                        prompt.BeginInvoke((Action)(() => typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(unset, new object[] { EventArgs.Empty })));
                        break;
                    }
                    Find(prompt, "AccountKeyFieldControl").Text = "500";
                    ((ComboBox)Find(prompt, "LetterTypeFieldControl")).SelectedValue = "5002";
                    ((ComboBox)last).SelectedValue = 3;
                    ProfileTests.Click(prompt, "okButton");
                    break;
            }
        }, () => connect.OnLoadDataForTemplate(new ProfileTests.RibbonControl { Id = "loadTemplateDataButton" }));

        // Each table must hold exactly one row, because Single throws otherwise.
        string Single(string table, string column) => (string)template.MergeDatabase.Tables[table].Rows.Cast<DataRow>().Single()[column];
        Assert.Equal("Carpenters Pension Fund", Single("Fund", "FundName"));
        Assert.Equal("John Smith", Single("AccountParty", "Name"));
        Assert.Equal("Acme Construction", Single("Employer", "EmployerName"));
        Assert.Equal("First National Bank", Single("Vendor", "Name"));
        Assert.Equal("Payment to payee", Single("LetterParagraph", "Title"));
        // After a load, the load-data menu must list the LetterParagraph table.
        Assert.Contains("label=\"LetterParagraph\"", connect.GetLoadDataMenu(new ProfileTests.RibbonControl { Id = "loadDataMenu" }));
    }

    [Fact]
    public void ChoosingAFundLimitsTheDependentEmployerListToItsEmployers()
    {
        var template = OpenTemplate("EmployerNotice");
        string[] employers = null;
        Until(() => template.MergeDatabase != null, form =>
        {
            if (!(form is ParameterPromptForm prompt)) return;
            ((ComboBox)Find(prompt, "FundKeyFieldControl")).SelectedValue = 2;
            var list = (ComboBox)Find(prompt, "EmployerKeyFieldControl");
            employers = list.Items.Cast<DataRowView>().Select(row => (string)row["EmployerName"]).ToArray();
            list.SelectedIndex = 0;
            ProfileTests.Click(prompt, "okButton");
        }, () => connect.OnLoadDataForTemplate(new ProfileTests.RibbonControl { Id = "loadTemplateDataButton" }));

        Assert.Equal(new[] { "Metro Logistics" }, employers);
        // The key of the one employer left, 12, must be recorded as the last value used for
        // EmployerKey.
        Assert.Equal(12, template.LastUsedParameters["EmployerKey"].Value);
    }

    [Fact]
    public void PreviewOpensAPdfOfTheLetterMergedWithTheValuesGiven()
    {
        string logFolder = Path.Combine(Path.GetTempPath(), "MergeTests" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(logFolder);
        // The environment variable is process-wide. A new folder per test keeps this test's
        // xdg-open.log apart from others, and the log's single line is read as the PDF's path.
        Environment.SetEnvironmentVariable("XDG_OPEN_LOG_DIR", logFolder);
        // These saved Parameter_ values prefill every prompt field, so pressing OK alone completes
        // it.
        var saved = new Dictionary<string, object> { ["Parameter_FundKey"] = 1, ["Parameter_AccountPartyKey"] = 100, ["Parameter_EmployerKey"] = 10, ["Parameter_VendorPartyKey"] = 200, ["Parameter_AccountKey"] = 500, ["Parameter_LetterType"] = "5002", ["Parameter_ParagraphKey"] = 3 };
        // \r is Word's paragraph mark. The Benefit region repeats for each row, which gives the
        // two benefit lines expected below.
        OpenTemplate("BenefitPaymentLetter", "Dear «FirstName» «LastName»,\r«TableStart:Benefit»«BenefitType»: «MonthlyAmount»«TableEnd:Benefit»\rPayee: «TableStart:Vendor»«Name»«TableEnd:Vendor»\r«TableStart:LetterParagraph»«Title»«TableEnd:LetterParagraph»", saved);

        string log = Path.Combine(logFolder, "xdg-open.log");
        Until(() => File.Exists(log), form => { if (form is ParameterPromptForm) ProfileTests.Click(form, "okButton"); },
            () => connect.OnPreviewLetter(new ProfileTests.RibbonControl { Id = "previewLetterButton" }));

        string pdf = File.ReadAllText(File.ReadAllLines(log).Single());
        // Text is taken from the PDF's Tj operators, one string per line, and Regex.Unescape turns
        // escape sequences back into characters.
        string text = string.Join("\n", Regex.Matches(pdf, @"\((.*)\) Tj").Cast<Match>().Select(line => Regex.Unescape(line.Groups[1].Value)));
        Assert.Equal("Dear John Smith,\nNormal Retirement: 2150.00\nSurvivor Annuity: 1075.00\nPayee: First National Bank\nPayment to payee", text);
    }

    [Fact]
    public void PreviewWhosePromptIsCancelledEndsWithNoLetterAndNoError()
    {
        string logFolder = Path.Combine(Path.GetTempPath(), "MergeTests" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(logFolder);
        Environment.SetEnvironmentVariable("XDG_OPEN_LOG_DIR", logFolder);
        OpenTemplate("BenefitPaymentLetter", "Dear «FirstName»,");

        // ClickGuard's static activeGuards holds an entry for each control Id while its click
        // runs, so the entry's removal marks the end of the preview.
        var running = (ConcurrentDictionary<string, bool>)typeof(ClickGuard).GetField("activeGuards", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        bool cancelled = false;
        string shownAfter = null;
        // Any dialog shown after the cancel, other than the wait form, is recorded and closed with
        // OK; the test expects none.
        Until(() => cancelled && !running.ContainsKey("previewLetterButton"), form =>
        {
            if (form is ParameterPromptForm) { cancelled = true; ProfileTests.Click(form, "cancelButton"); }
            // The wait form of the template's connection closes by itself; a box left by an earlier test is closed.
            else if (form.GetType().Name != "WaitForm") { if (cancelled) shownAfter = shownAfter ?? form.Text; form.DialogResult = DialogResult.OK; }
        }, () => connect.OnPreviewLetter(new ProfileTests.RibbonControl { Id = "previewLetterButton" }));

        // A cancelled prompt must raise no box and open no PDF, so the log file is never written.
        Assert.Null(shownAfter);
        Assert.False(File.Exists(Path.Combine(logFolder, "xdg-open.log")));
    }
}
