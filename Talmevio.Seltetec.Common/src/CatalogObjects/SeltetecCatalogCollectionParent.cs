/*
 * Holds child catalog objects that belong to one parent object and loads them by filtering the
 * item table on a parent-key column. Adding an item sets its Parent to the collection's parent,
 * and the typed Parent setter passes a new parent on to every current item. Clone copies the items
 * deeply under the same parent. The inherited Load needs Parent to be set, because the query binds
 * the parent's Id.
 */
using System;
using System.Data;

namespace Talmevio.Seltetec.Common.CatalogObjects
{
	[Serializable]
	public class SeltetecCatalogCollectionParent<ParentType, ItemType>
		: SeltetecCatalogCollection<ItemType>,  IOwnable<ParentType>, ICloneable, IOwnable
		where ParentType : class, ISeltetecCatalogObject
		where ItemType : class, ISeltetecCatalogObject, IOwnable<ParentType>, new()
	{
		#region Private data
		protected ParentType parent = null;
		public ParentType Parent
		{
			get { return parent; }
			set 
			{ 
				parent = value;
				foreach (ItemType item in this.list)
				{
					item.Parent = value;
				}
			}
		}

		object IOwnable.Parent
		{
			get
			{
				return parent;
			}
			set
			{
				// Unlike the typed setter, this one changes only the field and leaves the items'
				// Parent as it was; a value of the wrong type throws InvalidCastException.
				parent = (ParentType)value;
			}
		}

		public string ParentColumnName
		{
			set { parentColumnName = value; }
			get { return parentColumnName; }
		}
		protected string parentColumnName = "";
		#endregion

		#region Constructors
		public SeltetecCatalogCollectionParent()
		{
		}

		public SeltetecCatalogCollectionParent(ParentType parent, string parentColumnName)
		{
			this.parent = parent;
			this.parentColumnName = parentColumnName;
		}

		public SeltetecCatalogCollectionParent(ParentType parent, SeltetecCatalogCollectionParent<ParentType, ItemType> toCopy)
		{
			this.parent = parent;
			this.parentColumnName = toCopy.ParentColumnName;
			// Each clone goes through the overridden Add, which sets its Parent to the new owner
			// passed in, not the source's parent.
			foreach (ItemType o in toCopy)
			{
				Add((ItemType)o.Clone());
			}
		}

		public new object Clone()
		{
			return new SeltetecCatalogCollectionParent<ParentType, ItemType>(parent, this);
		}
		#endregion

		public override void Add(ItemType item)
		{
			item.Parent = parent;
			base.Add(item);
		}

		protected override void PrepareRetrieveStatement(IDbCommand command)
		{
			if (parent == null)
			{
				throw new InvalidOperationException("Parent must be set before calling Load method");
			}
			command.CommandType = CommandType.Text;
			// For example, table "Lines" with parent column "OrderId" and no position column gives
			// "SELECT * FROM Lines WHERE OrderId = @parentid", and the parent's Id is bound to
			// @parentid.
			if (PositionColumnName == "")
			{
				command.CommandText = String.Format("SELECT * FROM {0} WHERE {1} = @parentid",
					TableName, parentColumnName);
			}
			else
			{
				command.CommandText = String.Format("SELECT * FROM {0} WHERE {1} = @parentid ORDER BY {2}",
					TableName, parentColumnName, PositionColumnName);
			}
			parent.Id.Bind(command, "@parentid");
		}
	}
}
