using System.Data;

namespace Talmevio.Seltetec.Common.CatalogObjects
{
	/// <summary>
	/// Represents a catalog object that is an ADO DB row in memory
	/// </summary>
	public interface ICatalogRecord
	{
		/// <summary>
		/// Gets the record data row.
		/// </summary>
		DataRow RecordData { get; }
	}
}
