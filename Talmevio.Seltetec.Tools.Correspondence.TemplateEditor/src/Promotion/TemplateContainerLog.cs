using System;
using System.Linq;
using System.Xml.Linq;
using System.IO;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Promotion
{
    /// <summary>
    /// A utility class that can be used to initialize, filter and append to Template Log documents (Log.xml).
    /// 
    /// The following is an example of a Template Log document:
    /// 
    ///     <ArchiveLog>
    ///             <Log timestamp="2011-11-23" user="DOMAIN\user" machineName="MACHINE01" context="00000000-0000-0000-0000-000000000000">Archive created</Log>
    ///     </ArchiveLog>
    ///     
    /// The <ArchiveLog> element must be the root element of the Template Log.
    /// 
    /// Each <Log> entry represents an operation on this repository. The timestamp, user,
    /// context and machineName attributes are all mandatory. The context attribute is
    /// not limited to GUIDs and may be blank.
    /// </summary>
    public static class TemplateContainerLog
    {
        public static void InitializeLog(Stream logStream)
        {
            XDocument doc = new XDocument(
                new XElement("ArchiveLog",
                    CreateLogEntryNode(null, "Archive created")));
            doc.Save(logStream);
        }

        /// <summary>
        /// Returns a new ArchiveLog containing only entries whose context matches offlineID
        /// exactly; an entry without a context attribute throws.
        /// </summary>
        public static XDocument ExtractTemplateLogEntries(Stream logStream, Guid offlineID)
        {
            XDocument newLog = new XDocument();
            XElement root = new XElement("ArchiveLog");
            newLog.Add(root);

            //load entire log and pull out all entries containing offlineID 
            XDocument log = XDocument.Load(logStream);
            root.Add(
                from e in log.Descendants("Log")
                where e.Attribute("context").Value == offlineID.ToString()
                select e);

            return newLog;
        }

        /// <summary>
        /// Rewrites the context of matching entries in place; the comparison ignores case, unlike
        /// ExtractTemplateLogEntries.
        /// </summary>
        public static void ChangeContext(XDocument log, string oldContext, string newContext)
        {
            var currentLogs = from l in log.Descendants("Log")
                              where String.Compare(l.Attribute("context").Value, oldContext, true) == 0
                              select l;

            foreach (XElement logEntry in currentLogs)
            {
                logEntry.SetAttributeValue("context", newContext);
            }
        }

        /// <summary>
        /// Combines the repository log with a template's history and rewrites the whole file sorted
        /// by timestamp; a null history leaves the log untouched.
        /// </summary>
        public static void MergeLog(Stream logStream, XDocument entriesToMerge)
        {
            if (entriesToMerge == null) { return; }
            
            //load the existing log
            XDocument log = XDocument.Load(logStream);

            //now we want to shuffle nodes around and get both lists in the same order
            //this should all be solveable with LINQ but frankly, it's just faster to do it
            //the old fashioned way.
            var recordsList = new System.Collections.Generic.List<XElement>();
            var currentRecords = from l in log.Descendants("Log") select l;            
            recordsList.AddRange(currentRecords);

            var recordsList2 = new System.Collections.Generic.List<XElement>();
            var currentRecords2 = from l in entriesToMerge.Descendants("Log") select l;
            recordsList2.AddRange(currentRecords2);

            recordsList.AddRange(recordsList2);
            // The entries are held in lists first, so removing them from the root before re-adding
            // does not lose them.
            log.Root.RemoveNodes();
            log.Root.Add(
                from e in recordsList
                orderby DateTime.Parse(e.Attribute("timestamp").Value)
                select e);

            // Truncating before saving stops a shorter document from leaving old bytes at the end
            // of the file.
            logStream.Seek(0, SeekOrigin.Begin);
            logStream.SetLength(0);
            log.Save(logStream);
        }

        public static void AppendToLog(Stream logStream, Guid? offlineTemplateID, string formatString, params object[] parameters)
        {
            XDocument doc = XDocument.Load(logStream);
            doc.Root.Add(CreateLogEntryNode(offlineTemplateID, formatString, parameters));

            logStream.Seek(0, SeekOrigin.Begin);
            logStream.SetLength(0);
            doc.Save(logStream);
        }

        /// <summary>
        /// Timestamps use the round-trip "O" format in UTC so the merge's sort orders entries from
        /// different machines correctly.
        /// </summary>
        private static XNode CreateLogEntryNode(Guid? offlineTemplateID, string formatString, params object[] parameters)
        {
            return new XElement("Log",
                new XAttribute("timestamp", DateTime.UtcNow.ToString("O")),
                new XAttribute("user", GetUserName()),
                new XAttribute("machineName", GetMachineName()),
                new XAttribute("context", offlineTemplateID.HasValue ? offlineTemplateID.Value.ToString() : ""),
                new XText(String.Format(formatString, parameters)));
        }

        private static string GetUserName()
        {
            return String.Format("{0}\\{1}", Environment.UserDomainName, Environment.UserName);
        }

        private static string GetMachineName()
        {
            return Environment.MachineName ?? "";
        }
    }
}
