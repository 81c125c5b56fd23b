/*
 * Gives access to the set of Seltetec domains: their count, their ids and instances, and lookup by
 * domain id. It also supplies catalog connections and connection strings resolved by object name
 * or schema id. ReloadDomains takes a meta-catalog domain, and Flush is part of the contract.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Talmevio.Seltetec.Common.Id;

namespace Talmevio.Seltetec.Common
{
    /// <summary>
    /// Defines the behaviour for an Seltetec Domain Manager.
    /// </summary>
    public interface ISeltetecDomainManager
    {
        // Methods

        void ReloadDomains(SeltetecDomain metaCatalogDomain);
        /// <summary>
        /// Gets the number of <see cref="SeltetecDomain">domains</see>.
        /// </summary>
        int Count { get; }

        SeltetecId<int>[] DomainIds { get; }

        List<SeltetecDomain> Domains { get; }


        SeltetecDomain this[SeltetecId<int> seltetecDomainId] { get; }

        IDbConnection GetCatalogConnection(SeltetecId<int> seltetecDomainId);

        /// <summary>
        /// One overload takes a domain id with the object name; the other takes the object name
        /// alone.
        /// </summary>
        string GetConnectionStringToObject(Id.SeltetecId<int> seltetecDomainId, string objectName);
        string GetConnectionStringToObject(string objectName);
        string GetConnectionStringToSchema(Id.SeltetecId<Guid> schemaId);


        void Flush();
    }
}
