/*
 * Extends IDataReader with typed getters that take a column name or an ordinal, including getters
 * for Seltetec ids and enums. The enum getters also take a default value of the enum type.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Talmevio.Seltetec.Common.Id;

namespace Talmevio.Seltetec.Common
{
    public interface ISeltetecDataReader : IDataReader
    {
        string GetString(string name);
        int GetInt(string name);
        int GetInt(int index);
        DateTime GetDateTime(string name);
        bool GetBoolean(string name);
        Guid GetGuid(string name);
        SeltetecId<IdType> GetSeltetecId<IdType>(string name);
        SeltetecId<IdType> GetSeltetecId<IdType>(int index);
        EnumType GetEnum<EnumType>(string name, EnumType defaultValue);
        EnumType GetEnum<EnumType>(int index, EnumType defaultValue);
    }
}
