using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Talmevio.Seltetec.Client.Security;
using Talmevio.Seltetec.Common.Logging;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Utility;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Security
{
    /// <summary>
    /// Answers permission questions from the access XML that the active adapter's
    /// PermissionRetriever returns for the "TemplateEditor" root. The right names are the
    /// TemplateEditorPermission names. A template is governed by its categories under
    /// TemplateEditor\Categories, and the nearest resource on a path decides.
    /// </summary>
    public class SecurityService
    {
        public const string SecurityRoot = "TemplateEditor";
        private const string CategoriesRoot = SecurityRoot + "\\Categories";
        private const string IndividualCorrespondence = "Individual Correspondence";

        private readonly TemplateEditor templateEditor;
        private readonly ILogger logger;
        /// <summary>
        /// Null until the first load ends. Each load fills a new manager that then replaces the old
        /// one whole, so no check ever sees a manager half loaded.
        /// </summary>
        private SecurityManager securityManager;
        /// <summary>
        /// Category paths per template, fetched once per permission load or save of the template's
        /// categories. A later check of the same template then completes at once, as the ribbon
        /// getters need when they ask again.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, Task<string[]>> templateCategoryPaths = new ConcurrentDictionary<Guid, Task<string[]>>();
        /// <summary>
        /// Ends when the first load ends.
        /// </summary>
        private readonly TaskCompletionSource<bool> firstLoad = new TaskCompletionSource<bool>();
        /// <summary>
        /// Counts the loads started, so a load knows when a newer one replaced it.
        /// </summary>
        private int loads;

        public SecurityService(TemplateEditor templateEditor, ILoggingService loggingService)
        {
            this.templateEditor = templateEditor ?? throw new ArgumentNullException(nameof(templateEditor));
            logger = loggingService?.GetLogger(nameof(SecurityService));
        }

        /// <summary>
        /// Loads the permissions of the current profile's user. A failed load denies everything
        /// until the next successful one.
        /// </summary>
        public async Task<bool> InitializeAsync()
        {
            int load = Interlocked.Increment(ref loads);
            var adapter = templateEditor.GetAdapter();
            var manager = new SecurityManager(SecurityRoot);
            bool success = await manager.InitializeAsync(adapter.PermissionRetriever);
            // A load that a newer one replaced, or that a profile switch or disconnect cut off, is
            // no failure, and its result is not kept: the newer load, or the one the next
            // connection starts, decides.
            if (load != Volatile.Read(ref loads) || (!success && (templateEditor.GetAdapter() != adapter || !adapter.IsConnected)))
                return true;
            if (!success)
                logger?.Error("Failed to retrieve permissions", manager.InitializationException);
            templateCategoryPaths.Clear();
            securityManager = manager;
            firstLoad.TrySetResult(success);
            return success;
        }

        /// <summary>
        /// The template's categories were saved: its paths are fetched again at its next check.
        /// </summary>
        public void ForgetTemplateCategories(Guid templateId)
        {
            templateCategoryPaths.TryRemove(templateId, out _);
        }

        /// <summary>
        /// The user's own right, with no template involved.
        /// </summary>
        public bool Authorized(TemplateEditorPermission permission)
        {
            return Authorized(SecurityRoot, permission);
        }

        /// <summary>
        /// The right on a resource path such as TemplateEditor\Categories\A\B.
        /// </summary>
        public Task<bool> AuthorizedAsync(string resourcePath, TemplateEditorPermission permission)
        {
            return Task.FromResult(Authorized(resourcePath, permission));
        }

        /// <summary>
        /// The right must hold on TemplateEditor\Categories and on every "Individual
        /// Correspondence" category of the template, that root left out of the path (as in
        /// PromotionManager). Guid.Empty, a template not saved yet, checks the user's own right.
        /// </summary>
        public async Task<bool> AuthorizedAsync(Guid templateId, TemplateEditorPermission permission)
        {
            // As the manager's own checks do, a check made while connected waits (up to 10 seconds)
            // for the first load, which the connection starts as it opens.
            if (securityManager == null && templateEditor.GetAdapter().IsConnected)
                await Task.WhenAny(firstLoad.Task, Task.Delay(TimeSpan.FromSeconds(10))).ConfigureAwait(false);
            if (templateId == Guid.Empty)
                return Authorized(permission);
            if (!Authorized(CategoriesRoot, permission))
                return false;

            try
            {
                var paths = await templateCategoryPaths.GetOrAdd(templateId, GetCategoryPathsAsync);
                return paths.All(path => Authorized(path, permission));
            }
            catch
            {
                // A failed fetch is not kept, so the next check asks again.
                templateCategoryPaths.TryRemove(templateId, out _);
                throw;
            }
        }

        private async Task<string[]> GetCategoryPathsAsync(Guid templateId)
        {
            var categories = await templateEditor.GetAdapter().GetTemplateCategoryLoader().GetTemplateCategoriesAsync(templateId);
            return categories.Values
                .Select(category => category.Path.Split('\\'))
                .Where(segments => string.Compare(segments[0], IndividualCorrespondence, StringComparison.InvariantCultureIgnoreCase) == 0)
                .Select(segments => string.Join("\\", new[] { CategoriesRoot }.Concat(segments.Skip(1))))
                .ToArray();
        }

        public Task<bool> AuthorizedAsync(ITemplateRecord template, TemplateEditorPermission permission)
        {
            return AuthorizedAsync(template?.TemplateID ?? Guid.Empty, permission);
        }

        /// <summary>
        /// A correspondence document names its source template; a template open in the editor is
        /// found by the document name.
        /// </summary>
        public Task<bool> AuthorizedAsync(Microsoft.Office.Interop.Word.Document document, TemplateEditorPermission permission)
        {
            Guid templateId = DocumentUtility.GetSourceTemplateID(document);
            if (templateId == Guid.Empty && templateEditor.OpenTemplates.TryGetValue(document.Name, out TemplateRecord template))
                templateId = template.TemplateID;
            return AuthorizedAsync(templateId, permission);
        }

        /// <summary>
        /// None asks for no right. Nothing is granted before the first load has ended.
        /// </summary>
        private bool Authorized(string resourcePath, TemplateEditorPermission permission)
        {
            if (permission == TemplateEditorPermission.None)
                return true;
            var manager = securityManager;
            return manager != null && manager.Authorized(resourcePath, permission.ToString(), false);
        }
    }
}
