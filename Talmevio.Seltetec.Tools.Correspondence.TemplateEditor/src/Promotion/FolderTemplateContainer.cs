/*
 * Stores offline templates under one repository directory in one of two layouts. The first is a
 * folder per template that holds the document bytes and a Metadata.xml file. The second is one
 * .pta archive per template, handled by TemplateArchiveFile. Every operation finds a template by
 * its OfflineID, so each path is rootPath plus the GUID text, and the layout comes from
 * TemplateStorageStrategy. The constructor must run first, because it creates the shared Log.xml
 * when it is absent; adds and deletes append entries to that log, and reads attach each template's
 * matching entries as its History.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Promotion
{
    public class FolderTemplateContainer : ITemplateContainer
    {
        /// <summary>
        /// Selects which of the two on-disk layouts every add, delete and read uses.
        /// </summary>
        public enum StorageStrategy
        {
            Folders,
            ArchiveFiles
        }

        /// <summary>
        /// The shared repository log: the constructor creates it, and AppendToLog requires it,
        /// throwing when it is missing.
        /// </summary>
        const string logFileName = "Log.xml";

        public StorageStrategy TemplateStorageStrategy { get; private set; }
        string rootPath = "";
        /// <summary>
        /// Handed to every metadata and archive reader, so loaded records get their EdmIndexes from
        /// the caller's factory.
        /// </summary>
        private Func<EdmIndexes> edmIndexesFactory;
        
        /// <summary>
        /// Constructs a new FolderTemplateContainer using a specified strategy for loading and saving templates.
        /// All templates must be stored in the same directory.
        /// </summary>
        /// <param name="strategy">Whether the FolderTemplateContainer will load and save templates from/to folders</param>
        /// <param name="repositoryRoot">The directory where all the templates in this repository will be stored</param>
        public FolderTemplateContainer(StorageStrategy strategy, string repositoryRoot, Func<EdmIndexes> edmIndexesFactory)
        {
            // Checks run in order: an empty path is rejected before the disk is checked, and a
            // missing factory is caught only after the directory check.
            if (string.IsNullOrEmpty(repositoryRoot))
            {
                throw new ArgumentException("repositoryRoot cannot be null or empty.");
            }
            if (!Directory.Exists(repositoryRoot))
            {
                throw new InvalidOperationException(string.Format("{0} does not exist.", repositoryRoot));
            }
            this.edmIndexesFactory = edmIndexesFactory ?? throw new ArgumentNullException("edmIndexesFactory");
            TemplateStorageStrategy = strategy;
            this.rootPath = repositoryRoot;

            // A new Log.xml starts with a single "Archive created" entry written by
            // TemplateContainerLog.InitializeLog. An existing log is left untouched, so reopening
            // a repository keeps its history.
            string logFile = Path.Combine(repositoryRoot, logFileName);
            if (!File.Exists(logFile))
            {
                //create log file
                try
                {
                    using (Stream s = File.OpenWrite(logFile))
                    {
                        TemplateContainerLog.InitializeLog(s);
                    }
                }
                catch (UnauthorizedAccessException uaEx)
                {
                    // Only access denial is wrapped with a message; other IO errors propagate
                    // unchanged.
                    throw new Exception("Unable to initialize the local Template Repository log file: " + uaEx.Message, uaEx);
                }
            }
        }

        /// <summary>
        /// Writes a free-form entry whose context is the template's OfflineID, so the entry later
        /// shows up in that template's History; parameters fill the placeholders of logMessage
        /// through String.Format.
        /// </summary>
        public void Log(IOfflineTemplateInfo relatedTo, string logMessage, params string[] parameters)
        {
            this.AppendToLog(relatedTo.OfflineID, logMessage, parameters);
        }

        public void AddTemplate(IOfflineTemplate templateToAdd)
        {
            // An empty source is written to the log as "unknown source".
            AddTemplate(templateToAdd, "");
        }

        /// <summary>
        /// Replaces any stored copy with the same OfflineID rather than adding a second one.
        /// existed records whether a copy was already there and chooses between "Replaced" and
        /// "Added" in the log.
        /// </summary>
        public void AddTemplate(IOfflineTemplate templateToAdd, string logSource)
        {
            bool existed = false;

            if (this.TemplateStorageStrategy == StorageStrategy.Folders)
            {
                //create folder if required
                string templateFolderName = Path.Combine(this.rootPath, templateToAdd.OfflineID.ToString());
                // The file path is resolved before the old folder is deleted, so a name that would
                // land outside the folder throws without destroying the stored copy.
                string templateFilePath = GetTemplateFilePath(templateFolderName, templateToAdd.Name);
                existed = Directory.Exists(templateFolderName);

                if (existed)
                {
                    // Removing the whole folder first also matters because File.OpenWrite below
                    // does not truncate: a shorter document written over a longer old file would
                    // otherwise keep the old tail.
                    Directory.Delete(templateFolderName, true);
                    if (Directory.Exists(templateFolderName))
                    {
                        // If the folder is still reported as present after the recursive delete,
                        // waits one second before recreating it.
                        Thread.Sleep(1000);
                    }
                }

                //create folder
                Directory.CreateDirectory(templateFolderName);
                //write out blob
                using (FileStream tmplStream = File.OpenWrite(templateFilePath))
                {
                    tmplStream.Write(templateToAdd.RawDocument, 0, templateToAdd.RawDocument.Length);
                }
                //write metadata
                using (FileStream metaStream = File.OpenWrite(Path.Combine(templateFolderName, "Metadata.xml")))
                {
                    // Metadata.xml holds everything GetTemplates and GetTemplate read back;
                    // GetTemplates skips any folder without it.
                    OfflineTemplateMetadata.WriteToStream(metaStream, templateToAdd);
                }
            }
            else if (this.TemplateStorageStrategy == StorageStrategy.ArchiveFiles)
            {
                string templateArchiveName = Path.Combine(this.rootPath, templateToAdd.OfflineID.ToString() + ".pta");
                existed = File.Exists(templateArchiveName);
                // An existing archive is opened and added to; otherwise a new one is created.
                TemplateArchiveFile archive = new TemplateArchiveFile(templateArchiveName, existed ? FileMode.Open : FileMode.Create, edmIndexesFactory);
                archive.AddTemplate(templateToAdd);
            }
           
            // Merges the template's carried History into Log.xml, sorted by timestamp, before the
            // add entry is appended at the end.
            MergeLogEntries(templateToAdd);
            // The id in the message is the OnlineID, while the entry's context is the OfflineID.
            // For example, adding 'Letter' with no source logs "Added offline template 'Letter'
            // from 'unknown source' (id: <OnlineID>)".
            AppendToLog(templateToAdd.OfflineID, "{0} offline template '{1}' from '{3}' (id: {2})", existed ? "Replaced" : "Added", templateToAdd.Name, templateToAdd.OnlineID, string.IsNullOrEmpty(logSource) ? "unknown source" : logSource);
        }

        /// <summary>
        /// Does nothing when Log.xml is missing, and TemplateContainerLog.MergeLog returns early
        /// when the template has no History.
        /// </summary>
        private void MergeLogEntries(IOfflineTemplate template)
        {
            string logFile = Path.Combine(this.rootPath, logFileName);
            if (File.Exists(logFile))
            {
                using (Stream s = File.Open(logFile, FileMode.Open, FileAccess.ReadWrite))
                {
                    TemplateContainerLog.MergeLog(s, template.History);
                }
            }
        }

        /// <summary>
        /// Removes the stored copy identified by OfflineID and logs the removal. A missing template
        /// throws InvalidOperationException, and nothing is logged.
        /// </summary>
        public void DeleteTemplate(IOfflineTemplateInfo templateToDelete)
        {
            bool foundAndDeleted = false;
            if (this.TemplateStorageStrategy == StorageStrategy.Folders)
            {
                string templateFolderName = Path.Combine(this.rootPath, templateToDelete.OfflineID.ToString());
                if (Directory.Exists(templateFolderName))
                {
                    Directory.Delete(templateFolderName, true);
                    foundAndDeleted = true;
                }
            }
            else if (TemplateStorageStrategy == StorageStrategy.ArchiveFiles)
            {
                string templateArchiveName = Path.Combine(this.rootPath, templateToDelete.OfflineID.ToString() + ".pta");
                if (File.Exists(templateArchiveName))
                {
                    TemplateArchiveFile archive = new TemplateArchiveFile(templateArchiveName, FileMode.Open, edmIndexesFactory);
                    archive.DeleteTemplate(templateToDelete);
                    foundAndDeleted = true;

                    //delete zip it it's empty
                    if (archive.GetTemplates().Count() == 0)
                    {
                        File.Delete(templateArchiveName);
                    }
                }
            }
            if (!foundAndDeleted)
            {
                throw new InvalidOperationException(string.Format("Template with ID {0} was not found in this archive.", templateToDelete.OfflineID));
            }

            AppendToLog(templateToDelete.OfflineID, "Deleted offline template {0} (id: {1})", templateToDelete.Name, templateToDelete.OfflineID);
        }

        /// <summary>
        /// Returns a fully built list rather than a lazy sequence; entries that cannot be read are
        /// skipped, not reported.
        /// </summary>
        public IEnumerable<IOfflineTemplateInfo> GetTemplates()
        {
            List<IOfflineTemplateInfo> templates = new List<IOfflineTemplateInfo>();
            if (this.TemplateStorageStrategy == StorageStrategy.Folders)
            {
                foreach (string templateFolder in Directory.GetDirectories(this.rootPath))
                {
                    DirectoryInfo dir = new DirectoryInfo(templateFolder);
                    Guid offlineId = Guid.Empty;
                    // Only subfolders named by a GUID are treated as templates, so any other
                    // folders in the root are ignored.
                    if (Guid.TryParse(dir.Name, out offlineId))
                    {
                        string metaDataFile = Path.Combine(templateFolder, "Metadata.xml");
                        if (File.Exists(metaDataFile))
                        {
                            //load exports
                            using (Stream metaStream = File.OpenRead(metaDataFile))
                            {
                                OfflineTemplateInfo metadata = new OfflineTemplateInfo();
                                // ReadFromStream returns false for malformed XML, which drops that
                                // folder from the list; other read errors propagate.
                                if (OfflineTemplateMetadata.ReadFromStream(metaStream, metadata, edmIndexesFactory))
                                {
                                    // Fills History with the log entries whose context equals this
                                    // template's OfflineID.
                                    ExtractLogEntries(metadata);
                                    templates.Add(metadata);
                                }
                            }
                        }
                    }
                }
            }
            else if (TemplateStorageStrategy == StorageStrategy.ArchiveFiles)
            {
                foreach (string pta in Directory.GetFiles(this.rootPath, "*.pta"))
                {
                    try
                    {
                        // Any exception while opening or reading one archive skips only that
                        // archive, and the loop continues with the next.
                        TemplateArchiveFile archive = new TemplateArchiveFile(pta, FileMode.Open, edmIndexesFactory);
                        templates.AddRange(archive.GetTemplates());
                    }
                    catch
                    {
                        //pass
                    }
                }
            }
            return templates;
        }

        /// <summary>
        /// Replaces the History of templateInfo with a new ArchiveLog document holding only the
        /// matching entries; leaves History unchanged when Log.xml is missing.
        /// </summary>
        private void ExtractLogEntries(IOfflineTemplateInfo templateInfo)
        {
            string logFile = Path.Combine(this.rootPath, logFileName);
            if (File.Exists(logFile))
            {
                using (Stream s = File.Open(logFile, FileMode.Open, FileAccess.ReadWrite))
                {
                    XDocument log = TemplateContainerLog.ExtractTemplateLogEntries(s, templateInfo.OfflineID);
                    templateInfo.History = log;
                }
            }
        }

        /// <summary>
        /// Loads metadata and document bytes for one OfflineID. Throws InvalidOperationException
        /// when the folder, Metadata.xml, the document file or the archive is missing.
        /// </summary>
        public IOfflineTemplate GetTemplate(Guid offlineId)
        {
            IOfflineTemplate template = null;
            if (this.TemplateStorageStrategy == StorageStrategy.Folders)
            {
                string templateFolderName = Path.Combine(this.rootPath, offlineId.ToString());
                if (Directory.Exists(templateFolderName))
                {
                    string metaDataFile = Path.Combine(templateFolderName, "Metadata.xml");
                    if (File.Exists(metaDataFile))
                    {
                        using (Stream metaStream = File.OpenRead(metaDataFile))
                        {
                            template = new OfflineTemplate();
                            // The document file is found by the Name read here from Metadata.xml,
                            // so that name must match the file name AddTemplate wrote.
                            OfflineTemplateMetadata.ReadFromStream(metaStream, template, edmIndexesFactory);
                        }
                        string templatePath = GetTemplateFilePath(templateFolderName, template.Name);
                        if (File.Exists(templatePath))
                        {
                            template.RawDocument = File.ReadAllBytes(templatePath);
                        }
                        else
                        {
                            // A missing document file makes the whole lookup fail, even though the
                            // metadata was found.
                            template = null;
                        }
                    }
                }
            }
            else if (TemplateStorageStrategy == StorageStrategy.ArchiveFiles)
            {
                string templateArchiveName = Path.Combine(this.rootPath, offlineId.ToString() + ".pta");
                if (File.Exists(templateArchiveName))
                {
                    TemplateArchiveFile archive = new TemplateArchiveFile(templateArchiveName, FileMode.Open, edmIndexesFactory);
                    template = archive.GetTemplate(offlineId);
                }
            }
            if (template == null)
            {
                throw new InvalidOperationException("Unable to locate requested template.");
            }
            
            // History is filled from the log for both layouts before the template is returned.
            ExtractLogEntries(template);
            return template;
        }

        /// <summary>
        /// Resolves templateName inside the folder and throws InvalidOperationException when the
        /// result would fall outside it. The folder gets exactly one trailing separator, so the
        /// prefix test cannot match a sibling folder whose name only starts the same way. For
        /// example, folder C:\repo\abc with name "Letter.docx" gives C:\repo\abc\Letter.docx and
        /// passes, while "..\x.docx" resolves to C:\repo\x.docx and fails. A rooted name also
        /// fails, because Path.Combine returns it unchanged. The comparison ignores case.
        /// </summary>
        private static string GetTemplateFilePath(string templateFolderName, string templateName)
        {
            string folder = Path.GetFullPath(templateFolderName).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string filePath = Path.GetFullPath(Path.Combine(folder, templateName));
            if (!filePath.StartsWith(folder, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException(string.Format("Template name '{0}' is not a valid file name.", templateName));
            }
            return filePath;
        }

        /// <summary>
        /// Loads, extends and rewrites Log.xml in place under a single read-write open. A null
        /// offlineTemplateID gives an entry with an empty context.
        /// </summary>
        private void AppendToLog(Guid? offlineTemplateID, string formatString, params object[] parameters)
        {
            string logFile = Path.Combine(this.rootPath, logFileName);
            if (File.Exists(logFile))
            {
                using (Stream s = File.Open(logFile, FileMode.Open, FileAccess.ReadWrite))
                {
                    TemplateContainerLog.AppendToLog(s, offlineTemplateID, formatString, parameters);
                }
            }
            else
            {
                throw new InvalidOperationException("Unable to append to repository log, file does not exist.");
            }
        }
    }
}
