/*
 * Declares the COM interface for a document's custom property collection. OfficeDocumentUtility
 * casts Word's CustomDocumentProperties to it, walks it item by item as DocumentProperty, and
 * calls Add for names it lacks.
 */
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Core
{
    [ComImport]
    [Guid("2DF8D04D-5BFA-101B-BDE5-00AA0044DE52")]
    [TypeIdentifier]
    [DefaultMember("Item")]
    public interface DocumentProperties : IEnumerable
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [LCIDConversion(5)]
        [return: MarshalAs(UnmanagedType.Interface)]
        DocumentProperty Add([In] [MarshalAs(UnmanagedType.BStr)] string Name, [In] bool LinkToContent, [In] [Optional] [MarshalAs(UnmanagedType.Struct)] object Type, [In] [Optional] [MarshalAs(UnmanagedType.Struct)] object Value, [In] [Optional] [MarshalAs(UnmanagedType.Struct)] object LinkSource);
        /// <summary>
        /// The custom marshaler wraps the COM enumerator as a .NET IEnumerator, which is what lets
        /// foreach walk the collection.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType="System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
    }
}
