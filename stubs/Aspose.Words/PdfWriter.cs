// Part of the renderer stand-in: writes lines of text as a minimal PDF 1.4 file in Helvetica,
// A4 pages, long lines wrapped at word breaks.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Aspose.Words
{
    internal static class PdfWriter
    {
        private const int LinesPerPage = 60;
        /// <summary>
        /// Wrapping counts characters rather than measured glyph widths, so a line of wide letters
        /// can run past the right margin, where Aspose.Words lays text out to fit the page.
        /// </summary>
        private const int CharactersPerLine = 95;

        public static byte[] Write(IEnumerable<string> paragraphs)
        {
            List<string> lines = new List<string>();
            foreach (string paragraph in paragraphs)
                lines.AddRange(Wrap(paragraph));

            List<string> pages = new List<string>();
            for (int first = 0; first == 0 || first < lines.Count; first += LinesPerPage)
            {
                // Every page is A4 in Helvetica 10 pt whatever the document's page setup and
                // fonts, which Aspose.Words would follow.
                var content = new StringBuilder("BT /F1 10 Tf 12 TL 50 800 Td\n");
                for (int index = first; index < lines.Count && index < first + LinesPerPage; index++)
                    content.Append('(').Append(Escape(lines[index])).Append(") Tj T*\n");
                pages.Add(content.Append("ET").ToString());
            }

            // Objects: 1 catalog, 2 page tree, 3 font, then a page and its content stream per page.
            var objects = new List<string>
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                null,
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>"
            };
            var kids = new StringBuilder();
            foreach (string content in pages)
            {
                int pageObject = objects.Count + 1;
                kids.Append(pageObject).Append(" 0 R ");
                objects.Add($"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents {pageObject + 1} 0 R >>");
                objects.Add($"<< /Length {Latin1.GetByteCount(content)} >>\nstream\n{content}\nendstream");
            }
            objects[1] = $"<< /Type /Pages /Kids [{kids.ToString().Trim()}] /Count {pages.Count} >>";

            using (var output = new MemoryStream())
            {
                var offsets = new List<long>();
                WriteText(output, "%PDF-1.4\n");
                for (int index = 0; index < objects.Count; index++)
                {
                    offsets.Add(output.Position);
                    WriteText(output, $"{index + 1} 0 obj\n{objects[index]}\nendobj\n");
                }

                long xref = output.Position;
                var table = new StringBuilder($"xref\n0 {objects.Count + 1}\n0000000000 65535 f \n");
                foreach (long offset in offsets)
                    table.Append(offset.ToString("D10", CultureInfo.InvariantCulture)).Append(" 00000 n \n");
                table.Append($"trailer\n<< /Size {objects.Count + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
                WriteText(output, table.ToString());
                return output.ToArray();
            }
        }

        private static readonly Encoding Latin1 = Encoding.GetEncoding("ISO-8859-1");

        private static void WriteText(Stream output, string text)
        {
            byte[] bytes = Latin1.GetBytes(text);
            output.Write(bytes, 0, bytes.Length);
        }

        private static IEnumerable<string> Wrap(string paragraph)
        {
            if (paragraph.Length == 0)
                yield return paragraph;
            while (paragraph.Length > 0)
            {
                int length = paragraph.Length;
                if (length > CharactersPerLine)
                {
                    int space = paragraph.LastIndexOf(' ', CharactersPerLine);
                    length = space > 0 ? space + 1 : CharactersPerLine;
                }
                yield return paragraph.Substring(0, length).TrimEnd();
                paragraph = paragraph.Substring(length);
            }
        }

        /// <summary>
        /// Escapes the string delimiters and replaces what Latin-1 cannot hold with '?'.
        /// </summary>
        private static string Escape(string line)
        {
            var escaped = new StringBuilder();
            foreach (char character in line)
            {
                if (character == '(' || character == ')' || character == '\\')
                    escaped.Append('\\').Append(character);
                else
                    escaped.Append(character < 32 || character > 255 ? '?' : character);
            }
            return escaped.ToString();
        }
    }
}
