/*
 * Loads the sc_type table into one in-memory DataTable when the class is first used and looks up
 * type ids by category from it; Reset discards the table and loads it again.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Talmevio.Seltetec.Common
{
	/// <summary>
	/// Keeps track of the system types
	/// </summary>
	public static class SeltetecSystemTypeManager
	{
		private static DataTable systemTypes;

		static SeltetecSystemTypeManager()
		{
			systemTypes = new DataTable();
			Load();
		}

		public static void Reset()
		{
			systemTypes.Dispose();
			systemTypes = new System.Data.DataTable();
			Load();
		}
	
		private static void Load()
		{
			string mcConnectionString = GetMetacatalogConnectionString();
			try
			{
				using (SqlConnection conn = new SqlConnection(mcConnectionString))
				{
					conn.Open();

					using (SqlCommand cmd = conn.CreateCommand())
					{
						cmd.CommandText = "SELECT typeid, typecat, typeval FROM sc_type order by typecat desc, typeval desc";
						cmd.CommandType = CommandType.Text;
						SqlDataAdapter adapter= new SqlDataAdapter(cmd);
						adapter.Fill(systemTypes);
					}
				}

			}
			catch(Exception e)
			{
				throw new ApplicationException("Error Reading Metacatalog Database", e);
			}

		}

        private static string GetMetacatalogConnectionString()
        {
            return Talmevio.Seltetec.Common.Configuration.BootstrapSettings.Instance.ConnectionString;
        }

		public static System.Collections.Generic.Dictionary<string, int> GetCategory(string category)
		{
			System.Collections.Generic.Dictionary<string, int> types = new System.Collections.Generic.Dictionary<string,int> ();
			// The lock guards the table's shared DefaultView, whose RowFilter is set and then
			// enumerated; without it, two callers could overwrite each other's filter mid-loop.
			lock(systemTypes)
			{
				// Single quotes are doubled for the filter expression, so the category O'Neil
				// becomes typecat='O''Neil'; a null category filters on the empty string.
				systemTypes.DefaultView.RowFilter = string.Format("typecat='{0}'", (category ?? string.Empty).Replace("'", "''"));
				foreach (DataRowView row in systemTypes.DefaultView)
				{
					// typeid must hold an int for the cast, and a value repeated within one
					// category makes Dictionary.Add throw.
					types.Add(row["typeval"].ToString(),(int) row["typeid"]);
				}
			}
			return types;
		}

	}
}
