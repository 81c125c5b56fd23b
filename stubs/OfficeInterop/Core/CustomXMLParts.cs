// Stand-in for Office's custom XML part interop interfaces (Microsoft.Office.Core): CustomXMLParts, CustomXMLPart.
using System.Collections;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Core
{
    /// <summary>
    /// Office's CustomXMLParts also has Add and SelectByID, which this stub lacks.
    /// </summary>
    [ComImport, Guid("6C3E1A10-5D1B-4F5E-9A0B-3B1F7E0A0107")]
    public interface CustomXMLParts : IEnumerable
    {
        int Count { get; }

        CustomXMLPart this[[In] object Index] { get; }

        CustomXMLParts SelectByNamespace([In] string NamespaceURI);
    }

    [ComImport, Guid("6C3E1A10-5D1B-4F5E-9A0B-3B1F7E0A0108")]
    public interface CustomXMLPart
    {
        string XML { get; }

        void Delete();
    }
}
