/*
 * Holds catalog objects of one type in memory, loads them from the database, finds them by Id or
 * by case-insensitive name, and copies them deeply. Load clears the list and builds a SELECT on
 * the item type's table, ordered by its position column when the item type is positional. It then
 * creates one item per row, fills it through the item's LoadFromReader, and can ask each item to
 * load its children. The table and position column names are read from a throwaway item made
 * inside a ConstructorGuard and cached in static fields, which are separate for each closed
 * generic type. Add numbers positional items by their place at insertion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Id = Talmevio.Seltetec.Common.Id;

namespace Talmevio.Seltetec.Common.CatalogObjects
{
	[Serializable]
	public class SeltetecCatalogCollection<ItemType>
		: ICollection<ItemType>, ICloneable
		where ItemType : class, ISeltetecCatalogObject, new()
	{
		#region Constructors
		public SeltetecCatalogCollection()
		{
		}

		public SeltetecCatalogCollection(IEnumerable<ItemType> toCopy)
		{
			// Each element is cloned, so the two collections hold separate items, and Add
			// renumbers positions from 1 in source order.
			foreach (ItemType o in toCopy)
			{
				Add((ItemType)o.Clone());
			}
		}

		public object Clone()
		{
			return new SeltetecCatalogCollection<ItemType>(this);
		}
		#endregion

		#region Private data
		
		protected List<ItemType> list = new List<ItemType>();
		#endregion

		#region Private properties

		protected static string TableName
		{
			// An empty string means the name has not been read yet, so an item type whose
			// TableName is itself empty is queried again on every access.
			get
			{
				if (tableName == "")
				{
					using ( new ConstructorGuard() )
					{
						ItemType p = new ItemType();
						tableName = p.TableName;
					}
				}
				return tableName;
			}
		}
		private static string tableName = "";

		protected static string PositionColumnName
		{
			get
			{
				// A separate flag is needed because an empty name is a valid cached result: it
				// means there is no position column, and PrepareRetrieveStatement then leaves out
				// ORDER BY.
				if (positionColumnTested == false)
				{
					positionColumnTested = true;
					using ( new ConstructorGuard() )
					{
						ItemType p = new ItemType();
						if (p is IPositionalObject)
							positionColumnName = ((IPositionalObject)p).PositionColumnName;
					}
				}
				return positionColumnName;
			}
		}
		private static bool positionColumnTested = false;
		private static string positionColumnName = "";
		#endregion

		#region Public properties & methods
		public ItemType this[int index]
		{
			get { return list[index]; }
			set { list[index] = value; }
		}

		public ItemType this[Id.SeltetecId<Guid> id]
		{
			// A linear scan using SeltetecId's == operator; the first match is returned, and a
			// missing Id throws instead of returning null.
			get 
			{
				foreach (ItemType item in list)
				{
					if (item.Id == id)
					{
						return item;
					}
				}
				throw new IndexOutOfRangeException("No item exists with Id '" + id + "'");
			}
		}

		public ItemType this[string name]
		{
			get
			{
				// Only the first item is checked for INamedObject. An empty collection skips the
				// check and throws IndexOutOfRangeException. The comparison ignores case, so "abc"
				// matches "ABC".
				if (this.Count > 0)
				{
					if (!(list[0] is INamedObject))
						throw new ArgumentException("Members of the collection must implement the INamedObject interface in order to be indexed by name.","name");

					string nameUpper = name.ToUpper();
					foreach (ItemType item in list)
					{
						if (string.Compare(nameUpper, ((INamedObject)item).Name, true) == 0)
						{
							return item;
						}
					}
				}
				throw new IndexOutOfRangeException("No item exists with Name '" + name + "'");
			}
		}

		public bool ContainsId(Id.SeltetecId<Guid> id)
		{
			foreach (ItemType item in list)
			{
				if (item.Id == id)
				{
					return true;
				}
			}
			return false;
		}

		public bool ContainsName(string name)
		{
			if (this.Count > 0)
			{
				if (!(list[0] is INamedObject))
					throw new ArgumentException("Members of the collection must implement the INamedObject interface in order to be indexed by name.","name");

				string nameUpper = name.ToUpper();
				foreach (ItemType item in list)
				{
					if (string.Compare(nameUpper, ((INamedObject)item).Name, true) == 0)
					{
						return true;
					}
				}
			}
			return false;
		}
	
		public ItemType GetById(Id.SeltetecId<Guid> id)
		{
			// The list is scanned twice, once by ContainsId and once by the indexer; a missing Id
			// gives null instead of an exception.
			if (ContainsId(id))
				return this[id];

			return null;
		}

		public ItemType GetByName(string name)
		{
			if (ContainsName(name))
				return this[name];

			return null;
		}

		public bool TryGetValue(Id.SeltetecId<Guid> id, out ItemType item)
		{
			if (ContainsId(id))
			{
				item = this[id];
				return true;
			}
			item = null;
			return false;
		}

		public bool TryGetValue(string name, out ItemType item)
		{
			if (ContainsName(name))
			{
				item = this[name];
				return true;
			}
			item = null;
			return false;
		}

		#region Loading methods
		public void Load(IDbConnection sqlConnection, bool loadChildren)
		{
			// Existing items are dropped before the query runs, so a failed query leaves the
			// collection empty.
			this.Clear();

			using (IDbCommand cmd = sqlConnection.CreateCommand())
			{
				PrepareRetrieveStatement(cmd);
				using ( IDataReader rdr = cmd.ExecuteReader() )
				{
					LoadFromReader(rdr);
				}
			}

			// Children are loaded only after the reader is disposed, so each item's LoadChildren
			// can run its own commands on the same connection.
			if ( loadChildren == true )
			{
				foreach (ItemType o in list)
				{
					o.LoadChildren(sqlConnection);
				}
			}
		}

		protected virtual void PrepareRetrieveStatement(IDbCommand command)
		{
			command.CommandType = CommandType.Text;
			// For example, table "Parts" with position column "Seq" gives "SELECT * FROM Parts
			// ORDER BY Seq", and with no position column gives "SELECT * FROM Parts".
			if (PositionColumnName == "")
			{
				command.CommandText = String.Format("SELECT * FROM {0}",TableName);
			}
			else
			{
				command.CommandText = String.Format("SELECT * FROM {0} ORDER BY {1}",
					TableName, PositionColumnName);
			}
		}

		protected void LoadFromReader(IDataReader reader)
		{
			while ( reader.Read() )
			{
				ItemType o;
				using ( new ConstructorGuard() )
				{
					o = new ItemType();
				}
				// Add runs before the row's values are loaded, so a Position set while loading the
				// row replaces the one Add assigned.
				this.Add(o);
				o.LoadFromReader(reader);
			}
		}
		#endregion
		#endregion

		#region ICollection<ItemType> Members

		public virtual void Add(ItemType item)
		{
			// Positions are 1-based counts taken at insertion, so the third item gets 3. Remove
			// and the int indexer setter do not renumber, so positions can have gaps.
			if (item is IPositionalObject)
				((IPositionalObject)item).Position = this.Count + 1;

			list.Add(item);
		}

		public virtual void AddRange(IEnumerable<ItemType> range)
		{
			foreach (ItemType item in range)
			{
				Add(item);
			}
		}

		public virtual void AddRange(IEnumerable range)
		{
			foreach (object item in range)
			{
				// Each element is cast to ItemType; an element of another type throws
				// InvalidCastException, and the elements before it stay added.
				Add((ItemType)item);
			}
		}

		public void Clear()
		{
			list.Clear();
		}

		public bool Contains(ItemType item)
		{
			return list.Contains(item);
		}

		public void CopyTo(ItemType[] array, int arrayIndex)
		{
			list.CopyTo(array, arrayIndex);
		}

		public int Count
		{
			get { return list.Count; }
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		public bool Remove(ItemType item)
		{
			return list.Remove(item);
		}

		#endregion

		#region IEnumerable<ItemType> Members

		public IEnumerator<ItemType> GetEnumerator()
		{
			return list.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return list.GetEnumerator();
		}

		#endregion
	}
}
