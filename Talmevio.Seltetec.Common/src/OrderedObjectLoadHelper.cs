/*
 * Loads the rows that belong to one parent record from a single table, sorted by a position
 * column. The table name, key column, position column and returned column are held as strings and
 * spliced into the SQL text. The parent's key value is bound as the @id parameter. GetOrderedIDs
 * runs GetOrderedRows and turns each returned value into a SeltetecId, keeping the query's order.
 */
using Talmevio.Seltetec.Common.Id;
using System.Data;

namespace Talmevio.Seltetec.Common
{
    public class OrderedObjectLoadHelper<Idtype>
    {
        string tableName = string.Empty;
        string idColumn = string.Empty;
        string positionColumn = string.Empty;
        string foreignKeyColumn = string.Empty;
        /// <summary>
        /// The constructor copies the id column name into this, so queries return the id column
        /// unless ReturnColumn is set afterwards.
        /// </summary>
        string returnColumn = "";
        /// <summary>
        /// Optional extra SQL condition; while it is an empty string, it is left out of the query.
        /// </summary>
        string extraWhereClause = string.Empty;

        public OrderedObjectLoadHelper(string inTableName, string inIdColumn, string inPositionColumn, string inForeignKeyColumn)
        {
            tableName = inTableName;
            idColumn = inIdColumn;
            positionColumn = inPositionColumn;
            foreignKeyColumn = inForeignKeyColumn;
            returnColumn = idColumn;
        }    
        
        public string TableName
        {
            get { return tableName; }
            set { tableName = value; }
        }

        public string IdColumn
        {
            get { return idColumn; }
            set { idColumn = value; }
        }

        public string PositionColumn
        {
            get { return positionColumn; }
            set { positionColumn = value; }
        }

        public string ForeignKeyColumn
        {
            get { return foreignKeyColumn; }
            set { foreignKeyColumn = value; }
        }

        public string ReturnColumn
        {
            get { return returnColumn; }
            set { returnColumn = value; }
        }

        public string ExtraWhereClause
        {
            get { return extraWhereClause; }
            set { extraWhereClause = value; }
        }

        /// <summary>
        /// Returns one id per row, in position order; when no row matches the foreign key, the
        /// array is empty.
        /// </summary>
        public SeltetecId<Idtype>[] GetOrderedIDs(SeltetecId<Idtype> foreignKeyValue, IDbConnection sqlConnection)
        {
            DataTable tbl = GetOrderedRows(foreignKeyValue, sqlConnection);
            SeltetecId<Idtype>[] rslt = new SeltetecId<Idtype>[tbl.Rows.Count];
            for (int rowIndex = 0; rowIndex < tbl.Rows.Count; rowIndex++)
            {
                // Each id is built from the ReturnColumn value, so after ReturnColumn is changed
                // the array holds whatever that column contains.
                rslt[rowIndex] = new SeltetecId<Idtype>(tbl.Rows[rowIndex][returnColumn]);
            }

            return rslt;
        }

        public DataTable GetOrderedRows(SeltetecId<Idtype> foreignKeyValue, IDbConnection sqlConnection, params string[] extraColumns)
        {
            string sql = "SELECT " + returnColumn;

            foreach (string extraColumn in extraColumns)
            {
                sql += ", " + extraColumn;
            }

            sql += string.Format(" FROM {0} WHERE {1} = @id ", tableName, foreignKeyColumn);

            if (extraWhereClause != "")
            {
                // The parentheses keep an OR inside the extra clause from escaping the foreign key
                // filter.
                sql += " AND ( " + extraWhereClause + " )";
            }

            sql += string.Format("ORDER BY {0}", positionColumn);

            using (IDbCommand cmd = sqlConnection.CreateCommand())
            {
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = sql;

                // Binds the key value under the same @id name that the WHERE clause refers to.
                foreignKeyValue.Bind(cmd, "@id");

                using (IDataReader reader = cmd.ExecuteReader())
                {
                    DataTable tbl = new DataTable(tableName);
                    // Load copies every row into the table, so the result stays usable after the
                    // reader and the command are disposed.
                    tbl.Load(reader, LoadOption.OverwriteChanges);
                    return tbl;
                }
            }
        }

    }


}
