/*
 * Merge field display formats: currency plus four date layouts.
 */
namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Utility
{
    public enum MergeFieldFormatType
    {
        Currency,
        LongDayMonthYear,
        LongMonthDayYear,
        ShortMonthDay4Year,
        ShortMonthDay2Year
    }
}
