using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace Talmevio.Seltetec.Common.Extensions
{
	/// <summary>
	/// A collection of extension methods for lists
	/// </summary>
	public static class CollectionExtensions
	{
		/// <summary>
		/// Produce a DataTable based on this list.  
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="collection"></param>
		/// <returns></returns>
		public static DataTable ToDataTable<T>(this IList<T> collection)
		{
			Type objectType = typeof(T);
			DataTable table = new DataTable(objectType.Name);
			// Enum properties become string columns; the enum value itself is stored in the row
			// and converted by the DataColumn.
			foreach (PropertyInfo prop in objectType.GetProperties())
			{
				// Nullable properties use their underlying type because DataColumn does not accept
				// Nullable<T>; nulls are stored as DBNull.
				Type columnType = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
				if (columnType.IsEnum == true)
				{
					table.Columns.Add(prop.Name, typeof(string));
				}
				else
				{
					table.Columns.Add(prop.Name, columnType);
				}
			}

			// A null collection gives a table with columns but no rows rather than throwing.
			if (collection != null)
			{
				foreach (T obj in collection)
				{
					DataRow row = table.NewRow();

					foreach (PropertyInfo prop in objectType.GetProperties())
					{
						row[prop.Name] = prop.GetValue(obj, null) ?? System.DBNull.Value;
					}

					table.Rows.Add(row);
				}
			}
			
			return table;
		}

		/// <summary>
		/// Produce a keys DataTable based on this list.  The key header keyName is used as the name of the table.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="collection"></param>
		/// <returns></returns>
		public static DataTable ToDataTable<T>(this IList<T> collection, string keyName)
		{
			// Without a key name this falls back to the full table of every public property.
			if (string.IsNullOrEmpty(keyName) == true)
			{
				return ToDataTable<T>(collection);
			}

			Type objectType = typeof(T);
			DataTable table = new DataTable("Keys");
			// Only the single named property becomes a column, in a table always named "Keys".
			PropertyInfo prop = objectType.GetProperty(keyName);
			if (prop == null)
			{
				throw new System.ApplicationException(string.Format("ObjectType '{0}' does not contain the '{1}' property.",objectType,keyName));
			}

			Type columnType = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
			table.Columns.Add(prop.Name, columnType);

			if (collection != null)
			{
				foreach (T obj in collection)
				{
					DataRow row = table.NewRow();
					row[prop.Name] = prop.GetValue(obj, null) ?? System.DBNull.Value;
					table.Rows.Add(row);
				}
			}

			return table;
		}
	}
}
