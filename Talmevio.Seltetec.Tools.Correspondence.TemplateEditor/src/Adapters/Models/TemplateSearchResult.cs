/*
 * One template search hit. ToTemplateSearchResults fills everything except UserName.
 */
using System;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.Models
{
    public class TemplateSearchResult
    {
        public Guid TemplateId { get; set; }
        public string Name { get; set; }
        public int UserId { get; set; }
        public string UserName { get; set; }
        public DateTime CreationDate { get; set; }
    }
}
