/*
 * Keeps one dictionary of domains keyed by id, filled from the mc_seltetec_domain table by
 * ReloadDomains and reached only through LoadedDomains, which loads it when the field is null.
 * ReloadDomains reads every row into a local dictionary and swaps it in under the lock only after
 * the read succeeds, so a failed read leaves the previous list untouched. Flush sets the field to
 * null so the next read reloads. Catalog connection strings are the bootstrap string with its
 * server and database replaced.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Talmevio.Seltetec.Common.Configuration;
using Talmevio.Seltetec.Common.Id;

namespace Talmevio.Seltetec.Common
{
    /// <summary>
    /// Process-wide list of the domains named in the metacatalog, read on first use. The empty
    /// domain id stands for the metacatalog itself, whose location is the bootstrap connection
    /// string; every catalog connection keeps that string's credentials.
    /// </summary>
    public class SeltetecDomainManager : ISeltetecDomainManager
    {
        /// <summary>
        /// Created once with the type; the private constructor leaves Instance as the only way to
        /// reach it.
        /// </summary>
        private static readonly SeltetecDomainManager instance = new SeltetecDomainManager();
        public static SeltetecDomainManager Instance
        {
            get { return instance; }
        }

        private SeltetecDomainManager() { }

        private readonly object syncRoot = new object();
        /// <summary>
        /// Null means not loaded yet; set by ReloadDomains and cleared by Flush.
        /// </summary>
        private Dictionary<SeltetecId<int>, SeltetecDomain> domains;

        public void ReloadDomains(SeltetecDomain metaCatalogDomain)
        {
            Dictionary<SeltetecId<int>, SeltetecDomain> loaded = new Dictionary<SeltetecId<int>, SeltetecDomain>();
            try
            {
                using (IDbConnection conn = OpenConnection(metaCatalogDomain))
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT domainid, servername, catalogdb FROM mc_seltetec_domain";
                    cmd.CommandType = CommandType.Text;
                    using (ISeltetecDataReader reader = new SeltetecDataReader(cmd.ExecuteReader()))
                    {
                        while (reader.Read())
                        {
                            SeltetecId<int> domainId = reader.GetSeltetecId<int>("domainid");
                            // Assignment by key, so a second row with the same domainid replaces
                            // the first; a NULL server or catalog reads as the empty string.
                            loaded[domainId] = new SeltetecDomain(domainId, reader.GetString("servername"), reader.GetString("catalogdb"));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A connection, query or read failure is wrapped with the original as inner
                // exception; the current list is kept.
                throw new ApplicationException("Error Reading Metacatalog Database", e);
            }
            lock (this.syncRoot)
            {
                this.domains = loaded;
            }
        }

        public int Count
        {
            get { return LoadedDomains.Count; }
        }

        public SeltetecId<int>[] DomainIds
        {
            // ToArray and ToList give new collections on each call, so callers may change them
            // without touching the loaded list; the SeltetecDomain objects are shared.
            get { return LoadedDomains.Keys.ToArray(); }
        }

        public List<SeltetecDomain> Domains
        {
            get { return LoadedDomains.Values.ToList(); }
        }

        public SeltetecDomain this[SeltetecId<int> seltetecDomainId]
        {
            get
            {
                // Checked before LoadedDomains, so the metacatalog resolves without reading the
                // domain table.
                if (seltetecDomainId.IsEmpty)
                    return MetaCatalogDomain;

                SeltetecDomain domain;
                if (!LoadedDomains.TryGetValue(seltetecDomainId, out domain))
                    throw new ArgumentException("Unknown Seltetec domain " + seltetecDomainId + ".", "seltetecDomainId");
                return domain;
            }
        }

        /// <summary>
        /// The connection is returned open.
        /// </summary>
        public IDbConnection GetCatalogConnection(SeltetecId<int> seltetecDomainId)
        {
            // The caller owns the open connection and must dispose it.
            return OpenConnection(this[seltetecDomainId]);
        }

        public string GetConnectionStringToObject(SeltetecId<int> seltetecDomainId, string objectName)
        {
            return GetConnectionString(this[seltetecDomainId]);
        }

        public string GetConnectionStringToObject(string objectName)
        {
            return BootstrapSettings.Instance.ConnectionString;
        }

        public string GetConnectionStringToSchema(SeltetecId<Guid> schemaId)
        {
            throw new NotSupportedException("Schemas are not located by the domain manager.");
        }

        public void Flush()
        {
            lock (this.syncRoot)
            {
                this.domains = null;
            }
        }

        private Dictionary<SeltetecId<int>, SeltetecDomain> LoadedDomains
        {
            get
            {
                if (this.domains == null)
                    ReloadDomains(MetaCatalogDomain);
                return this.domains;
            }
        }

        private static SeltetecDomain MetaCatalogDomain
        {
            get
            {
                // Built anew from the current bootstrap string on each access rather than cached.
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(BootstrapSettings.Instance.ConnectionString);
                return new SeltetecDomain(SeltetecId<int>.Empty, builder.DataSource, builder.InitialCatalog);
            }
        }

        private static string GetConnectionString(SeltetecDomain domain)
        {
            // For a bootstrap string "Data Source=srv1;Initial Catalog=meta;Integrated
            // Security=True" and a domain on srv2 with catalog cat7, the result is "Data
            // Source=srv2;Initial Catalog=cat7;Integrated Security=True".
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(BootstrapSettings.Instance.ConnectionString);
            builder.DataSource = domain.ServerName;
            builder.InitialCatalog = domain.CatalogDatabaseName;
            return builder.ConnectionString;
        }

        private static IDbConnection OpenConnection(SeltetecDomain domain)
        {
            SqlConnection conn = new SqlConnection(GetConnectionString(domain));
            conn.Open();
            return conn;
        }
    }
}
