// Stand-in for Word's .docx reading and writing: the body's paragraphs and merge fields, custom properties, custom XML parts and settings, through System.IO.Packaging.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace WordHost.Model
{
    /// <summary>
    /// Opens a copy of a package in memory; ToArray closes it and returns the changed bytes.
    /// </summary>
    internal class DocxPackage : IDisposable
    {
        private const string RelationshipsRoot = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/";
        private const string CustomPropertiesType = "application/vnd.openxmlformats-officedocument.custom-properties+xml";
        private static readonly XNamespace W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
        private static readonly XNamespace CustomProperties = "http://schemas.openxmlformats.org/officeDocument/2006/custom-properties";
        private static readonly XNamespace VariantTypes = "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes";
        private readonly MemoryStream stream = new MemoryStream();
        private readonly Package package;
        private readonly PackagePart mainPart;

        public DocxPackage(byte[] bytes)
        {
            stream.Write(bytes, 0, bytes.Length);
            package = Package.Open(stream, FileMode.Open, FileAccess.ReadWrite);
            PackageRelationship main = package.GetRelationshipsByType(RelationshipsRoot + "officeDocument").FirstOrDefault()
                ?? throw new InvalidDataException("The file is not a Word document.");
            mainPart = package.GetPart(PackUriHelper.ResolvePartUri(new Uri("/", UriKind.Relative), main.TargetUri));
        }

        /// <summary>
        /// An empty document in Word 2013's compatibility mode (15).
        /// </summary>
        public static byte[] CreateBlank()
        {
            using (var memory = new MemoryStream())
            {
                using (Package blank = Package.Open(memory, FileMode.Create, FileAccess.ReadWrite))
                {
                    PackagePart document = blank.CreatePart(new Uri("/word/document.xml", UriKind.Relative), "application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml");
                    Save(document, new XElement(W + "document", new XAttribute(XNamespace.Xmlns + "w", W), new XElement(W + "body", new XElement(W + "p"), new XElement(W + "sectPr"))));
                    blank.CreateRelationship(document.Uri, TargetMode.Internal, RelationshipsRoot + "officeDocument");
                    PackagePart settings = blank.CreatePart(new Uri("/word/settings.xml", UriKind.Relative), "application/vnd.openxmlformats-officedocument.wordprocessingml.settings+xml");
                    Save(settings, new XElement(W + "settings", new XAttribute(XNamespace.Xmlns + "w", W), new XElement(W + "compat", new XElement(W + "compatSetting", new XAttribute(W + "name", "compatibilityMode"), new XAttribute(W + "uri", "http://schemas.microsoft.com/office/word"), new XAttribute(W + "val", "15")))));
                    document.CreateRelationship(new Uri("settings.xml", UriKind.Relative), TargetMode.Internal, RelationshipsRoot + "settings");
                }

                return memory.ToArray();
            }
        }

        /// <summary>
        /// Reads the text of the body's paragraphs (table cells included), '\r' between them. A
        /// MERGEFIELD, simple or complex, becomes a field over its result text; other fields leave
        /// only their result.
        /// </summary>
        public void ReadBody(WordDocument document, StringBuilder text, List<WordField> fields)
        {
            XElement body = Load(mainPart).Element(W + "body");
            var reader = new FieldReader(document, text, fields);
            foreach (XElement paragraph in body.Descendants(W + "p").Where(p => !p.Ancestors(W + "p").Any()))
            {
                if (paragraph != body.Descendants(W + "p").First())
                {
                    // Only '\r' is added, and only between paragraphs. Word's document text ends
                    // with a final paragraph mark and ends each table cell with '\r' followed by
                    // '\a', so text read here is shorter than Word's for the same body.
                    text.Append('\r');
                }

                reader.Read(paragraph);
            }
        }

        public List<WordCustomXmlPart> ReadCustomXmlParts(WordDocument document)
        {
            var parts = new List<WordCustomXmlPart>();
            foreach (PackageRelationship relationship in mainPart.GetRelationshipsByType(RelationshipsRoot + "customXml"))
            {
                Uri partUri = PackUriHelper.ResolvePartUri(mainPart.Uri, relationship.TargetUri);
                if (package.PartExists(partUri))
                {
                    string xml;
                    using (var reader = new StreamReader(package.GetPart(partUri).GetStream(FileMode.Open, FileAccess.Read)))
                    {
                        xml = reader.ReadToEnd();
                    }

                    parts.Add(new WordCustomXmlPart(document, partUri, relationship.Id, xml, XDocument.Parse(xml).Root.Name.NamespaceName));
                }
            }

            return parts;
        }

        public List<KeyValuePair<string, object>> ReadCustomProperties()
        {
            PackagePart part = CustomPropertiesPart();
            if (part == null)
            {
                return new List<KeyValuePair<string, object>>();
            }

            return Load(part).Elements(CustomProperties + "property")
                .Select(p => new KeyValuePair<string, object>((string)p.Attribute("name"), ReadVariant(p.Elements().FirstOrDefault())))
                .ToList();
        }

        /// <summary>
        /// A document that names no compatibility mode is a Word 2007 one (12).
        /// </summary>
        public int ReadCompatibilityMode()
        {
            PackageRelationship settings = mainPart.GetRelationshipsByType(RelationshipsRoot + "settings").FirstOrDefault();
            XAttribute mode = settings == null ? null : Load(package.GetPart(PackUriHelper.ResolvePartUri(mainPart.Uri, settings.TargetUri)))
                .Descendants(W + "compatSetting").Where(s => (string)s.Attribute(W + "name") == "compatibilityMode").Select(s => s.Attribute(W + "val")).FirstOrDefault();
            return mode == null ? 12 : int.Parse(mode.Value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Replaces the body with plain paragraphs, merge fields as simple fields; the last section
        /// properties are kept, formatting and tables are not.
        /// </summary>
        public void WriteBody(string text, List<WordField> fields)
        {
            XElement root = Load(mainPart);
            XElement body = root.Element(W + "body");
            XElement section = body.Elements(W + "sectPr").LastOrDefault();
            body.RemoveNodes();
            var paragraph = new XElement(W + "p");
            body.Add(paragraph);
            List<WordField> ordered = fields.OrderBy(f => f.Start).ToList();
            int next = 0;
            int position = 0;
            while (position < text.Length)
            {
                while (next < ordered.Count && ordered[next].Start < position)
                {
                    next++;
                }

                if (next < ordered.Count && ordered[next].Start == position)
                {
                    WordField field = ordered[next++];
                    paragraph.Add(new XElement(W + "fldSimple", new XAttribute(W + "instr", field.CodeText), Run(text.Substring(field.Start, field.Length))));
                    position = field.End;
                }
                else if (text[position] == '\r')
                {
                    paragraph = new XElement(W + "p");
                    body.Add(paragraph);
                    position++;
                }
                else
                {
                    int stop = text.IndexOf('\r', position);
                    stop = Math.Min(stop < 0 ? text.Length : stop, next < ordered.Count ? ordered[next].Start : text.Length);
                    paragraph.Add(Run(text.Substring(position, stop - position)));
                    position = stop;
                }
            }

            body.Add(section);
            Save(mainPart, root);
        }

        public void WriteCustomProperties(List<KeyValuePair<string, object>> properties)
        {
            PackagePart part = CustomPropertiesPart();
            if (part == null)
            {
                if (properties.Count == 0)
                {
                    return;
                }

                part = package.CreatePart(new Uri("/docProps/custom.xml", UriKind.Relative), CustomPropertiesType);
                package.CreateRelationship(part.Uri, TargetMode.Internal, RelationshipsRoot + "custom-properties");
            }

            int propertyId = 2;
            Save(part, new XElement(CustomProperties + "Properties", new XAttribute(XNamespace.Xmlns + "vt", VariantTypes),
                properties.Select(p => new XElement(CustomProperties + "property",
                    new XAttribute("fmtid", "{D5CDD505-2E9C-101B-9397-08002B2CF9AE}"),
                    new XAttribute("pid", propertyId++),
                    new XAttribute("name", p.Key),
                    WriteVariant(p.Value)))));
        }

        public void DeleteCustomXmlParts(List<WordCustomXmlPart> parts)
        {
            foreach (WordCustomXmlPart part in parts)
            {
                mainPart.DeleteRelationship(part.RelationshipId);
                package.DeletePart(part.PartUri);
            }
        }

        public byte[] ToArray()
        {
            package.Close();
            return stream.ToArray();
        }

        public void Dispose()
        {
            ((IDisposable)package).Dispose();
        }

        private PackagePart CustomPropertiesPart()
        {
            PackageRelationship relationship = package.GetRelationshipsByType(RelationshipsRoot + "custom-properties").FirstOrDefault();
            return relationship == null ? null : package.GetPart(PackUriHelper.ResolvePartUri(new Uri("/", UriKind.Relative), relationship.TargetUri));
        }

        private static object ReadVariant(XElement value)
        {
            switch (value?.Name.LocalName)
            {
                case null:
                    return string.Empty;
                case "bool":
                    return value.Value == "1" || value.Value.Equals("true", StringComparison.OrdinalIgnoreCase);
                case "i4":
                case "int":
                    return int.Parse(value.Value, CultureInfo.InvariantCulture);
                case "r8":
                    return double.Parse(value.Value, CultureInfo.InvariantCulture);
                case "filetime":
                    return DateTime.Parse(value.Value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
                default:
                    return value.Value;
            }
        }

        private static XElement WriteVariant(object value)
        {
            switch (value)
            {
                case bool flag:
                    return new XElement(VariantTypes + "bool", flag ? "true" : "false");
                case int number:
                    return new XElement(VariantTypes + "i4", number.ToString(CultureInfo.InvariantCulture));
                case double number:
                    return new XElement(VariantTypes + "r8", number.ToString("R", CultureInfo.InvariantCulture));
                case DateTime date:
                    return new XElement(VariantTypes + "filetime", date.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture));
                default:
                    return new XElement(VariantTypes + "lpwstr", Convert.ToString(value, CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// One run for a piece of text, with tabs and line breaks ('\v') as their own elements.
        /// </summary>
        private static XElement Run(string text)
        {
            var run = new XElement(W + "r");
            foreach (string piece in System.Text.RegularExpressions.Regex.Split(text, "([\t\v])"))
            {
                run.Add(piece == "\t" ? new XElement(W + "tab") : piece == "\v" ? new XElement(W + "br") : piece.Length == 0 ? null : new XElement(W + "t", new XAttribute(XNamespace.Xml + "space", "preserve"), piece));
            }

            return run;
        }

        private static XElement Load(PackagePart part)
        {
            using (Stream partStream = part.GetStream(FileMode.Open, FileAccess.Read))
            {
                return XElement.Load(partStream);
            }
        }

        private static void Save(PackagePart part, XElement root)
        {
            using (Stream partStream = part.GetStream(FileMode.Create, FileAccess.Write))
            {
                root.Save(partStream);
            }
        }

        /// <summary>
        /// Walks a paragraph's runs in order, following fields (begin, code, separate, result,
        /// end) across runs; fields inside a field's code or result belong to the outer one.
        /// </summary>
        private class FieldReader
        {
            private readonly WordDocument document;
            private readonly StringBuilder text;
            private readonly List<WordField> fields;
            private readonly StringBuilder code = new StringBuilder();
            private int depth;
            private bool inResult;
            private int resultStart;

            public FieldReader(WordDocument document, StringBuilder text, List<WordField> fields)
            {
                this.document = document;
                this.text = text;
                this.fields = fields;
            }

            public void Read(XElement element)
            {
                foreach (XElement child in element.Elements())
                {
                    switch (child.Name == W + "instrText" ? "instrText" : child.Name.Namespace == W ? child.Name.LocalName : null)
                    {
                        case "t":
                            Append(child.Value);
                            break;
                        case "tab":
                            Append("\t");
                            break;
                        case "br":
                        case "cr":
                            Append("\v");
                            break;
                        case "instrText":
                            if (depth == 1 && !inResult)
                            {
                                code.Append(child.Value);
                            }

                            break;
                        case "fldChar":
                            string type = (string)child.Attribute(W + "fldCharType");
                            if (type == "begin")
                            {
                                Begin(null);
                            }
                            else if (type == "separate" && depth == 1)
                            {
                                inResult = true;
                                resultStart = text.Length;
                            }
                            else if (type == "end")
                            {
                                End();
                            }

                            break;
                        case "fldSimple":
                            Begin((string)child.Attribute(W + "instr"));
                            inResult = depth == 1 || inResult;
                            resultStart = depth == 1 ? text.Length : resultStart;
                            Read(child);
                            End();
                            break;
                        case "r":
                        case "hyperlink":
                        case "ins":
                        case "smartTag":
                        case "sdt":
                        case "sdtContent":
                        case "customXml":
                        case "moveTo":
                            Read(child);
                            break;
                    }
                }
            }

            private void Append(string value)
            {
                if (depth == 0 || inResult)
                {
                    text.Append(value);
                }
            }

            private void Begin(string simpleCode)
            {
                if (++depth == 1)
                {
                    code.Clear().Append(simpleCode);
                    inResult = false;
                    resultStart = text.Length;
                }
            }

            private void End()
            {
                if (depth-- != 1)
                {
                    return;
                }

                string fieldCode = code.ToString();
                if (WordField.IsMergeField(fieldCode))
                {
                    if (text.Length == resultStart)
                    {
                        text.Append(WordField.ResultOf(fieldCode));
                    }

                    fields.Add(new WordField(document, resultStart, text.Length - resultStart, fieldCode));
                }

                inResult = false;
            }
        }
    }
}
