/*
 * Turns an array of DataSets into one byte array and back through a hand-built binary layout,
 * where each writer method has a reader counterpart that must consume the same fields in exactly
 * the same order. Serialize writes the set count, then for each set a presence flag, its name, its
 * tables (name, row count, schema, row values, extended properties, primary keys), its own
 * extended properties and its relations. Deserialize rebuilds them in that order. Every cell and
 * property value passes through WriteBinaryValue and ReadBinaryValue, which know a fixed list of
 * types and mark null either with a leading flag or with the type's MaxValue.
 */
using System;
using System.IO;
using System.Data;
using System.Collections.Generic;

namespace Talmevio.Seltetec.Common
{
	public class DataSerializer
	{
        // .Net Remoting marshaling fails large DataSets. Using byte array instead.
        public static byte[] Serialize(DataSet[] dataSets)
        {
            using (MemoryStream memory = new MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(memory))
                {
                    // The count goes first so Deserialize can size its array; null entries in the
                    // array are allowed and come back as null.
                    writer.Write(dataSets.Length);
                    foreach (DataSet dataSet in dataSets)
                        SerializeDataSet(dataSet, writer);
                }
                // ToArray runs after the writer is disposed, which flushes it, and
                // MemoryStream.ToArray still returns the contents of a closed stream.
                return memory.ToArray();
            }
           }

        private static void SerializeDataSet(DataSet dataSet, BinaryWriter writer)
        {
            // A single false stands for a null DataSet, and DeserializeDataSet returns null when
            // it reads that flag.
            if (dataSet == null)
                writer.Write(false);
            else
            {
                writer.Write(true);
                writer.Write(dataSet.DataSetName);

                writer.Write(dataSet.Tables.Count);
                foreach (DataTable table in dataSet.Tables)
                {
                    writer.Write(table.TableName);
                    // The row count precedes the schema, matching the read order in
                    // DeserializeTable. Rows deleted but not yet accepted are left out: their
                    // values can't be read, and the reader loads every row as unchanged.
                    List<DataRow> rows = new List<DataRow>();
                    foreach (DataRow row in table.Rows)
                        if (row.RowState != DataRowState.Deleted)
                            rows.Add(row);
                    writer.Write(rows.Count);

                    SerializeTableSchema(table, writer);

                    // Each cell is written with its column's DataType and no type tag of its own,
                    // so the reader relies on the schema written just above to know what each cell
                    // is.
                    foreach (DataRow row in rows)
                        for (int index = 0; index < table.Columns.Count; index++)
                            WriteBinaryValue(row[index], table.Columns[index].DataType, writer);
                                                                      
                    // Table extended properties and then primary keys follow the rows, which is
                    // the order DeserializeTable reads them in.
                    SerializeExtendedProperties(table.ExtendedProperties, writer);

                    SerializePrimaryKeys(table, writer);
                }

                SerializeExtendedProperties(dataSet.ExtendedProperties, writer);

                // Relations come last so that, when reading, every table and column they name
                // already exists in the rebuilt set.
                SerializeRelations(dataSet, writer);
            }           
        }

        /// <summary>
        /// Relations are stored only by names; the reader resolves the tables and columns again by
        /// those names in the rebuilt set.
        /// </summary>
        private static void SerializeRelations(DataSet dataSet, BinaryWriter writer)
        {
            writer.Write(dataSet.Relations.Count);

            foreach(DataRelation relation in dataSet.Relations)
            {
                writer.Write(relation.RelationName);
                writer.Write(relation.ParentTable.TableName);
                writer.Write(relation.ChildTable.TableName);
                writer.Write(relation.ParentColumns.Length);

                foreach (DataColumn column in relation.ParentColumns)
                {
                    writer.Write(column.ColumnName);
                }

                writer.Write(relation.ChildColumns.Length);
                foreach (DataColumn column in relation.ChildColumns)
                {
                    writer.Write(column.ColumnName);
                }
            }
        }

        /// <summary>
        /// The autoincrement and read-only settings travel with each key column because
        /// SerializeTableSchema writes only names and types.
        /// </summary>
        private static void SerializePrimaryKeys(DataTable table, BinaryWriter writer)
        {
            writer.Write(table.PrimaryKey.Length);
            foreach (DataColumn column in table.PrimaryKey)
            {
                writer.Write(column.ColumnName);
                writer.Write(column.AutoIncrement);
                writer.Write(column.ReadOnly);
                writer.Write(column.AutoIncrementSeed);
                writer.Write(column.AutoIncrementStep);
            }
        }

