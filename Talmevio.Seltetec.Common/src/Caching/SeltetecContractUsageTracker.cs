/*
 * Keeps one usage-statistics record for each domain and contract pair and saves them to
 * UsageStats.xml in a given directory. The constructor creates the directory if needed, reloads
 * earlier statistics from that file, and subscribes SaveUsageEntries to the timer's
 * UsageStatsRefresh event, so the statistics are written each time that event fires. Dispose, also
 * called from the finalizer, writes them once more. The Track methods find or create the record
 * and update it. GetUsageInfo returns copies, while GetUsageInfoForContract returns the live
 * record. Every access to the dictionary takes entryLock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Talmevio.Seltetec.Audit.Agent;
using Talmevio.Seltetec.Common.Id;

namespace Talmevio.Seltetec.Common.Caching
{
    /// <summary>
    /// A tracker for the usage of service.
    /// </summary>
    /// <typeparam name="IdType">The type of Id being used to uniquely identify contracts.</typeparam>
    public class SeltetecContractUsageTracker<IdType> : ISeltetecContractUsageTracker<IdType>
    {
        private readonly string trackFilePath;
        private readonly string trackFileName;
        private readonly object entryLock = new object();
        /// <summary>
        /// Keyed by the domain id and contract id joined with an underscore; see GetKey.
        /// </summary>
        private readonly Dictionary<string, SeltetecContractUsageInfo<IdType>> entries =
            new Dictionary<string, SeltetecContractUsageInfo<IdType>>();
        /// <summary>
        /// Makes the final save run only once, even when both Dispose and the finalizer call it.
        /// </summary>
        private bool disposed;

        public SeltetecContractUsageTracker(string trackFilePath, ISeltetecCacheRefreshTimer refreshTimer)
        {
            this.trackFilePath = trackFilePath;
            if (!Directory.Exists(trackFilePath))
            {
                Directory.CreateDirectory(trackFilePath);
            }

            // The file name is fixed, so trackers that use the same directory write to the same
            // statistics file.
            trackFileName = Path.Combine(trackFilePath, "UsageStats.xml");

            LoadUsageEntries();

            // The event subscription makes the timer hold a reference to this tracker, so the
            // tracker cannot be finalized while the timer is reachable.
            refreshTimer.UsageStatsRefresh += SaveUsageEntries;
        }

        /// <summary>
        /// Saves the statistics when the object is collected without Dispose having been called.
        /// </summary>
        ~SeltetecContractUsageTracker()
        {
            Dispose();
        }

        #region ISchemaUsageTracker<IdType> Members

        public void TrackLoadFromL1(SeltetecId<int> seltetecDomainId, SeltetecId<IdType> contractId, int loadMilliseconds)
        {
            GetUsageInfoForContract(seltetecDomainId, contractId).LoadedFromL1(loadMilliseconds);
        }

        public void TrackLoadFromL2(SeltetecId<int> seltetecDomainId, SeltetecId<IdType> contractId, int loadMilliseconds)
        {
            GetUsageInfoForContract(seltetecDomainId, contractId).LoadedFromL2(loadMilliseconds);
        }

        public void TrackLoadFromStorage(SeltetecId<int> seltetecDomainId, SeltetecId<IdType> contractId, int loadMilliseconds)
        {
            GetUsageInfoForContract(seltetecDomainId, contractId).LoadedFromStorage(loadMilliseconds);
        }

        /// <summary>
        /// The copies are made under the lock, so callers can sort and read them while loads keep
        /// updating the live records.
        /// </summary>
        public List<SeltetecContractUsageInfo<IdType>> GetUsageInfo()
        {
            lock (entryLock)
            {
                List<SeltetecContractUsageInfo<IdType>> result = new List<SeltetecContractUsageInfo<IdType>>();
                foreach (SeltetecContractUsageInfo<IdType> entry in entries.Values)
                {
                    result.Add(new SeltetecContractUsageInfo<IdType>(entry));
                }
                return result;
            }
        }

        /// <summary>
        /// Returns the shared live record and creates an empty one on first use. Updates to the
        /// record go through the record's own lock.
        /// </summary>
        public SeltetecContractUsageInfo<IdType> GetUsageInfoForContract(SeltetecId<int> seltetecDomainId, SeltetecId<IdType> contractId)
        {
            string key = GetKey(seltetecDomainId, contractId);

            lock (entryLock)
            {
                if (!entries.ContainsKey(key))
                {
                    entries.Add(key, new SeltetecContractUsageInfo<IdType>(seltetecDomainId, contractId));
                }

                return entries[key];
            }
        }

        /// <summary>
        /// Has the TimerCallback signature so it can handle UsageStatsRefresh; state is ignored.
        /// The record references are copied to an array under the lock and written outside it, so
        /// file I/O does not block tracking. The array still refers to the live records.
        /// FileMode.Create truncates any earlier file. A write failure is logged, and the outer
        /// catch swallows everything else, including a logging failure, so nothing escapes the
        /// timer callback.
        /// </summary>
        public void SaveUsageEntries(object state)
        {
            try
            {
                SeltetecContractUsageInfo<IdType>[] entiresToSave;
                lock (entryLock)
                {
                    entiresToSave = new SeltetecContractUsageInfo<IdType>[entries.Count];
                    entries.Values.CopyTo(entiresToSave, 0);
                }

                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(SeltetecContractUsageInfo<IdType>[]));
                    using (FileStream fs = new FileStream(trackFileName, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        serializer.Serialize(fs, entiresToSave);
                    }
                }
                catch (Exception eLog)
                {
                    //Log the exception
                    LogExceptionEventHelper.LogException(Guid.NewGuid(), eLog);
                }
            }
            catch
            {
                //Do nothing...
            }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            if (!disposed)
            {
                disposed = true;
                SaveUsageEntries(null);
            }
        }

        #endregion

        /// <summary>
        /// Called only from the constructor, before the timer subscription. An unreadable or
        /// invalid file leaves readData empty, so the dictionary is cleared and starts empty. When
        /// no file exists, nothing is cleared. If the file holds two entries with the same key, Add
        /// throws out of the constructor.
        /// </summary>
        private void LoadUsageEntries()
        {
            if (File.Exists(trackFileName))
            {
                SeltetecContractUsageInfo<IdType>[] readData = new SeltetecContractUsageInfo<IdType>[0];
                try
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(SeltetecContractUsageInfo<IdType>[]));
                    using (FileStream fs = new FileStream(trackFileName, FileMode.Open, FileAccess.Read, FileShare.None))
                    {
                        readData = (SeltetecContractUsageInfo<IdType>[]) serializer.Deserialize(fs);
                    }
                }
                catch (Exception)
                {
                    //Ok, we couldn't open it: don't bother and just clear the data!
                }

                lock (entryLock)
                {
                    entries.Clear();
                    foreach (SeltetecContractUsageInfo<IdType> entry in readData)
                    {
                        entries.Add(GetKey(entry.SeltetecDomainId, entry.ContractId),entry);
                    }
                }
            }
        }        

        /// <summary>
        /// Uses the ids' string forms; a null id contributes an empty string to the concatenation.
        /// </summary>
        private static string GetKey(SeltetecId<int> seltetecDomainId, SeltetecId<IdType> contractId)
        {
            return seltetecDomainId + "_" + contractId;
        }
    }
}
