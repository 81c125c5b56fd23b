using System;

namespace Talmevio.Seltetec.Common.CatalogObjects
{
	/// <summary>
	/// A catalog object that belongs to a parent catalog object
	/// </summary>
	public interface ISeltetecCatalogObjectChild<ParentType> : ISeltetecCatalogObject
	{
		/// <summary>
		/// The catalog object that owns this one
		/// </summary>
		ParentType Parent { get; set; }
	}
}
