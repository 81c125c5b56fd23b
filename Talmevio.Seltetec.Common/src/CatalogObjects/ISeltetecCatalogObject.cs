using System;
using System.Data;
using Talmevio.Seltetec.Common.Id;

namespace Talmevio.Seltetec.Common.CatalogObjects
{
    /// <summary>
    /// ISeltetecCatalogObject represents an object that
    /// can be loaded from SQL by an Id
    /// </summary>
    public interface ISeltetecCatalogObject : ICloneable
    {
        /// <summary>
        /// The Id of the catalog object
        /// </summary>
        SeltetecId<Guid> Id { get; set; }

        /// <summary>
        /// The database table that stores the catalog object
        /// </summary>
        string TableName { get; }

        /// <summary>
        /// The column name of the OBJECT_ID field
        /// </summary>
        string KeyColumnName { get; }

        /// <summary>
        /// Loads all data about the object from SQL
        /// </summary>
        /// <param name="sqlConnection">The connection to use</param>
        /// <param name="loadChildren">Should the child objects be pre-loaded now or later</param>
        void Load(SeltetecId<Guid> inId, IDbConnection sqlConnection, bool loadChildren);

        /// <summary>
        /// Loads all data about the object from an existing reader
        /// </summary>
        void LoadFromReader(IDataReader reader);

        /// <summary>
        /// Loads the object's child objects
        /// </summary>
        void LoadChildren(IDbConnection sqlConnection);
    }
}
