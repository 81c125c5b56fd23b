// Stand-in for a Word document: text with merge fields over a .docx package, custom properties and XML parts, protection, save, close and compare.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;

namespace WordHost.Model
{
    /// <summary>
    /// The text is kept as Word's Range.Text shows it: paragraphs end with '\r', and a merge field
    /// takes the characters of its result, e.g. «Name». The package the document was read from is
    /// kept, so a save rewrites only the body (when edited), the custom properties and the deleted
    /// custom XML parts, and every other part stays as it was.
    /// </summary>
    public class WordDocument : Document, IPersistFile
    {
        private const int FormatXmlDocument = 12;
        private readonly object sync = new object();
        private readonly WordApplication application;
        private readonly StringBuilder text = new StringBuilder();
        private readonly List<WordField> fields = new List<WordField>();
        private readonly List<WordCustomXmlPart> xmlParts;
        private readonly List<WordCustomXmlPart> deletedXmlParts = new List<WordCustomXmlPart>();
        private readonly WordCustomProperties customProperties;
        private readonly WordMailMerge mailMerge = new WordMailMerge();
        private byte[] package;
        private string fullName;
        private string name;
        private bool contentChanged;
        private bool closed;
        private int saveFormat = FormatXmlDocument;
        private WdProtectionType protectionType = WdProtectionType.wdNoProtection;
        private string protectionPassword;

        internal WordDocument(WordApplication application, byte[] package, string fullName, string name)
        {
            this.application = application;
            this.package = package;
            this.fullName = fullName;
            this.name = name ?? NameOf(fullName);
            using (var reader = new DocxPackage(package))
            {
                reader.ReadBody(this, text, fields);
                xmlParts = reader.ReadCustomXmlParts(this);
                customProperties = new WordCustomProperties(reader.ReadCustomProperties());
                CompatibilityMode = reader.ReadCompatibilityMode();
            }

            Saved = true;
        }

        public WordWindow Window { get; internal set; }

        public string Name => name;

        public string FullName => fullName ?? name;

        public bool Saved { get; set; }

        public int SaveFormat => saveFormat;

        public int CompatibilityMode { get; private set; }

        public WdProtectionType ProtectionType => protectionType;

        /// <summary>
        /// The whole text, paragraphs separated by '\r'.
        /// </summary>
        public string Text
        {
            get { lock (sync) return text.ToString(); }
        }

        public Window ActiveWindow => Window ?? throw new COMException("The object has been deleted.");

        public MailMerge MailMerge => mailMerge;

        public Fields Fields => new WordFields(this, 0, int.MaxValue);

        public CustomXMLParts CustomXMLParts
        {
            get { lock (sync) return new WordCustomXmlParts(xmlParts.ToList()); }
        }

        public object CustomDocumentProperties => customProperties.ComObject;

        public Range Range(ref object Start, ref object End)
        {
            int start = Start is Missing || Start == null ? 0 : Convert.ToInt32(Start);
            int end = End is Missing || End == null ? Length : Convert.ToInt32(End);
            return new WordRange(this, start, end);
        }

        public void Activate()
        {
            if (Window != null)
            {
                application.Activate(Window);
            }
        }

        public void Save()
        {
            SaveCommand(false);
        }

        /// <summary>
        /// Word's Save and Save As commands: DocumentBeforeSave first, then the Save As dialog when
        /// asked for (or when the document has never been saved), else the file is written.
        /// </summary>
        public void SaveCommand(bool saveAs)
        {
            bool saveAsUI = saveAs || fullName == null;
            if (application.RaiseDocumentBeforeSave(this, ref saveAsUI))
            {
                return;
            }

            if (saveAsUI)
            {
                Activate();
                application.ShowDialog(WdWordDialog.wdDialogFileSaveAs, true);
            }
            else
            {
                WriteFile(fullName, true);
            }
        }

        public void SaveAs(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password, ref object AddToRecentFiles, ref object WritePassword, ref object ReadOnlyRecommended, ref object EmbedTrueTypeFonts, ref object SaveNativePictureFormat, ref object SaveFormsData, ref object SaveAsAOCELetter, ref object Encoding, ref object InsertLineBreaks, ref object AllowSubstitutions, ref object LineEnding, ref object AddBiDiMarks)
        {
            object compatibilityMode = Missing.Value;
            SaveAs2(ref FileName, ref FileFormat, ref LockComments, ref Password, ref AddToRecentFiles, ref WritePassword, ref ReadOnlyRecommended, ref EmbedTrueTypeFonts, ref SaveNativePictureFormat, ref SaveFormsData, ref SaveAsAOCELetter, ref Encoding, ref InsertLineBreaks, ref AllowSubstitutions, ref LineEnding, ref AddBiDiMarks, ref compatibilityMode);
        }

