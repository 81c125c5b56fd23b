/*
 * Opens a blank template through the add-in's private template editor, then toggles each pane's
 * ribbon button. Each test checks the pane that appears on the document's window and what it
 * shows. It also checks that the pane and the button's pressed state go away when the document
 * closes or the button is toggled off. Each test gets its own constructor run, so it has its own
 * temp .docx, loader and open document; Dispose only shuts the loader down.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Office.Interop.Word;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Forms;
using WordHost.Model;
using WordHost.Shell;
using Xunit;

/// <summary>
/// The three task panes, driven through the ribbon toggles with a template open in the Word
/// stand-in.
/// </summary>
[Collection("Word add-in")]
public class TaskPaneTests : IDisposable
{
    private WordApplication word = new WordApplication();
    private AddInLoader loader;
    private Connect connect;
    private TemplateRecord template;
    private Microsoft.Office.Interop.Word.Document document;

    public TaskPaneTests()
    {
        object missing = Type.Missing;
        // A separate WordApplication saves an empty .docx, whose bytes become the template's
        // base64 data, as templates are stored.
        object path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".docx");
        var blank = new WordApplication().Documents.Add(ref missing, ref missing, ref missing, ref missing);
        blank.SaveAs2(ref path);
        blank.Close(WdSaveOptions.wdDoNotSaveChanges);

        loader = new AddInLoader(word);
        loader.Start(typeof(Connect).Assembly.Location);
        connect = (Connect)loader.AddIn;
        template = new TemplateRecord(word) { Name = "Pane Test " + Guid.NewGuid().ToString("N"), Description = "Pane test letter", TemplateData = Convert.ToBase64String(File.ReadAllBytes((string)path)) };
        // The editor is reachable only through Connect's private field; opening the template
        // through it opens it as the add-in would.
        var editor = (TemplateEditor)typeof(Connect).GetField("templateEditor", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(connect);
        document = editor.OpenTemplate(template);
    }

    public void Dispose() { loader.Shutdown(); }

    /// <summary>
    /// The window in Context is how Connect tells which window's pane the toggle is meant for.
    /// </summary>
    private ProfileTests.RibbonControl Toggle(string id) => new ProfileTests.RibbonControl { Id = id, Context = document.ActiveWindow };

    /// <summary>
    /// Only a visible pane on this document's window counts, so a hidden pane yields null; two
    /// matching panes would throw.
    /// </summary>
    private T Pane<T>() => loader.TaskPanes.Panes.Where(p => p.Window == document.ActiveWindow && p.Visible).Select(p => p.ContentControl).OfType<T>().SingleOrDefault();

    private void CloseDocument()
    {
        // Marking the document saved keeps Word from asking to save before it closes.
        document.Saved = true;
        document.Close(WdSaveOptions.wdDoNotSaveChanges);
    }

    [Fact]
    public void InformationPaneShowsTheOpenTemplateAndGoesWithTheDocument()
    {
        var toggle = Toggle("templateInformationButton");
        // Toggling off when no pane is open leaves the button unpressed.
        connect.OnTemplateInformationButtonToggled(toggle, false);
        Assert.False(connect.OnGetTemplateInformationButtonPressed(toggle));

        connect.OnTemplateInformationButtonToggled(toggle, true);
        Assert.True(connect.OnGetTemplateInformationButtonPressed(toggle));
        // The details text is split into lines: the name comes first, the description second.
        var details = Pane<TemplateInformationTaskPane>().Controls.Find("detailsText", true)[0].Text.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
        Assert.Equal("Name: " + template.Name, details[0]);
        Assert.Equal("Description: Pane test letter", details[1]);

        CloseDocument();
        // Closing the document takes its pane with it, leaving the loader with none at all.
        Assert.Empty(loader.TaskPanes.Panes);
    }

    [Fact]
    public void DesignerPaneHoldsTheTemplateAndGoesWithTheDocument()
    {
        var toggle = Toggle("templateDesignerButton");
        connect.OnTemplateDesignerButtonToggled(toggle, true);
        Assert.True(connect.OnGetTemplateDesignerButtonPressed(toggle));
        // The pane holds the very TemplateRecord the editor opened, not a copy.
        Assert.Same(template, Pane<TemplateDesignerTaskPane>().CurrentTemplate);

        CloseDocument();
        Assert.Empty(loader.TaskPanes.Panes);
        Assert.False(connect.OnGetTemplateDesignerButtonPressed(toggle));
    }

    [Fact]
    public void DesignerPaneListsTheSampleDataFieldsAndInsertsOneOnDoubleClick()
    {
        template.DataContract = "MemberBenefitLetter";
        // One table, AccountParty, with one column should give the field tree a Table_AccountParty
        // node holding FirstName.
        template.MergeDatabase = new DataSet { Tables = { new DataTable("AccountParty") { Columns = { "FirstName" } } } };
        var toggle = Toggle("templateDesignerButton");
        connect.OnTemplateDesignerButtonToggled(toggle, true);
        var tree = (TreeView)Pane<TemplateDesignerTaskPane>().Controls.Find("fieldsTreeView", true)[0];
        // Expanding runs an async void handler; with no message loop here its end must not be posted to one.
        System.Threading.SynchronizationContext.SetSynchronizationContext(null);
        tree.Nodes["AvailableFields"].Expand();
        var field = tree.Nodes["AvailableFields"].Nodes["Table_AccountParty"].Nodes["FirstName"];
        // OnNodeMouseDoubleClick is protected, so it is invoked by reflection with a left-button
        // double click on the field node.
        typeof(TreeView).GetMethod("OnNodeMouseDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tree, new object[] { new TreeNodeMouseClickEventArgs(field, MouseButtons.Left, 2, 0, 0) });
        // The double click should leave a MERGEFIELD for the column in the document.
        Assert.Contains(document.Fields.Cast<Field>(), f => f.Code.Text.Trim() == "MERGEFIELD FirstName");

        connect.OnTemplateDesignerButtonToggled(toggle, false);
        // Toggling off hides the pane, which Pane then no longer finds because it only counts
        // visible panes.
        Assert.Null(Pane<TemplateDesignerTaskPane>());
        Assert.False(connect.OnGetTemplateDesignerButtonPressed(toggle));
    }

    [Fact]
    public void PromotionsPaneOpensForTheWindowAndGoesWithTheDocument()
    {
        var toggle = Toggle("repositoryButton");
        connect.OnRepositoryButtonToggled(toggle, true);
        Assert.True(connect.OnGetRepositoryButtonPressed(toggle));
        // The pane is built with a promotion manager for this window.
        Assert.NotNull(Pane<PromotionManagerTaskPane>().PromotionManager);

        CloseDocument();
        Assert.Empty(loader.TaskPanes.Panes);
        Assert.False(connect.OnGetRepositoryButtonPressed(toggle));
    }
}
