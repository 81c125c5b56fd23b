/*
 * Wraps one offline template's details as an entry for a list.
 */
using System.Windows.Forms;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Promotion
{
    class OfflineTemplateListItem 
    {
        public IOfflineTemplateInfo OfflineTemplate { get; set; }        
    }
}
