// Stand-in for the Word interop enumerations the add-in uses; values are Word's (Microsoft.Office.Interop.Word).
namespace Microsoft.Office.Interop.Word
{
    /// <summary>
    /// Word's WdSaveFormat has many more formats than these two, such as wdFormatPDF.
    /// </summary>
    public enum WdSaveFormat
    {
        wdFormatDocument = 0,
        wdFormatDocumentDefault = 16
    }

    public enum WdSaveOptions
    {
        wdDoNotSaveChanges = 0
    }

    public enum WdProtectionType
    {
        wdNoProtection = -1,
        wdAllowOnlyReading = 3
    }

    public enum WdMailMergeMainDocType
    {
        wdNotAMergeDocument = -1
    }

    public enum WdFieldType
    {
        wdFieldMergeField = 59
    }

    public enum WdWordDialog
    {
        wdDialogFileSaveAs = 84,
        wdDialogFilePrint = 88
    }

    public enum WdNewDocumentType
    {
        wdNewBlankDocument = 0
    }

    public enum WdCompareTarget
    {
        wdCompareTargetNew = 2
    }
}
