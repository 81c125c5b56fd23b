using System;
using Talmevio.Seltetec.Common.Id;

namespace Talmevio.Seltetec.Common
{
    /// <summary>
    /// A Seltetec domain: the server and catalog database that hold its data.
    /// </summary>
    public class SeltetecDomain
    {
        public SeltetecDomain(SeltetecId<int> seltetecDomainId, string serverName, string catalogDatabaseName)
        {
            this.SeltetecDomainId = seltetecDomainId;
            this.ServerName = serverName;
            this.CatalogDatabaseName = catalogDatabaseName;
        }

        public SeltetecId<int> SeltetecDomainId { get; private set; }

        public string ServerName { get; private set; }

        public string CatalogDatabaseName { get; private set; }
    }
}
