/*
 * Stores offline templates in one zip file: each template sits in a folder named by its offline
 * GUID, holding the document and a Metadata.xml, and a shared ArchiveLog.xml at the root records
 * history. Reads open the archive read-only and build template objects from the metadata, the
 * document bytes and that template's log entries. Adding, deleting and logging all go through
 * Atomicize, which copies the archive to a side file, updates the copy in place, then copies it
 * back over the original. No archive handle stays open between calls; each method reopens the
 * archive from the stored path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Promotion
{
    public class TemplateArchiveFile : ITemplateContainer
    {
        /// <summary>
        /// Root entry name of the shared log. The constructor creates it in Create mode, and
        /// AppendToLog throws when it is missing, so every write operation needs it present.
        /// </summary>
        private const string ArchiveEntry = "ArchiveLog.xml";

        /// <summary>
        /// Stays empty until the constructor's checks pass; every method reopens the archive from
        /// this path.
        /// </summary>
        private string backingFile;
        /// <summary>
        /// Passed to OfflineTemplateMetadata.ReadFromStream each time metadata is loaded; null is
        /// rejected at construction.
        /// </summary>
        private Func<EdmIndexes> edmIndexFactory;
        public TemplateArchiveFile(string file, FileMode mode, Func<EdmIndexes> edmIndexFactory)
        {
            backingFile = "";
            this.edmIndexFactory = edmIndexFactory ?? throw new ArgumentNullException(nameof(edmIndexFactory));

            // Any other mode, such as OpenOrCreate or Append, throws before the file is touched.
            if (mode != FileMode.Open && mode != FileMode.Create)
            {
                throw new NotSupportedException("Only Open and Create modes are supported");
            }

            if(mode == FileMode.Open)
            {
                //Ok, just make sure the file exists
                if (!File.Exists(file)) throw new FileNotFoundException();
            }
            else if(mode == FileMode.Create)
            {
                //Make sure the file doesn't exist. If it is zero-length, just clobber it. Otherwise, abort
                if(File.Exists(file))
                {
                    // An existing zero-length file is treated as empty and is overwritten by
                    // FileMode.Create below; a non-empty file aborts so an existing archive is not
                    // truncated.
                    if (new FileInfo(file).Length > 0) throw new InvalidOperationException($"{file} already exists.");
                }

                //Create an empty archive at the target file location.
                using (FileStream fs = new FileStream(file, FileMode.Create))
                using (ZipArchive archive = new ZipArchive(fs, ZipArchiveMode.Create))
                using (var stream = archive.CreateEntry(ArchiveEntry, CompressionLevel.Fastest).Open())
                {
                    // Disposing the entry stream, then the archive, then the file stream flushes
                    // the new zip to disk before the path is stored.
                    TemplateContainerLog.InitializeLog(stream);
                }
            }

            // Assigned last, so a constructor that throws never records a path.
            backingFile = file;
        }

        /// <summary>
        /// Returns info only for folders whose Metadata.xml loads. A folder without metadata, or
        /// whose metadata or log fails to read, is skipped silently, so one damaged folder does not
        /// hide the rest. An archive holding only the log yields an empty list.
        /// </summary>
        public IEnumerable<IOfflineTemplateInfo> GetTemplates()
        {
            List<IOfflineTemplateInfo> result = new List<IOfflineTemplateInfo>();

            List<string> entries = new List<string>();

            using (var archive = ZipFile.OpenRead(this.backingFile))
            {
                //Get the list of entries
                entries = archive.Entries.Select(e => e.FullName).ToList();

                //Entries are grouped by the offline template ID that prefixes their path.
                //Entries without a valid ID prefix are left out of the grouping, so
                //every group key is a GUID.
                foreach (var offlineTemplateGroup in GroupByOfflineId(entries))
                {
                    // Keys come from Guid.ToString in GroupByOfflineId, so Parse succeeds here,
                    // and the rebuilt folder name is in the default lowercase hyphenated form.
                    Guid offlineGuid = Guid.Parse(offlineTemplateGroup.Key);
                    string metadataFullname = $"{offlineGuid.ToString()}/Metadata.xml";

                    //Attempt to find the metadata for the template
                    var entry = archive.GetEntry(metadataFullname);

                    if (entry != null)
                    {
                        //Found it, load the metadata and create an Offline template object
                        try
                        {
                            IOfflineTemplateInfo info = CreateOfflineTemplateInfo(entry);
                            // Rereads the root log for each template, keeping only the entries for
                            // this ID.
                            ExtractLogEntries(archive, info);
                            result.Add(info);
                        }
                        //Arbitrary catch to thwart exceptions related to zip Entry
                        catch { }
                    }
                }
            }

            return result;
        }

        private static void ExtractLogEntries(ZipArchive archive, IOfflineTemplateInfo template)
        {
            // Opens the root log and replaces template.History with the entries whose ID matches
            // this template's offline ID.
            using(var log = archive.GetEntry(ArchiveEntry).Open())
            {
                var history = TemplateContainerLog.ExtractTemplateLogEntries(log, template.OfflineID);
                template.History = history;
            }
        }

        private IOfflineTemplateInfo CreateOfflineTemplateInfo(ZipArchiveEntry metadataEntry)
        {
            using (Stream stream = metadataEntry.Open())
            {
                OfflineTemplateInfo template = new OfflineTemplateInfo();

                // A false result becomes an exception, which the catch in GetTemplates swallows.
                if (OfflineTemplateMetadata.ReadFromStream(stream, template, edmIndexFactory))
                {
                    return template;
                }
                throw new InvalidOperationException("Invalid template metadata, unable to load template details.");
            }
        }

        /// <summary>
        /// Example: "0f8fad5b-d9cb-469f-a165-70867728950e/Metadata.xml" is grouped under that GUID.
        /// "ArchiveLog.xml" has no slash and "notes/readme.txt" has a non-GUID prefix, so both go
        /// to the "ignore" key and are dropped below.
        /// </summary>
        private IEnumerable<IGrouping<string, string>> GroupByOfflineId(IEnumerable<string> entries)
        {
            var grouped = entries.GroupBy(e =>
            {
                string id = "ignore";

                if (e.IndexOf('/') >= 0)
                {
                    Guid currentGuid = Guid.Empty;

                    // Only the text before the first slash is tested. Guid.TryParse accepts
                    // several formats, and ToString renders them all alike, so differently written
                    // names of the same GUID share one key.
                    if (Guid.TryParse(e.Substring(0, e.IndexOf('/')), out currentGuid))
                    {
                        id = currentGuid.ToString();
                    }
                }
                return id;
            });

            List<IGrouping<string, string>> filtered = new List<IGrouping<string, string>>();

            //Remove "bad" groupings
            foreach (var g in grouped)
            {
                if (g.Key != "ignore")
                {
                    filtered.Add(g);
                }
            }
            return filtered;
        }

        /// <summary>
        /// Unlike GetTemplates, this loads the full document bytes and throws instead of skipping
        /// when something is missing. The document entry's name comes from the Name read out of
        /// metadata, so metadata must be read before that lookup.
        /// </summary>
        public IOfflineTemplate GetTemplate(Guid offlineId)
        {
            var result = null as IOfflineTemplate;

            using (var archive = ZipFile.OpenRead(this.backingFile))
            {
                string metadataFullname = $"{offlineId.ToString()}/Metadata.xml";

                //Attempt to find the metadata for the template
                var entry = archive.GetEntry(metadataFullname);

                if(entry != null)
                {
                    //Found it, load the metadata and create an Offline template object
                    result = new OfflineTemplate();

                    using(var stream = entry.Open())
                    {
                        OfflineTemplateMetadata.ReadFromStream(stream, result, edmIndexFactory);
                    }

                    //Now locate the document file (based on the metadata name)
                    string docFullname = $"{offlineId.ToString()}/{result.Name}";
                    var docEntry = archive.GetEntry(docFullname);

                    if(docEntry != null)
                    {
                        //Load the document as a raw byte[]
                        using (var stream = docEntry.Open())
                        {
                            using (var output = new MemoryStream())
                            {
                                stream.CopyTo(output);
                                // Entry streams are read forward only, so the bytes are buffered
                                // through a MemoryStream to get an array of the right size.
                                result.RawDocument = output.ToArray();
                            }
                        }

                        //And the history
                        ExtractLogEntries(archive, result);
                    }
                    else
                    {
                        //Undo our creation since we're missing something
                        result = null;
                    }
                }
            }

            
            // A missing metadata entry and a missing document both end here with the same message.
            if (result == null) throw new InvalidOperationException("Unable to locate requested template.");
            return result;
        }

        /// <summary>
        /// Writes only a log line tagged with the template's ID. The string arguments are passed on
        /// as the format arguments.
        /// </summary>
        public void Log(IOfflineTemplateInfo relatedTo, string logMessage, params string[] parameters)
        {
            Atomicize(this.backingFile, (workingFile) =>
            {
                using (ZipArchive archive = ZipFile.Open(workingFile, ZipArchiveMode.Update))
                {
                    AppendToLog(archive, relatedTo.OfflineID, logMessage, (object[])parameters);
                }
            });
        }

        public void AddTemplate(IOfflineTemplate templateToAdd)
        {
            AddTemplate(templateToAdd, "");
        }

        /// <summary>
        /// logSource appears in the log message; null or empty is written as "unknown source".
        /// </summary>
        public void AddTemplate(IOfflineTemplate templateToAdd, string logSource)
        {
            Atomicize(this.backingFile, (workingFile) =>
            {
                using (ZipArchive archive = ZipFile.Open(workingFile, ZipArchiveMode.Update))
                {
                    string templateFullnameInArchive = $"{templateToAdd.OfflineID}/{templateToAdd.Name}";
                    string templateMetadataInArchive = $"{templateToAdd.OfflineID}/Metadata.xml";

                    //Remove any existing template doc and metadata
                    bool replacing = false;
                    // Existing entries are deleted first, because CreateEntry in Update mode would
                    // add a second entry with the same name. replacing becomes true if either the
                    // document or the metadata already existed.
                    foreach (string entryName in new string[] { templateFullnameInArchive, templateMetadataInArchive })
                    {
                        var existingEntry = archive.GetEntry(entryName);

                        if (existingEntry != null)
                        {
                            existingEntry.Delete();
                            replacing = true;
                        }
                    }

                    //Write the template doc output
                    using (var stream = archive.CreateEntry(templateFullnameInArchive, CompressionLevel.Fastest).Open())
                    {
                        stream.Write(templateToAdd.RawDocument, 0, templateToAdd.RawDocument.Length);
                    }

                    //Write the metadata file
                    using (var stream = archive.CreateEntry(templateMetadataInArchive, CompressionLevel.Fastest).Open())
                    {
                        OfflineTemplateMetadata.WriteToStream(stream, templateToAdd);
                    }

                    // Merges the incoming template's history into the archive log before the new
                    // line is appended, so the log ends with this add or replace.
                    MergeLogEntries(archive, templateToAdd);

                    // {0} is the action, {1} the name, {2} the online ID, {3} the source and {4}
                    // the archive. For example: "Added offline template 'Letter.docx' to
                    // 'Store.zip' from 'unknown source' (id: ...)". backingFile is used rather
                    // than the working copy, so the log names the real archive.
                    AppendToLog(archive, templateToAdd.OfflineID, "{0} offline template '{1}' to '{4}' from '{3}' (id: {2})",
                        replacing ? "Replaced" : "Added", templateToAdd.Name, templateToAdd.OnlineID, 
                        string.IsNullOrEmpty(logSource) ? "unknown source" : logSource,
                        Path.GetFileName(backingFile));
                }
            });
        }

        private void MergeLogEntries(ZipArchive archive, IOfflineTemplate template)
        {
            var existingLog = archive.GetEntry(ArchiveEntry);

            if (existingLog != null)
            {
                using (var stream = existingLog.Open())
                { 
                    TemplateContainerLog.MergeLog(stream, template.History);
                }
            }
        }

        /// <summary>
        /// Throwing here propagates out of the Atomicize operation before the copy back, so the
        /// original archive is left unchanged.
        /// </summary>
        private void AppendToLog(ZipArchive archive, Guid? offlineTemplateID, string formatString, params object[] parameters)
        {
            var existingLog = archive.GetEntry(ArchiveEntry);
            if (existingLog != null)
            {
                using (var stream = existingLog.Open())
                {
                    TemplateContainerLog.AppendToLog(stream, offlineTemplateID, formatString, parameters);
                    // Stamps the log entry with the time of this change; the new time is stored
                    // when the archive is disposed.
                    existingLog.LastWriteTime = DateTime.UtcNow;
                }
            }
            else
            {
                throw new InvalidOperationException("Unable to locate ArchiveLog, aborting operation.");
            }
        }

        /// <summary>
        /// Deleting either the document or the metadata counts as found. The Name must match the
        /// stored document name for the document entry to be removed.
        /// </summary>
        public void DeleteTemplate(IOfflineTemplateInfo templateToDelete)
        {
            Atomicize(this.backingFile, (workingFile) =>
            {
                using (ZipArchive archive = ZipFile.Open(workingFile, ZipArchiveMode.Update))
                {
                    //Delete templates matching the given ID
                    string templateFullname = $"{templateToDelete.OfflineID}/{templateToDelete.Name}";
                    string metadataFullname = $"{templateToDelete.OfflineID}/Metadata.xml";

                    bool found = false;
                    foreach (string entryName in new string[] { templateFullname, metadataFullname })
                    {
                        var entry = archive.GetEntry(entryName);

                        if (entry != null)
                        {
                            entry.Delete();
                            found = true;
                        }
                    }

                    if (!found)
                    {
                        throw new InvalidOperationException($"Template with ID {templateToDelete.OfflineID} was not found in this archive.");
                    }

                    // Logged in the same working copy as the deletion, so both reach the original
                    // archive in one copy.
                    AppendToLog(archive, templateToDelete.OfflineID, "Deleted offline template {0} (id: {1})", templateToDelete.Name, templateToDelete.OfflineID);
                }
            });
        }

        /// <summary>
        /// The working copy is named source plus ".bak", or ".bak0" through ".bak999" if that name
        /// is taken. For example, with "a.zip.bak" and "a.zip.bak0" present, "a.zip.bak1" is used.
        /// If all 1001 names exist, it throws before anything is copied.
        /// </summary>
        private void Atomicize(string sourceFile, Action<string> operation)
        {
            //Make a copy of the shared container
            string workingFile = sourceFile + ".bak";

            if (File.Exists(workingFile))
            {
                //Try again 1000 additional times, in case it's for some reason present
                for(int i=0; i < 1000; i++)
                {
                    workingFile = sourceFile + ".bak" + i.ToString();

                    if (!File.Exists(workingFile))
                    {
                        break;
                    }
                }
            }


            //Given the unusual nature of a conflict, throw an exception
            if (File.Exists(workingFile)) throw new InvalidOperationException("Unable to perform atomic file operation due to excessive number of prior failed attempts.");

            // Copies without overwrite, so a file created under the same name after the check
            // makes this throw.
            File.Copy(sourceFile, workingFile);

            try
            {
                //Perform the operation and write the file.
                operation.Invoke(workingFile);
                // Runs only if the operation returns normally. The operation disposes its archive
                // inside the lambda, so the zip is fully written before it is copied back; a
                // failing operation leaves the source untouched.
                File.Copy(workingFile, sourceFile, true);
            }
            finally
            {
                // Removes the working copy whether the operation succeeded or failed.
                File.Delete(workingFile);
            }
        }
    }
}
