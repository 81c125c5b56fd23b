/*
 * Declares the COM interface for one custom document property: its name, its value and its
 * removal, used by the utility's property methods.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Core
{
    [ComImport]
    [Guid("2DF8D04E-5BFA-101B-BDE5-00AA0044DE52")]
    [TypeIdentifier]
    [DefaultMember("Value")]
    public interface DocumentProperty
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        void Delete();

        [DispId(3)]
        string Name
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [LCIDConversion(0)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [LCIDConversion(0)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// Value is dispatch id 0 and travels as a VARIANT, so it returns whatever boxed type was
        /// stored; callers use "as string" and get null for other types.
        /// </summary>
        [DispId(0)]
        object Value
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [LCIDConversion(0)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [LCIDConversion(0)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Struct)]
            set;
        }
    }
}
