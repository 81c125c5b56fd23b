/*
 * Holds one service's ID, names, service principal name and string configuration, read from SQL
 * Server tables. Load fetches the service row by ID, derives the principal name from the NT
 * service name with ConstructSPN, then calls LoadConfiguration to fill the configuration cache;
 * SetConfiguration updates one stored value and then the cache. Callers must pass an open
 * SqlConnection, as the commands run on it directly.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Talmevio.Seltetec.Common.Exceptions;
using Talmevio.Seltetec.Common.Services;

namespace Talmevio.Seltetec.Common
{
	/// <summary>
	/// Holds information about a single SELTETEC service.
	/// </summary>
    public class SeltetecService : ISeltetecService, ICloneable
    {
        #region private data members
        private int seltetecServiceId = -1;
        private string name = "";
        private string ntServiceName = "";
        private string servicePrincipalName = "";
        private Dictionary<string, string> hosts = new Dictionary<string, string>();
        private Dictionary<string, string> configuration = new Dictionary<string, string>();
        #endregion
        //---------------------------------------------------------------------
        #region public constructors
        public SeltetecService()
        {
        }

        /// <summary>
        /// Copies the ID and the three names only; the copy starts with empty host and
        /// configuration dictionaries.
        /// </summary>
        public SeltetecService(SeltetecService toCopy) : this()
        {
            this.seltetecServiceId = toCopy.seltetecServiceId;
            this.name = toCopy.Name;
            this.ntServiceName = toCopy.NTServiceName;
            this.servicePrincipalName = toCopy.servicePrincipalName;
        }
        #endregion
        //---------------------------------------------------------------------
        public Dictionary<string, string> Configuration
        {
            get { return configuration; }
        }

        public int SeltetecServiceId
        {
            get { return seltetecServiceId; }
            set { this.seltetecServiceId = value; }
        }

        public string Name
        {
            get { return name; }
            set { this.name = value; }
        }

        public string NTServiceName
        {
            get { return ntServiceName; }
            set { this.ntServiceName = value; }
        }

        public string ServicePrincipalName
        {
            get { return servicePrincipalName; }
        }
        //---------------------------------------------------------------------
        #region ICloneable Members

        public object Clone()
        {
            return new SeltetecService(this);
        }

        #endregion

        /// <summary>
        /// A missing ID throws DataNotFoundException before any field changes. The reader's using
        /// block closes it before LoadConfiguration runs its own query, which matters because a
        /// connection normally allows one open reader at a time.
        /// </summary>
        public virtual void Load(int inId, SqlConnection sqlConnection)
        {
            using (SqlCommand sqlCmd = sqlConnection.CreateCommand())
            {
                sqlCmd.CommandText = "SELECT * FROM mc_seltetec_service WHERE esfsvcid = @id";
                sqlCmd.CommandType = System.Data.CommandType.Text;
                sqlCmd.Parameters.AddWithValue("@id", inId);
                using (SqlDataReader rs = sqlCmd.ExecuteReader())
                {
                    if (rs.Read())
                    {
                        this.seltetecServiceId = (int)rs["esfsvcid"];
                        // NULL columns become empty strings, so ConstructSPN never gets null here.
                        this.name = rs["name"] == DBNull.Value ? "" : (string)rs["name"];
                        this.ntServiceName = rs["ntservicename"] == DBNull.Value ? "" : (string)rs["ntservicename"];
                        this.servicePrincipalName = SeltetecService.ConstructSPN(this.ntServiceName);
                    }
                    else
                    {
                        throw new DataNotFoundException("Id Passed to Load method not found.");
                    }
                }
                // put strings in the settings collection
                this.LoadConfiguration(sqlConnection, inId);
            }
        }

        /// <summary>
        /// Keeps the text before the last hyphen: "Worker-2" gives "SELTETEC/Worker" and "a-b-c"
        /// gives "SELTETEC/a-b"; a name with no hyphen gives "SELTETEC/unknown". A null name throws
        /// NullReferenceException.
        /// </summary>
        public static string ConstructSPN(string ntServiceName)
        {
            // Strip the .exe and instance number off the ntServiceName.  This leaves
            // just the service name.
            if (ntServiceName.IndexOf("-") > -1)
            {
                int loc = ntServiceName.LastIndexOf("-");
                string spnserviceName = ntServiceName.Substring(0, loc);
                return string.Format("SELTETEC/{0}", spnserviceName);
            }
            else
            {
                return "SELTETEC/unknown";
            }
        }

        internal void LoadConfiguration(SqlConnection sqlConnection, int inId)
        {
            // Cleared first so keys dropped from the table since an earlier load do not linger.
            this.configuration.Clear();
            using (SqlCommand sqlCmd = sqlConnection.CreateCommand())
            {
                // Rows with ID 0 hold shared defaults and are sorted first; service-specific rows
                // follow and overwrite a default of the same key, so with "Timeout" at 30 for ID 0
                // and 60 for this service, the cache ends with 60. Keys compare case-sensitively
                // in the dictionary.
                sqlCmd.CommandText = "SELECT keyname, keyvalue FROM mc_seltetec_service_config where (esfsvcid=@esfsvcid or esfsvcid=0) ORDER BY CASE WHEN esfsvcid=0 THEN 0 ELSE 1 END";
                sqlCmd.Parameters.AddWithValue("@esfsvcid", inId);

                SqlDataReader rs = sqlCmd.ExecuteReader();
                try
                {
                    while (rs.Read())
                    {
                        this.configuration[rs["keyname"].ToString()] = rs["keyvalue"].ToString();
                    }
                }
                finally
                {
                    // Closed in finally so the connection is free for the next command even if
                    // reading throws.
                    rs.Close();
                }
            }
        }

        internal void SetConfiguration(SqlConnection sqlConnection, string keyName, string value)
        {
            using (SqlCommand sqlCmd = sqlConnection.CreateCommand())
            {
                // update the configuration table
                sqlCmd.CommandText = "UPDATE mc_seltetec_service_config SET keyvalue=@keyvalue WHERE esfsvcid=@esfsvcid AND keyname=@keyname";
                sqlCmd.Parameters.AddWithValue("@keyname", keyName);
                sqlCmd.Parameters.AddWithValue("@keyvalue", value);
                // The update targets this service's ID, so a key that exists only as a shared ID 0
                // row matches no row and the call throws.
                sqlCmd.Parameters.AddWithValue("@esfsvcid", seltetecServiceId);
                // Exactly one affected row is required; on any other count the exception leaves
                // the cache untouched.
                if (1 != sqlCmd.ExecuteNonQuery())
                {
                    throw new InvalidOperationException(
                        string.Format("Unable to update mc_seltetec_config_value for keyname {0}", keyName));
                }

                // Matching keys are gathered first and removed after the loop, since removing from
                // a Dictionary while enumerating its Keys throws InvalidOperationException. The
                // match ignores case: with cached "timeout" and "Timeout" and keyName "TIMEOUT",
                // both go and "TIMEOUT" is stored.
                List<string> removeKeys = new List<string>();
                foreach (string key in configuration.Keys)
                {
                    if (string.Compare(key, keyName, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        removeKeys.Add(key);
                    }
                }
                removeKeys.ForEach(delegate(string k) { configuration.Remove(k); });
                // if something was found in the configuration then it will have been removed so this will work.
                // If it wasn't found in the configuration then it was in the database so this will insert it.
                configuration[keyName] = value;
            }
        }
    }
}
