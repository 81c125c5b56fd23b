// Stand-in for the renderer's document: reads the paragraph text of a .docx (WordprocessingML)
// and saves it as a plain PDF, one line of text per paragraph.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Aspose.Words
{
    public class Document
    {
        private const string OfficeDocumentRelationship = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument";
        private static readonly XNamespace W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
        private readonly List<string> paragraphs = new List<string>();

        /// <summary>
        /// Reads only the paragraph text of an OOXML package's main part, with tabs as four spaces,
        /// unlike Aspose.Words, which loads many formats along with their formatting.
        /// </summary>
        public Document(Stream stream)
        {
            using (Package package = Package.Open(stream, FileMode.Open, FileAccess.Read))
            {
                PackageRelationship relationship = package.GetRelationshipsByType(OfficeDocumentRelationship).First();
                Uri partUri = PackUriHelper.ResolvePartUri(new Uri("/", UriKind.Relative), relationship.TargetUri);
                XDocument body;
                using (Stream partStream = package.GetPart(partUri).GetStream(FileMode.Open, FileAccess.Read))
                {
                    body = XDocument.Load(partStream);
                }

                foreach (XElement paragraph in body.Descendants(W + "p"))
                {
                    var text = new StringBuilder();
                    foreach (XElement element in paragraph.Descendants())
                    {
                        if (element.Name == W + "t")
                            text.Append(element.Value);
                        else if (element.Name == W + "tab")
                            text.Append("    ");
                    }
                    paragraphs.Add(text.ToString());
                }
            }
        }

        /// <summary>
        /// saveFormat is ignored and a plain PDF is always written, unlike Aspose.Words, which
        /// saves in the format asked for.
        /// </summary>
        public void Save(string fileName, SaveFormat saveFormat)
        {
            File.WriteAllBytes(fileName, PdfWriter.Write(paragraphs));
        }
    }
}