        private static void SerializeExtendedProperties(PropertyCollection propertyCollection, BinaryWriter writer)
        {
            // The Query entry is removed from the live collection before counting, so it is not
            // written and is also gone from the caller's DataSet afterwards.
            if (propertyCollection.ContainsKey("Query"))
                propertyCollection.Remove("Query");
            
            writer.Write(propertyCollection.Count);
            foreach (System.Collections.DictionaryEntry entry in propertyCollection)
            {
                // A null key or value is treated as a string so it can use the string null flag;
                // each entry carries the assembly-qualified names of both types so the reader can
                // resolve them with Type.GetType.
                Type keyType = (entry.Key == null) ? typeof(string) : entry.Key.GetType();
                Type valType = (entry.Value == null) ? typeof(string) : entry.Value.GetType();

                writer.Write(keyType.AssemblyQualifiedName);
                writer.Write(valType.AssemblyQualifiedName);

                WriteBinaryValue(entry.Key, keyType, writer);
                WriteBinaryValue(entry.Value, valType, writer);
            }
        }

        /// <summary>
        /// Only column names and data types are written; defaults, expressions, constraints and
        /// other column settings are not carried over.
        /// </summary>
        private static void SerializeTableSchema(DataTable table, BinaryWriter writer)
        {
            writer.Write(table.Columns.Count);
            foreach (DataColumn column in table.Columns)
            {
                writer.Write(column.ColumnName);
                writer.Write(column.DataType.AssemblyQualifiedName);
            }
        }

        /// <summary>
        /// Reads exactly the layout Serialize produced; any difference in order or type shifts
        /// every later read.
        /// </summary>
        public static DataSet[] Deserialize(byte[] data)
        {
            using (MemoryStream memory = new MemoryStream(data))
            {
                using (BinaryReader reader = new BinaryReader(memory))
                {
                    int dataSetLength = reader.ReadInt32();
                    DataSet[] dataSets = new DataSet[dataSetLength];

                    for (int index = 0; index < dataSetLength; index ++)
                        dataSets[index]= DeserializeDataSet(reader);

                    return dataSets;
                }
            }
                    }

        private static DataSet DeserializeDataSet(BinaryReader reader)
        {
            if (!reader.ReadBoolean())
                return null;
            else
            {
                // The set gets its stored name, and all tables are added before relations are read
                // because DeserializeRelations finds columns through dataSet.Tables.
                DataSet dataSet = new DataSet(reader.ReadString());

                int numTables = reader.ReadInt32();

                for (int tableIndex = 0; tableIndex < numTables; tableIndex ++)
                    dataSet.Tables.Add(DeserializeTable(reader));

                DeserializeExtendedProperties(dataSet.ExtendedProperties, reader);

                DeserializeRelations(dataSet, reader);

                return dataSet;
            }
        }

        private static void DeserializeRelations(DataSet dataSet, BinaryReader reader)
        {
            int numRelations = reader.ReadInt32();

            for (int curIdx = 0; curIdx < numRelations; curIdx ++)
            {
                string relationName = reader.ReadString();
                string parentTable = reader.ReadString();
                string childTable = reader.ReadString();

                List<DataColumn> parentColumns = new List<DataColumn>();
                int numParents = reader.ReadInt32();
                for (int parentIndex = 0; parentIndex < numParents; parentIndex ++)
                {
                    string parentColumn = reader.ReadString();
                    parentColumns.Add(dataSet.Tables[parentTable].Columns[parentColumn]);
                }

                List<DataColumn> childColumns = new List<DataColumn>();
                int numChildren = reader.ReadInt32();
                for (int childIndex = 0; childIndex < numChildren; childIndex ++)
                {
                    string childColumn = reader.ReadString();
                    childColumns.Add(dataSet.Tables[childTable].Columns[childColumn]);
                }
                
                // Relations are added with createConstraints set to false, so the rebuilt set gets
                // no unique or foreign key constraints from them.
                dataSet.Relations.Add(relationName, parentColumns.ToArray(), childColumns.ToArray(), false);
            }
            
        }

