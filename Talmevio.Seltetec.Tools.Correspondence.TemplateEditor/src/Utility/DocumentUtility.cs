/*
 * Protects and unprotects Word documents with a random per-session password, detects
 * correspondence documents and templates, reads a document's template id, and captures a
 * document's bytes through a temporary file. The password is generated once in the static
 * constructor and kept in a read-only SecureString. It is copied to a plain string only when
 * Protect or Unprotect needs it.
 */
using System;
using Microsoft.Office.Interop.Word;
using Talmevio.Seltetec.Document.OfficeInteroperability;
using Word = Microsoft.Office.Interop.Word;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;
using System.IO;
using Talmevio.Seltetec.Client;
using Talmevio.Seltetec.Common.Documents;
using System.Security;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Utility
{
    public static class DocumentUtility
    {
        /// <summary>
        /// Generated once per load of this class and never stored elsewhere, so UnprotectDocument
        /// can only match protection applied with the password of that same load.
        /// </summary>
        static SecureString sessionPassword;

        static DocumentUtility()
        {
            // generate a secure random password for the session's document protection
            using (RNGCryptoServiceProvider cryptoServiceProvider = new RNGCryptoServiceProvider())
            {
                // One random byte is drawn per attempt.
                byte[] characterBytes = new byte[1];
                sessionPassword = new SecureString();

                const int passwordLength = 10;
                int stringCount = 0;
                while (stringCount < passwordLength)
                {
                    // Non-zero bytes give values 1–255, which cast to Basic Latin or Latin-1
                    // chars. Punctuation, spaces and control characters fail IsLetterOrDigit and
                    // are redrawn, so the loop runs until ten characters are accepted.
                    cryptoServiceProvider.GetNonZeroBytes(characterBytes);
					bool characterIsValid = char.IsLetterOrDigit((char)characterBytes[0]);
					if (characterIsValid)
					{
						sessionPassword.AppendChar((char)characterBytes[0]);
						stringCount++;
					}
                }
                // Read-only after exactly ten characters, so later code cannot alter the password.
                sessionPassword.MakeReadOnly();
            }
        }

        /// <summary>
        /// Copies the secret into an unmanaged Unicode buffer and builds a managed string from it.
        /// The finally block zeroes and frees that buffer whether or not the read succeeds.
        /// </summary>
        static string ConvertToUnsecureString(this SecureString securePassword)
        {
            if (securePassword == null)
                throw new ArgumentNullException("securePassword");

            IntPtr unmanagedString = IntPtr.Zero;
            try
            {
                unmanagedString = System.Runtime.InteropServices.Marshal.SecureStringToGlobalAllocUnicode(securePassword);
                return Marshal.PtrToStringUni(unmanagedString);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(unmanagedString);
            }
        }

        public static void ProtectDocument(this Word.Document document)
        {
            // Nothing is protected while the window is in reading layout.
            if (document.ActiveWindow.View.ReadingLayout == false)
            {
                object password = DocumentUtility.ConvertToUnsecureString(sessionPassword);
                object useIRM = true;
                // Applies read-only protection with the session password; the second argument
                // receives true.
                document.Protect(Word.WdProtectionType.wdAllowOnlyReading, ref useIRM, ref password, Type.Missing, Type.Missing);
            }
        }

        public static void UnprotectDocument(this Word.Document document)
        {
            object password = DocumentUtility.ConvertToUnsecureString(sessionPassword);
            // Unprotect is called only on protected documents, so unprotected ones are left
            // untouched.
            if (document.ProtectionType != Word.WdProtectionType.wdNoProtection)
            {
                document.Unprotect(ref password);
            }
        }

        public static bool IsSELTETECDocument(this Word.Document document)
        {
            if (document == null)
                return false;

            // A null document counts as not a correspondence document. Otherwise the test is
            // whether OfficeDocumentUtility finds a package under the
            // DistributeCorrespondenceMessagePackagePrefix.
            return OfficeDocumentUtility.Instance.PackageExists(document, DocumentProperties.DistributeCorrespondenceMessagePackagePrefix);
        }

        /// <summary>
        /// Returns Guid.Empty for a null or non-SELTETEC document, or a missing or unparsable id;
        /// TryParse leaves the value empty on failure.
        /// </summary>
        public static Guid GetSourceTemplateID(Word.Document document)
        {
            Guid templateID = Guid.Empty;
            if (IsSELTETECDocument(document))
            {
                string idValue = OfficeDocumentUtility.Instance.GetFromDocument<string>(document, DocumentProperties.TemplateID);
                if (!string.IsNullOrEmpty(idValue))
                {
                    Guid.TryParse(idValue, out templateID);
                }
            }
            return templateID;

        }

        public static bool IsSELTETECTemplate(this Word.Document document)
        {
            // Any value counts: the result depends only on whether the custom property exists.
            return OfficeDocumentUtility.Instance.GetCustomProperty(document, DocumentProperties.SELTETECTemplate) != null;
        }

        public static byte[] GetInMemoryDocumentData(Word.Application application, Word.Document document, WdSaveFormat documentFormat)
        {
            object missingValue = Type.Missing;
            // Save a copy of the original document name.
            string originalDocumentName = document.FullName;
            // Change the file extension to "doc."
            string temporaryDocumentName = Path.ChangeExtension(Path.GetTempFileName(), "doc");
            // Save the document for the reader with a new file name.
            ((IPersistFile)document).Save(temporaryDocumentName, false);
            // Save through IPersistFile with false as its second argument leaves the open document
            // associated with its current file. The result is then verified by checking the
            // temporary file exists.
            if (!File.Exists(temporaryDocumentName))
            {
                throw new FileNotFoundException("Microsoft Word (PensionGold) failed saving the document to a temporary location.", temporaryDocumentName);
            }

            // The bytes are read fully before the temporary .doc file is deleted.
            byte[] documentData = File.ReadAllBytes(temporaryDocumentName);
            if (File.Exists(temporaryDocumentName))
            {
                File.Delete(temporaryDocumentName);
            }
            return documentData;
        }
    }
}
