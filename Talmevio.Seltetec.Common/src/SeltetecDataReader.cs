/*
 * Adds typed, column-name reads on top of any IDataReader. Each named helper resolves the column
 * with GetOrdinal and hands the index to an index overload, so a misspelled name fails in the
 * wrapped reader before any value is read; GetString alone reads through the name indexer. Only
 * GetString, GetInt and GetEnum treat NULL specially; GetDateTime, GetBoolean and GetGuid leave a
 * NULL to the wrapped reader. Every IDataReader member forwards unchanged.
 */
using System;
using System.Data;
using Talmevio.Seltetec.Common.Id;

namespace Talmevio.Seltetec.Common
{
	/// <summary>
	/// Wraps an IDataReader, adding reads by column name. A NULL column reads as the empty
	/// string, 0, an empty id or the given enum default.
	/// </summary>
	public class SeltetecDataReader : ISeltetecDataReader
	{
		/// <summary>
		/// The wrapped reader; Dispose and Close forward to it, so disposing this wrapper disposes
		/// it too.
		/// </summary>
		private readonly IDataReader reader;

		public SeltetecDataReader(IDataReader reader)
		{
			this.reader = reader;
		}

		#region ISeltetecDataReader
		public string GetString(string name)
		{
			object value = reader[name];
			// Any non-NULL value is converted with Convert.ToString, so an int column holding 42
			// reads as "42".
			return value == DBNull.Value ? string.Empty : Convert.ToString(value);
		}

		public int GetInt(string name)
		{
			return GetInt(reader.GetOrdinal(name));
		}

		public int GetInt(int index)
		{
			// Convert.ToInt32 accepts other numeric and string columns: a decimal 2.5 gives 2 and
			// 3.5 gives 4, as it rounds to even, and a value beyond the int range throws
			// OverflowException.
			return reader.IsDBNull(index) ? 0 : Convert.ToInt32(reader.GetValue(index));
		}

		public DateTime GetDateTime(string name)
		{
			return reader.GetDateTime(reader.GetOrdinal(name));
		}

		public bool GetBoolean(string name)
		{
			return reader.GetBoolean(reader.GetOrdinal(name));
		}

		public Guid GetGuid(string name)
		{
			return reader.GetGuid(reader.GetOrdinal(name));
		}

		public SeltetecId<IdType> GetSeltetecId<IdType>(string name)
		{
			return GetSeltetecId<IdType>(reader.GetOrdinal(name));
		}

		public SeltetecId<IdType> GetSeltetecId<IdType>(int index)
		{
			// The raw value, DBNull.Value included, goes to the SeltetecId constructor unchanged.
			return new SeltetecId<IdType>(reader.GetValue(index));
		}

		public EnumType GetEnum<EnumType>(string name, EnumType defaultValue)
		{
			return GetEnum<EnumType>(reader.GetOrdinal(name), defaultValue);
		}

		/// <summary>
		/// Reads a member name or number; NULL or a value naming no member gives the default.
		/// </summary>
		public EnumType GetEnum<EnumType>(int index, EnumType defaultValue)
		{
			object value = reader.GetValue(index);
			if (value == DBNull.Value)
				return defaultValue;
			// A string must match a member name exactly, case included: for enum { A = 1, B = 2 },
			// "B" gives B while "b" or "2" gives the default.
			if (value is string)
				return Enum.IsDefined(typeof(EnumType), value) ? (EnumType)Enum.Parse(typeof(EnumType), (string)value) : defaultValue;
			// Any other value is taken as the underlying number: 2 gives B and 3 gives the
			// default; a non-integral type such as decimal makes Enum.ToObject throw
			// ArgumentException.
			object member = Enum.ToObject(typeof(EnumType), value);
			return Enum.IsDefined(typeof(EnumType), member) ? (EnumType)member : defaultValue;
		}
		#endregion

		#region IDataReader
		public object this[int i] { get { return reader[i]; } }
		public object this[string name] { get { return reader[name]; } }
		public int Depth { get { return reader.Depth; } }
		public bool IsClosed { get { return reader.IsClosed; } }
		public int RecordsAffected { get { return reader.RecordsAffected; } }
		public int FieldCount { get { return reader.FieldCount; } }

		public void Close() { reader.Close(); }
		public void Dispose() { reader.Dispose(); }
		public DataTable GetSchemaTable() { return reader.GetSchemaTable(); }
		public bool NextResult() { return reader.NextResult(); }
		public bool Read() { return reader.Read(); }
		public bool GetBoolean(int i) { return reader.GetBoolean(i); }
		public byte GetByte(int i) { return reader.GetByte(i); }
		public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length) { return reader.GetBytes(i, fieldOffset, buffer, bufferoffset, length); }
		public char GetChar(int i) { return reader.GetChar(i); }
		public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length) { return reader.GetChars(i, fieldoffset, buffer, bufferoffset, length); }
		public IDataReader GetData(int i) { return reader.GetData(i); }
		public string GetDataTypeName(int i) { return reader.GetDataTypeName(i); }
		public DateTime GetDateTime(int i) { return reader.GetDateTime(i); }
		public decimal GetDecimal(int i) { return reader.GetDecimal(i); }
		public double GetDouble(int i) { return reader.GetDouble(i); }
		public Type GetFieldType(int i) { return reader.GetFieldType(i); }
		public float GetFloat(int i) { return reader.GetFloat(i); }
		public Guid GetGuid(int i) { return reader.GetGuid(i); }
		public short GetInt16(int i) { return reader.GetInt16(i); }
		public int GetInt32(int i) { return reader.GetInt32(i); }
		public long GetInt64(int i) { return reader.GetInt64(i); }
		public string GetName(int i) { return reader.GetName(i); }
		public int GetOrdinal(string name) { return reader.GetOrdinal(name); }
		public string GetString(int i) { return reader.GetString(i); }
		public object GetValue(int i) { return reader.GetValue(i); }
		public int GetValues(object[] values) { return reader.GetValues(values); }
		public bool IsDBNull(int i) { return reader.IsDBNull(i); }
		#endregion
	}
}
