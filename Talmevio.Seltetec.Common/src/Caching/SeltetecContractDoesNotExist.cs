using System;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Web.Caching;
using Talmevio.Seltetec.Audit.Agent;

namespace Talmevio.Seltetec.Common.Caching
{
	#region Common Exceptions
	/// <summary>Thrown when a contract ID or name doesn't exist in the underlying
	/// database.</summary>
	public class SeltetecContractDoesNotExist : Exception
	{
		/// <summary>
		/// The inner exception may be null.
		/// </summary>
		public SeltetecContractDoesNotExist(Exception innerException)
			: base("Contract ID doesn't have a current revision in the database.", innerException)
		{
		}
		public SeltetecContractDoesNotExist()
			: this(null)
		{
		}
	}
	#endregion

}
