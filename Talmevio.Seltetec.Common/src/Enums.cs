/*
 * Shared enumerations for data types, document actions and formats, error categories, request
 * actions, parameter sources, transaction types and version parts.
 */
using System;

namespace Talmevio.Seltetec.Common
{
    /// <summary>
    /// The numbering has gaps, so casting an arbitrary integer to this type can produce a value
    /// that has no name.
    /// </summary>
    public enum SeltetecDataTypeEnum
    {
        Empty = 0,
        Boolean = 3,
        Char = 4,
        Byte = 6,
        Int32 = 9,
        Int64 = 11,
        Single = 13,
        Double = 14,
        Decimal = 15,
        DateTime = 16,
        String = 18,
        ByteArray = 19,
        Guid = 20,
        List = 21,
        Table = 22,
        Text = 24
    }

    public enum SeltetecDocumentAction
    {
        Send = 0,
        ReSend = 1,
        ReRun = 2
    }

    /// <summary>
    /// Values start at 1, so default(SeltetecDocumentFormat) is 0 and matches no named format.
    /// </summary>
    [Serializable]
    public enum SeltetecDocumentFormat
    {
        PDF = 1,
        TIFF = 2,
        DOCX = 3,
        PrintableReport = 4,
        DOC = 5,
        XLS = 6,
        HTML = 7,
        PDFA = 8,
        ICS = 9,
        XLSX = 10
    }

    /// <summary>
    /// Marked Flags, so System | Business, which is 3, is a valid combined value.
    /// </summary>
    [Serializable]
    [Flags]
    public enum SeltetecErrorCategory
    {
        System = 1,
        Business = 2
    }

    /// <summary>
    /// Default is 0, so an unset field of this type reads as Default.
    /// </summary>
    public enum SeltetecRequestActionType
    {
        Default = 0,
        Retrieve = 1,
        Create = 2,
        Update = 3,
        Delete = 4,
        Execute = 5,
        GetStructure = 6
    }

    /// <summary>
    /// Value is 0, so an unset field of this type reads as Value.
    /// </summary>
    public enum SeltetecRequestParameterSource
    {
        Value = 0,
        ParentRequest = 1,
        PreviousSiblingRequest = 2
    }

    /// <summary>
    /// None is 0, so an unset field of this type reads as None.
    /// </summary>
    public enum SeltetecTransactionType
    {
        None = 0,
        Atomic = 1,
        Compensated = 2
    }

    public enum SeltetecVersionPart
    {
        Major = 0,
        Minor = 1,
        Revision = 2
    }
}
