/*
 * Serves as the base for catalog objects that each map to one row, keyed by a Guid-valued Id. Load
 * builds a SELECT on the key column, binds the requested Id and requires a matching row. It fills
 * Id from the key column and then hands the row to LoadProperties through a SeltetecDataReader
 * wrapper. Finally it can call LoadChildren, which does nothing unless overridden. Subclasses
 * supply TableName, KeyColumnName, LoadProperties and Clone.
 */
using System;
using System.Data;
using Talmevio.Seltetec.Common.Exceptions;
using Id = Talmevio.Seltetec.Common.Id;

namespace Talmevio.Seltetec.Common.CatalogObjects
{
	[Serializable]
	public abstract class SeltetecCatalogObject
		: ISeltetecCatalogObject, ICloneable
	{
		#region Constructors
		public SeltetecCatalogObject() { }
		public SeltetecCatalogObject(SeltetecCatalogObject toCopy)
		{
			// The copy gets its own SeltetecId, so changing the clone's Id value does not affect the
			// original.
			this.id = new Id.SeltetecId<Guid>(toCopy.id);
		}

		public abstract object Clone();
		#endregion

		#region Private data
		/// <summary>
		/// A new object starts with an Id of Guid.Empty until it is loaded or assigned.
		/// </summary>
		private Id.SeltetecId<Guid> id = new Id.SeltetecId<Guid>(Guid.Empty);
		public Id.SeltetecId<Guid> Id
		{
			get { return id;	}
			set { id = value;	}
		}
		#endregion

		#region Public methods

		public abstract string TableName { get; }
		public abstract string KeyColumnName { get; }
		#region Loading

		public void Load(Id.SeltetecId<Guid> inId, IDbConnection sqlConnection, bool loadChildren)
		{
			using (IDbCommand cmd = sqlConnection.CreateCommand())
			{
				PrepareRetrieve(inId, cmd);
				using ( IDataReader rdr = cmd.ExecuteReader() )
				{
					// Only the first row is read and any others are ignored; no row raises
					// DataNotFoundException naming the type and the Id.
					if (rdr.Read())
					{
						LoadFromReader(rdr);
					}
					else
					{
						throw new DataNotFoundException("Invalid Id passed to Load method for " 
							+ this.GetType().Name + ".  Value '" + inId + "' not found.");
					}
				}
			}
			if ( loadChildren == true )
			{
				LoadChildren(sqlConnection);
			}
		}

		protected virtual void PrepareRetrieve(Id.SeltetecId<Guid> inId, IDbCommand command)
		{
			command.CommandType = CommandType.Text;
			command.CommandText = String.Format("SELECT * FROM {0} WHERE {1} = @id",
				TableName,
				KeyColumnName);
			inId.Bind(command, "@id");
		}
		#endregion

		public void LoadFromReader(IDataReader reader)
		{
			// The key column is set on the existing Id object before the subclass reads the rest
			// of the row.
			id.SetValue(reader[KeyColumnName]);
			LoadProperties(new SeltetecDataReader(reader));
		}

		public virtual void LoadChildren(IDbConnection sqlConnection)
		{ 
		}
			
		protected abstract void LoadProperties(ISeltetecDataReader reader);
		#endregion
	}
}
