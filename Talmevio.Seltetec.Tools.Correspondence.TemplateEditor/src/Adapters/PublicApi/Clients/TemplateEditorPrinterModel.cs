/*
 * Wraps one printer name for JSON exchange. A null name is left out when the object is written.
 */
using System.Text.Json.Serialization;


namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients
{
    public class TemplateEditorPrinterModel
    {
        [JsonPropertyName("printerName")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public string PrinterName { get; set; }
    
    }
}
