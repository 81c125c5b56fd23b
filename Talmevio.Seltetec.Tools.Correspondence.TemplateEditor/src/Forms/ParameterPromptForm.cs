/*
 * Prompts for values of a list of dynamic template parameters, building one label and one input
 * control per parameter in a two-column table panel, and copies the chosen values to the caller's
 * list only when OK succeeds. Callers get the form through CreateAsync, which awaits the control
 * build before returning it, so facade retrieves and search dialogs can run before the form is
 * shown. Each input control is named after its parameter's name without spaces plus a fixed
 * suffix, and creation, value extraction, dependent-list filtering and focus handling all find
 * controls again by that name. A shared set of context keys (account party, employer, vendor,
 * fund) is filled from saved options, parameter values or search dialogs, and feeds facade
 * retrieves and dialog labels. Choosing a dialog value or loading a test case rebuilds the whole
 * panel, and every extracted value is stored in the options dictionary, which OK saves and the
 * Create methods read back to prefill later prompts.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using Talmevio.Seltetec.Client;
using Talmevio.Seltetec.Common;
using Talmevio.Seltetec.Document;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.PE;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Utility;
using System.Windows.Forms;
using System.Xml;
using System.Linq;
using System.Threading.Tasks;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Forms
{
    public partial class ParameterPromptForm : Form
    {
        /// <summary>
        /// Suffix appended to the space-free parameter name to name each input control;
        /// ExtractParameterValue and FilterChangeEvent search the panel by that name, and
        /// FilterChangeEvent also cuts a control name back at this suffix to recover the parameter
        /// name.
        /// </summary>
        private const string FIELD_CONTROL = "FieldControl";
        /// <summary>
        /// Remembered settings; keys of the form "Parameter_" + Name hold the last value extracted
        /// for a parameter. ExtractParameterValue writes them, OnOKClicked saves them, and the
        /// Create methods and SetParameterValueAsync read them.
        /// </summary>
        private Dictionary<string, object> options = OptionsUtility.GetOptions();
        private TemplateEditor templateEditor;
        /// <summary>
        /// Context keys shared by every control for the life of the form; a value of zero or less
        /// counts as unset. Rebuilding the panel does not reset this list, so keys chosen earlier
        /// stay in force for later rebuilds.
        /// </summary>
        private SystemContextParameterList contextParams;
        /// <summary>
        /// Starts at 1 and becomes the product of every factor passed to ScaleControl; fixed pixel
        /// sizes for rows, column padding, form padding and link margins are multiplied by it.
        /// </summary>
        SizeF effectiveScaleFactor = new SizeF(1f, 1f); // cross-monitor-dpi scaling


        /// <summary>
        /// Working copy that the controls are built from. The Create methods, dialog clicks and
        /// test-case loads set Values on these entries without touching the caller's objects.
        /// </summary>
        private DynamicUIParameterList<DynamicUIParameter> clonedParameterDefinitions;

        /// <summary>
        /// The caller's list; only ExtractAllParameterValues writes to it, and only when OK is
        /// clicked.
        /// </summary>
        private DynamicUIParameterList<DynamicUIParameter> originalParameterDefinitions;

        /// <summary>
        /// Private so that callers go through CreateAsync; a form built here alone has an empty
        /// parameter panel. A null templateEditor throws ArgumentNullException before any control
        /// is created.
        /// </summary>
        private ParameterPromptForm (
            TemplateEditor templateEditor,
            DynamicUIParameterList<DynamicUIParameter> parameters)
        {
            this.templateEditor = templateEditor ?? throw new ArgumentNullException(nameof(templateEditor));
            InitializeComponent();

            // Controls work on this copy, while the caller's list is updated only on OK.
            clonedParameterDefinitions = new DynamicUIParameterList<DynamicUIParameter>(parameters);
            contextParams = new SystemContextParameterList();

            originalParameterDefinitions = parameters;

            options = OptionsUtility.GetOptions();
        }

        /// <summary>
        /// Builds the form and then awaits the full control build, so this await can show context
        /// search dialogs and can throw the wrapped facade load exception before the caller ever
        /// sees the form.
        /// </summary>
        public static async Task<ParameterPromptForm> CreateAsync(
            TemplateEditor templateEditor,
            DynamicUIParameterList<DynamicUIParameter> parameters)
        {
            var form = new ParameterPromptForm(templateEditor, parameters);
            await form.InitializeAsync();
            return form;
        }

        /// <summary>
        /// Records the cumulative scale so that sizes computed later in code match the
        /// designer-scaled controls.
        /// </summary>
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            base.ScaleControl(factor, specified);
            // Factors are multiplied because ScaleControl can run more than once, e.g. 1.25 then
            // 1.2 gives 1.5.
            effectiveScaleFactor = new SizeF(
                effectiveScaleFactor.Width * factor.Width,
                effectiveScaleFactor.Height * factor.Height);
        }

        /// <summary>
        /// Clears the panel and rebuilds it from the cloned definitions: one row per parameter,
        /// label in column 0 and input in column 1. The creators are awaited one at a time in list
        /// order, so a context key set while building an earlier parameter is already visible to
        /// the facade lists and dialog labels built after it.
        /// </summary>
        private async Task LoadParameterControlsAsync()
        {
            this.parametersPanel.Controls.Clear();
            this.parametersPanel.RowCount = 0;
            this.parametersPanel.RowStyles.Clear();
            this.parametersPanel.ColumnStyles.Clear();

            int row = 0;
            // Tracks the widest label so that column 0 can be sized to fit all labels.
            int maxWidth = 0;

            foreach (DynamicUIParameter parameter in clonedParameterDefinitions)
            {
                Label label = CreateLabel(parameter, column: 0, row: row);
                if (label.Width > maxWidth)
                {
                    maxWidth = label.Width;
                }

                // Any category not listed, including plain text and numbers, gets a text box.
                switch (parameter.Category)
                {
                    case DynamicUIParameterCategory.Boolean:
                        CreateCheckbox(parameter, column: 1, row: row);
                        break;
                    case DynamicUIParameterCategory.CodeTable:
                        await CreateCodeTableAsync(parameter, column: 1, row: row);
                        break;
                    case DynamicUIParameterCategory.Date:
                        CreateDateTimePicker(parameter, column: 1, row: row);
                        break;
                    case DynamicUIParameterCategory.Facade:
                        await CreateFacadeListAsync(parameter, column: 1, row: row);
                        break;
                    case DynamicUIParameterCategory.CustomDialog:
                        await CreateCustomDialogAsync(parameter, column: 1, row: row);
                        break;
                    default:
                        CreateTextBox(parameter, column: 1, row: row);
                        break;
                }

                // Each row has a fixed height; at a scale of 1.5 this is 45 pixels.
                this.parametersPanel.RowStyles.Add(
                    new RowStyle(SizeType.Absolute, 30f * effectiveScaleFactor.Height));
                row++;
            }

            // A blank label takes the row after the parameters.
            Label filler = new Label();
            filler.Text = string.Empty;
            this.parametersPanel.Controls.Add(filler, 0, row);

            // Only column 0 gets a style: the widest label plus 50 scaled pixels, e.g. a 120-pixel
            // label at scale 1.25 gives 182.5.
            this.parametersPanel.ColumnStyles.Add(
                new ColumnStyle(SizeType.Absolute, maxWidth + (50f * effectiveScaleFactor.Width)));

            // Forces layout so PreferredSize reflects the rows just added before it is measured
            // below.
            this.parametersPanel.PerformLayout();
            // The minimum size adds fixed padding to the panel's preferred size, so the form fits
            // every row.
            var minWidth = this.parametersPanel.PreferredSize.Width + Convert.ToInt32(250f * effectiveScaleFactor.Width);
            // Example at scale 1: a 400 by 300 preferred panel with a 40-pixel control panel gives
            // a minimum of 650 by 415.
            var minHeight = this.parametersPanel.PreferredSize.Height + this.controlPanel.Height + Convert.ToInt32(75f * effectiveScaleFactor.Height);
            this.MinimumSize = new Size(minWidth, minHeight);
            // The form is snapped to its minimum on every rebuild, so a size chosen by the user is
            // replaced after a dialog selection or test-case load.
            this.Height = this.MinimumSize.Height;
            this.Width = this.MinimumSize.Width;
        }

        /// <summary>
        /// Reads the current value for one parameter from its control by category, using only Name,
        /// Category and DataType from the definition. Because it finds the control by name, it
        /// works for entries of either the cloned or the original list.
        /// </summary>
        private object ExtractParameterValue(DynamicUIParameter parameterDefinition)
        {
            object value = null;
            // A parameter that was given no control (a facade list of another shape) gives null.
            Control control = this.parametersPanel.Controls.Find(
                parameterDefinition.Name.Replace(" ", "") + FIELD_CONTROL,
                true).FirstOrDefault();

            // With no control, null is both returned and remembered in options.
            if (control != null)
            {
                switch (parameterDefinition.Category)
                {
                    case DynamicUIParameterCategory.Boolean:
                        value = (control as CheckBox).Checked;
                        break;
                    case DynamicUIParameterCategory.CodeTable:
                    case DynamicUIParameterCategory.Facade:
                        ComboBox combo = control as ComboBox;
                        if (combo.SelectedIndex >= 0)
                        {
                            value = combo.SelectedValue;
                        }
                        else
                        {
                            // DBNull marks "nothing selected" so ExtractAllParameterValues can
                            // turn it into the type's default value.
                            value = DBNull.Value;
                        }
                        break;
                    case DynamicUIParameterCategory.Date:
                        // A date picker always holds a value, so dates never produce DBNull.
                        value = (control as DateTimePicker).Value;
                        break;
                    case DynamicUIParameterCategory.CustomDialog:
                        LinkLabel label = control as LinkLabel;
                        if (label != null)
                        {
                            // The value comes from the parameter object stored in the label's Tag
                            // (a cloned entry), which the click handler and
                            // CreateCustomDialogAsync update, not from the label's visible text.
                            DynamicUIParameter param = label.Tag as DynamicUIParameter;
                            if (param != null)
                            {
                                value = param.Value;
                            }
                        }
                        break;
                    default:
                        TextBox textBox = control as TextBox;
                        if (parameterDefinition.DataType.ToSqlDbType() == SqlDbType.Decimal)
                        {
                            // Currency and percent signs are stripped from decimal entries, and
                            // the cleaned text is written back into the box, e.g. "$12.50" becomes
                            // "12.50".
                            if (textBox.Text.Contains("$"))
                            {
                                textBox.Text = textBox.Text.Replace("$", "");
                            }
                            if (textBox.Text.Contains("%"))
                            {
                                textBox.Text = textBox.Text.Replace("%", "");
                            }
                        }

                        // The text is returned as a string; no numeric parsing happens here, even
                        // for decimals.
                        value = textBox.Text;
                        break;
                }
            }

            // Every extracted value is remembered under "Parameter_" + Name, which the Create
            // methods read back to prefill the next prompt.
            options["Parameter_" + parameterDefinition.Name] = value;

            return value;
        }

        /// <summary>
        /// Label names use a "Label_" prefix and keep spaces, so they never match the suffix-based
        /// names searched for input controls.
        /// </summary>
        private Label CreateLabel(DynamicUIParameter parameter, int column, int row)
        {
            Label paramLabel = new Label();
            paramLabel.Dock = DockStyle.Fill;
            paramLabel.Name = string.Format("Label_{0}", parameter.Name);
            paramLabel.Text = parameter.DisplayName + @": ";
            this.parametersPanel.Controls.Add(paramLabel, column, row);
            paramLabel.TextAlign = ContentAlignment.MiddleRight;
            return paramLabel;
        }

        private void CreateCheckbox(DynamicUIParameter parameter, int column, int row)
        {
            CheckBox paramValue = new CheckBox();
            paramValue.Name = parameter.Name.Replace(" ", "") + FIELD_CONTROL;
            this.parametersPanel.Controls.Add(paramValue, column, row);
            // An explicit value wins; the saved option is used only when the parameter has none.
            // A value held as text, such as "True" from a test case or a text data type, is converted.
            paramValue.Checked = parameter.Value != null ? Convert.ToBoolean(parameter.Value) : false;
            // Each Create method fills a missing value from the saved option into the cloned
            // parameter itself, so the remembered value stays on that parameter for every later
            // rebuild.
            if (parameter.Value == null && options.ContainsKey("Parameter_" + parameter.Name))
            {
                parameter.Value = options["Parameter_" + parameter.Name];
            }

            if (parameter.Value != null)
            {
                paramValue.Checked = Convert.ToBoolean(parameter.Value);
            }
        }

        /// <summary>
        /// Loads code values for SubCategory into a two-column table and binds it; the binding
        /// shows codes only when DisplayField and KeyField name the "CodeValue" and "CodeKey"
        /// columns.
        /// </summary>
        private async Task CreateCodeTableAsync(DynamicUIParameter parameter, int column, int row)
        {
            ComboBox codeList = new ComboBox();
            codeList.Dock = DockStyle.Fill;
            codeList.Items.Add("");
            codeList.Name = parameter.Name.Replace(" ", "") + FIELD_CONTROL;
            codeList.DisplayMember = parameter.DisplayField;
            codeList.ValueMember = parameter.KeyField;
            var data = await templateEditor.GetAdapter().GetCodeValuesAsync(parameter.SubCategory);
            var codeData = new DataTable();
            // Columns added without a type are string columns, so code keys are held and compared
            // as text.
            codeData.Columns.Add("CodeValue");
            codeData.Columns.Add("CodeKey");
            foreach (var item in data)
            {
                // Argument order follows the column order: value first, then key.
                codeData.Rows.Add(item.Value, item.Key);
            }
            codeList.DataSource = codeData;
            // A fresh BindingContext gives this combo its own currency manager, so lists bound to
            // shared data do not move together.
            codeList.BindingContext = new BindingContext();
            if (parameter.Value == null && options.ContainsKey("Parameter_" + parameter.Name))
            {
                parameter.Value = options["Parameter_" + parameter.Name];
            }

            if (parameter.Value != null)
            {
                // SelectedValue is set only after DataSource and BindingContext are in place.
                codeList.SelectedValue = parameter.Value;
            }

            // Filter handlers are attached after the initial selection, so setting it up does not
            // filter dependent lists.
            AttachFilterChangeEvent(codeList, parameter);

            this.parametersPanel.Controls.Add(codeList, column, row);
        }

        /// <summary>
        /// Shows today's date when neither the parameter nor saved options supply a value.
        /// </summary>
        private void CreateDateTimePicker(DynamicUIParameter parameter, int column, int row)
        {
            DateTimePicker paramValue = new DateTimePicker();
            paramValue.Dock = DockStyle.Fill;
            paramValue.Name = parameter.Name.Replace(" ", "") + FIELD_CONTROL;
            // The lower bound keeps older stored dates from being rejected; Parse uses the current
            // culture.
            paramValue.MinDate = DateTime.Parse("01/01/1901");
            this.parametersPanel.Controls.Add(paramValue, column, row);
            // Convert.ToDateTime throws on text that is not a date, such as a malformed value
            // loaded from a test case.
            paramValue.Value = parameter.Value != null ? Convert.ToDateTime(parameter.Value) : DateTime.Today;
            if (parameter.Value == null && options.ContainsKey("Parameter_" + parameter.Name))
            {
                parameter.Value = options["Parameter_" + parameter.Name];
            }
            if (parameter.Value != null)
            {
                // A date before MinDate or after MaxDate raises ArgumentOutOfRangeException, which
                // propagates out of the rebuild.
                paramValue.Value = Convert.ToDateTime(parameter.Value);
            }
            else
            {
                paramValue.Value = DateTime.Today;
            }
        }

        /// <summary>
        /// Builds a combo bound to one table of a facade contract's retrieve result, passing at
        /// most one context key and resolving keys first when the contract takes any.
        /// </summary>
        private async Task CreateFacadeListAsync(DynamicUIParameter parameter, int column, int row)
        {
            ComboBox facadeList = new ComboBox();
            facadeList.Items.Add(string.Empty);
            facadeList.Name = parameter.Name.Replace(" ", "") + FIELD_CONTROL;
            facadeList.Dock = DockStyle.Fill;
            // SubCategory is read as "Contract.Table"; any other shape leaves the combo unbuilt
            // and not added to the panel.
            string[] facadeInfo = parameter.SubCategory.Split('.');

            // For example, "Contract.Table" splits into the contract name and the table to bind;
            // "A.B.C" or a name without a dot gives no control.
            if (facadeInfo.Length == 2)
            {
                facadeList.DisplayMember = parameter.DisplayField;
                facadeList.ValueMember = parameter.KeyField;

                int? accountPartyKey = null;
                int? employerKey = null;
                int? vendorKey = null;
                int? fundKey = null;

                // Resolving the context keys may open search dialogs before the data is retrieved.
                if (await GetSystemContextKeysAsync(facadeInfo[0]))
                {
                    // Only the first positive context key, in the order account party, employer,
                    // vendor, fund, is passed to the retrieve; the others stay null even when they
                    // are also set.
                    if (contextParams[SystemContextParameterType.AccountParty].Value > 0)
                    {
                        accountPartyKey = contextParams[SystemContextParameterType.AccountParty].Value;
                    }
                    else if (contextParams[SystemContextParameterType.Employer].Value > 0)
                    {
                        employerKey = contextParams[SystemContextParameterType.Employer].Value;
                    }
                    else if (contextParams[SystemContextParameterType.Vendor].Value > 0)
                    {
                        vendorKey = contextParams[SystemContextParameterType.Vendor].Value;
                    }
                    else if (contextParams[SystemContextParameterType.Fund].Value > 0)
                    {
                        fundKey = contextParams[SystemContextParameterType.Fund].Value;
                    }
                }
                // Only the retrieve and selection are wrapped; errors from resolving context keys
                // above propagate unwrapped.
                try
                {
                    // Argument order is fund, account party, employer, vendor, which differs from
                    // the declaration order above.
                    var data = await templateEditor.GetAdapter().ExecuteFacadeRetrieveAsync(
                                facadeInfo[0],
                                fundKey,
                                accountPartyKey,
                                employerKey,
                                vendorKey);
                    // The DataSet name indexer gives null for a missing table, and then the combo
                    // keeps only its empty item but is still added to the panel.
                    var dataTable = data.Tables[facadeInfo[1]];

                    if (dataTable != null)
                    {
                        facadeList.DataSource = dataTable;
                        facadeList.BindingContext = new BindingContext();

                        if (parameter.Value == null && options.ContainsKey("Parameter_" + parameter.Name))
                        {
                            parameter.Value = options["Parameter_" + parameter.Name];

                            // A saved key parameter also seeds the matching context key for later
                            // facade lists and dialogs.
                            switch (parameter.Name.Trim().ToLower())
                            {
                                // The name is trimmed and lowercased first, so "AccountPartyKey "
                                // matches; Convert.ToInt32 throws on non-numeric text and the
                                // catch below wraps it.
                                case "accountpartykey":
                                    contextParams[SystemContextParameterType.AccountParty].Value = Convert.ToInt32(parameter.Value);
                                    break;
                                case "employerkey":
                                    contextParams[SystemContextParameterType.Employer].Value = Convert.ToInt32(parameter.Value);
                                    break;
                                case "vendorkey":
                                    contextParams[SystemContextParameterType.Vendor].Value = Convert.ToInt32(parameter.Value);
                                    break;
                                case "fundkey":
                                    contextParams[SystemContextParameterType.Fund].Value = Convert.ToInt32(parameter.Value);
                                    break;
                            }
                        }

                        if (parameter.Value != null)
                        {
                            // Key values are compared as Int32, so a non-numeric saved value
                            // throws here and is wrapped below.
                            facadeList.SelectedValue = Convert.ToInt32(parameter.Value);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any load failure is rethrown with the parameter name, keeping the original
                    // as the inner exception.
                    throw new Exception("An error occurred loading the Facade Dynamic Parameter '" + parameter.Name + "'.  See Event Log for details.", ex);
                }


                // Attached after the initial SelectedValue so that setup does not run
                // FilterChangeEvent.
                AttachFilterChangeEvent(facadeList, parameter);

                this.parametersPanel.Controls.Add(facadeList, column, row);
            }
        }

        /// <summary>
        /// Finds which of the four context keys the contract takes and resolves each required key
        /// that is still unset, in the order account party, employer, vendor, fund.
        /// </summary>
        private async Task<bool> GetSystemContextKeysAsync(string contractName)
        {
            bool apKeyRequired = false;
            bool empKeyRequired = false;
            bool vendKeyRequired = false;
            bool fundKeyRequired = false;
            var inputs = await templateEditor.GetAdapter().GetFacadeContractInputNamesAsync(contractName);

            foreach (var inputName in inputs)
            {
                // Each flag, once set, stays set, so the order and repeats of input names do not
                // matter.
                apKeyRequired = apKeyRequired || inputName.Equals("accountpartykey", StringComparison.OrdinalIgnoreCase);
                empKeyRequired = empKeyRequired || inputName.Equals("employerkey", StringComparison.OrdinalIgnoreCase);
                vendKeyRequired = vendKeyRequired || inputName.Equals("vendorkey", StringComparison.OrdinalIgnoreCase);
                fundKeyRequired = fundKeyRequired || inputName.Equals("fundkey", StringComparison.OrdinalIgnoreCase);
            }

            // -1 means that no search dialog has yet supplied a fund key.
            int fundKey = -1;

            if (apKeyRequired && contextParams[SystemContextParameterType.AccountParty].Value <= 0)
            {
                fundKey = await SetParameterValueAsync(contextParams[SystemContextParameterType.AccountParty]);
            }

            if (empKeyRequired && contextParams[SystemContextParameterType.Employer].Value <= 0)
            {
                 // Each lookup below overwrites fundKey, so when several keys are prompted the
                 // fund key comes from the last dialog that returned one; a dialog that is
                 // cancelled or reused from options leaves -1 in place of an earlier result.
                 fundKey = await SetParameterValueAsync(contextParams[SystemContextParameterType.Employer]);
            }

            if (vendKeyRequired && contextParams[SystemContextParameterType.Vendor].Value <= 0)
            {
                fundKey = await SetParameterValueAsync(contextParams[SystemContextParameterType.Vendor]);
            }

            if (fundKeyRequired && contextParams[SystemContextParameterType.Fund].Value <= 0)
            {
                fundKey = await SetParameterValueAsync(contextParams[SystemContextParameterType.Fund]);
            }

            // Only a key produced by a search dialog is copied into the fund context; -1 means no
            // dialog supplied one.
            if (fundKey > -1)
            {
                // This replaces any fund key already in context; for example, with fund 7 set, a
                // person search that returns fund 9 leaves 9.
                contextParams[SystemContextParameterType.Fund].Value = fundKey;
            }

            // True when the contract takes any of the four context keys, even if none of them
            // ended up with a value.
            return apKeyRequired || empKeyRequired || vendKeyRequired || fundKeyRequired;
        }

        /// <summary>
        /// Fills an unset context key from a saved option, then from a value on a same-named
        /// parameter definition, then from a search dialog, and returns the fund key found by the
        /// dialog, or -1 when no dialog supplied one.
        /// </summary>
        private async Task<int> SetParameterValueAsync(SystemContextParameter contextParameter)
        {
            int fundKey = -1;

            if (contextParameter.Value <= 0)
            {
                // Option keys are matched case-insensitively and trimmed, unlike the exact
                // "Parameter_" + Name lookups used when building controls.
                string optionKey = options.Keys.FirstOrDefault(
                    option => option.Trim().ToLower() == "parameter_" + contextParameter.Name.ToLower());

                if (!string.IsNullOrEmpty(optionKey))
                {
                    // Convert.ToInt32 of a null option gives 0, so the key stays unset without a
                    // dialog being shown; non-numeric text throws.
                    contextParameter.Value = Convert.ToInt32(options[optionKey]);
                }
                else
                {
                    // Falls back to a value already on a parameter definition, and only prompts
                    // with a search dialog when neither source has one.
                    DynamicUIParameter param = clonedParameterDefinitions.FirstOrDefault(
                        definition => definition.Name.Trim().ToLower() == contextParameter.Name.ToLower());

                    if (param != null && param.Value != null)
                    {
                        contextParameter.Value = Convert.ToInt32(param.Value);
                    }
                    else
                    {
                        var customDialog = await CustomDialogLauncher.CreateDialogAsync(
                            templateEditor, contextParameter.DialogType);

                        // A cancelled dialog leaves the key unchanged and the method returns -1.
                        if (customDialog.ShowCustomDialog() == DialogResult.OK)
                        {
                            contextParameter.Value = Convert.ToInt32(customDialog.Key);

                            if (contextParameter.DialogType == CustomDialogType.PersonSearch)
                            {
                                // Each search form exposes its fund key through a different
                                // member, so the cast must match the dialog type; a FundSearch key
                                // is itself the fund key.
                                fundKey = (customDialog as PersonSearchForm).Person.FundKey;
                            }
                            else if (contextParameter.DialogType == CustomDialogType.EmployerSearch)
                            {
                                fundKey = (customDialog as EmployerSearchForm).Employer.FundKey;
                            }
                            else if (contextParameter.DialogType == CustomDialogType.VendorSearch)
                            {
                                fundKey = (customDialog as VendorSearchForm).Vendor.FundKey;
                            }
                            else if (contextParameter.DialogType == CustomDialogType.FundSearch)
                            {
                                fundKey = Convert.ToInt32(customDialog.Key);
                            }
                        }
                    }
                }
            }

            return fundKey;
        }

        /// <summary>
        /// Shows the parameter's value as text, or an empty box when there is none.
        /// </summary>
        private void CreateTextBox(DynamicUIParameter parameter, int column, int row)
        {
            TextBox paramValue = new TextBox();
            paramValue.Dock = DockStyle.Fill;
            paramValue.Name = parameter.Name.Replace(" ", "") + FIELD_CONTROL;
            this.parametersPanel.Controls.Add(paramValue, column, row);
            if (parameter.Value == null && options.ContainsKey("Parameter_" + parameter.Name))
            {
                parameter.Value = options["Parameter_" + parameter.Name];
            }
            if (parameter.Value != null)
            {
                paramValue.Text = parameter.Value.ToString();
            }
            else
            {
                paramValue.Text = string.Empty;
            }
        }

        /// <summary>
        /// Shows a link label with the chosen item's display text; clicking it opens the search
        /// dialog named by SubCategory.
        /// </summary>
        private async Task CreateCustomDialogAsync(DynamicUIParameter parameter, int column, int row)
        {
            LinkLabel paramLabel = new LinkLabel();
            paramLabel.AutoSize = true;
            paramLabel.Name = parameter.Name.Replace(" ", "") + FIELD_CONTROL;
            paramLabel.Tag = parameter;
            // Top margin of 6 scaled pixels; at scale 1.25, 7.5 rounds to 8.
            paramLabel.Margin = new Padding(3, Convert.ToInt32(6f * effectiveScaleFactor.Height), 3, 0);

            // SubCategory must be a CustomDialogType member name; Enum.Parse throws otherwise.
            CustomDialogType dialogType = (CustomDialogType)Enum.Parse(typeof(CustomDialogType), parameter.SubCategory);

            if (parameter.Value == null && options.ContainsKey("Parameter_" + parameter.Name))
            {
                parameter.Value = options["Parameter_" + parameter.Name];
                // A saved value also fills the context key tied to the same dialog type.
                SystemContextParameter systemParameter = contextParams.ContextParameters.FirstOrDefault(param => param.DialogType == dialogType);
                if (systemParameter != null)
                {
                    // Convert.ToInt32 throws if the saved value is not numeric.
                    systemParameter.Value = Convert.ToInt32(parameter.Value);
                }
            }
            else if (dialogType == CustomDialogType.PersonSearch && contextParams[SystemContextParameterType.AccountParty].Value > 0)
            {
                // These branches also run when the parameter already has a value, so a set context
                // key replaces it; for example, Value 10 with account party 25 becomes 25.
                parameter.Value = contextParams[SystemContextParameterType.AccountParty].Value;
            }
            else if (dialogType == CustomDialogType.EmployerSearch && contextParams[SystemContextParameterType.Employer].Value > 0)
            {
                parameter.Value = contextParams[SystemContextParameterType.Employer].Value;
            }
            else if (dialogType == CustomDialogType.VendorSearch && contextParams[SystemContextParameterType.Vendor].Value > 0)
            {
                parameter.Value = contextParams[SystemContextParameterType.Vendor].Value;
            }
            else if (dialogType == CustomDialogType.FundSearch && contextParams[SystemContextParameterType.Fund].Value > 0)
            {
                parameter.Value = contextParams[SystemContextParameterType.Fund].Value;
            }

            if (parameter.Value != null)
            {
                // Text is looked up only when there is a value, otherwise the placeholder below is
                // shown.
                paramLabel.Text = await GetCustomDialogDisplayTextAsync(parameter);
            }

            // An empty display text still shows a clickable placeholder.
            if (string.IsNullOrEmpty(paramLabel.Text))
            {
                paramLabel.Text = @"[Not Selected]";
            }

            // Uses Click rather than LinkClicked, so a click anywhere on the label opens the
            // dialog.
            paramLabel.Click += CustomDialogLabelClick;
            this.parametersPanel.Controls.Add(paramLabel, column, row);
        }

        /// <summary>
        /// Creates a dialog of the parameter's type only to turn its value into display text, so
        /// each custom dialog label with a value costs one dialog creation per rebuild.
        /// </summary>
        private async Task<string> GetCustomDialogDisplayTextAsync(DynamicUIParameter parameter)
        {
            var customDialog = await CustomDialogLauncher.CreateDialogAsync(
                templateEditor,
                (CustomDialogType)Enum.Parse(typeof(CustomDialogType), parameter.SubCategory));
            try
            {
                return await customDialog.GetDisplayValueAsync(parameter.Value);
            }
            finally
            {
                // The dialog is only used to format the display text and is always disposed.
                customDialog.Dispose();
            }
        }

        private async void CustomDialogLabelClick(object sender, EventArgs e)
        {
            // ClickGuard wraps the async handler for the clicked label.
            await ClickGuard.GuardAsync(sender, async () =>
            {
                // Runs only for a link label whose Tag holds its parameter, as set by
                // CreateCustomDialogAsync.
                if (sender is LinkLabel label &&
                    label.Tag is DynamicUIParameter parameter)
                {
                    var dialogType = (CustomDialogType)Enum.Parse(
                        typeof(CustomDialogType),
                        parameter.SubCategory);

                    var customDialog = await CustomDialogLauncher.CreateDialogAsync(
                        templateEditor,
                        dialogType);

                    try
                    {
                        // The rebuild below runs whether the dialog returned OK or was cancelled.
                        if (customDialog.ShowCustomDialog() == DialogResult.OK)
                        {
                            // The parameter keeps the raw key, while the matching context key
                            // stores it converted to Int32.
                            parameter.Value = customDialog.Key;
                            label.Text = customDialog.DisplayValue;

                            if (dialogType == CustomDialogType.PersonSearch)
                                contextParams[SystemContextParameterType.AccountParty].Value =
                                    Convert.ToInt32(customDialog.Key);
                            else if (dialogType == CustomDialogType.EmployerSearch)
                                contextParams[SystemContextParameterType.Employer].Value =
                                    Convert.ToInt32(customDialog.Key);
                            else if (dialogType == CustomDialogType.VendorSearch)
                                contextParams[SystemContextParameterType.Vendor].Value =
                                    Convert.ToInt32(customDialog.Key);
                            else if (dialogType == CustomDialogType.FundSearch)
                                contextParams[SystemContextParameterType.Fund].Value =
                                    Convert.ToInt32(customDialog.Key);
                        }

                        // The whole panel is rebuilt so that facade lists and other dialog labels
                        // pick up the newly chosen context key.
                        await LoadParameterControlsAsync();
                    }
                    finally
                    {
                        customDialog.Dispose();

                        // The clicked label is removed by the rebuild, so focus moves to the next
                        // focusable control instead of staying on a disposed one.
                        Control nextControl = this.GetNextControl(label, true);
                        // Controls that cannot take focus are skipped until a focusable one is
                        // found or none remain.
                        if (nextControl != null && !nextControl.CanFocus)
                        {
                            do
                            {
                                nextControl = this.GetNextControl(nextControl, true);
                            } while (nextControl != null && !nextControl.CanFocus);
                        }

                        if (nextControl != null)
                        {
                            nextControl.Focus();
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Wires a master combo to its dependents, which are the parameters whose DependentId
        /// equals the master's Id.
        /// </summary>
        private void AttachFilterChangeEvent(ComboBox facadeList, DynamicUIParameter masterParameter)
        {
            if (facadeList != null)
            {
                foreach (DynamicUIParameter parameter in clonedParameterDefinitions)
                {
                    // One handler is added per dependent parameter, so a master with several
                    // dependents fires FilterChangeEvent several times per change.
                    if (parameter.DependentId == masterParameter.Id)
                    {
                        facadeList.SelectedIndexChanged += FilterChangeEvent;
                    }
                }
            }
        }

        /// <summary>
        /// Narrows each dependent combo's rows to those whose FilterField equals the master's
        /// selected value.
        /// </summary>
        private void FilterChangeEvent(object sender, EventArgs e)
        {
            ComboBox masterList = sender as ComboBox;
            if (masterList != null)
            {
                // The control name is the parameter name with spaces removed plus FIELD_CONTROL,
                // so the text before FIELD_CONTROL is the key.
                string paramName = masterList.Name.Substring(0, masterList.Name.IndexOf(FIELD_CONTROL));
                // Only combos created in this form carry this handler, and their names always end
                // with FIELD_CONTROL, so IndexOf finds the suffix.
                DynamicUIParameter masterParam = clonedParameterDefinitions[paramName];
                if (masterParam != null)
                {
                    foreach (DynamicUIParameter parameter in clonedParameterDefinitions)
                    {
                        if (parameter.DependentId == masterParam.Id)
                        {
                            ComboBox slaveParam = this.parametersPanel.Controls.Find(parameter.Name.Replace(" ", "") + FIELD_CONTROL, true).FirstOrDefault() as ComboBox;
                            if (slaveParam != null)
                            {
                                // Both code table and facade combos bind a DataTable, whose
                                // DefaultView is filtered in place.
                                DataView dataView = (slaveParam.DataSource as DataTable).DefaultView;
                                // An empty master text leaves whatever filter was set before.
                                if (dataView.Table.Columns.Contains(parameter.FilterField) && masterList.Text.Length > 0)
                                {
                                    if (dataView.Table.Columns[parameter.FilterField].DataType == typeof(string) || dataView.Table.Columns[parameter.FilterField].DataType == typeof(Guid))
                                    {
                                        // String and Guid filter columns are quoted, with single
                                        // quotes doubled for the DataView expression syntax; other
                                        // types are written bare, e.g. "FundKey=12".
                                        dataView.RowFilter = string.Format("{0}='{1}'", parameter.FilterField, Convert.ToString(masterList.SelectedValue).Replace("'", "''"));
                                    }
                                    else
                                    {
                                        // For example, FilterField "FundKey" and selected value 12
                                        // give "FundKey=12".
                                        dataView.RowFilter = string.Format("{0}={1}", parameter.FilterField, masterList.SelectedValue);
                                    }

                                    // The bound list follows the filter; the current text is
                                    // reapplied as SelectedValue.
                                    string currentValue = slaveParam.Text;
                                    slaveParam.SelectedValue = currentValue;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies values from the controls into the caller's list, turning an empty combo selection
        /// into the default of the parameter's data type.
        /// </summary>
        private void ExtractAllParameterValues()
        {
            // Values are written to the caller's list, while controls were built from the cloned
            // copy.
            foreach (DynamicUIParameter parameter in originalParameterDefinitions)
            {
                object val = ExtractParameterValue(parameter);

                // DBNull comes only from a code table or facade combo with nothing selected.
                if (val == DBNull.Value)
                {
                    Type valType = parameter.DataType.ToClrDataType();
                    if (valType.IsValueType)
                    {
                        // A value type gets its default instance, e.g. int becomes 0 and bool
                        // becomes false.
                        parameter.Value = Activator.CreateInstance(valType);
                    }
                    else
                    {
                        // Reference types such as string become null.
                        parameter.Value = null;
                    }
                }
                else
                {
                    // Any other value is stored as is, including null from a parameter that has no
                    // control.
                    parameter.Value = val;
                }
            }
        }

        private void OnSaveTestLinkLabelClick(object sender, LinkLabelLinkClickedEventArgs e)
        {
            SaveTestCase();
        }

        /// <summary>
        /// Writes the current value of each cloned parameter to an XML file with root
        /// Correspondence, a Parameters element, and one Parameter element per entry carrying Name,
        /// Value and DataType attributes.
        /// </summary>
        private void SaveTestCase()
        {
            SaveFileDialog saveDialog = new SaveFileDialog();
            saveDialog.DefaultExt = ".ctc";
            saveDialog.Title = "Save Correspondence Test Case";
            saveDialog.Filter = "Correspondence Test Case|*.ctc|All Files|*.*";

            if (saveDialog.ShowDialog() == DialogResult.OK)
            {
                using (XmlTextWriter xmlTW = new XmlTextWriter(saveDialog.FileName, System.Text.Encoding.UTF8))
                {
                    xmlTW.WriteStartDocument();

                    xmlTW.WriteStartElement("Correspondence");
                    xmlTW.WriteAttributeString("Description", "Correspondence Test Case - " + DateTime.Now.ToString());

                    xmlTW.WriteStartElement("Parameters");
                    if (clonedParameterDefinitions != null && clonedParameterDefinitions.Count > 0)
                    {
                        foreach (DynamicUIParameter param in clonedParameterDefinitions)
                        {
                            xmlTW.WriteStartElement("Parameter");
                            xmlTW.WriteAttributeString("Name", param.Name);
                            // Values are read from the current controls, which also updates the
                            // remembered options.
                            xmlTW.WriteAttributeString("Value", Convert.ToString(ExtractParameterValue(param)));
                            // DataType is written for reference; LoadTestCaseAsync reads only Name
                            // and Value.
                            xmlTW.WriteAttributeString("DataType", param.DataType.Value.ToString());
                            xmlTW.WriteEndElement();
                        }
                    }
                    // Closes Parameters and then Correspondence before ending the document.
                    xmlTW.WriteEndElement();
                    xmlTW.WriteEndElement();
                    xmlTW.WriteEndDocument();
                }
            }
        }

        private async void OnLoadTestLinkLabelClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            await ClickGuard.GuardAsync(sender, async () =>
            {
                await LoadTestCaseAsync();
            });
        }

        /// <summary>
        /// Reads Name/Value pairs from a test-case file into the cloned parameters and rebuilds the
        /// panel; the caller's list is unchanged until OK.
        /// </summary>
        private async Task LoadTestCaseAsync()
        {
            OpenFileDialog openDialog = new OpenFileDialog();
            openDialog.DefaultExt = ".ctc";
            openDialog.Title = "Open Correspondence Test Case";
            openDialog.Filter = "Correspondence Test Case|*.ctc|All Files|*.*";
            openDialog.Multiselect = false;

            if (openDialog.ShowDialog() == DialogResult.OK)
            {
                XmlDocument document = new XmlDocument();
                // A null resolver stops the document from fetching external entities or DTDs.
                document.XmlResolver = null;
                document.Load(openDialog.FileName);

                // Parameters whose Name is not in the cloned list are skipped.
                foreach (XmlNode node in document.SelectNodes("/Correspondence/Parameters/Parameter"))
                {
                    DynamicUIParameter param = clonedParameterDefinitions[node.Attributes["Name"].Value];
                    if (param != null)
                    {
                        try
                        {
                            // Values are loaded as strings; a missing Value attribute is skipped
                            // by the empty catch.
                            param.Value = node.Attributes["Value"].Value;
                        }
                        catch { }
                    }
                }

                // Controls are rebuilt so the loaded values appear.
                await LoadParameterControlsAsync();
            }
        }

        /// <summary>
        /// On any error, the message is shown and the form stays open with options unsaved; values
        /// already copied to the caller's list before the failure remain there.
        /// </summary>
        private void OnOKClicked(object sender, EventArgs e)
        {
            try
            {
                ExtractAllParameterValues();
                // Options are saved only after every value was extracted without error.
                OptionsUtility.SaveOptions(options);
                // Setting DialogResult closes the form when it is shown modally.
                this.DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                ErrorMessageBox.Show(ex, this);
            }
        }

        /// <summary>
        /// Closes without copying values to the caller's list or saving options.
        /// </summary>
        private void OnCancelClicked(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Builds the controls; CreateAsync awaits it before returning the form.
        /// </summary>
        private async Task InitializeAsync()
        {
            await LoadParameterControlsAsync();
        }

        /// <summary>
        /// Applies pending automatic scaling, which reaches ScaleControl and updates
        /// effectiveScaleFactor for sizes computed afterwards.
        /// </summary>
        private void OnLoad(object sender, EventArgs e)
        {
            this.PerformAutoScale();
        }
    }
}
