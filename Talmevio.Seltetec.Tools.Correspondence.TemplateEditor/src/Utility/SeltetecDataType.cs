/*
 * Maps a dynamic parameter's type enum to the SqlDbType and the CLR Type its value takes.
 * DynamicUIParameter.Value converts incoming values to the CLR type, so an enum member with no
 * case here falls to each switch's default and its values are stored unconverted.
 */
using System;
using System.Data;
using Talmevio.Seltetec.Common;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Utility
{
    /// <summary>
    /// Data type of a dynamic parameter, mapped to the SQL and CLR types its value takes.
    /// </summary>
    public class SeltetecDataType
    {
        public SeltetecDataTypeEnum Value { get; set; }

        /// <summary>
        /// Both switches list the same thirteen members, so any other member gives Variant here
        /// exactly where ToClrDataType gives object.
        /// </summary>
        public SqlDbType ToSqlDbType()
        {
            switch (Value)
            {
                case SeltetecDataTypeEnum.Boolean: return SqlDbType.Bit;
                case SeltetecDataTypeEnum.Char: return SqlDbType.NChar;
                case SeltetecDataTypeEnum.Byte: return SqlDbType.TinyInt;
                case SeltetecDataTypeEnum.Int32: return SqlDbType.Int;
                case SeltetecDataTypeEnum.Int64: return SqlDbType.BigInt;
                // Single maps to real, the 4-byte SQL float, and Double maps to float, its 8-byte
                // form, matching the widths of the CLR float and double.
                case SeltetecDataTypeEnum.Single: return SqlDbType.Real;
                case SeltetecDataTypeEnum.Double: return SqlDbType.Float;
                case SeltetecDataTypeEnum.Decimal: return SqlDbType.Decimal;
                case SeltetecDataTypeEnum.DateTime: return SqlDbType.DateTime;
                // String and Text differ only on the SQL side, as NVarChar against NText; both
                // give string on the CLR side.
                case SeltetecDataTypeEnum.String: return SqlDbType.NVarChar;
                case SeltetecDataTypeEnum.Text: return SqlDbType.NText;
                case SeltetecDataTypeEnum.ByteArray: return SqlDbType.VarBinary;
                case SeltetecDataTypeEnum.Guid: return SqlDbType.UniqueIdentifier;
                default: return SqlDbType.Variant;
            }
        }

        /// <summary>
        /// Empty, List and Table have no single CLR type and map to object.
        /// </summary>
        public Type ToClrDataType()
        {
            switch (Value)
            {
                case SeltetecDataTypeEnum.Boolean: return typeof(bool);
                case SeltetecDataTypeEnum.Char: return typeof(char);
                case SeltetecDataTypeEnum.Byte: return typeof(byte);
                case SeltetecDataTypeEnum.Int32: return typeof(int);
                case SeltetecDataTypeEnum.Int64: return typeof(long);
                case SeltetecDataTypeEnum.Single: return typeof(float);
                case SeltetecDataTypeEnum.Double: return typeof(double);
                case SeltetecDataTypeEnum.Decimal: return typeof(decimal);
                case SeltetecDataTypeEnum.DateTime: return typeof(DateTime);
                case SeltetecDataTypeEnum.String:
                case SeltetecDataTypeEnum.Text: return typeof(string);
                case SeltetecDataTypeEnum.ByteArray: return typeof(byte[]);
                case SeltetecDataTypeEnum.Guid: return typeof(Guid);
                // With object, the Value setter keeps whatever it is given, without any
                // conversion.
                default: return typeof(object);
            }
        }
    }
}
