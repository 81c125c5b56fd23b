/*
 * Coordinates SELTETEC template work inside a running Word instance. It lazily creates one backend
 * adapter from the active connection profile and caches it, along with the user list, until a
 * profile switch clears both. Opening a template decodes its base64 data into a temp file, opens
 * that file in Word, tags it with a custom property and records it in OpenTemplates under its
 * normalized name. Saving looks the document up by its Word name in that dictionary, re-encodes
 * the document and sends the record through the adapter. Comparison may switch to another profile
 * to fetch that environment's copy, then switch back.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using Talmevio.Seltetec.Client.Profiles;
using Talmevio.Seltetec.Common.Services;
using Talmevio.Seltetec.Document.OfficeInteroperability;
using Talmevio.Seltetec.Facade.Interface;
using Talmevio.Seltetec.Facade.Interface.Client;
using Talmevio.Seltetec.Facade.Interface.Client.Async;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.Facade;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.Models;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.NoProfile;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters.PublicApi;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.ExtensionMethods;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Forms;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Promotion;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Security;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Utility;
using Microsoft.Office.Core;

#endregion

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor
{
    /// <summary>
    /// Entry point for the add-in's template work: caches the backend adapter and user list per
    /// connection profile and tracks which Word documents are SELTETEC templates.
    /// </summary>
    public class TemplateEditor
    {
        /// <summary>
        /// Guards the first creation of the adapter in GetAdapter. The null check is repeated
        /// inside the lock, so two callers that both pass the outer check still create only one
        /// adapter.
        /// </summary>
        private readonly object apiSyncRoot = new object();
        /// <summary>
        /// Null until first use, and null again after a profile switch. GetAdapter rebuilds it from
        /// whichever profile is active at that moment.
        /// </summary>
        private TemplateEditorAdapterBase adapter;
        /// <summary>
        /// Cached result of the adapter's user query. Null means not yet fetched or cleared by
        /// ProfileSwitched, so an empty list returned by the backend still counts as cached.
        /// </summary>
        private IEnumerable<AppUser> appUsers;
        private readonly ISeltetecConnectionProfileService profileService;
        private readonly IHostInformation hostInformation;
        /// <summary>
        /// Passed by ref for every optional argument of the Word interop calls, which take object
        /// references in place of optional parameters.
        /// </summary>
        private object missing = Type.Missing;
        /// <summary>
        /// Keyed by normalized document name (invalid characters and extension removed) and looked
        /// up with Word's Document.Name. Lookups therefore rely on Word naming the opened temp file
        /// exactly as the key.
        /// </summary>
        private readonly TemplateDictionary openTemplates = new TemplateDictionary();

        /// <summary>
        /// All four arguments are required. Subscribing to ProfileSwitched here is what resets the
        /// cached adapter and users whenever the active profile changes.
        /// </summary>
        public TemplateEditor(Microsoft.Office.Interop.Word.Application applicationObject, ISeltetecConnectionProfileService profileService, IConnectionProfileSwitcher profileSwitcher, IHostInformation hostInformation)
        {
            if (profileSwitcher == null)
            {
                throw new ArgumentNullException(nameof(profileSwitcher));
            }
            Word = applicationObject ?? throw new ArgumentNullException(nameof(applicationObject));
            this.profileService = profileService ?? throw new ArgumentNullException(nameof(profileService));
            this.hostInformation = hostInformation ?? throw new ArgumentNullException(nameof(hostInformation));
            profileSwitcher.ProfileSwitched += ProfileSwitched;
        }

        public bool SaveInProgress { get; set; }
        public bool CompatibilityUpgradeInProgress { get; set; }
        public Microsoft.Office.Interop.Word.Application Word { get; set; }
        public TemplateDictionary OpenTemplates => openTemplates;

        /// <summary>
        /// Asks the adapter for users only while the cache is null; afterwards the same list is
        /// returned until a profile switch clears it.
        /// </summary>
        public async Task<IEnumerable<AppUser>> GetUsersAsync()
        {
            if (appUsers == null)
            {
                appUsers = await GetAdapter().GetAppUsersAsync();
            }
            return appUsers;
        }

        public event EventHandler<TemplateOpenedEventArgs> TemplateOpened;

        /// <summary>
        /// Double-checked lazy creation: the unlocked check keeps the usual path free of locking,
        /// and the locked check stops a second creation.
        /// </summary>
        public TemplateEditorAdapterBase GetAdapter()
        {
            if (adapter == null)
            {
                lock (apiSyncRoot)
                {
                    if (adapter == null)
                    {
                        adapter = CreateAdapter();
                    }
                }
            }
            return adapter;
        }

        /// <summary>
        /// Chooses the backend from the active profile. OAuth profiles get the public API adapter,
        /// other profiles get the facade adapter, and no active profile gets the no-profile
        /// adapter, so this never returns null.
        /// </summary>
        private TemplateEditorAdapterBase CreateAdapter()
        {
            ISeltetecConnectionProfile activeProfile = profileService.ActiveProfile;
            if (activeProfile != null)
            {
                return activeProfile.OAuth
                    ? new PublicApiTemplateEditorAdapter(
                        this,
                        activeProfile,
                        new TemplateEditorHostInformation())
                    : (TemplateEditorAdapterBase)new FacadeTemplateEditorAdapter(this, FacadeUtility.Instance);
            }
            else
            {
                return new NoProfileTemplateEditorAdaptor();

            }
        }

        /// <summary>
        /// Sets each result's UserName by matching its UserId against a user's SeltetecUserId. Ids
        /// with no match get "Unknown User". The search is linear per result, so n results against
        /// m users take up to n×m comparisons.
        /// </summary>
        public async Task PopulateUserNameAsync(IEnumerable<TemplateSearchResult> searchResults)
        {
            IEnumerable<AppUser> appUsers = await GetUsersAsync();
            foreach (TemplateSearchResult template in searchResults)
            {
                template.UserName = appUsers.FirstOrDefault(a => a.SeltetecUserId == template.UserId)?.DisplayName
                                    ?? "Unknown User";
            }
        }

        /// <summary>
        /// Drops both caches so the next GetAdapter or GetUsersAsync call rebuilds them against the
        /// newly active profile. Templates already in OpenTemplates are left untouched.
        /// </summary>
        private void ProfileSwitched(object sender, EventArgs e)
        {
            adapter = null;
            appUsers = null;
        }

        /// <summary>
        /// Goes through GetAdapter, so reading this property can itself create the adapter.
        /// </summary>
        public bool IsConnected => GetAdapter().IsConnected;

        /// <summary>
        /// Shows the template chooser modally and opens the selected record only when the result is
        /// OK. The form is disposed whichever way the dialog closes.
        /// </summary>
        public bool OpenTemplate(IConnectionProfileSwitcher profileSwitcher, PromotionManager promotionManager, ISeltetecConnectionProfileService profileService, SecurityService securityService)
        {
            using (TemplateChooserForm chooserForm = new TemplateChooserForm(this, promotionManager, profileService, securityService))
            {
                if (chooserForm.ShowDialog() == DialogResult.OK)
                {
                    OpenTemplate(chooserForm.SelectedTemplate);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Does nothing when no document is open. An unsaved active document prompts Yes/No/Cancel:
        /// Cancel stops, Yes saves to the backend first, and No previews without saving. The
        /// preview runs only when the active document is found in OpenTemplates.
        /// </summary>
        public async Task PreviewCurrentDocumentAsLetterAsync()
        {
            if (Word.Documents.Count > 0)
            {
                bool cancel = false;
                if (!Word.ActiveDocument.Saved)
                {
                    switch (MessageBox.Show(
                        WordWindowHandle.Get(Word),
                        "Changes have been made to the template.  Would you like to save those changes?",
                        "PensionGold - Save Changes?",
                        MessageBoxButtons.YesNoCancel))
                    {
                        case DialogResult.Cancel:
                            cancel = true;
                            break;
                        case DialogResult.Yes:
                            // SaveTemplateAsync edits the document after its Word save (custom
                            // property, mail merge type). Marking it saved afterwards stops Word
                            // from treating those edits as unsaved changes.
                            await SaveTemplateAsync(Word.ActiveDocument);
                            Word.ActiveDocument.Saved = true;
                            break;
                    }
                }
                if (!cancel)
                {
                    // A null record here means the active document is not a tracked template, and
                    // the preview is skipped.
                    TemplateRecord template = openTemplates[Word.ActiveDocument.Name];
                    if (template != null)
                    {
                        await MergeDataRetriever.PreviewLetterAsync(this, template);
                    }
                }
            }
        }

        /// <summary>
        /// Fetches the record for update and, if it loaded, writes the decoded bytes into a new
        /// GUID-named temp folder so repeated downloads never collide. The name is "&lt;profile&gt;
        /// - &lt;template&gt;.doc" with invalid filename characters removed; for example, profile
        /// "Prod" and template "A/B" give "Prod - AB.doc". Returns null when the record did not
        /// load.
        /// </summary>
        public async Task<FileInfo> DownloadTemplateForCompareAsync(string profileName, Guid templateID)
        {
            TemplateRecord template = await GetTemplateRecordAsync(templateID, true);
            if (template.Loaded)
            {
                byte[] buffer = Convert.FromBase64String(template.TemplateData);
                string filename = string.Join("", $"{profileName} - {template.Name}.doc".Split(Path.GetInvalidFileNameChars()));
                string folderPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
                Directory.CreateDirectory(folderPath);

                string filePath = Path.Combine(folderPath, filename);
                File.WriteAllBytes(filePath, buffer);

                return new FileInfo(filePath);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// A null template returns null, and a record with an empty name throws. If the normalized
        /// name is already tracked, the Word document with that name is returned instead of writing
        /// a second copy, or null if Word no longer has it open.
        /// </summary>
        public Microsoft.Office.Interop.Word.Document OpenTemplate(TemplateRecord template)
        {
            Microsoft.Office.Interop.Word.Document doc = null;
            if (template != null)
            {
                if (string.IsNullOrEmpty(template.Name) == false)
                {
                    string documentName = NormalizeFileName(template.Name);
                    if (openTemplates.ContainsKey(documentName) == false)
                    {
                        try
                        {
                            byte[] binaryTemplate = Convert.FromBase64String(template.TemplateData);
                            // The file is written without an extension because NormalizeFileName
                            // removes it, so Word's name for the opened document matches the key
                            // the save path looks up.
                            object path = Path.GetTempPath() + @"\" + documentName;
                            object readOnly = false;
                            File.WriteAllBytes(path.ToString(), binaryTemplate);
                            doc = Word.Documents.Open(ref path, ref missing, ref missing, ref readOnly, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing);
                            // Tags the document so that it can later be recognised as an SELTETEC
                            // template.
                            OfficeDocumentUtility.Instance.SetCustomProperty(doc, "SELTETECTemplate", string.Empty);
                            // Keeps Word's compatibility mode at open time; SaveTemplateAsync
                            // compares against it to detect an upgrade.
                            template.CompatibilityMode = doc.CompatibilityMode;
                            openTemplates.Add(documentName.Trim(), template);
                            OnTemplateOpened(template, doc);
                        }
                        catch (Exception ex)
                        {
                            // Failures in decoding, writing or opening are shown to the user, and
                            // the method returns whatever doc holds. A TemplateOpened handler that
                            // throws leaves the template tracked, because the Add has already
                            // happened.
                            ErrorMessageBox.Show(ex, Connect.WordCurrentWindow);
                        }
                    }
                    else
                    {
                        doc = Word.Documents.Cast<Microsoft.Office.Interop.Word.Document>().FirstOrDefault(a => a.Name == documentName);
                    }
                }
                else
                {
                    throw new ArgumentException("The specified template does not exist in the source environment.");
                }
            }

            return doc;
        }

        private void OnTemplateOpened(TemplateRecord template, Microsoft.Office.Interop.Word.Document document)
        {
            // Copies the delegate first, so a handler unsubscribing between the check and the call
            // cannot cause a null invocation.
            EventHandler<TemplateOpenedEventArgs> handler = TemplateOpened;
            if (handler != null)
            {
                handler(this, new TemplateOpenedEventArgs(template, document));
            }
        }

        /// <summary>
        ///     This method is used to save information about the template into the SELTETEC system.
        ///     Use this function if the application needs to save the template to the SELTETEC and the local file source.
        /// </summary>
        /// <param name="document">
        ///     The Word document that contains template data that needs to be persisted
        ///     as a template.
        /// </param>
        public async Task SaveTemplateAsync(Microsoft.Office.Interop.Word.Document document)
        {
            try
            {
                // Documents that are not in OpenTemplates are skipped without any message.
                if (openTemplates.ContainsKey(document.Name))
                {
                    TemplateRecord currentTemplate = openTemplates[document.Name];

                    SaveInProgress = true;
                    try
                    {
                        int compatibilityMode = currentTemplate.CompatibilityMode;
                        // A stored mode of 0 or less never flags an upgrade. For example, a stored
                        // 14 with the document now at 15 sets the flag for the duration of Save.
                        if (compatibilityMode > 0
                            && document.CompatibilityMode != compatibilityMode)
                        {
                            CompatibilityUpgradeInProgress = true;
                        }
                        document.Save();
                    }
                    finally
                    {
                        // Cleared in finally, so a failing Save cannot leave either flag set for
                        // later saves.
                        SaveInProgress = false;
                        CompatibilityUpgradeInProgress = false;
                    }

                    // These changes come after document.Save, so they are not in the saved file,
                    // and they come before the bytes for upload are taken.
                    OfficeDocumentUtility.Instance.RemoveCustomProperty(document, "HasPrinted");
                    document.MailMerge.MainDocumentType = Microsoft.Office.Interop.Word.WdMailMergeMainDocType.wdNotAMergeDocument;
                    // Passes the document's current save format, so the uploaded bytes keep the
                    // format Word uses for this document.
                    byte[] binaryDocument = DocumentUtility.GetInMemoryDocumentData(Word, document, (Microsoft.Office.Interop.Word.WdSaveFormat)document.SaveFormat);
                    currentTemplate.TemplateData = Convert.ToBase64String(binaryDocument);
                    currentTemplate.CompatibilityMode = document.CompatibilityMode;

                    // Awaited inside the try, so backend failures reach the same error box as Word
                    // failures.
                    await SaveTemplateAsync(currentTemplate);
                }
            }
            catch (Exception ex)
            {
                // Errors are shown and not rethrown, so callers cannot tell a failed save from a
                // successful one.
                ErrorMessageBox.Show("PensionGold - Correspondence Error", "", ex, Connect.WordCurrentWindow);
            }
        }

        /// <summary>
        ///     Saves the template like SaveTemplateAsync(document), with the promotion download id
        ///     items taken off the document first, so they are not stored with the template. The
        ///     caller puts them back through the storer afterwards.
        /// </summary>
        public Task SaveTemplateAsync(Microsoft.Office.Interop.Word.Document document, DownloadPropertiesStorer downloadProperties)
        {
            downloadProperties.RemoveItems(document);
            return SaveTemplateAsync(document);
        }

        /// <summary>
        /// Rejects null before any adapter is created, then passes the record to the current
        /// adapter.
        /// </summary>
        public Task SaveTemplateAsync(TemplateRecord template)
        {
            if (template == null)
            {
                throw new ArgumentNullException(nameof(template));
            }
            return GetAdapter().SaveTemplateAsync(template, true);
        }

        /// <summary>
        ///     This method saves a template to SELTETEC that has business attributes not determined by the open document.  This
        ///     method should not be used to save the local file source of the template (that logic is encapsulated by the Save
        ///     and Save As... ribbon functions).  This method is intended for the presenters that need to save new template
        ///     information
        ///     that has nothing to do with the actual template contents from the Word document.
        /// </summary>
        public Task<Guid> SaveTemplateAsync(TemplateRecord template, TemplateBusinessAttributes businessAttributes, TemplateLegacyOptions legacyOptions, IEnumerable<TemplateCategory> persistedCategories, IEnumerable<TemplateCategory> selectedCategories, EdmIndexes edmIndexes, bool isNewTemplate)
        {
            return GetAdapter().SaveTemplateAsync(template, businessAttributes, legacyOptions, persistedCategories, selectedCategories, edmIndexes, isNewTemplate);
        }

        /// <summary>
        /// With a null document, a new blank Word template is created and activated first. SaveAs
        /// writes to the temp folder under the normalized name without adding to recent files, with
        /// SaveInProgress raised around it. The SELTETEC tag and reactivation run in finally, so
        /// they happen even when SaveAs throws, though the exception still propagates.
        /// </summary>
        public void SaveNewDocumentTemplateFile(Microsoft.Office.Interop.Word.Document document, string templateName, Microsoft.Office.Interop.Word.WdSaveFormat documentSaveFormat)
        {
            object path = Path.GetTempPath() + @"\" + NormalizeFileName(templateName);
            object format = documentSaveFormat;
            if (document == null)
            {
                object asTemplate = true;
                object newDocType = Microsoft.Office.Interop.Word.WdNewDocumentType.wdNewBlankDocument;
                document = Word.Documents.Add(ref missing, ref missing, ref newDocType, ref asTemplate);
                document.Activate();
            }
            object addToRecentFiles = false;
            SaveInProgress = true;
            try
            {
                document.SaveAs(ref path, ref format, ref missing, ref missing,
                    ref addToRecentFiles, ref missing, ref missing, ref missing, ref missing, ref missing,
                    ref missing, ref missing, ref missing, ref missing, ref missing, ref missing);
            }
            finally
            {
                OfficeDocumentUtility.Instance.SetCustomProperty(document, "SELTETECTemplate", string.Empty);
                document.Activate();
                SaveInProgress = false;
            }
        }

        /// <summary>
        /// Removes every invalid filename character, then any extension: "Letter: Final.docx"
        /// becomes "Letter Final". Everything after the last dot counts as the extension, so "v1.2
        /// Notice" becomes "v1".
        /// </summary>
        public string NormalizeFileName(string fileName)
        {
            char[] invalid = Path.GetInvalidFileNameChars();
            foreach (char a in invalid)
            {
                fileName = fileName.Replace(a.ToString(), "");
            }
            fileName = Path.GetFileNameWithoutExtension(fileName);
            return fileName;
        }

        public Task<IEnumerable<string>> GetSystemPrinterNamesAsync()
        {
            return GetAdapter().GetSystemPrinterNamesAsync();
        }

        /// <summary>
        /// Turns any exception from the switch into false, so CompareTemplatesAsync treats a failed
        /// connection like a refused switch instead of throwing.
        /// </summary>
        private async Task<bool> SwitchToProfileAsync(IConnectionProfileSwitcher switcher, ISeltetecConnectionProfile profile)
        {
            try
            {
                return await switcher.SetActiveProfileAsync(profile);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Profiles are compared by reference, so a distinct object for the same profile still
        /// causes a switch. When a switch is needed, it runs behind a wait indicator, and the
        /// original profile is restored in finally even if the download throws. If the switch
        /// fails, nothing further happens and no message is shown.
        /// </summary>
        public async Task CompareTemplatesAsync(string baseFilePath, ISeltetecConnectionProfile chosenProfile, Guid currentTemplateID, ISynchronizeInvoke invoker, ISeltetecConnectionProfileService profileService, IConnectionProfileSwitcher profileSwitcher)
        {
            ISeltetecConnectionProfile currentProfile = profileService.ActiveProfile;
            bool switchNeeded = chosenProfile != profileService.ActiveProfile;
            bool switched = false;
            if (switchNeeded)
            {
                switched = await SwitchToProfileAsync(profileSwitcher, chosenProfile)
                    .ShowWaitAfter(ShowWaitDelay.Long, $"Connecting to {chosenProfile.Name}...", invoker);
            }

            if (!switchNeeded || switched)
            {
                FileInfo compareToFile;
                try
                {
                    compareToFile = await DownloadTemplateForCompareAsync(chosenProfile.Name, currentTemplateID);
                }
                finally
                {
                    if (switched)
                    {
                        // The result of switching back is not checked.
                        await SwitchToProfileAsync(profileSwitcher, currentProfile)
                            .ShowWaitAfter(ShowWaitDelay.Long, $"Reconnecting to {currentProfile.Name}...", invoker);
                    }
                }

                if (compareToFile != null)
                {
                    object readOnly = false;
                    object original = compareToFile.FullName;
                    // Opens the downloaded copy, compares it with the base file into a new
                    // document, then closes the copy; only the comparison result remains open.
                    Microsoft.Office.Interop.Word._Document doc = Word.Documents.Open(ref original, ref missing, ref missing,
                        ref readOnly, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing,
                        ref missing, ref missing, ref missing, ref missing, ref missing, ref missing);

                    object authorLabel = true;
                    object addToRecents = true;
                    doc.Compare(baseFilePath, Type.Missing, Microsoft.Office.Interop.Word.WdCompareTarget.wdCompareTargetNew, Type.Missing, Type.Missing, readOnly, authorLabel, addToRecents);
                    doc.Close();

                    List<Microsoft.Office.Interop.Word.Window> compareResultWindows = new List<Microsoft.Office.Interop.Word.Window>();
                    //In Word 2013, because documents are opened on separate windows, we can't predict exactly where we will find this window
                    //assumption being that the most recently opened will be the first one we want since we just opened our doc
                    foreach (Microsoft.Office.Interop.Word.Window w in Word.Windows)
                    {
                        if (w.Caption.StartsWith("Compare Result", StringComparison.InvariantCultureIgnoreCase))
                        {
                            compareResultWindows.Add(w);
                        }

                    }
                    // Picks the window whose caption holds the highest first number; for example,
                    // "Compare Result 3" is chosen over "Compare Result 2". With no matching
                    // window the result is null and focus is left alone.
                    Microsoft.Office.Interop.Word.Window compareResultWindow = compareResultWindows.OrderByDescending(w => Convert.ToInt32(System.Text.RegularExpressions.Regex.Match(w.Caption, @"(\d+)").Groups[1].Value)).FirstOrDefault();
                    if (compareResultWindow != null)
                    {
                        compareResultWindow.SetFocus();
                    }
                    NoticeForm.Show(Connect.WordCurrentWindow, "HKEY_CURRENT_USER\\Software\\Example Software, Inc.\\SELTETEC Template Editor Word 2007", "Template Comparison",
                        "You are now viewing the Word Compare Result of the chosen Template.\r\n\r\nUse the Word Compare button, available on the Review tab above, to change views.",
                        "TemplateCompareNoticeIgnore");
                }
                else
                {
                    // Reached when the download returned null because the record did not load.
                    ErrorMessageBox.Show("Template Not Found",
                        "This template was not found in the selected environment.", null, Connect.WordCurrentWindow);
                }
            }
        }

        public Task CompareTemplatesAsync(Microsoft.Office.Interop.Word.Document baseDocument, ISeltetecConnectionProfile chosenProfile, Guid currentTemplateID, ISynchronizeInvoke invoker, ISeltetecConnectionProfileService profileService, IConnectionProfileSwitcher profileSwitcher)
        {
            byte[] buffer = DocumentUtility.GetInMemoryDocumentData(Word, baseDocument, (Microsoft.Office.Interop.Word.WdSaveFormat)baseDocument.SaveFormat);
            string folderPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folderPath);

            folderPath = folderPath + $"\\{profileService.ActiveProfile.Name} - {Path.GetFileName(baseDocument.FullName)}";
            File.WriteAllBytes(folderPath, buffer);
            return CompareTemplatesAsync(folderPath, chosenProfile, currentTemplateID, invoker, profileService, profileSwitcher);
        }

        public Task<TemplateRecord> GetTemplateRecordAsync(Guid templateId, bool forUpdate = false)
        {
            // The factory lets the adapter build records bound to this Word instance.
            return GetAdapter().GetTemplateRecordAsync(() => new TemplateRecord(Word), templateId, forUpdate);
        }

        public EdmIndexes CreateEdmIndexes()
        {
            return GetAdapter().CreateEdmIndexes();
        }
    }
}
