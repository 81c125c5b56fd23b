/*
 * Holds usage statistics for one contract in one domain: load counts and running average load
 * times for the in-memory level (L1), the second level (L2) and storage. Each Loaded method
 * updates one level's count and average under a per-instance lock. The copy constructor builds a
 * detached snapshot. The comparer orders instances either by total loads or by average storage
 * load time, and each ordering breaks ties with the other measure. Settable public properties and
 * a parameterless constructor let XmlSerializer write and read arrays of these objects.
 */
using System;
using System.Collections.Generic;
using Talmevio.Seltetec.Common.Id;

namespace Talmevio.Seltetec.Common.Caching
{
    /// <summary>
    /// Usage statistics of a single contract.
    /// </summary>
    /// <remarks>
    /// Counts and average load times are kept for loads from the in-memory cache (L1), the second level cache (L2) and the storage itself.
    /// </remarks>
    /// <typeparam name="IdType">The type of Id being used to uniquely identify contracts.</typeparam>
    public class SeltetecContractUsageInfo<IdType>
    {
        private SeltetecId<int> seltetecDomainId;
        public SeltetecId<int> SeltetecDomainId
        {
            get { return seltetecDomainId; }
            set { seltetecDomainId = value; }
        }

        private SeltetecId<IdType> contractId;
        public SeltetecId<IdType> ContractId
        {
            get { return contractId; }
            set { contractId = value; }
        }

        /// <summary>
        /// Sum of the three level counts. It is also the denominator of the L1 hit percentage in
        /// ToString.
        /// </summary>
        public long LoadCountTotal
        {
            get { return loadCountL1 + loadCountL2 + loadCountStorage; }
        }

        private long loadCountL1;
        public long LoadCountL1
        {
            get { return loadCountL1; }
            set { loadCountL1 = value; }
        }

        private long loadTimeL1;
        public long LoadTimeL1
        {
            get { return loadTimeL1; }
            set { loadTimeL1 = value; }
        }

        private long loadCountL2;
        public long LoadCountL2
        {
            get { return loadCountL2; }
            set { loadCountL2 = value; }
        }

        private long loadTimeL2;
        public long LoadTimeL2
        {
            get { return loadTimeL2; }
            set { loadTimeL2 = value; }
        }

        private long loadCountStorage;
        public long LoadCountStorage
        {
            get { return loadCountStorage; }
            set { loadCountStorage = value; }
        }

        private long loadTimeStorage;
        public long LoadTimeStorage
        {
            get { return loadTimeStorage; }
            set { loadTimeStorage = value; }
        }

        /// <summary>
        /// Serializes the read-modify-write in the Loaded methods. The property setters and the
        /// copy constructor do not take this lock.
        /// </summary>
        private object lockObject = new object();

        public SeltetecContractUsageInfo(SeltetecId<int> seltetecDomainId, SeltetecId<IdType> contractId)
        {
            // Stores the result of Copy rather than the caller's id instances. A null id stays
            // null.
            this.seltetecDomainId = ((seltetecDomainId == null) ? null : seltetecDomainId.Copy());
            this.contractId = ((contractId == null) ? null : contractId.Copy());
        }

        /// <summary>
        /// Needed by XmlSerializer, which creates an instance through a parameterless constructor
        /// and then sets its public properties.
        /// </summary>
        public SeltetecContractUsageInfo() {}

        /// <summary>
        /// Snapshot constructor: the counts and times are copied as values, so later loads recorded
        /// on the source do not change the copy. It reads the source without taking the source's
        /// lock.
        /// </summary>
        public SeltetecContractUsageInfo(SeltetecContractUsageInfo<IdType> toCopy)
        {
            seltetecDomainId = ((toCopy.SeltetecDomainId == null) ? null : toCopy.SeltetecDomainId.Copy());
            contractId = ((toCopy.ContractId == null) ? null : toCopy.ContractId.Copy());
            loadCountL1 = toCopy.loadCountL1;
            loadTimeL1 = toCopy.loadTimeL1;
            loadCountL2 = toCopy.loadCountL2;
            loadTimeL2 = toCopy.loadTimeL2;
            loadCountStorage = toCopy.LoadCountStorage;
            loadTimeStorage = toCopy.loadTimeStorage;
        }