        private static void DeserializeExtendedProperties(PropertyCollection propertyCollection, BinaryReader reader)
        {
            int numProperties = reader.ReadInt32();

            for (int index = 0; index < numProperties; index ++)
            {
                string strKeyType = reader.ReadString();
                string strValType = reader.ReadString();

                // Type.GetType resolves the names written by SerializeExtendedProperties and
                // returns null for a type it cannot find.
                Type keyType = Type.GetType(strKeyType);
                Type valType = Type.GetType(strValType);

                object key = ReadBinaryValue(reader, keyType);
                object val = ReadBinaryValue(reader, valType);

                propertyCollection.Add(key, val);
            }
        }

        private static DataTable DeserializeTable(BinaryReader reader)
        {
            string tableName = reader.ReadString();
            int numRows = reader.ReadInt32();
            DataTable table = new DataTable(tableName);
            int numColumns = reader.ReadInt32();

            for (int index = 0; index < numColumns; index++)
            {
                string columnName = reader.ReadString();
                string strDataType = reader.ReadString();
                // Each column gets only its name and a type resolved from the stored
                // assembly-qualified name.
                table.Columns.Add(columnName, Type.GetType(strDataType));
            }

            for (int rowIndex = 0; rowIndex < numRows; rowIndex ++)
            {
                // Values are read in schema order; ReadBinaryValue gives null for cells written as
                // null and for those that held the type's MaxValue.
                object[] rowData = new object[numColumns];
                for (int columnIndex = 0; columnIndex < numColumns; columnIndex ++)
                    rowData[columnIndex] = ReadBinaryValue(reader, table.Columns[columnIndex].DataType);

                // No primary key is set yet, so LoadDataRow appends each row rather than updating
                // an existing row with the same key.
                table.LoadDataRow(rowData, LoadOption.OverwriteChanges);
            }

            DeserializeExtendedProperties(table.ExtendedProperties, reader);
            // Keys are set only after all rows are loaded, so assigning PrimaryKey checks
            // uniqueness against the full set of loaded rows.
            DeserializePrimaryKeys(table, reader);
            
            return table;
        }

        private static void DeserializePrimaryKeys(DataTable table, BinaryReader reader)
        {
            int primaryKeyCount = reader.ReadInt32();
            List<DataColumn> primaryKeys = new List<DataColumn>();
            for (int index = 0; index < primaryKeyCount; index ++)
            {
                string primaryKeyName = reader.ReadString();

                DataColumn primaryKey = table.Columns[primaryKeyName];

                // The four settings are read in the order SerializePrimaryKeys wrote them:
                // AutoIncrement, ReadOnly, seed, step.
                primaryKey.AutoIncrement = reader.ReadBoolean();
                primaryKey.ReadOnly = reader.ReadBoolean();
                primaryKey.AutoIncrementSeed = reader.ReadInt64();
                primaryKey.AutoIncrementStep = reader.ReadInt64();

                primaryKeys.Add(primaryKey);
            }

            table.PrimaryKey = primaryKeys.ToArray();
        }

