// Stands in for the back end's correspondence renderer: merges the MERGEFIELDs of a .docx template with
// merge data, repeating each TableStart:X ... TableEnd:X region (whole paragraphs) once per row of table X.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace FacadeServer
{
    public static class TemplateRenderer
    {
        private static readonly XNamespace W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";

        /// <summary>
        /// A document that is not a .docx (a legacy .doc) is returned as stored. Fields whose name the
        /// data does not hold are left in place.
        /// </summary>
        public static byte[] Merge(byte[] template, DataSet data)
        {
            if (template.Length < 2 || template[0] != 'P' || template[1] != 'K')
            {
                return template;
            }

            MemoryStream stream = new MemoryStream();
            stream.Write(template, 0, template.Length);
            using (Package package = Package.Open(stream, FileMode.Open, FileAccess.ReadWrite))
            {
                PackagePart part = package.GetPart(new Uri("/word/document.xml", UriKind.Relative));
                XDocument document;
                using (Stream partStream = part.GetStream(FileMode.Open, FileAccess.Read))
                {
                    document = XDocument.Load(partStream);
                }

                foreach (XElement paragraph in document.Descendants(W + "p").ToList())
                {
                    SimplifyFields(paragraph);
                }

                MergeRegions(document.Root, data);
                Fill(document.Root, name => data.Tables.Cast<DataTable>()
                    .Where(table => table.Columns.Contains(name) && table.Rows.Count > 0)
                    .Select(table => table.Rows[0][name]).FirstOrDefault());
                using (Stream partStream = part.GetStream(FileMode.Create, FileAccess.Write))
                {
                    document.Save(partStream);
                }
            }

            return stream.ToArray();
        }

        /// <summary>
        /// Turns each complex field of a paragraph (runs from a "begin" to an "end" field character) into
        /// the simple field that holds the same instruction and result runs.
        /// </summary>
        private static void SimplifyFields(XElement paragraph)
        {
            List<XElement> runs = paragraph.Elements(W + "r").ToList();
            for (int begin = 0; begin < runs.Count; begin++)
            {
                if (FieldCharacter(runs[begin]) != "begin")
                {
                    continue;
                }

                int end = runs.FindIndex(begin, run => FieldCharacter(run) == "end");
                if (end < 0)
                {
                    return;
                }

                List<XElement> span = runs.GetRange(begin, end - begin + 1);
                int separate = span.FindIndex(run => FieldCharacter(run) == "separate");
                string instruction = string.Concat(span.Take(separate < 0 ? span.Count : separate).Select(run => (string)run.Element(W + "instrText")));
                IEnumerable<XElement> result = separate < 0 ? Enumerable.Empty<XElement>() : span.Skip(separate + 1).Take(span.Count - separate - 2).Select(run => new XElement(run));
                runs[begin].AddBeforeSelf(new XElement(W + "fldSimple", new XAttribute(W + "instr", instruction), result));
                span.ForEach(run => run.Remove());
                begin = end;
            }
        }

        private static string FieldCharacter(XElement run)
        {
            return (string)run.Element(W + "fldChar")?.Attribute(W + "fldCharType");
        }

        private static void MergeRegions(XElement root, DataSet data)
        {
            foreach (XElement start in root.Descendants(W + "fldSimple").Where(field => FieldName(field, out _)?.StartsWith("TableStart:", StringComparison.OrdinalIgnoreCase) == true).ToList())
            {
                if (start.Parent == null)
                {
                    continue;
                }

                string tableName = FieldName(start, out _).Substring("TableStart:".Length);
                XElement first = start.Ancestors(W + "p").First();
                XElement last = new[] { first }.Concat(first.ElementsAfterSelf()).FirstOrDefault(paragraph =>
                    paragraph.Descendants(W + "fldSimple").Any(field => string.Equals(FieldName(field, out _), "TableEnd:" + tableName, StringComparison.OrdinalIgnoreCase)));
                if (last == null)
                {
                    continue;
                }

                List<XElement> block = last == first ? new List<XElement> { first } : new[] { first }.Concat(first.ElementsAfterSelf().TakeWhile(paragraph => paragraph != last)).Concat(new[] { last }).ToList();
                foreach (XElement field in block.SelectMany(paragraph => paragraph.Descendants(W + "fldSimple"))
                    .Where(field => string.Equals(FieldName(field, out _), "TableStart:" + tableName, StringComparison.OrdinalIgnoreCase) || string.Equals(FieldName(field, out _), "TableEnd:" + tableName, StringComparison.OrdinalIgnoreCase)).ToList())
                {
                    field.Remove();
                }

                foreach (DataRow row in data.Tables[tableName]?.Rows.Cast<DataRow>() ?? Enumerable.Empty<DataRow>())
                {
                    foreach (XElement paragraph in block)
                    {
                        XElement copy = new XElement(paragraph);
                        Fill(copy, name => row.Table.Columns.Contains(name) ? row[name] : null);
                        first.AddBeforeSelf(copy);
                    }
                }

                block.ForEach(paragraph => paragraph.Remove());
            }
        }

        /// <summary>
        /// Replaces each MERGEFIELD with a run of its value, formatted by a \@ or \# switch.
        /// </summary>
        private static void Fill(XElement element, Func<string, object> value)
        {
            foreach (XElement field in element.Descendants(W + "fldSimple").ToList())
            {
                string name = FieldName(field, out string format);
                object fieldValue = name == null ? null : value(name);
                if (fieldValue == null)
                {
                    continue;
                }

                string text = fieldValue is IFormattable formattable && format.Length > 0 ? formattable.ToString(format, null) : Convert.ToString(fieldValue);
                field.ReplaceWith(new XElement(W + "r", field.Descendants(W + "rPr").FirstOrDefault(), new XElement(W + "t", new XAttribute(XNamespace.Xml + "space", "preserve"), text)));
            }
        }

        private static string FieldName(XElement field, out string format)
        {
            Match match = Regex.Match((string)field.Attribute(W + "instr") ?? "", @"^\s*MERGEFIELD\s+(""[^""]*""|\S+)(.*)$", RegexOptions.IgnoreCase);
            format = Regex.Match(match.Groups[2].Value, @"\\[@#]\s*""?([^""\\]*)").Groups[1].Value.Trim();
            return match.Success ? match.Groups[1].Value.Trim('"') : null;
        }
    }
}
