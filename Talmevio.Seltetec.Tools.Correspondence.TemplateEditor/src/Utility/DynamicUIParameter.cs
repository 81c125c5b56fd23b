using System;
using System.Globalization;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Utility
{
    /// <summary>
    /// One input of a data contract, shown as a control of its Category in the parameter prompt.
    /// </summary>
    public class DynamicUIParameter
    {
        private object value;

        public Guid Id { get; set; }

        /// <summary>
        /// Id of the master parameter whose selection filters this one's list; null when none.
        /// </summary>
        public Guid? DependentId { get; set; }

        public string Name { get; set; }

        public string DisplayName { get; set; }

        public SeltetecDataType DataType { get; } = new SeltetecDataType();

        public DynamicUIParameterCategory Category { get; set; }

        /// <summary>
        /// Code group, "Contract.Table" for facade lists, or a CustomDialogType name.
        /// </summary>
        public string SubCategory { get; set; }

        public string DisplayField { get; set; }

        public string KeyField { get; set; }

        public string FilterField { get; set; }

        public int Position { get; set; }

        /// <summary>
        /// A value is stored as the CLR type of DataType, so text from a control, a saved option
        /// or a test case is converted on the way in; text that does not convert, an empty entry
        /// for a number or date among them, throws. Null is kept as null, and a CodeTable choice as
        /// given: the prompt binds code lists to text keys and selects the value itself among them.
        /// </summary>
        public object Value
        {
            get { return this.value; }
            set
            {
                Type valueType = DataType.ToClrDataType();
                if (value == null || value is DBNull || valueType == typeof(object) || valueType.IsInstanceOfType(value) || Category == DynamicUIParameterCategory.CodeTable)
                {
                    this.value = value;
                    return;
                }

                try
                {
                    this.value = valueType == typeof(Guid)
                        ? new Guid(Convert.ToString(value))
                        : Convert.ChangeType(value, valueType, CultureInfo.CurrentCulture);
                }
                catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
                {
                    throw new FormatException($"'{DisplayName ?? Name}' requires a value of type {DataType.Value}.", ex);
                }
            }
        }

        internal DynamicUIParameter CopyTo(DynamicUIParameter copy)
        {
            copy.Id = Id;
            copy.DependentId = DependentId;
            copy.Name = Name;
            copy.DisplayName = DisplayName;
            copy.DataType.Value = DataType.Value;
            copy.Category = Category;
            copy.SubCategory = SubCategory;
            copy.DisplayField = DisplayField;
            copy.KeyField = KeyField;
            copy.FilterField = FilterField;
            copy.Position = Position;
            copy.value = value;
            return copy;
        }
    }
}
