using System;
using System.Collections.Generic;
using System.Data;
using Talmevio.Seltetec.Common;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi.Clients;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Utility
{
    /// <summary>
    /// The dynamic parameters of a data contract, in the order they are prompted for.
    /// </summary>
    public class DynamicUIParameterList<T> : List<T> where T : DynamicUIParameter, new()
    {
        public DynamicUIParameterList()
        {
        }

        /// <summary>
        /// Copies every parameter, so changes to the copy leave the source list untouched.
        /// </summary>
        public DynamicUIParameterList(DynamicUIParameterList<DynamicUIParameter> parameters)
        {
            foreach (DynamicUIParameter parameter in parameters)
            {
                Add((T)parameter.CopyTo(new T()));
            }
        }

        /// <summary>
        /// Reads the "DynamicParameters" table of a contract discovery, one row per parameter, its
        /// columns named as the parameter's properties; DataType and Category hold a member name or
        /// number, an empty DependentId means no master list.
        /// </summary>
        public DynamicUIParameterList(DataTable parameterTable)
        {
            foreach (DataRow row in parameterTable.Rows)
            {
                T parameter = new T
                {
                    Id = Text(row, "Id") is string id ? new Guid(id) : Guid.NewGuid(),
                    Name = Text(row, "Name"),
                    DisplayName = Text(row, "DisplayName") ?? Text(row, "Name"),
                    DataType = { Value = (SeltetecDataTypeEnum)Enum.Parse(typeof(SeltetecDataTypeEnum), Text(row, "DataType") ?? "String") },
                    Category = (DynamicUIParameterCategory)Enum.Parse(typeof(DynamicUIParameterCategory), Text(row, "Category") ?? "TextBox"),
                    SubCategory = Text(row, "SubCategory") ?? string.Empty,
                    DisplayField = Text(row, "DisplayField"),
                    KeyField = Text(row, "KeyField"),
                    FilterField = Text(row, "FilterField"),
                    Position = Convert.ToInt32(Text(row, "Position") ?? "0")
                };
                string dependentId = Text(row, "DependentId");
                parameter.DependentId = string.IsNullOrEmpty(dependentId) ? (Guid?)null : new Guid(dependentId);
                Add(parameter);
            }
        }

        /// <summary>
        /// Converts the dynamic parameters the public API returns for a contract.
        /// </summary>
        public DynamicUIParameterList(ICollection<TemplateEditorTemplatesBapContractDynamicParameterModel> parameterModels)
        {
            foreach (var model in parameterModels)
            {
                T parameter = new T
                {
                    Id = model.Id,
                    DependentId = model.DependentId,
                    Name = model.Name,
                    DisplayName = model.DisplayName ?? model.Name,
                    DataType = { Value = (SeltetecDataTypeEnum)Enum.Parse(typeof(SeltetecDataTypeEnum), model.DataType ?? "String") },
                    Category = (DynamicUIParameterCategory)Enum.Parse(typeof(DynamicUIParameterCategory), model.Category ?? "TextBox"),
                    SubCategory = model.SubCategory ?? string.Empty,
                    DisplayField = model.DisplayField,
                    KeyField = model.KeyField,
                    FilterField = model.FilterField,
                    Position = model.Position
                };
                Add(parameter);
            }
        }

        /// <summary>
        /// The parameter of that name, or null when there is none.
        /// </summary>
        public T this[string name]
        {
            get { return Find(parameter => parameter.Name == name); }
        }

        private static string Text(DataRow row, string column)
        {
            return row.Table.Columns.Contains(column) && !row.IsNull(column) ? Convert.ToString(row[column]) : null;
        }
    }
}
