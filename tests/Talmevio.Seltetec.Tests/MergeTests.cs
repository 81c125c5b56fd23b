using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Talmevio.Seltetec.Client.Profiles;
using Talmevio.Seltetec.Common;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Forms;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Promotion;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Utility;
using WordHost.Model;
using Xunit;

/// <summary>
/// The sample-data prompt's rules. Prompts of text boxes need no back end; lists, search dialogs
/// and the merge itself need the Facade replacement.
/// </summary>
[Collection("Word add-in")]
public class MergeTests
{
    private class Host : SeltetecHostInformation
    {
        public override string ProductInternalName => "Merge Tests";
        public override string ProductLongName => "Merge Tests";
        public override string ProductShortName => "MergeTests";
        public override string RegistryCompanyName => "MergeTests";
    }

    private class Switcher : IConnectionProfileSwitcher
    {
        public event EventHandler<SwitchedProfileEventArgs> ProfileSwitched;
        public Task<bool> SetActiveProfileAsync(ISeltetecConnectionProfile profile) => Task.FromResult(false);
    }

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
        string errorTitle = null;
        EventHandler idle = (s, e) =>
        {
            foreach (var box in Application.OpenForms.Cast<Form>().Where(form => form != prompt).ToList())
            {
                errorTitle = box.Text;
                box.Close();
            }
        };
        prompt.Show();
        prompt.Controls.Find(name.Replace(" ", "") + "FieldControl", true)[0].Text = text;
        Application.Idle += idle;
        try { ((Button)prompt.Controls.Find("okButton", true)[0]).PerformClick(); }
        finally { Application.Idle -= idle; }
        return errorTitle;
    }

    private static ParameterPromptForm Prompt(DynamicUIParameterList<DynamicUIParameter> parameters) =>
        ParameterPromptForm.CreateAsync(
            new TemplateEditor(new WordApplication(), new SeltetecConnectionProfileService(null, null, "", ""), new Switcher(), new Host()),
            parameters).Result;

    [Fact]
    public void NumberLeftEmptyIsRefusedAndTheValueIsNotTaken()
    {
        var parameters = Parameters("Member Key " + Guid.NewGuid().ToString("N"));
        using (var prompt = Prompt(parameters))
        {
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
            Assert.Null(Answer(prompt, name, "42"));
            Assert.Equal(DialogResult.OK, prompt.DialogResult);
            Assert.Equal(42, parameters[0].Value);
        }

        using (var next = Prompt(Parameters(name)))
        {
            Assert.Equal("42", next.Controls.Find(name.Replace(" ", "") + "FieldControl", true)[0].Text);
        }
    }
}
