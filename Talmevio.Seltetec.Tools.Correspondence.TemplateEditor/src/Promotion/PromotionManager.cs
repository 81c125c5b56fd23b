/*
 * Keeps Word task panes for pending promotions, one per window, and a local container of offline
 * template copies, and moves those copies between server environments. DownloadAsync turns a
 * server template record into an OfflineTemplate, filling in its categories, imaging settings and
 * business attributes, and normally stores it in the offline container, which raises
 * ContentsChanged. PromoteToEnvironmentAsync switches the active connection profile to the target
 * and computes a promotion status per template. It then shows the upload form, which receives this
 * manager, and always switches back to the original profile. PromoteToCurrentEnvironmentAsync
 * pushes each chosen template through a fixed series of server calls and collects the failures.
 * Every server call runs against whichever profile profileService reports as active, so the
 * profile switching order decides which environment is read or written.
 */
using Microsoft.Office.Core;
using Talmevio.Seltetec.Client.Profiles;
using Talmevio.Seltetec.Facade.Interface.Client.Async;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Forms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Word = Microsoft.Office.Interop.Word;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.ExtensionMethods;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Security;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Promotion
{
    public class PromotionManager
    {
        /// <summary>
        /// Stays null until Initialize is called, and OpenTaskPane uses it when it creates a pane,
        /// so Initialize must run before the first pane is opened.
        /// </summary>
        private ICTPFactory ctpFactory = null;
        /// <summary>
        /// Holds at most one pane per Word window, found by comparing its Window to the window
        /// passed in with ==; entries are removed only by CloseTaskPane.
        /// </summary>
        private readonly List<CustomTaskPane> activePanes = new List<CustomTaskPane>();
              

        private readonly ISeltetecConnectionProfileService profileService;
        private readonly IConnectionProfileSwitcher profileSwitcher;
        private readonly SecurityService securityService;
        /// <summary>
        /// Holds the templates waiting to be promoted; the manager's public add, delete and log
        /// calls all go to this container.
        /// </summary>
        private readonly ITemplateContainer offlineTemplates;

        /// <summary>
        /// Receives copies of templates taken from the target server just before they are
        /// overwritten, when PromoteToCurrentEnvironmentAsync is called with backupFirst; adding to
        /// it raises no ContentsChanged.
        /// </summary>
        private readonly ITemplateContainer backupTemplates;
        public ITemplateContainer BackupTemplates
        {
            get { return backupTemplates; }
        }

        /// <summary>
        /// Raised only when a pane becomes hidden, so the host can refresh ribbon state that
        /// depends on IsVisible.
        /// </summary>
        public event EventHandler RequestUpdateRibbon;
        /// <summary>
        /// Raised only by AddTemplate and DeleteTemplate, after the container call returns, so an
        /// exception from the container means no event is raised.
        /// </summary>
        public event EventHandler<OfflineTemplateEventArgs> ContentsChanged;
        private readonly TemplateEditor templateEditor;
        private readonly Word.Application applicationObject;

        /// <summary>
        /// Runs when Word is about to close a document and removes the pane of that document's
        /// window; a COMException from reading the window or deleting the pane is swallowed, and
        /// Cancel is left untouched, so the close goes ahead.
        /// </summary>
        private void OnDocumentBeforeClose(Word.Document document, ref bool Cancel)
        {
            try
            {
                var currentWindow = document.ActiveWindow;
                CloseTaskPane(currentWindow);
            }
            catch (System.Runtime.InteropServices.COMException)
            {
            
            }
        }

        public PromotionManager(TemplateEditor templateEditor, Word.Application applicationObject, ITemplateContainer offlineTemplates, ITemplateContainer backupTemplates,
            ISeltetecConnectionProfileService profileService, IConnectionProfileSwitcher profileSwitcher, SecurityService securityService)
        {
            this.templateEditor = templateEditor;
            this.applicationObject = applicationObject;
            this.offlineTemplates = offlineTemplates;
            this.backupTemplates = backupTemplates;
            this.profileService = profileService;
            this.profileSwitcher = profileSwitcher;
            this.securityService = securityService;

            // Subscribing here means pane cleanup on document close applies from construction on,
            // even before Initialize.
            this.applicationObject.DocumentBeforeClose += OnDocumentBeforeClose;
        }

        public void Initialize(ICTPFactory ctpFactory)
        {
            this.ctpFactory = ctpFactory;
        }

        /// <summary>
        /// Each Word window gets its own Pending Promotions pane. A pane that already exists for
        /// the window, for instance one the user hid, is refreshed and shown again.
        /// </summary>
        public void OpenTaskPane(Word.Window currentWindow)
        {
            // A pane created earlier and later hidden by the user is still in the list, so it is
            // reused rather than duplicated.
            var pane = activePanes.FirstOrDefault(ctp => ctp.Window == currentWindow);
            if (pane == null)
            {
                pane = ctpFactory.CreateCTP("SeltetecTemplateEditorWord2007.PromotionTaskPane", "Pending Promotions", currentWindow);
                // The pane's content control is cast to IPromotionManagerUI and given the services
                // and this manager, so that it can call back into it; the visibility handler is
                // attached once, when the pane is created.
                var promotionUI = pane.ContentControl as IPromotionManagerUI;
                promotionUI.ProfileService = profileService;
                promotionUI.ProfileSwitcher = profileSwitcher;
                promotionUI.TemplateEditor = templateEditor;
                promotionUI.PromotionManager = this;
                pane.VisibleStateChange += OnTaskPaneVisibilityChanged;
                activePanes.Add(pane);
            }
            else
            {
                (pane.ContentControl as IPromotionManagerUI).RefreshUI();
            }
            // Reached on both branches, so a new pane and a reused one both end up shown.
            pane.Visible = true;
        }

        public List<IOfflineTemplateInfo> OfflineTemplates
        {
            get
            {
                // A new list is built on every access, so adding or removing items in it does not
                // change the container; the items are whatever GetTemplates returns.
                var retVal = new List<IOfflineTemplateInfo>();
                retVal.AddRange(offlineTemplates.GetTemplates());
                return retVal;
            }
        }

        private void OnContentsChanged(IOfflineTemplateInfo impactedTemplate, TemplateContainerAction action)
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot cause a NullReferenceException.
            var handler = ContentsChanged;
            if (handler != null)
            {
                handler(this, new OfflineTemplateEventArgs(impactedTemplate, action));
            }
        }

        public void DeleteTemplate(IOfflineTemplateInfo templateToDelete)
        {
            offlineTemplates.DeleteTemplate(templateToDelete);
            OnContentsChanged(templateToDelete, TemplateContainerAction.Remove);
        }

        public void AddTemplate(IOfflineTemplate offlineTemplate, string logSource)
        {
            offlineTemplates.AddTemplate(offlineTemplate, logSource);
            OnContentsChanged(offlineTemplate, TemplateContainerAction.Add);
        }

        public IOfflineTemplate GetTemplate(Guid offlineId)
        {
            return offlineTemplates.GetTemplate(offlineId);
        }

        /// <summary>
        /// Forwards to the offline container with format arguments; for example, ("Promoted
        /// template to {0}.", profile name) is the call made after each successful promotion.
        /// </summary>
        public void Log(IOfflineTemplateInfo relatedTo, string logMessage, params string[] parameters)
        {
            offlineTemplates.Log(relatedTo, logMessage, parameters);
        }

        private void OnTaskPaneVisibilityChanged(CustomTaskPane ctpInstance)
        {
            // Showing a pane does not ask for a ribbon update; only hiding it does.
            if (!ctpInstance.Visible)
            {
                OnRequestUpdateRibbon();
            }
        }

        private void OnRequestUpdateRibbon()
        {
            var handler = RequestUpdateRibbon;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A non-null window closes only that window's pane, and a null window closes every pane.
        /// In the single-window branch Delete runs before Remove, so a COMException from Delete
        /// skips Remove and leaves the entry in the list.
        /// </summary>
        public void CloseTaskPane(Word.Window currentWindow)
        {
            try
            {
                if (currentWindow != null)
                {
                    var paneToDelete = activePanes.FirstOrDefault(ctp => ctp.Window == currentWindow);
                    if (paneToDelete != null)
                    {
                        paneToDelete.Delete();
                        activePanes.Remove(paneToDelete);

                    }
                }
                else
                {
                    // The loop iterates over a copy because entries are removed from activePanes
                    // inside it; the finally block removes each pane even when its Delete fails.
                    foreach (var pane in activePanes.ToList())
                    {
                        try
                        {
                            pane.Delete();
                        }
                        catch (System.Runtime.InteropServices.COMException)
                        {
                            // ignore...this thing is dying anyway...
                        }
                        finally
                        {
                            activePanes.Remove(pane);
                        }
                    }

                }


            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // silently ignore...the pane is most likely already gone...
            }
        }

        public bool IsVisible(Word.Window currentWindow)
        {
            // Returns false when the window has no pane and when its pane is hidden.
            return activePanes.Any(ctp => ctp.Window == currentWindow && ctp.Visible);
        }


        public Task<OfflineTemplate> DownloadAsync(TemplateRecord templateToDownload)
        {
            // Stores the download in the offline container by default; only the backup path passes
            // false.
            return DownloadAsync(templateToDownload, true);
        }

        /// <summary>
        /// Builds the offline copy from the record, then makes three more awaited server calls for
        /// categories, imaging settings and business attributes. Origin and the stored log source
        /// are both the active profile's name, so the caller must have the source environment
        /// active.
        /// </summary>
        public async Task<OfflineTemplate> DownloadAsync(TemplateRecord templateToDownload, bool storeInRepository)
        {
            var retVal = new OfflineTemplate();
            // A fresh OfflineID is created on every download, so downloading the same OnlineID
            // twice gives two separate offline entries.
            retVal.OfflineID = Guid.NewGuid();
            retVal.OnlineID = templateToDownload.TemplateID;
            retVal.Name = templateEditor.NormalizeFileName(templateToDownload.Name);
            retVal.Origin = profileService.ActiveProfile.Name;
            retVal.OriginDate = DateTime.UtcNow;
            
            // TemplateData is decoded from base64; text that is not valid base64 makes Convert
            // throw FormatException before any server call is made.
            retVal.RawDocument = Convert.FromBase64String(templateToDownload.TemplateData);
            retVal.Metadata = new OfflineTemplateRecord(templateToDownload);

            var tcl = await templateEditor.GetAdapter().GetTemplateCategoryLoader().GetTemplateCategoriesAsync(retVal.OnlineID, true);
            // Each server category becomes an OfflineTemplateCategory with its ID, its fully
            // qualified Path and its link ID; EnsureCategoriesAsync and HasPermissionToUploadAsync
            // later parse those paths.
            foreach (var tc in tcl.Values)
            {
                var otc = new OfflineTemplateCategory();
                otc.CategoryID = tc.CategoryID;
                otc.Path = tc.Path;
                otc.TemplateLinkID = tc.LinkID;
                retVal.Metadata.Categories.Add(otc);
            }

            var edmIndexes = await templateEditor.GetAdapter().GetEdmIndexesAsync(retVal.OnlineID);

            retVal.Metadata.ImagingConfiguration = edmIndexes;

            // The imaging document type and name are only fetched when the link key is positive;
            // with zero or a negative key they are left unset.
            if (edmIndexes.EdmIndexTemplateLinkKey > 0)
            {
                retVal.Metadata.EDMIndexTemplateLinkKey = edmIndexes.EdmIndexTemplateLinkKey;

                var edmDocDetails = await edmIndexes.GetDetailsAsync();
                retVal.Metadata.EDMDocumentType = edmDocDetails.DocumentTypeName;
                retVal.Metadata.EDMDocumentName = edmDocDetails.DocumentName;
            }
            

            await templateEditor.GetAdapter().LoadTemplateBusinessAttributesAsync(retVal.OnlineID, retVal.Metadata.BusinessAttributes, false);

            if (storeInRepository)
            {
                var originEnvironment = profileService.ActiveProfile.Name;
                AddTemplate(retVal, originEnvironment);
            }

            return retVal;
        }


        /// <summary>
        /// The document's name is the key into the editor's open template records, and that record
        /// is downloaded into the offline container.
        /// </summary>
        public Task DownloadAsync(Microsoft.Office.Interop.Word.Document document)
        {
            return DownloadAsync(templateEditor.OpenTemplates[document.Name]);
        }

        private async Task StartPromotionUISequenceAsync(ISynchronizeInvoke invoker, IEnumerable<IOfflineTemplate> chosen)
        {
            // An empty selection returns at once with no status calculation and no dialog.
            if (chosen.Count() > 0)
            {
                var cts = new CancellationTokenSource();
                // The status is calculated against whatever profile is active at this point, which
                // PromoteToEnvironmentAsync has already switched to the target.
                var contexts = await CalculatePromotionStatusAsync(chosen, cts.Token).ShowWaitAfter(ShowWaitDelay.Long, "Gathering template information...", invoker);

                using(var templatePromoteForm = new TemplateUploadForm(contexts, profileService, this))
                {
                    // The form is shown modally, so this method completes only after the user
                    // closes it, and the profile switch back waits for that.
                    templatePromoteForm.ShowDialog(Connect.WordCurrentWindow);
                }
            }
        }

        private Task<bool> SwitchToProfile(ISeltetecConnectionProfile profile)
        {

            return profileSwitcher.SetActiveProfileAsync(profile);

        }

        /// <summary>
        /// A null target does nothing. If the target is the same profile object as the active one,
        /// the dialog runs without switching. Otherwise the method switches, runs the dialog and
        /// always switches back to the original profile.
        /// </summary>
        public async Task PromoteToEnvironmentAsync(ISynchronizeInvoke invoker, ISeltetecConnectionProfile targetEnvironment, IEnumerable<IOfflineTemplate> offlineTemplatesToPromote)
        {

            try
            {
                if (targetEnvironment != null)
                {

                    // short circuit if they picked the same profile we're on anyway....
                    if (targetEnvironment == profileService.ActiveProfile)
                    {
                        await StartPromotionUISequenceAsync(invoker, offlineTemplatesToPromote);
                    }
                    else
                    {

                        // The exception is held rather than left to propagate so that the
                        // reconnect to the original profile finishes before the caller sees the
                        // error.
                        Exception caught = null;
                        var originalProfile = profileService.ActiveProfile;

                        try
                        {
                            if (await SwitchToProfile(targetEnvironment).ShowWaitAfter(ShowWaitDelay.Long, $"Connecting to {targetEnvironment.Name}...", invoker))
                            {
                                await StartPromotionUISequenceAsync(invoker, offlineTemplatesToPromote);

                            }
                            else
                            {

                                // A failed switch is raised as an exception, so it also reaches
                                // the finally block and the original profile is restored.
                                throw new Exception($"Unable to connect to the {targetEnvironment.Name} environment.  Check your credentials and ensure the environment is reachable.");

                            }
                        }
                        catch (Exception ex)
                        {
                            caught = ex;
                        }
                        finally
                        {
                            // Runs on success, on failure and when the switch was refused, so the
                            // editor is not left connected to the target environment.
                            await SwitchToProfile(originalProfile).ShowWaitAfter(ShowWaitDelay.Long, $"Reconnecting to {originalProfile.Name}...", invoker);
                        }

                        if (caught != null)

                        {
                            throw caught;
                        }

                    }

                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Processes the templates one after another on a thread pool task. A failure on one
        /// template does not stop the others; each outcome is written back into its context's
        /// PromotionComplete, InError and Status fields. All failures are then thrown together as
        /// one TemplatePromotionException holding one PromotionErrorDetail per failed template.
        /// </summary>
        public async Task PromoteToCurrentEnvironmentAsync(IEnumerable<TemplatePromotionContext> templatesToPromote, bool backupFirst)
        {
            var failures = new List<Tuple<TemplatePromotionContext, Exception>>();

            await Task.Run(async () => {

                foreach (var context in templatesToPromote)
                {
                    try
                    {
                        // An empty UpdateToken means the status check found no such template on
                        // the target, so there is nothing to back up, and the configuration steps
                        // below receive newTemplateInTarget as true.
                        if (backupFirst && !string.IsNullOrEmpty(context.UpdateToken))
                        {
                            // The backup is the target's current version, downloaded without
                            // storing it in the offline container and then added to the backup
                            // container under the active profile's name.
                            var backupTemplateRecord = await templateEditor.GetTemplateRecordAsync(context.Template.OnlineID, false);
                            var backupOfflineTemplate = await DownloadAsync(backupTemplateRecord, false);
                            backupTemplates.AddTemplate(backupOfflineTemplate, profileService.ActiveProfile.Name);

                        }

                        // The steps run in this fixed order. If one throws, the remaining steps
                        // for that template are skipped, so a template can be left partly
                        // configured on the server.
                        await EnsureCategoriesAsync(context.Template);

                        await InsertOrUpdateTemplateAsync(context.Template, context.UpdateToken);

                        await ConfigureTemplateLinksAsync(context.Template, String.IsNullOrEmpty(context.UpdateToken));

                        await ConfigureEdmAsync(context.Template, String.IsNullOrEmpty(context.UpdateToken));

                        await ConfigureBusinessAttributesAsync(context.Template, String.IsNullOrEmpty(context.UpdateToken));

                        offlineTemplates.Log(context.Template, "Promoted template to {0}.", profileService.ActiveProfile.Name);

                        context.PromotionComplete = true;

                        context.Status = "Complete!";
                    }
                    catch (Exception ex)
                    {
                        context.InError = true;
                        context.Status = ex.Message;
                        failures.Add(new Tuple<TemplatePromotionContext, Exception>(context, ex));
                    }
                }


            });


            // The check comes only after every template has been tried, so successful promotions
            // stand even when others failed.
            if (failures.Count > 0)
            {
                throw new TemplatePromotionException("One or more templates failed to upload.", failures.Select(t => { return new PromotionErrorDetail { TemplatePromotionContext = t.Item1, Exception = t.Item2 }; }));
            }
        }


        private async Task ConfigureBusinessAttributesAsync(IOfflineTemplate offlineTemplate, bool newTemplateInTarget)
        {
            var existingBusinessAttributes = new OfflineTemplateBusinessAttributes();

            // The target's current attributes are loaded outside the try, so a failure while
            // loading them propagates without the wrapping message.
            await templateEditor.GetAdapter().LoadTemplateBusinessAttributesAsync(offlineTemplate.OnlineID, existingBusinessAttributes, true);

            try
            {
                await templateEditor.GetAdapter().PromotionConfigureBusinessAttributeAsync(offlineTemplate, existingBusinessAttributes, newTemplateInTarget);
            }
            catch (Exception ex)
            {
                // The wrapped message, with the template name, is what ends up in the context's
                // Status.
                throw new TemplatePromotionException($"Failure configuring business attributes for {offlineTemplate.Name}: {ex.Message}", ex);

            }
        }


        private async Task ConfigureEdmAsync(IOfflineTemplate offlineTemplate, bool newTemplateInTarget)
        {
            try
            {
                await templateEditor.GetAdapter().PromotionConfigureEdmAsync(offlineTemplate, newTemplateInTarget);

            }
            catch (Exception ex)
            {
                throw new TemplatePromotionException($"Failure configuring Imaging for {offlineTemplate.Name}: {ex.Message}", ex);

            }


        }


        private async Task ConfigureTemplateLinksAsync(IOfflineTemplate offlineTemplate, bool newTemplateInTarget)
        {
            try
            {
                await templateEditor.GetAdapter().PromotionConfigureTemplateLinksAsync(offlineTemplate, newTemplateInTarget);
            }
            catch (Exception ex)
            {
                throw new TemplatePromotionException($"Failure configuring template categories for {offlineTemplate.Name}: {ex.Message}", ex);
            }
        }

        private async Task InsertOrUpdateTemplateAsync(IOfflineTemplate offlineTemplate, string updateToken)
        {
            try
            {
                await templateEditor.GetAdapter().PromotionInsertOrUpdateTemplateAsync(offlineTemplate, updateToken);
            } catch(Exception ex)
            {
                throw new TemplatePromotionException($"Failure upload template {offlineTemplate.Name}: {ex.Message}", ex);
            }
        }

        private async Task EnsureCategoriesAsync(IOfflineTemplate offlineTemplate)
        {
            // All categories on the target are fetched once per template into a mutable
            // dictionary. Categories created for one path are added to it, so a segment shared by
            // two paths of the same template is created only once.
            var existingCategories = (await templateEditor.GetAdapter().GetTemplateCategoryLoader().GetAllCategoriesAsync()).ToDictionary(a => a.Key, a => a.Value);

            foreach (var tcd in offlineTemplate.Metadata.Categories)
            {
                await EnsureCategoriesAsync(existingCategories, tcd.Path);
            }
        }

        /// <summary>
        /// Walks the segments of one path from the root down, each match giving a name and an id
        /// group. For example, for segments A, B and C, A is checked with a null parent, B with A's
        /// ID as parent, and C with B's ID.
        /// </summary>
        private async Task EnsureCategoriesAsync(Dictionary<Guid, TemplateCategory> existingCategories, string fullyQualifiedPath)
        {
            Guid? parentCategoryID = null;

            foreach (Match m in OfflineTemplateCategory.CategoryRegex.Matches(fullyQualifiedPath))
            {
                var categoryID = Guid.Empty;
                var categoryName = m.Groups["name"].Value;

                Guid.TryParse(m.Groups["id"].Value, out categoryID);

                TemplateCategory existing = null;

                if (existingCategories.TryGetValue(categoryID, out existing))
                {
                    // An existing category is updated only when its parent or its name differs;
                    // string.Compare here is case-sensitive, so a change in casing alone also
                    // causes an update.
                    if (parentCategoryID != existing.ParentCategoryID || string.Compare(existing.Name, categoryName) != 0)
                    {
                        try
                        {
                            await templateEditor.GetAdapter().UpdateTemplateCategoryAsync(categoryID, categoryName, categoryName, parentCategoryID);
                        }
                        catch (Exception ex)
                        {
                            // The update failure is rewrapped without the inner exception; only
                            // its message is kept.
                            throw new TemplatePromotionException($"Failed updatating category {categoryID}: {ex.Message}");
                        }

                    }
                }
                else
                {


                    // A missing category is created with the ID from the path, so the category
                    // keeps the same ID across environments.
                    await templateEditor.GetAdapter().CreateTemplateCategoryAsync(parentCategoryID, categoryName, categoryName, categoryID);


                    var newCategory = new TemplateCategory(categoryID, categoryName, parentCategoryID);
                    existingCategories.Add(categoryID, newCategory);
                    
                }


                // Each segment becomes the parent of the next, whether it was found, updated or
                // created.
                parentCategoryID = categoryID;

            }
        }

        public Task<IEnumerable<TemplatePromotionContext>> CalculatePromotionStatusAsync(IEnumerable<IOfflineTemplate> templates)
        {
            // Public entry point that runs without cancellation.
            return CalculatePromotionStatusAsync(templates, CancellationToken.None);
        }

        private async Task<IEnumerable<TemplatePromotionContext>> CalculatePromotionStatusAsync(IEnumerable<IOfflineTemplate> templates, CancellationToken cancellationToken)
        {
            var retVal = new List<TemplatePromotionContext>();

            foreach (var template in templates)
            {

                // Cancellation is checked only between templates and returns the contexts built so
                // far rather than throwing.
                if (cancellationToken.IsCancellationRequested)
                {
                    break;
                }

                var context = new TemplatePromotionContext();
                context.Template = template;


                // A template that fails the permission check gets the privilege message and skips
                // every target lookup below.
                if (!await HasPermissionToUploadAsync(template))
                {
                    context.InError = true;
                    context.Status = "You have insufficient privileges to Promote to this environment.";
                }

                if (!context.InError)
                {

                    var targetInformation = await templateEditor.GetTemplateRecordAsync(template.OnlineID, true);

                    // The valid imaging document type codes are fetched again for each template,
                    // inside the loop.
                    var validEdmDocTypes = (await GetEDMDocumentTypesAsync()).ToList();

                    if (targetInformation.Loaded)
                    {
                        // Only templates already on the target get an UpdateToken, which later
                        // selects update rather than insert and turns on the backup step.
                        context.UpdateToken = targetInformation.UpdateToken;
                        if (template.Metadata.ImagingConfiguration != null)
                        {
                            if (template.Metadata.ImagingConfiguration.EdmDocumentTypeCd.HasValue)
                            {
                                if (!validEdmDocTypes.Contains(template.Metadata.ImagingConfiguration.EdmDocumentTypeCd.Value))
                                {
                                    context.InError = true;
                                    // Messages are appended, so a template missing both the
                                    // imaging document type and the document name carries both
                                    // texts in its Status.
                                    context.Status += "Imaging Document Type does not exist in this environment. ";
                                }
                            }

                            if (template.Metadata.ImagingConfiguration.EdmDocumentInfoKey.HasValue)
                            {
                                if (!await templateEditor.GetAdapter().EdmDocumentInfoKeyExistsAsync(template.Metadata.ImagingConfiguration.EdmDocumentInfoKey.Value))
                                {
                                    context.InError = true;
                                    context.Status += "Imaging Document Name does not exist in this environment.";
                                }
                            }

                        }

                        // The overwrite message replaces Status only when no imaging check failed,
                        // so error texts are not lost.
                        if (!context.InError)
                        {
                            context.Status = "The template will be overwritten.";
                        }
                     

                    } else
                    {
                        // Templates not yet on the target skip the imaging checks entirely and are
                        // always marked as additions.
                        context.InError = false;
                        context.Status = "The template will be added to the environment.";
                    }


                }

                retVal.Add(context);
            }

            return retVal;
        }

        private async Task<bool> HasPermissionToUploadAsync(IOfflineTemplate template)
        {
            // The general category permission is checked first; if it is denied, allow stays
            // false, because the loop below can only set it to false.
            bool allow = await securityService.AuthorizedAsync("TemplateEditor\\Categories", TemplateEditorPermission.PromoteUpload);

            var fullyQualifiedPaths = template.Metadata.Categories.Select(t => t.Path).ToList();


            foreach (var fullyQualifiedPath in fullyQualifiedPaths)
            {
                var matches = OfflineTemplateCategory.CategoryRegex.Matches(fullyQualifiedPath);
                if (matches.Count > 0)
                {
                    // Only paths whose first segment is "Individual Correspondence", compared
                    // case-insensitively, get a per-category check; paths with no regex matches
                    // are skipped.
                    if (string.Compare("Individual Correspondence", matches[0].Groups["name"].Value, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {


                        // The remaining segment names form the permission key; for example,
                        // segments Individual Correspondence, Claims and Letters give
                        // "TemplateEditor\Categories\Claims\Letters". A path with only the first
                        // segment gives the key "TemplateEditor\Categories\".
                        var secured = matches.Cast<Match>().Skip(1).Select(m => m.Groups["name"].Value).ToList();

                        var cat = "TemplateEditor\\Categories\\" + string.Join("\\", secured);
                        if (!await securityService.AuthorizedAsync(cat, TemplateEditorPermission.PromoteUpload))
                        {
                            allow = false;
                            // The first denied category ends the loop, since the result can no
                            // longer become true.
                            break;
                        }
                    }
                }
            }

            return allow;
        }

        private async Task<IEnumerable<int>> GetEDMDocumentTypesAsync()
        {
            // Only the keys of the "EDM Document Type" code values are returned; these are the
            // codes compared against EdmDocumentTypeCd in the status calculation.
            return (await templateEditor.GetAdapter().GetCodeValuesAsync("EDM Document Type")).Select(kvp => kvp.Key);
        }

    }

}
