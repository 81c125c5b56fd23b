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
        System.IO.File.AppendAllText("/tmp/h7/trace.log", "ctor\n");
        object missing = Type.Missing;
        object path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".docx");
        var blank = new WordApplication().Documents.Add(ref missing, ref missing, ref missing, ref missing);
        blank.SaveAs2(ref path);
        blank.Close(WdSaveOptions.wdDoNotSaveChanges);

        loader = new AddInLoader(word);
        loader.Start(typeof(Connect).Assembly.Location);
        connect = (Connect)loader.AddIn;
        template = new TemplateRecord(word) { Name = "Pane Test " + Guid.NewGuid().ToString("N"), Description = "Pane test letter", TemplateData = Convert.ToBase64String(File.ReadAllBytes((string)path)) };
        var editor = (TemplateEditor)typeof(Connect).GetField("templateEditor", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(connect);
        document = editor.OpenTemplate(template);
    }

    public void Dispose() { System.IO.File.AppendAllText("/tmp/h7/trace.log", "dispose start\n"); loader.Shutdown(); System.IO.File.AppendAllText("/tmp/h7/trace.log", "dispose end\n"); }

    private ProfileTests.RibbonControl Toggle(string id) => new ProfileTests.RibbonControl { Id = id, Context = document.ActiveWindow };

    private T Pane<T>() => loader.TaskPanes.Panes.Where(p => p.Window == document.ActiveWindow && p.Visible).Select(p => p.ContentControl).OfType<T>().SingleOrDefault();

    private void CloseDocument()
    {
        document.Saved = true;
        document.Close(WdSaveOptions.wdDoNotSaveChanges);
    }

    [Fact]
    public void InformationPaneShowsTheOpenTemplateAndGoesWithTheDocument()
    {
        System.IO.File.AppendAllText("/tmp/h7/trace.log", "info start\n");
        var toggle = Toggle("templateInformationButton");
        connect.OnTemplateInformationButtonToggled(toggle, false);
        Assert.False(connect.OnGetTemplateInformationButtonPressed(toggle));

        connect.OnTemplateInformationButtonToggled(toggle, true);
        Assert.True(connect.OnGetTemplateInformationButtonPressed(toggle));
        var details = (ListView)Pane<TemplateInformationTaskPane>().Controls.Find("detailsList", true)[0];
        Assert.Equal(template.Name, details.Items[0].SubItems[1].Text);
        Assert.Equal("Pane test letter", details.Items[1].SubItems[1].Text);

        CloseDocument();
        Assert.Empty(loader.TaskPanes.Panes);
        System.IO.File.AppendAllText("/tmp/h7/trace.log", "info end\n");
    }

    [Fact]
    public void DesignerPaneHoldsTheTemplateAndGoesWithTheDocument()
    {
        var toggle = Toggle("templateDesignerButton");
        connect.OnTemplateDesignerButtonToggled(toggle, true);
        Assert.True(connect.OnGetTemplateDesignerButtonPressed(toggle));
        Assert.Same(template, Pane<TemplateDesignerTaskPane>().CurrentTemplate);

        CloseDocument();
        Assert.Empty(loader.TaskPanes.Panes);
        Assert.False(connect.OnGetTemplateDesignerButtonPressed(toggle));
    }

    [Fact]
    public void DesignerPaneListsTheSampleDataFieldsAndInsertsOneOnDoubleClick()
    {
        System.IO.File.AppendAllText("/tmp/h7/trace.log", "lists start\n");
        template.DataContract = "MemberBenefitLetter";
        System.IO.File.AppendAllText("/tmp/h7/trace.log", "step 1\n");
        template.MergeDatabase = new DataSet { Tables = { new DataTable("AccountParty") { Columns = { "FirstName" } } } };
        System.IO.File.AppendAllText("/tmp/h7/trace.log", "step 2\n");
        var toggle = Toggle("templateDesignerButton");
        System.IO.File.AppendAllText("/tmp/h7/trace.log", "step 3\n");
        connect.OnTemplateDesignerButtonToggled(toggle, true);
        System.IO.File.AppendAllText("/tmp/h7/trace.log", "step 4\n");
        var tree = (TreeView)Pane<TemplateDesignerTaskPane>().Controls.Find("fieldsTreeView", true)[0];
        System.IO.File.AppendAllText("/tmp/h7/trace.log", "step 5\n");
        tree.Nodes["AvailableFields"].Expand();
        System.IO.File.AppendAllText("/tmp/h7/trace.log", "step 6\n");
        var field = tree.Nodes["AvailableFields"].Nodes["Table_AccountParty"].Nodes["FirstName"];
        System.IO.File.AppendAllText("/tmp/h7/trace.log", "step 8\n");
        typeof(TreeView).GetMethod("OnNodeMouseDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tree, new object[] { new TreeNodeMouseClickEventArgs(field, MouseButtons.Left, 2, 0, 0) });
        System.IO.File.AppendAllText("/tmp/h7/trace.log", "step 9\n");
        Assert.Contains(document.Fields.Cast<Field>(), f => f.Code.Text.Trim() == "MERGEFIELD FirstName");
        System.IO.File.AppendAllText("/tmp/h7/trace.log", "step 10\n");

        connect.OnTemplateDesignerButtonToggled(toggle, false);
        System.IO.File.AppendAllText("/tmp/h7/trace.log", "step 12\n");
        Assert.Null(Pane<TemplateDesignerTaskPane>());
        System.IO.File.AppendAllText("/tmp/h7/trace.log", "step 13\n");
        Assert.False(connect.OnGetTemplateDesignerButtonPressed(toggle));
        System.IO.File.AppendAllText("/tmp/h7/trace.log", "step 14\n");
        System.IO.File.AppendAllText("/tmp/h7/trace.log", "lists end\n");
    }

    [Fact]
    public void PromotionsPaneOpensForTheWindowAndGoesWithTheDocument()
    {
        var toggle = Toggle("repositoryButton");
        connect.OnRepositoryButtonToggled(toggle, true);
        Assert.True(connect.OnGetRepositoryButtonPressed(toggle));
        Assert.NotNull(Pane<PromotionManagerTaskPane>().PromotionManager);

        CloseDocument();
        Assert.Empty(loader.TaskPanes.Panes);
        Assert.False(connect.OnGetRepositoryButtonPressed(toggle));
    }
}
