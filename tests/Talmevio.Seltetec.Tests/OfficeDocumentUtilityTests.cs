/*
 * Checks OfficeDocumentUtility against documents opened through a WordHost.Model WordApplication.
 * One test writes a metadata part into the saved .docx file before Word opens it, then reads,
 * probes and removes that part through the open document. The other test sets, overwrites, reads
 * and removes custom properties. OpenBlankDocument is the shared entry point: it saves a blank
 * document to a new temp path, closes it, and passes the path to a callback that may change the
 * file. Only after the callback does it open the file, so the opened document carries the change.
 */
using System;
using System.IO;
using Microsoft.Office.Interop.Word;
using Talmevio.Seltetec.Document.OfficeInteroperability;
using WordHost.Model;
using Xunit;

namespace Talmevio.Seltetec.Tests
{
    /// <summary>
    /// Talmevio.Seltetec.Document.OfficeInteroperability's OfficeDocumentUtility on documents served by the Word stand-in.
    /// </summary>
    public class OfficeDocumentUtilityTests
    {
        private static Microsoft.Office.Interop.Word.Document OpenBlankDocument(WordApplication word, Action<string> beforeOpen)
        {
            object missing = Type.Missing;
            object path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".docx");
            Microsoft.Office.Interop.Word.Document blank = word.Documents.Add(ref missing, ref missing, ref missing, ref missing);
            blank.SaveAs2(ref path);
            // The blank is closed before the callback runs, so the file the callback rewrites is
            // not still held open as a Word document at the same time.
            blank.Close(WdSaveOptions.wdDoNotSaveChanges);
            beforeOpen((string)path);
            return word.Documents.Open(FileName: path);
        }

        [Fact]
        public void MetadataAddedToTheFileIsReadFoundAndRemovedThroughTheOpenDocument()
        {
            Microsoft.Office.Interop.Word.Document document = OpenBlankDocument(new WordApplication(), path =>
            {
                using (var file = new FileStream(path, FileMode.Open, FileAccess.ReadWrite))
                {
                    // The part is added under the file name "TemplateID.xml", while every lookup
                    // below passes the bare "TemplateID", so the test expects the utility to map
                    // one to the other.
                    OfficeDocumentUtility.Instance.AddToDocument(file, "TemplateID.xml", "4d1f");
                }
            });

            Assert.Equal("4d1f", OfficeDocumentUtility.Instance.GetFromDocument<string>(document, "TemplateID"));
            Assert.True(OfficeDocumentUtility.Instance.PackageExists(document, "TemplateID"));
            OfficeDocumentUtility.Instance.RemoveFromDocument(document, "TemplateID");
            Assert.False(OfficeDocumentUtility.Instance.PackageExists(document, "TemplateID"));
            Assert.Null(OfficeDocumentUtility.Instance.GetFromDocument<string>(document, "TemplateID"));
            // A second removal of a part that is already gone is expected to throw
            // ApplicationException rather than be ignored.
            Assert.Throws<ApplicationException>(() => OfficeDocumentUtility.Instance.RemoveFromDocument(document, "TemplateID"));
        }

        [Fact]
        public void CustomPropertiesAreSetUpdatedReadAndRemoved()
        {
            Microsoft.Office.Interop.Word.Document document = OpenBlankDocument(new WordApplication(), path => { });

            OfficeDocumentUtility.Instance.SetCustomProperty(document, "SELTETECTemplate", string.Empty);
            OfficeDocumentUtility.Instance.SetCustomProperty(document, "HasPrinted", "False");
            OfficeDocumentUtility.Instance.SetCustomProperty(document, "HasPrinted", "True");

            Assert.Equal(string.Empty, OfficeDocumentUtility.Instance.GetCustomProperty(document, "SELTETECTemplate"));
            Assert.Equal("True", OfficeDocumentUtility.Instance.GetCustomProperty(document, "HasPrinted"));
            // The test expects name lookup to be case-sensitive: "hasprinted" finds nothing
            // although "HasPrinted" is set.
            Assert.Null(OfficeDocumentUtility.Instance.GetCustomProperty(document, "hasprinted"));
            OfficeDocumentUtility.Instance.RemoveCustomProperty(document, "HasPrinted");
            Assert.Null(OfficeDocumentUtility.Instance.GetCustomProperty(document, "HasPrinted"));
        }
    }
}
