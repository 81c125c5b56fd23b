/*
 * Reports facts about the machine and process by reading System.Environment on each access;
 * nothing is cached. CurrentTime is in UTC. Only VersionInfo is virtual, so a subclass can supply
 * other version data while the other values stay fixed.
 */
using System;

using Talmevio.Seltetec.Common.Version;

namespace Talmevio.Seltetec.Common.Services
{
    public class SeltetecRuntimeDetails : IRuntimeDetails
    {
        #region IRuntimeDetails Members

        public DateTime CurrentTime
        {
            get { return DateTime.UtcNow; }
        }
        public bool Is64BitOS
        {
            get { return System.Environment.Is64BitOperatingSystem; }
        }
        public bool Is64BitProcess
        {
            get { return System.Environment.Is64BitProcess; }
        }
        public string MachineName
        {
            get { return System.Environment.MachineName; }
        }
        /// <summary>
        /// The working set is in bytes, as Environment.WorkingSet reports it.
        /// </summary>
        public long MemoryWorkingSet
        {
            get { return System.Environment.WorkingSet; }
        }
        public string OSVersion
        {
            get { return System.Environment.OSVersion.VersionString; }
        }
        public string User
        {
            get { return System.Environment.UserName; }
        }
        public string UserDomainName
        {
            get { return System.Environment.UserDomainName; }
        }
        public virtual IVersionInfo VersionInfo
        {
            get { return Version.VersionInfo.Instance; }
        }

        #endregion IRuntimeDetails Members
    }
}
