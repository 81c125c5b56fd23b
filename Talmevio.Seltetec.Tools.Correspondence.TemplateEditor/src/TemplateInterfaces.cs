/*
 * Declares the distribution method choices and the contracts for a template's business attributes
 * and for a template record with its merge data and last-used parameters. It also declares an
 * assembly-internal task pane that exposes the editor and the current template.
 */
using System;
using System.Data;
using System.Drawing;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Utility;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor
{
    /// <summary>
    /// Members take implicit values Print = 0, Email = 1 and History = 2, so
    /// default(DistributionMethodType) is Print.
    /// </summary>
    public enum DistributionMethodType
    {
        Print,
        Email,
        History
    }


    public interface ITemplateBusinessAttributes
    {
        string SeltetecDataSetID { get; set; }
        Guid DocumentKey { get; set; }
        bool ExternalFlag { get; set; }
        bool ReturnExpectedFlag { get; set; }
        int ReturnDays { get; set; }
        bool Populated { get; set; }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public interface ITemplateRecord
    {
        string DataContract { get; set; }
        string Description { get; set; }
        string Name { get; set; }
        int RetainHours { get; set; }
        bool SystemFlag { get; set; }
        Guid TemplateID { get; set; }
        Guid DocumentKey { get; set; }
        string LastUsedDataContract { get; set; }
        DynamicUIParameterList<DynamicUIParameter> LastUsedParameters { get; set; }
        DataSet MergeDatabase { get; set; }
        event EventHandler Updated;
    }

    /// <summary>
    /// Internal, so only code in this assembly can implement or consume it.
    /// </summary>
    internal interface ITemplateTaskPane
    {
        TemplateEditor TemplateEditor { get; set; }
        ITemplateRecord CurrentTemplate { get; set; }
        SizeF EffectiveScaleFactor { get; }
        void Close();
    }
}