        public void LoadedFromL1(int loadMilliseconds)
        {
            lock (lockObject)
            {
                // Running mean in integer arithmetic. With 3 loads averaging 10 and a new load of
                // 14, the result is (3*10+14)/4 = 44/4 = 11. The old count is used in the product
                // and the incremented count in the divisor, because operands evaluate left to
                // right. Integer division truncates, so averages round down.
                loadTimeL1 = (((loadCountL1*loadTimeL1) + loadMilliseconds)/++loadCountL1);
            }
        }

        public void LoadedFromL2(int loadMilliseconds)
        {
            lock (lockObject)
            {
                loadTimeL2 = (((loadCountL2*loadTimeL2) + loadMilliseconds)/++loadCountL2);
            }
        }

        public void LoadedFromStorage(int loadMilliseconds)
        {
            lock (lockObject)
            {
                loadTimeStorage = (((loadCountStorage*loadTimeStorage) + loadMilliseconds)/++loadCountStorage);
            }
        }

        /// <summary>
        /// Sorts ascending. The result is positive when this entry has more total loads
        /// (UsageCount) or a longer storage time (LoadTime). Ties fall back to the other measure,
        /// and any other compareType throws ArgumentException.
        /// </summary>
        public int CompareTo(SeltetecContractUsageInfo<IdType> u2, SeltetecContractUsageInfoCompareType compareType)
        {
            int compareResult;

            if (compareType == SeltetecContractUsageInfoCompareType.UsageCount)
            {
                compareResult = LoadCountTotal.CompareTo(u2.LoadCountTotal);
                if (compareResult == 0)
                {
                    return loadTimeStorage.CompareTo(u2.loadTimeStorage);
                }
                return compareResult;
            }
            if (compareType == SeltetecContractUsageInfoCompareType.LoadTime)
            {
                compareResult = loadTimeStorage.CompareTo(u2.loadTimeStorage);
                if (compareResult == 0)
                {
                    return LoadCountTotal.CompareTo(u2.LoadCountTotal);
                }
                return compareResult;
            }

            throw new ArgumentException("compareType");
        }

        /// <summary>
        /// Wraps CompareTo in an IComparer, so List.Sort can order entries by the chosen measure.
        /// </summary>
        public static IComparer<SeltetecContractUsageInfo<IdType>> GetComparer(SeltetecContractUsageInfoCompareType compareType)
        {
            return new SeltetecContractUsageInfoComparer<IdType>(compareType);
        }

        public override string ToString()
        {
            // The hit ratio is divided as a double, so an entry with no loads formats as NaN
            // instead of throwing.
            return
                String.Format(
                    "Domain: {0}, Contract: '{1}'\r\n\r\n    Total Loads  L1 Hit %  Storage Loads  Storage Time  L2 Loads  L2 Time  L1 Loads  L1 Time\r\n    ----------------------------------------------------------------------------------------\r\n    {2,11:#,##0}  {3,8:#0.##%}  {4,13:#,##0}  {5,12:#,##0}  {6,8:#,##0}  {7,7:#,##0}  {8,8:#,##0}  {9,7:#,##0}\r\n",
                    seltetecDomainId,
                    contractId, LoadCountTotal, (double) loadCountL1/LoadCountTotal, loadCountStorage, loadTimeStorage,
                    loadCountL2, loadTimeL2, loadCountL1, loadTimeL1);
        }
    }

    /// <summary>
    /// Comparer fixed to one compareType. It calls x.CompareTo, so x must not be null.
    /// </summary>
    public class SeltetecContractUsageInfoComparer<IdType> : IComparer<SeltetecContractUsageInfo<IdType>>
    {
        private SeltetecContractUsageInfoCompareType compareType;

        public SeltetecContractUsageInfoComparer(SeltetecContractUsageInfoCompareType compareType)
        {
            this.compareType = compareType;
        }

        #region IComparer<SchemaUsageInfo<IdType>> Members

        public int Compare(SeltetecContractUsageInfo<IdType> x, SeltetecContractUsageInfo<IdType> y)
        {
            return x.CompareTo(y, compareType);
        }

        #endregion
    }
}
