/*
 * Serves as the base for catalog objects that keep a typed reference to their owning parent
 * object. The copy constructor copies the base Id and keeps the same parent.
 */
using System;

namespace Talmevio.Seltetec.Common.CatalogObjects
{
	[Serializable]
	public abstract class SeltetecCatalogObjectChild<ParentType>
		: SeltetecCatalogObject, ISeltetecCatalogObjectChild<ParentType>, IOwnable<ParentType>
		where ParentType : SeltetecCatalogObject
	{
		protected ParentType parent = null;
		public ParentType Parent
		{
			get { return parent; }
			set { parent = value; }
		}

		#region Constructors
		public SeltetecCatalogObjectChild()
			: base()
		{
		}

		public SeltetecCatalogObjectChild(ParentType parent)
			: base()
		{
			this.parent = parent;
		}

		public SeltetecCatalogObjectChild(SeltetecCatalogObjectChild<ParentType> toCopy)
			: base(toCopy)
		{
			// The copy refers to the same parent object, not a clone of it.
			parent = toCopy.parent;
		}
		#endregion
	}
}