        public void SaveAs2(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password, ref object AddToRecentFiles, ref object WritePassword, ref object ReadOnlyRecommended, ref object EmbedTrueTypeFonts, ref object SaveNativePictureFormat, ref object SaveFormsData, ref object SaveAsAOCELetter, ref object Encoding, ref object InsertLineBreaks, ref object AllowSubstitutions, ref object LineEnding, ref object AddBiDiMarks, ref object CompatibilityMode)
        {
            bool saveAsUI = false;
            if (application.RaiseDocumentBeforeSave(this, ref saveAsUI))
            {
                return;
            }

            if (!(FileFormat is Missing) && FileFormat != null)
            {
                int format = Convert.ToInt32(FileFormat);
                saveFormat = format == (int)WdSaveFormat.wdFormatDocumentDefault ? FormatXmlDocument : format;
            }

            if (!(CompatibilityMode is Missing) && CompatibilityMode != null)
            {
                this.CompatibilityMode = Convert.ToInt32(CompatibilityMode);
            }

            // Whatever FileFormat was given, the bytes are always a .docx package. Password,
            // WritePassword, ReadOnlyRecommended and the other options are ignored, whereas Word
            // writes the requested format and applies those settings.
            WriteFile(FileName is Missing || FileName == null ? FullName : Convert.ToString(FileName), true);
        }

        /// <summary>
        /// Writes the document as a .docx without raising any event (what the Save As dialog does
        /// once the user has chosen a file). With rename, the document takes the file's name.
        /// </summary>
        public void WriteFile(string fileName, bool rename)
        {
            byte[] bytes;
            lock (sync)
            {
                using (var writer = new DocxPackage(package))
                {
                    if (contentChanged)
                    {
                        writer.WriteBody(text.ToString(), fields);
                    }

                    writer.WriteCustomProperties(customProperties.Snapshot());
                    writer.DeleteCustomXmlParts(deletedXmlParts);
                    bytes = writer.ToArray();
                }

                package = bytes;
                contentChanged = false;
                deletedXmlParts.Clear();
            }

            File.WriteAllBytes(fileName, bytes);
            if (rename)
            {
                fullName = fileName;
                name = NameOf(fileName);
                Saved = true;
                application.OnChanged();
            }
        }

        /// <summary>
        /// Word's Print command up to the printer: DocumentBeforePrint, and true when nobody
        /// cancelled it.
        /// </summary>
        public bool PrintOut()
        {
            // Nothing is sent to a printer, and the result only says whether a handler cancelled.
            // Word's PrintOut prints the document and returns nothing.
            return !application.RaiseDocumentBeforePrint(this);
        }

        /// <summary>
        /// DocumentBeforeClose may cancel, and its handlers may close this document themselves;
        /// the close then ends quietly.
        /// </summary>
        public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            if (closed || application.RaiseDocumentBeforeClose(this) || closed)
            {
                return;
            }

            // WdSaveOptions: 0 discards, -1 saves, -2 (or nothing given) asks.
            int saveOption = SaveChanges is Missing || SaveChanges == null ? -2 : Convert.ToInt32(SaveChanges);
            bool? save = saveOption == 0 || Saved ? false : saveOption == -2 ? application.SaveChangesPrompt?.Invoke(this) ?? false : true;
            if (save == null)
            {
                return;
            }

            if (save == true)
            {
                Save();
                if (!Saved)
                {
                    return;
                }
            }

            lock (sync)
            {
                if (closed)
                {
                    return;
                }

                closed = true;
            }

            WordWindow window = Window;
            Window = null;
            application.RemoveWindow(window);
        }

        public void Protect(WdProtectionType Type, ref object NoReset, ref object Password, ref object UseIRM, ref object EnforceStyleLock)
        {
            if (protectionType != WdProtectionType.wdNoProtection)
            {
                throw new COMException("The document is already protected.");
            }

            protectionPassword = Password as string ?? string.Empty;
            protectionType = Type;
            application.OnChanged();
        }

        public void Unprotect(ref object Password)
        {
            if (protectionType == WdProtectionType.wdNoProtection)
            {
                return;
            }

            if ((Password as string ?? string.Empty) != protectionPassword)
            {
                throw new COMException("The password is incorrect.");
            }

            protectionType = WdProtectionType.wdNoProtection;
            protectionPassword = null;
            application.OnChanged();
        }

