/*
 * A plain, fully settable implementation of ITemplateBusinessAttributes, holding a document key, a
 * data set ID, external and return-expected flags, a return day count and a Populated flag.
 */
using System;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor
{
    public class TemplateBusinessAttributes : ITemplateBusinessAttributes
    {
        public Guid DocumentKey { get; set; }
        public string SeltetecDataSetID { get; set; }
        public bool ExternalFlag { get; set; }
        public bool ReturnExpectedFlag { get; set; }
        public int ReturnDays { get; set; }
        public bool Populated { get; set; }
    }
}
