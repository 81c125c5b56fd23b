/*
 * Kinds of input a dynamic UI parameter can take.
 */
using System;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Utility
{
    public enum DynamicUIParameterCategory
    {
        TextBox,
        Boolean,
        CodeTable,
        Facade,
        Date,
        CustomDialog
    }
}
