// Stand-in for Word's interop Documents, Document and _Document interfaces (Microsoft.Office.Interop.Word).
using System.Collections;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Word
{
    /// <summary>
    /// Word's Documents also has Item, Close and Save, which this stub does not declare.
    /// </summary>
    [ComImport, Guid("6C3E1A10-5D1B-4F5E-9A0B-3B1F7E0A0002")]
    public interface Documents : IEnumerable
    {
        int Count { get; }

        Document Open([In] ref object FileName, [In, Optional] ref object ConfirmConversions, [In, Optional] ref object ReadOnly, [In, Optional] ref object AddToRecentFiles, [In, Optional] ref object PasswordDocument, [In, Optional] ref object PasswordTemplate, [In, Optional] ref object Revert, [In, Optional] ref object WritePasswordDocument, [In, Optional] ref object WritePasswordTemplate, [In, Optional] ref object Format, [In, Optional] ref object Encoding, [In, Optional] ref object Visible, [In, Optional] ref object OpenAndRepair, [In, Optional] ref object DocumentDirection, [In, Optional] ref object NoEncodingDialog, [In, Optional] ref object XMLTransform);

        Document Add([In, Optional] ref object Template, [In, Optional] ref object NewTemplate, [In, Optional] ref object DocumentType, [In, Optional] ref object Visible);
    }

    /// <summary>
    /// A ComImport interface is called by vtable slot in declaration order. These members are far
    /// fewer than those of Word's _Document and come in another order. The GUID is not Word's
    /// either, so a real Word document will not cast to this interface.
    /// </summary>
    [ComImport, Guid("6C3E1A10-5D1B-4F5E-9A0B-3B1F7E0A0003")]
    public interface _Document
    {
        string Name { get; }

        string FullName { get; }

        bool Saved { get; set; }

        int SaveFormat { get; }

        int CompatibilityMode { get; }

        WdProtectionType ProtectionType { get; }

        Window ActiveWindow { get; }

        MailMerge MailMerge { get; }

        Fields Fields { get; }

        CustomXMLParts CustomXMLParts { get; }

        object CustomDocumentProperties { get; }

        Range Range([In, Optional] ref object Start, [In, Optional] ref object End);

        void Activate();

        void Save();

        void SaveAs([In, Optional] ref object FileName, [In, Optional] ref object FileFormat, [In, Optional] ref object LockComments, [In, Optional] ref object Password, [In, Optional] ref object AddToRecentFiles, [In, Optional] ref object WritePassword, [In, Optional] ref object ReadOnlyRecommended, [In, Optional] ref object EmbedTrueTypeFonts, [In, Optional] ref object SaveNativePictureFormat, [In, Optional] ref object SaveFormsData, [In, Optional] ref object SaveAsAOCELetter, [In, Optional] ref object Encoding, [In, Optional] ref object InsertLineBreaks, [In, Optional] ref object AllowSubstitutions, [In, Optional] ref object LineEnding, [In, Optional] ref object AddBiDiMarks);

        void SaveAs2([In, Optional] ref object FileName, [In, Optional] ref object FileFormat, [In, Optional] ref object LockComments, [In, Optional] ref object Password, [In, Optional] ref object AddToRecentFiles, [In, Optional] ref object WritePassword, [In, Optional] ref object ReadOnlyRecommended, [In, Optional] ref object EmbedTrueTypeFonts, [In, Optional] ref object SaveNativePictureFormat, [In, Optional] ref object SaveFormsData, [In, Optional] ref object SaveAsAOCELetter, [In, Optional] ref object Encoding, [In, Optional] ref object InsertLineBreaks, [In, Optional] ref object AllowSubstitutions, [In, Optional] ref object LineEnding, [In, Optional] ref object AddBiDiMarks, [In, Optional] ref object CompatibilityMode);

        void Close([In, Optional] ref object SaveChanges, [In, Optional] ref object OriginalFormat, [In, Optional] ref object RouteDocument);

        void Protect([In] WdProtectionType Type, [In, Optional] ref object NoReset, [In, Optional] ref object Password, [In, Optional] ref object UseIRM, [In, Optional] ref object EnforceStyleLock);

        void Unprotect([In, Optional] ref object Password);

        void Compare([In] string Name, [In, Optional] ref object AuthorName, [In, Optional] ref object CompareTarget, [In, Optional] ref object DetectFormatChanges, [In, Optional] ref object IgnoreAllComparisonWarnings, [In, Optional] ref object AddToRecentFiles, [In, Optional] ref object RemovePersonalInformation, [In, Optional] ref object RemoveDateAndTime);
    }

    /// <summary>
    /// Word's interop Document carries a CoClass attribute; this one has none.
    /// </summary>
    [ComImport, Guid("6C3E1A10-5D1B-4F5E-9A0B-3B1F7E0A0003")]
    public interface Document : _Document
    {
    }

    [ComImport, Guid("6C3E1A10-5D1B-4F5E-9A0B-3B1F7E0A0004")]
    public interface MailMerge
    {
        WdMailMergeMainDocType MainDocumentType { get; set; }
    }
}
