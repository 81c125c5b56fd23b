/*
 * Loads one database row by id and hands it to a callback supplied by the caller, which builds the
 * object. A helper is configured with a table name, an id column and the callback. Load runs the
 * query on a connection the caller has already opened and throws DataNotFoundException when no row
 * matches.
 */
using System.Data;
using System.Data.SqlClient;
using Talmevio.Seltetec.Common.Exceptions;
using Talmevio.Seltetec.Common.Id;

namespace Talmevio.Seltetec.Common
{
    public class ObjectLoadHelper<IdType>
    {
        private string tableName;
        private string idColumn;
        private ObjectLoadCallback<IdType> loadProc;

        public ObjectLoadHelper(string inTableName, string inIdColumn, ObjectLoadCallback<IdType> inLoadProc)
        {
            this.tableName = inTableName;
            this.idColumn = inIdColumn;
            this.loadProc = inLoadProc;
        }

        public string TableName
        {
            get
            {
                return tableName;
            }
            set
            {
                tableName = value;
            }
        }

        public string IdColumn
        {
            get
            {
                return idColumn;
            }
            set
            {
                idColumn = value;
            }
        }

        public ObjectLoadCallback<IdType> LoadProc
        {
            get
            {
                return loadProc;
            }
            set
            {
                loadProc = value;
            }
        }

        public void Load(SeltetecId<IdType> idValue, SqlConnection sqlConnection)
        {
            using (SqlCommand statement = sqlConnection.CreateCommand())
            {
                // Only the id goes through a parameter, bound by idValue.Bind under @id; the table
                // and column names become part of the command text as given, with the table
                // aliased a.
                statement.CommandText = "SELECT * FROM " + tableName + " a WHERE " + idColumn + " = @id";
                statement.CommandType = CommandType.Text;
                idValue.Bind(statement, "@id");
                SqlDataReader reader = statement.ExecuteReader();
                try
                {
                    // Only the first row is read, and the callback receives the reader positioned
                    // on it together with the id and the connection.
                    if (reader.Read())
                    {
                        LoadProc(reader, idValue, sqlConnection);
                    }
                    else
                    {
                        throw new DataNotFoundException("Id Passed to Load method not found.");
                    }
                }
                finally
                {
                    // Closing in finally releases the reader even when the callback or the
                    // not-found exception escapes.
                    reader.Close();
                }
            }
        }
    }
}
