/*
 * Produces the two SQL texts the key/value cache runs: one reads all key/value pairs of a table,
 * and the other reads a single value through the @key parameter.
 */
using System;


namespace Talmevio.Seltetec.Common.Caching
{
	/// <summary>
	/// Builds the key/value cache statements from a table name and its key and value columns.
	/// </summary>
	public class SeltetecContractKeyValueCacheGenericStatementBuilder : IKeyValueCacheStatementBuilder
	{
		public SeltetecContractKeyValueCacheGenericStatementBuilder(string contractTable, string keyColumn, string valueColumn)
		{
			this.contractTable = contractTable;
			this.keyColumn = keyColumn;
			this.valueColumn = valueColumn;
		}

		#region IKeyValueCacheStatementBuilder Members

		public string GetAllValuesStatement()
		{
			// lazy initialization
			if (this.allValuesStatement == "")
			{
				// With table Contracts, key Id and value Stamp, this gives SELECT Id, Stamp FROM
				// Contracts WHERE Id IS NOT NULL AND Stamp IS NOT NULL; the key must stay first.
				allValuesStatement = String.Format("SELECT {0}, {1} FROM {2} WHERE {0} IS NOT NULL AND {1} IS NOT NULL", 
					keyColumn, valueColumn, contractTable);
			}
			return allValuesStatement;
		}

		public string GetSingleValueStatement()
		{
			// lazy initialization
			if (this.singleValueStatement == "")
			{
				// The name @key matches the parameter the key/value cache adds when fetching a
				// single value.
				singleValueStatement = String.Format("SELECT {0} FROM {1} WHERE {2} = @key", 
					valueColumn, contractTable, keyColumn);
			}
			return singleValueStatement;
		}

		#endregion


		#region Private Data

		private readonly string contractTable;
		private readonly string keyColumn;
		private readonly string valueColumn;

		private string allValuesStatement = "";
		private string singleValueStatement = "";

		#endregion
	}
}
