/*
 * Runs end-to-end promotion tests between two environments. The constructor starts two Facade
 * server processes, Source and Target, each seeded from FacadeData.xml plus extra rows, and
 * registers a profile for each with Source active. StartWord loads the add-in into a
 * WordApplication and starts a Windows Forms timer whose OnTick clicks OK on every NoticeForm and
 * hands each other visible form to the answer delegate that each test swaps in. Download, Promote
 * and Open drive the add-in through ribbon callbacks and the Promotion Manager pane, while Pump
 * spins this thread's message loop until a condition holds or 60 seconds pass. Results are checked
 * by reading each environment's store back through Rows. Dispose stops the servers, restores
 * XDG_DATA_HOME and deletes the temp folder.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Win32;
using Talmevio.Seltetec.Client.Profiles;
using Talmevio.Seltetec.Client.Profiles.Security;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Forms;
using WordHost.Model;
using WordHost.Shell;
using Xunit;
using Word = Microsoft.Office.Interop.Word;

/// <summary>
/// Promotion between two environments: two Facade stand-ins, each with its own store, behind the
/// profiles "Source" (active) and "Target", with the add-in in the Word stand-in; dialogs are
/// answered the way a user would.
/// </summary>
[Collection("Word add-in")]
public partial class PromotionTests : IDisposable
{
    /// <summary>
    /// The add-in's registry root without its first segment (the hive), so it can be used under
    /// Registry.CurrentUser; for example, a root of HKEY_CURRENT_USER\Software\A gives Software\A.
    /// </summary>
    private static readonly string RegistrySubKey = Connect.RegistryRoot.Substring(Connect.RegistryRoot.IndexOf('\\') + 1);
    /// <summary>
    /// Fixed template IDs, so the seeded rows and the later lookups through Rows and the pane refer
    /// to the same templates.
    /// </summary>
    private static readonly Guid Letter = new Guid("0c9a6f52-0000-4000-8000-000000000001");
    private static readonly Guid Notice = new Guid("0c9a6f52-0000-4000-8000-000000000002");
    /// <summary>
    /// Category keys used both as seed values and as the TemplateCategoryKey values the tests
    /// expect to find on the target; Correspondence appears only as the parent of the Pensions row.
    /// </summary>
    private const string Correspondence = "6b7e0c1a-0000-4000-8000-000000000001", Benefits = "6b7e0c1a-0000-4000-8000-000000000002", Pensions = "6b7e0c1a-0000-4000-8000-000000000004";
    /// <summary>
    /// One temp folder per test instance holds the seed files, each server's store subfolder and
    /// the redirected data home, and Dispose deletes it recursively.
    /// </summary>
    private readonly string folder = Path.Combine(Path.GetTempPath(), "PromotionTests" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// The prior XDG_DATA_HOME, kept so Dispose can put it back; it is null when the variable was
    /// unset, and setting null removes the variable.
    /// </summary>
    private readonly string dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
    private readonly List<Process> servers = new List<Process>();
    private readonly WordApplication word = new WordApplication();
    private AddInLoader loader;
    private Connect connect;
    /// <summary>
    /// Its ticks also run inside the modal loops of dialogs, which lets OnTick answer forms while a
    /// ShowDialog call blocks the test's thread.
    /// </summary>
    private readonly System.Windows.Forms.Timer answerer = new System.Windows.Forms.Timer { Interval = 100 };
    /// <summary>
    /// Replaced by each test. A form it ignores stays open until OnTick closes it after about 5
    /// seconds.
    /// </summary>
    private Action<Form> answer = form => { };
    /// <summary>
    /// Per-form tick counts used by OnTick to close a form shown too long. Entries are not removed,
    /// so each form object is counted across the whole test.
    /// </summary>
    private readonly Dictionary<Form, int> ticksShown = new Dictionary<Form, int>();
    /// <summary>
    /// Counts the NoticeForms that OnTick has acknowledged. Download and the compare test wait for
    /// this to reach exactly 1.
    /// </summary>
    private int notices;
    /// <summary>
    /// Descriptions of forms that were closed for lack of an answer, appended to Pump's timeout
    /// message.
    /// </summary>
    private readonly List<string> unanswered = new List<string>();

    public PromotionTests()
    {
        // Clears profiles that an earlier run left in the registry. The false argument means a
        // missing key is not an error.
        Registry.CurrentUser.DeleteSubKeyTree(RegistrySubKey, false);
        // Pending Promotions and backups live under the user's local application data.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(folder, "data"));
        // The source holds the letter with its documents row, two categories (one the target lacks)
        // and imaging link; both hold the notice, with another last line.
        Start("Source", Row("TemplateCategory", "TemplateCategoryName", "Pensions", "TemplateCategoryKey", Pensions, "ParentTemplateCategoryKey", Correspondence),
            Template(Letter, "Promotion Letter", "Your pension starts in May."),
            Row("Documents", "DocumentKey", Guid.NewGuid(), "TemplateID", Letter, "ExternalFlag", true, "ReturnExpectedFlag", true, "ReturnDays", 30),
            Row("TemplateCategoryLink", "TemplateCategoryLinkKey", Guid.NewGuid(), "TemplateCategoryKey", Pensions, "TemplateID", Letter),
            Row("TemplateCategoryLink", "TemplateCategoryLinkKey", Guid.NewGuid(), "TemplateCategoryKey", Benefits, "TemplateID", Letter),
            Row("EDMIndexTemplateLink", "EDMIndexTemplateLinkKey", 7, "TemplateID", Letter, "EDMDocumentTypeCd", 1001, "EDMDocumentInfoKey", 1),
            Template(Notice, "Compared Notice", "Your benefit is ready."));
        // Target holds only the notice, with a different last line from Source's, so the letter is
        // new there and the notice differs.
        Start("Target", Template(Notice, "Compared Notice", "Your benefit is delayed."));
    }

    /// <summary>
    /// Starts the add-in in the Word stand-in on the test's own thread, which then serves as Word's
    /// user interface thread, and waits for it to connect to the source.
    /// </summary>
    private void StartWord()
    {
        FacadeTests.ResetFacadeUtility();
        loader = new AddInLoader(word);
        loader.Start(typeof(Connect).Assembly.Location);
        connect = (Connect)loader.AddIn;
        // Mono raises no Idle in a modal loop started while events are pumped; its timers do run there.
        answerer.Tick += OnTick;
        answerer.Start();
        // Pumps until UserHasAccess grants p:PromoteDownload, which the test takes as the sign
        // that the Source connection and its permissions are ready; the Id is that of the button
        // Download presses later.
        Pump(() => connect.UserHasAccess(new ProfileTests.RibbonControl { Id = "downloadForPromotionButton", Tag = "p:PromoteDownload" }), "the source environment connects");
    }

    public void Dispose()
    {
        // The answerer is disposed first, so no OnTick runs against forms while the add-in shuts
        // down.
        answerer.Dispose();
        loader?.Shutdown();
        // Each server is killed and awaited, so its files are released before the folder is
        // deleted below.
        servers.ForEach(server => { server.Kill(); server.WaitForExit(); });
        FacadeTests.ResetFacadeUtility();
        Registry.CurrentUser.DeleteSubKeyTree(RegistrySubKey, false);
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
        Directory.Delete(folder, true);
    }

    /// <summary>
    /// Starts a Facade stand-in seeded with the stand-in's data and the rows given, and adds its profile.
    /// </summary>
    private void Start(string profileName, params XElement[] rows)
    {
        // Every environment starts from the same base data file; only the rows appended here
        // differ between Source and Target.
        XDocument data = XDocument.Load(Path.Combine(FacadeTests.Root, "stubs", "FacadeServer", "FacadeData.xml"));
        data.Root.Add(rows);
        string dataFile = Path.Combine(folder, profileName + ".xml");
        Directory.CreateDirectory(folder);
        data.Save(dataFile);
        // The server keeps its store under folder/profileName, where Rows later looks for
        // Store.xml, and reports its listening port through the out parameter.
        servers.Add(FacadeTests.StartServer(Path.Combine(folder, profileName), $"--data \"{dataFile}\"", out int port));

        // A separate Connect that is never started is used only to reach its private
        // profileService and encryptionProvider fields by reflection; if a field is renamed,
        // GetField returns null and GetValue throws NullReferenceException.
        var setup = new Connect();
        var profiles = (SeltetecConnectionProfileService)typeof(Connect).GetField("profileService", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(setup);
        var encryption = (IProfileEncryptionProvider)typeof(Connect).GetField("encryptionProvider", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(setup);
        profiles.CreateProfile(new SeltetecConnectionProfile(null, encryption)
        {
            Name = profileName, FacadeUrl = $"http://127.0.0.1:{port}/FacadeService", WindowsAuth = false, Username = "alice", Password = "alice-pw"
        });
        // This runs after each creation, so Source is active once both Start calls are done; on
        // the first call, Source is the profile just created.
        profiles.ActiveProfile = profiles.GetProfile("Source");
    }

    /// <summary>
    /// Builds one table row from alternating column-name and value pairs; for example, Row("T",
    /// "A", 1, "B", 2) gives &lt;T&gt;&lt;A&gt;1&lt;/A&gt;&lt;B&gt;2&lt;/B&gt;&lt;/T&gt;. An odd
    /// trailing argument is dropped by the integer division.
    /// </summary>
    private static XElement Row(string table, params object[] columns) =>
        new XElement(table, Enumerable.Range(0, columns.Length / 2).Select(i => new XElement((string)columns[2 * i], columns[2 * i + 1])));

    private static XElement Template(Guid templateId, string name, string lastLine)
    {
        object missing = Type.Missing, path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".docx");
        var document = new WordApplication().Documents.Add(ref missing, ref missing, ref missing, ref missing);
        // The two paragraphs are joined by \r, Word's paragraph mark, the same separator the
        // compare test expects in its result text.
        document.Range(ref missing, ref missing).Text = "Dear member,\r" + lastLine;
        document.SaveAs2(ref path);
        document.Close(Word.WdSaveOptions.wdDoNotSaveChanges);
        // The saved .docx is embedded as base64 in the TemplateData column, and the temp file is
        // deleted once it has been read.
        string data = Convert.ToBase64String(File.ReadAllBytes((string)path));
        File.Delete((string)path);
        return Row("Template", "TemplateID", templateId, "Name", name, "Description", name + " for members", "TemplateData", data, "DataContract", "MemberBenefitLetter",
            "SystemFlag", false, "RetainHours", 24, "UserID", 1, "CreateDate", DateTime.Now, "AssemblyClassID", "39cd899d-cf98-48be-92fc-70be7173e36c");
    }

    /// <summary>
    /// The rows of a store table of the environment (its seed while nothing has changed) that concern the template.
    /// </summary>
    private DataRow[] Rows(string profileName, string table, Guid templateId)
    {
        var store = new DataSet();
        string saved = Path.Combine(folder, profileName, "Store.xml");
        // Prefers the store the server has saved under its folder and falls back to the seed file,
        // so a table can be read before the environment has written anything.
        store.ReadXml(File.Exists(saved) ? saved : Path.Combine(folder, profileName + ".xml"));
        // Filters on the GUID's default hyphenated string form, which has to match how the store
        // writes the TemplateID column.
        return store.Tables[table].Select($"TemplateID = '{templateId}'");
    }

    private void OnTick(object sender, EventArgs e)
    {
        // The timer is stopped for the duration of the tick, so a dialog opened by a click below,
        // whose modal loop also runs ticks, cannot re-enter OnTick; it restarts at the end.
        answerer.Stop();
        // ToList takes a snapshot, because answering one form can open or close others and change
        // Application.OpenForms during the loop.
        foreach (Form form in Application.OpenForms.Cast<Form>().Where(form => form.Visible).ToList())
        {
            if (form is NoticeForm)
            {
                notices++;
                Find<Button>(form, "okButton").PerformClick();
            }
            else
                answer(form);
            // A dialog nobody answers is closed after 5 seconds, so that no test hangs.
            ticksShown[form] = ticksShown.TryGetValue(form, out int ticks) ? ticks + 1 : 1;
            // ticks holds the count from before this tick (0 on the first), so a form is closed on
            // the 52nd tick it is seen; at 100 ms a tick, that is just over 5 seconds.
            if (form.Visible && ticks > 50)
            {
                // Records the form's title and the texts of its top-level controls, so Pump's
                // failure message shows what was left unanswered.
                unanswered.Add(form.Text + ": " + string.Join(" | ", form.Controls.Cast<Control>().Select(control => control.Text)));
                form.Close();
            }
        }
        answerer.Start();
    }

    private void Pump(Func<bool> done, string what)
    {
        var stopwatch = Stopwatch.StartNew();
        while (!done())
        {
            // Fails after 60 seconds with the description plus every form closed unanswered. Until
            // then, each pass pumps messages so that add-in callbacks and OnTick run on this
            // thread.
            Assert.True(stopwatch.Elapsed < TimeSpan.FromSeconds(60), what + string.Concat(unanswered.Select(text => "; closed " + text)));
            Application.DoEvents();
            Thread.Sleep(10);
        }
    }

    /// <summary>
    /// Searches all descendants and casts the first match; a name that matches nothing throws
    /// IndexOutOfRangeException.
    /// </summary>
    private static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true)[0];

    private static T Field<T>(object owner, string name)
    {
        Type type = owner.GetType();
        // Walks up the base types until one declares the field, because GetField with NonPublic
        // does not return private fields declared by base classes; a name on no type ends with a
        // NullReferenceException once type becomes null.
        while (type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance) == null)
            type = type.BaseType;
        return (T)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
    }

    /// <summary>
    /// Answers a file dialog with the file given, and a message box with OK or Yes.
    /// </summary>
    private static void Answer(Form form, string file)
    {
        // Matches by type name because these dialog types are not referenced here. The file name
        // is typed into the combo box of the object held in the form's private owner field, then
        // confirmed.
        if (form.GetType().Name == "DialogForm")
        {
            object dialog = Field<object>(form, "owner");
            Field<ComboBox>(dialog, "fileNameComboBox").Text = file;
            Field<Button>(dialog, "openSaveButton").PerformClick();
        }
        else if (form.GetType().Name == "MessageBoxForm")
            Field<Button[]>(form, "buttons").First(button => button != null && new[] { "OK", "Yes" }.Contains(button.Text.Replace("&", ""))).PerformClick();
    }

    /// <summary>
    /// Each list item becomes its subitem texts joined by ": ", so an item with "Letter" and
    /// "Complete!" gives "Letter: Complete!". The form must hold exactly one ListView.
    /// </summary>
    private static string[] Rows(Form form) =>
        form.Controls.OfType<ListView>().Single().Items.Cast<ListViewItem>().Select(item => string.Join(": ", item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))).ToArray();

    /// <summary>
    /// The first visible task pane whose content is a PromotionManagerTaskPane, or null while none
    /// is shown.
    /// </summary>
    private PromotionManagerTaskPane Pane => loader.TaskPanes.Panes.Where(pane => pane.Visible).Select(pane => pane.ContentControl).OfType<PromotionManagerTaskPane>().FirstOrDefault();

    /// <summary>
    /// Pane actions are items of the template list's context menu; they are reached by name and
    /// clicked without showing the menu.
    /// </summary>
    private static ToolStripItem MenuItem(PromotionManagerTaskPane pane, string name) => Find<ListBox>(pane, "templateList").ContextMenuStrip.Items[name];

    private Word.Document Open(Guid templateId)
    {
        StartWord();
        var editor = (TemplateEditor)typeof(Connect).GetField("templateEditor", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(connect);
        // The record is fetched asynchronously and pumped until complete, so Result is read only
        // after IsCompleted and does not block this thread.
        Task<TemplateRecord> record = editor.GetTemplateRecordAsync(templateId);
        Pump(() => record.IsCompleted, "the template loads");
        return editor.OpenTemplate(record.Result);
    }

    private PromotionManagerTaskPane Download(Guid templateId)
    {
        var document = Open(templateId);
        // The document's window is passed as the control's Context, which is how the callback is
        // told which document to download.
        connect.OnDownloadForPromotion(new ProfileTests.RibbonControl { Id = "downloadForPromotionButton", Context = document.ActiveWindow });
        // Waits both for the one NoticeForm that OnTick acknowledges and for the template in the
        // pane's list; because notices must equal 1, Download is called once per test.
        Pump(() => notices == 1 && Find<ListBox>(Pane, "templateList").Items.Count == 1, "the template reaches Pending Promotions");
        // Word shows the pane: its window exists.
        Pane.CreateControl();
        // Selecting the single item makes it the subject of the menu commands and the upload that
        // follow.
        Find<ListBox>(Pane, "templateList").SetSelected(0, true);
        return Pane;
    }

    /// <summary>
    /// Promotes the template selected in the pane to the profile's environment through the upload
    /// menu, answering the upload form, and returns the statuses the form showed.
    /// </summary>
    private List<string> Promote(PromotionManagerTaskPane pane, string profileName)
    {
        var statuses = new List<string>();
        bool closed = false;
        // Runs on each tick. While Promote is enabled, the one status row is recorded and Promote
        // pressed; once Cancel reads "&Close", the final status is recorded and the form closed.
        // Ticks in between record nothing, so each promotion yields two statuses.
        answer = form =>
        {
            if (!(form is TemplateUploadForm))
                return;
            if (Find<Button>(form, "promoteButton").Enabled)
            {
                statuses.Add(Rows(form).Single());
                Find<Button>(form, "promoteButton").PerformClick();
            }
            else if (Find<Button>(form, "cancelButton").Text == "&Close")
            {
                statuses.Add(Rows(form).Single());
                closed = true;
                Find<Button>(form, "cancelButton").PerformClick();
            }
        };
        var button = (ToolStripDropDownButton)Find<ToolStrip>(pane, "mainToolStrip").Items["toolStripUploadButton"];
        // The drop-down is shown so its items can be clicked; the item is picked by the exact text
        // "To " + profileName, which must match one item.
        button.ShowDropDown();
        button.DropDownItems.Cast<ToolStripItem>().Single(item => item.Text == "To " + profileName).PerformClick();
        button.HideDropDown();
        // Waiting for "Source (connected)" as well as closed makes sure the add-in is back on the
        // source profile before the next step or assertion.
        Pump(() => closed && connect.GetCurrentProfileLabel(null) == "Source (connected)", "the promotion ends back on the source");
        return statuses;
    }

    [Fact]
    public void DownloadedTemplateIsInPendingPromotionsWithItsSettings()
    {
        var template = Download(Letter).PromotionManager.OfflineTemplates.Single();

        Assert.Equal("Source", template.Origin);
        // Each category path is cut to its last segment, and anything after a colon is dropped;
        // for example, "A\Pensions:x" gives "Pensions".
        Assert.Equal(new[] { "Benefits", "Pensions" }, template.Metadata.Categories.Select(c => c.Path.Split('\\').Last().Split(':')[0]).OrderBy(n => n));
        Assert.Equal("Benefit Letter", template.Metadata.EDMDocumentType);
        Assert.Equal("Benefit Estimate", template.Metadata.EDMDocumentName);
        Assert.Equal(30, template.Metadata.BusinessAttributes.ReturnDays);
    }

    [Fact]
    public void PendingPromotionIsExportedDeletedImportedAndShown()
    {
        var pane = Download(Letter);
        string archive = Path.Combine(folder, "Letter.pta");
        // One answer serves both the save dialog of export and any confirmation box raised by
        // delete.
        answer = form => Answer(form, archive);
        MenuItem(pane, "exportToolStripMenuItem").PerformClick();
        MenuItem(pane, "deletePackageToolStripMenuItem").PerformClick();
        Assert.Empty(pane.PromotionManager.OfflineTemplates);

        // Import shows a file dialog and then an ImportSelectionForm, whose Import button is
        // pressed.
        answer = form => { if (form is ImportSelectionForm) Find<Button>(form, "importButton").PerformClick(); else Answer(form, archive); };
        Find<ToolStrip>(pane, "mainToolStrip").Items["importButton"].PerformClick();
        Assert.Equal("Promotion Letter", pane.PromotionManager.OfflineTemplates.Single().Name);

        Find<ListBox>(pane, "templateList").SetSelected(0, true);
        var shown = new List<string>();
        // History and summary forms are read and closed; this answer ignores any other form.
        answer = form =>
        {
            if (form is OfflineTemplateHistoryForm || form is OfflineTemplateSummaryForm)
            {
                shown.AddRange(Rows(form));
                form.Close();
            }
        };
        MenuItem(pane, "historyToolStripMenuItem").PerformClick();
        MenuItem(pane, "viewTemplateSettingsToolStripMenuItem").PerformClick();
        Assert.Contains(shown, row => row.Contains("Added offline template 'Promotion Letter' from '" + archive));
        // The Pensions row has Correspondence as its parent key, so the summary is expected to
        // show the full path through that parent.
        Assert.Contains(@"Category: Individual Correspondence\Pensions", shown);
    }

    [Fact]
    public void PromotedTemplateArrivesWithItsSettingsAndASecondPromotionUpdatesIt()
    {
        var pane = Download(Letter);
        // Both promotions run here, one after the other: the first adds the letter to Target, and
        // the second finds it there, giving four statuses in all.
        var statuses = Promote(pane, "Target").Concat(Promote(pane, "Target"));

        // Each status row reads "name: status", and only the text after the last ": " is compared.
        Assert.Equal(new[] { "The template will be added to the environment.", "Complete!", "The template will be overwritten.", "Complete!" }, statuses.Select(s => s.Split(new[] { ": " }, StringSplitOptions.None).Last()));
        // The template bytes read from Target's saved Store.xml must equal those seeded on Source.
        Assert.Equal(Rows("Source", "Template", Letter).Single()["TemplateData"], Rows("Target", "Template", Letter).Single()["TemplateData"]);
        Assert.Equal(30, Rows("Target", "Documents", Letter).Single()["ReturnDays"]);
        Assert.Equal(new[] { Benefits, Pensions }, Rows("Target", "TemplateCategoryLink", Letter).Select(row => row["TemplateCategoryKey"].ToString()).OrderBy(key => key));
        Assert.Equal(1001, Rows("Target", "EDMIndexTemplateLink", Letter).Single()["EDMDocumentTypeCd"]);
        // After two promotions, exactly one backup is expected, and it is for the letter.
        Assert.Equal(Letter, pane.PromotionManager.BackupTemplates.GetTemplates().Single().OnlineID);
    }

    [Fact]
    public void CompareOpensACompareResultOfTheTwoEnvironmentsCopies()
    {
        var document = Open(Notice);
        // Tag names the profile to compare against, and Context is the window whose template is
        // compared.
        connect.CompareToProfileClick(new ProfileTests.RibbonControl { Id = "compareTo1", Tag = "Target", Context = document.ActiveWindow });
        Func<Word.Window> result = () => word.Windows.Cast<Word.Window>().FirstOrDefault(window => window.Caption.StartsWith("Compare Result"));
        // The wait also requires the active profile to be Source again, since the compare uses the
        // Target profile along the way.
        Pump(() => notices == 1 && connect.GetCurrentProfileLabel(null) == "Source (connected)", "a Compare Result window opens");

        // The expected text keeps the shared line as it is, then shows Source's line prefixed with
        // "+ " and Target's prefixed with "- ".
        Assert.Equal("Dear member,\r+ Your benefit is ready.\r- Your benefit is delayed.", ((WordDocument)result().Document).Text.TrimEnd('\r'));
    }
}
