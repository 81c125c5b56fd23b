/*
 * Builds three small Word packages in memory and saves each to a file. Main reads up to three
 * positional arguments and prints the paths that Write returns. Write makes one FacadeMessage per
 * send form with CreateMessage and passes each to WriteDocument. WriteDocument adds three package
 * parts through AddEntry and closes the archive. It then attaches four named values to the same
 * stream through OfficeDocumentUtility before writing the bytes out.
 */
using System;
using System.IO;
using System.IO.Compression;
using Talmevio.Seltetec.Document.OfficeInteroperability;
using Talmevio.Seltetec.Facade.Interface;

namespace Talmevio.Seltetec.Tools.CorrespondenceSamples
{
    /// <summary>
    /// Writes sample correspondence documents as the back end produces them: a letter whose
    /// package carries its environment (FacadeUrl, PensionGoldUrl), its template (TemplateID) and
    /// the distribution message to send back, one document for each send form.
    /// Usage: CorrespondenceSamples [folder] [facade url] [web server url]; the addresses default to
    /// the stand-ins ./start runs (stubs/FacadeServer, stubs/PublicApiServer).
    /// </summary>
    public static class CorrespondenceSamples
    {
        /// <summary>
        /// Every request built by CreateMessage uses this as its contract name.
        /// </summary>
        public const string DistributionContract = "DistributeCorrespondence";

        public static int Main(string[] args)
        {
            // Defaults are positional, so the addresses can only be given after a folder; passing
            // just a folder keeps both default addresses.
            string folder = args.Length > 0 ? args[0] : ".";
            string facadeUrl = args.Length > 1 ? args[1] : "http://127.0.0.1:8731/FacadeService";
            string pensionGoldUrl = args.Length > 2 ? args[2] : "http://127.0.0.1:8732/";
            foreach (string path in Write(folder, facadeUrl, pensionGoldUrl))
            {
                Console.WriteLine(path);
            }
            // Always returns 0; any exception from Write propagates instead of producing a nonzero
            // code.
            return 0;
        }

        /// <summary>
        /// Writes Correspondence_V2.docx (interface version 2), Correspondence_Current.docx (a
        /// distribution method) and Correspondence_Old.docx (neither) into the folder.
        /// </summary>
        public static string[] Write(string folder, string facadeUrl, string pensionGoldUrl)
        {
            // Creates any missing parent folders and does nothing if the folder already exists.
            Directory.CreateDirectory(folder);
            var v2 = CreateMessage(
                "InterfaceVersion", 2,
                "DistributionMethod", "Print",
                "DistributionOverrideParameters$PrinterID", "P150");
            var current = CreateMessage(
                "AdditionalDistributionParameters$DistributionMethod", "Print",
                "AdditionalDistributionParameters$EmailSubject", "Your benefit statement",
                "AdditionalDistributionParameters$EmailText", "Please find your statement attached.",
                "AdditionalDistributionParameters$EmailAddress", "member@example.com",
                "DefaultDistributionParameter", "P150");
            var old = CreateMessage(
                "AdditionalDistributionParameters$EmailSubject", "Your benefit statement",
                "AdditionalDistributionParameters$EmailText", "Please find your statement attached.",
                "DefaultDistributionParameter", "P150");

            return new[]
            {
                WriteDocument(Path.Combine(folder, "Correspondence_V2.docx"), v2, facadeUrl, pensionGoldUrl),
                WriteDocument(Path.Combine(folder, "Correspondence_Current.docx"), current, facadeUrl, pensionGoldUrl),
                WriteDocument(Path.Combine(folder, "Correspondence_Old.docx"), old, facadeUrl, pensionGoldUrl)
            };
        }

        /// <summary>
        /// Arguments alternate name and value: even indexes are cast to string, odd ones are
        /// values. An odd count throws IndexOutOfRangeException, and a non-string name throws
        /// InvalidCastException.
        /// </summary>
        private static FacadeMessage CreateMessage(params object[] namesAndValues)
        {
            // CorrespondenceName is added before the pairs, so every message carries it.
            var request = new FacadeRequest(DistributionContract) { ActionType = "Execute" };
            request.Parameters.AddWithValue("CorrespondenceName", "Benefit Statement");
            // For the V2 call, six arguments give indexes 0, 2 and 4, which makes four parameters
            // in all.
            for (int index = 0; index < namesAndValues.Length; index += 2)
            {
                request.Parameters.AddWithValue((string)namesAndValues[index], namesAndValues[index + 1]);
            }
            var message = new FacadeMessage();
            message.Requests.Add(request);
            return message;
        }

        private static string WriteDocument(string path, FacadeMessage message, string facadeUrl, string pensionGoldUrl)
        {
            // The archive is written into this stream and the named values are then added to the
            // same stream, so the archive and the file share one buffer.
            using (var stream = new MemoryStream())
            {
                // leaveOpen is true, so disposing the archive writes the zip central directory but
                // keeps the MemoryStream usable. The four AddToDocument calls below therefore run
                // on a finished package.
                using (var archive = new ZipArchive(stream, ZipArchiveMode.Create, true))
                {
                    AddEntry(archive, "[Content_Types].xml",
                        "<Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\">" +
                        "<Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/>" +
                        "<Default Extension=\"xml\" ContentType=\"application/xml\"/>" +
                        "<Override PartName=\"/word/document.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml\"/></Types>");
                    AddEntry(archive, "_rels/.rels",
                        "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">" +
                        "<Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"word/document.xml\"/></Relationships>");
                    AddEntry(archive, "word/document.xml",
                        "<w:document xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"><w:body>" +
                        "<w:p><w:r><w:t>Dear Sample Member,</w:t></w:r></w:p>" +
                        "<w:p><w:r><w:t>Your annual benefit statement is enclosed.</w:t></w:r></w:p>" +
                        "<w:p><w:r><w:t>Sincerely, The Pension Fund</w:t></w:r></w:p></w:body></w:document>");
                }

                OfficeDocumentUtility.Instance.AddToDocument(stream, "FacadeUrl", facadeUrl);
                OfficeDocumentUtility.Instance.AddToDocument(stream, "PensionGoldUrl", pensionGoldUrl);
                // A fresh Guid is generated on each run, so files from two runs always differ in
                // TemplateID.
                OfficeDocumentUtility.Instance.AddToDocument(stream, "TemplateID", Guid.NewGuid().ToString());
                OfficeDocumentUtility.Instance.AddToDocument(stream, "DistributeCorrespondenceMessage", message);
                // ToArray copies the whole buffer whatever the current Position is.
                File.WriteAllBytes(path, stream.ToArray());
            }
            // A relative folder resolves against the current directory, so Main prints absolute
            // paths.
            return Path.GetFullPath(path);
        }

        private static void AddEntry(ZipArchive archive, string name, string xml)
        {
            // In Create mode a ZipArchive allows only one open entry at a time. Disposing the
            // writer closes this entry before the next CreateEntry. StreamWriter writes UTF-8
            // without a byte order mark, matching the declared encoding.
            using (var writer = new StreamWriter(archive.CreateEntry(name).Open()))
            {
                writer.Write("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>" + xml);
            }
        }
    }
}
