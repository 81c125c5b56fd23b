namespace Talmevio.Seltetec.Common.Caching
{
	/// <summary>
	/// Represents a way to get cache statements from an object
	/// </summary>
	public interface IKeyValueCacheStatementBuilder
	{
		/// <summary>
		/// Returns the statement that reads every cached value at once.
		/// </summary>
		string GetAllValuesStatement();
		/// <summary>
		/// Returns the statement that reads one cached value.
		/// </summary>
		string GetSingleValueStatement();
	}
}