        /// <summary>
        /// Null is written in one of two ways. Int16, Int32, Int64, double, float, decimal and
        /// DateTime write the type's MaxValue instead of null, and string, bool, byte, byte[] and
        /// Guid write a presence flag before the value. For example, a DBNull in an Int32 column
        /// writes 2147483647, which ReadBinaryValue turns back into null, just as it does with a
        /// real Int32.MaxValue. Enums are written as their Int32 value with no null marker, and any
        /// other type throws InvalidCastException.
        /// </summary>
        private static void WriteBinaryValue(object data, Type type, BinaryWriter writer)
        {
            if (type == typeof(Int16))
                writer.Write(IsNull(data) ? Int16.MaxValue : (Int16)data);
            else if (type == typeof(Int32))
                writer.Write(IsNull(data) ? Int32.MaxValue : (Int32)data);
            else if (type == typeof(Int64))
                writer.Write(IsNull(data) ? Int64.MaxValue : (Int64)data);
            else if (type == typeof(string))
            {
                writer.Write(!IsNull(data));
                if (!IsNull(data))
                    writer.Write(Convert.ToString(data));
            }
            else if (type == typeof(bool))
            {
                writer.Write(!IsNull(data));
                if (!IsNull(data))
                    writer.Write((bool)data);
            }
            else if (type == typeof(double))
                writer.Write(IsNull(data) ? Double.MaxValue : (double)data);

            else if (type == typeof(float))
                writer.Write(IsNull(data) ? Single.MaxValue : (float)data);
            else if (type == typeof(decimal))
                writer.Write(IsNull(data) ? decimal.MaxValue : (decimal)data);

            else if (type == typeof(byte))
            {
                writer.Write(!IsNull(data));
                if (!IsNull(data))
                    writer.Write((byte)data);
            }
            else if (type == typeof(byte[]))
            {
                writer.Write(!IsNull(data));
                if (!IsNull(data))
                {
                    // The length prefix tells the reader exactly how many bytes to take back.
                    writer.Write(((Byte[])data).Length);
                    writer.Write((Byte[])data);
                }
            }

            else if (type == typeof(DateTime))
                writer.Write(IsNull(data) ? DateTime.MaxValue.ToBinary() : ((DateTime)data).ToBinary());

            else if (type == typeof(Guid))
            {
                writer.Write(!IsNull(data));
                // Guid.ToByteArray gives 16 bytes, the count that ReadBinaryValue reads back.
                if (!IsNull(data))
                    writer.Write(((Guid)data).ToByteArray());
            }
            else if (type.IsEnum)
                writer.Write((Int32)data);
            else
                throw new InvalidCastException("PAL Serialization cannot Serialize type " + type.ToString());
        }

        /// <summary>
        /// Matches WriteBinaryValue branch for branch, so each type consumes as many bytes as the
        /// writer produced. A MaxValue or a false flag becomes null, and enums are read as Int32
        /// and converted with Enum.ToObject, so they never come back as null.
        /// </summary>
        private static object ReadBinaryValue(BinaryReader reader, Type type)
        {
            if (type == typeof(Int16))
            {
                Int16 data = reader.ReadInt16();
                return (data == Int16.MaxValue) ? null : (object)data;
            }
            else if (type == typeof(Int32))
            {
                Int32 data = reader.ReadInt32();
                return (data == Int32.MaxValue) ? null : (object)data;
            }
            else if (type == typeof(Int64))
            {
                Int64 data = reader.ReadInt64();
                return (data == Int64.MaxValue) ? null : (object)data;
            }
            else if (type == typeof(string))
                return (!reader.ReadBoolean()) ? null : (object)reader.ReadString();

            else if (type == typeof(bool))
                return (!reader.ReadBoolean()) ? null : (object)reader.ReadBoolean();
            else if (type == typeof(double))
            {
                double data = reader.ReadDouble();
                return (data == Double.MaxValue) ? null : (object)data;
            }
            else if (type == typeof(float))
            {
                Single data = reader.ReadSingle();
                return (data == Single.MaxValue) ? null : (object)data;
            }
            else if (type == typeof(decimal))
            {
                decimal data = reader.ReadDecimal();
                return (data == decimal.MaxValue) ? null : (object) data;
            }
            else if (type == typeof(byte))
                return (!reader.ReadBoolean()) ? null : (object)reader.ReadByte();

            else if (type == typeof(byte[]))
            {
                if (!reader.ReadBoolean())
                    return null;

                Int32 length = reader.ReadInt32();
                return reader.ReadBytes(length);
            }

            else if (type == typeof(DateTime))
            {
                // FromBinary reverses ToBinary, and the result is compared with DateTime.MaxValue
                // to detect the null marker.
                DateTime data = DateTime.FromBinary(reader.ReadInt64());
                return (data == DateTime.MaxValue) ? null : (object)data;
            }
            else if (type == typeof(Guid))
                return (!reader.ReadBoolean()) ? null : (object)new Guid(reader.ReadBytes(16));

            else if (type.IsEnum)
            {
                Int32 data = reader.ReadInt32();
                return Enum.ToObject(type, data);
            }

            else
                throw new InvalidCastException("PAL Serialization cannot Deserialize type " + type.ToString());
        }

        /// <summary>
        /// Treats DBNull, which DataRow cells hold, and a plain null, which property entries may
        /// hold, alike as missing.
        /// </summary>
        private static bool IsNull(object value)
        {
            return ((value is DBNull) || (value == null));
        }
    }
}