        /// <summary>
        /// Opens a new document, "Compare Result N", listing this document's paragraphs against
        /// those of the named file: kept ones as they are, removed ones with "- ", added with "+ ".
        /// </summary>
        public void Compare(string Name, ref object AuthorName, ref object CompareTarget, ref object DetectFormatChanges, ref object IgnoreAllComparisonWarnings, ref object AddToRecentFiles, ref object RemovePersonalInformation, ref object RemoveDateAndTime)
        {
            // Word's Compare marks the differences as tracked revisions, down to single
            // characters. This stub writes a plain paragraph-by-paragraph listing and ignores
            // AuthorName, CompareTarget and the other options.
            string[] original = Text.Split('\r');
            string[] revised = new WordDocument(application, File.ReadAllBytes(Name), Name, null).Text.Split('\r');
            var common = new int[original.Length + 1, revised.Length + 1];
            for (int i = original.Length - 1; i >= 0; i--)
            {
                for (int j = revised.Length - 1; j >= 0; j--)
                {
                    common[i, j] = original[i] == revised[j] ? common[i + 1, j + 1] + 1 : Math.Max(common[i + 1, j], common[i, j + 1]);
                }
            }

            var result = new List<string>();
            int o = 0, r = 0;
            while (o < original.Length || r < revised.Length)
            {
                if (o < original.Length && r < revised.Length && original[o] == revised[r])
                {
                    result.Add(original[o++]);
                    r++;
                }
                else if (r < revised.Length && (o == original.Length || common[o, r + 1] >= common[o + 1, r]))
                {
                    result.Add("+ " + revised[r++]);
                }
                else
                {
                    result.Add("- " + original[o++]);
                }
            }

            application.AddCompareResult(DocxPackage.CreateBlank(), string.Join("\r", result));
        }

        void IPersistFile.GetClassID(out Guid pClassID)
        {
            pClassID = typeof(WordDocument).GUID;
        }

        int IPersistFile.IsDirty()
        {
            return Saved ? 1 : 0;
        }

        void IPersistFile.Load(string pszFileName, int dwMode)
        {
            throw new COMException("Load is not supported; open documents through Documents.Open.");
        }

        void IPersistFile.Save(string pszFileName, bool fRemember)
        {
            WriteFile(pszFileName ?? FullName, fRemember);
        }

        void IPersistFile.SaveCompleted(string pszFileName)
        {
        }

        void IPersistFile.GetCurFile(out string ppszFileName)
        {
            ppszFileName = FullName;
        }

        internal int Length
        {
            get { lock (sync) return text.Length; }
        }

        internal string GetText(int start, int end)
        {
            lock (sync)
            {
                start = Math.Max(0, Math.Min(start, text.Length));
                end = Math.Max(start, Math.Min(end, text.Length));
                return text.ToString(start, end - start);
            }
        }

        internal List<WordField> FieldsWithin(int start, int end)
        {
            lock (sync) return fields.Where(f => f.Start >= start && f.End <= end).OrderBy(f => f.Start).ToList();
        }

        /// <summary>
        /// Replaces [start, end) with value, which becomes a field when fieldCode is given. Fields
        /// the change cuts into become plain text; later fields and the selection move along.
        /// </summary>
        internal WordField Replace(int start, int end, string value, string fieldCode)
        {
            // Every edit is refused under any protection type. Word still allows some edits under
            // certain protections, such as tracked changes when only revisions are allowed, or
            // typing into form fields.
            if (protectionType != WdProtectionType.wdNoProtection)
            {
                throw new COMException("This method or property is not available because the document is locked for editing.");
            }

            WordField field = null;
            lock (sync)
            {
                start = Math.Max(0, Math.Min(start, text.Length));
                end = Math.Max(start, Math.Min(end, text.Length));
                value = value.Replace("\r\n", "\r").Replace('\n', '\r');
                text.Remove(start, end - start).Insert(start, value);
                int shift = value.Length - (end - start);
                fields.RemoveAll(f => f.Start < end && f.End > start);
                foreach (WordField later in fields.Where(f => f.Start >= end))
                {
                    later.Start += shift;
                }

                if (fieldCode != null)
                {
                    field = new WordField(this, start, value.Length, fieldCode);
                    fields.Add(field);
                }

                contentChanged = true;
                Saved = false;
            }

            Window?.WordSelection.Move(start, end, start + value.Length);
            application.OnChanged();
            return field;
        }

        internal void ReplaceAll(string value)
        {
            Replace(0, Length, value, null);
        }

        internal void SetFieldCode(WordField field, string code)
        {
            lock (sync)
            {
                field.CodeText = code;
                contentChanged = true;
                Saved = false;
            }
        }

        internal void DeleteXmlPart(WordCustomXmlPart part)
        {
            lock (sync)
            {
                if (xmlParts.Remove(part))
                {
                    deletedXmlParts.Add(part);
                }
            }
        }

        private static string NameOf(string fileName)
        {
            return fileName.Substring(fileName.LastIndexOfAny(new[] { '/', '\\' }) + 1);
        }
    }

    public class WordMailMerge : MailMerge
    {
        public WdMailMergeMainDocType MainDocumentType { get; set; } = WdMailMergeMainDocType.wdNotAMergeDocument;
    }
}
