/*
 * Hosts the Word COM add-in: it keeps the Word application object, builds the template editor,
 * security service and task-pane managers, and answers every ribbon callback. Connection profiles
 * kept under the registry root choose which server the Facade connects to. OnGetOptions turns the
 * active profile into the connection options. Document open, close, save and print events are
 * handled here to protect documents, switch profiles and prompt to save to the server. Ribbon
 * getters rely on shared state: the compare and profile-switch flags, the suspend flags that
 * silence the add-in's own closes and saves, and a cache of pending permission checks.
 * CompleteUISetup must run before ribbon actions touch templateEditor, securityService or the
 * managers.
 */
using Extensibility;
using Talmevio.Seltetec.Client;
using Talmevio.Seltetec.Client.OAuth.AssemblyBinding;
using Talmevio.Seltetec.Client.Profiles;
using Talmevio.Seltetec.Client.Profiles.Security;
using Talmevio.Seltetec.Client.Registry;
using Talmevio.Seltetec.Common;
using Talmevio.Seltetec.Common.Logging;
using Talmevio.Seltetec.Common.Logging.Log4Net;
using Talmevio.Seltetec.Common.Services;
using Talmevio.Seltetec.Document.OfficeInteroperability;
using Talmevio.Seltetec.Facade.Interface;
using Talmevio.Seltetec.Facade.Interface.Client;
using Talmevio.Seltetec.Security;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Adapters;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.COM;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.ExtensionMethods;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Forms;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Properties;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Promotion;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Security;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Utility;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using stdole;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;
using Window = Microsoft.Office.Interop.Word.Window;
using File = System.IO.File;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor
{
    /// <summary>
    /// Word finds the add-in through its COM registration, so this Guid and ProgId must match what
    /// is registered.
    /// </summary>
    [Guid("EFA34761-D5A7-4023-8C78-896B7BACD46E"), ProgId("SeltetecTemplateEditorWord2007.Connect")]
    public class Connect : IDTExtensibility2, IRibbonExtensibility, ICustomTaskPaneConsumer, IConnectionProfileSwitcher
    {
        #region Constants
        /// <summary>
        /// Namespace for the dynamic menu XML returned by GetAvailableProfiles,
        /// GetAvailableCompareProfiles and GetLoadDataMenu.
        /// </summary>
        public const string RibbonNamespace = "http://schemas.microsoft.com/office/2009/07/customui";
        /// <summary>
        /// The string converts implicitly to an XNamespace, so RibbonXNamespace + "menu" gives a
        /// qualified element name for the XElement-built menus.
        /// </summary>
        public static XNamespace RibbonXNamespace = RibbonNamespace;
        /// <summary>
        /// Per-user key that holds the log level and the stored connection profiles. The
        /// constructor creates it on first run if it is missing.
        /// </summary>
        public const string RegistryRoot = @"HKEY_CURRENT_USER\Software\Example Software, Inc.\SELTETEC Template Editor Word 2007";
        /// <summary>
        /// Passed to the profile service together with RegistryRoot; how it is read is decided
        /// there.
        /// </summary>
        public const string RegistryGroupPolicyRoot = @"HKEY_CURRENT_USER\Software\Policies\Example Software, Inc.\PensionGold Template Editor";
        public const string RegistryValueLogLevel = "LogLevel";
        #endregion

        #region Private Fields
        /// <summary>
        /// Type.Missing is passed by ref for the optional COM parameters of calls such as
        /// Window.Close and Dialog.Show.
        /// </summary>
        private object missing = System.Type.Missing;
        private static string statusText = string.Empty;

        /// <summary>
        /// Static so that the static members WordWindow and ShowError can reach Word. It is set in
        /// OnConnection and is null before that.
        /// </summary>
        public static Microsoft.Office.Interop.Word.Application applicationObject;
        private object addInInstance;
        private IRibbonUI templateRibbon;
        private TemplateEditor templateEditor;
        private ICTPFactory customTaskPaneFactory;
        private PromotionManager promotionManager;
        private TemplateInformationTaskPaneManager templateInformationManager;
        private TemplateDesignerTaskPaneManager templateDesignerManager;
        private SecurityService securityService;
        private ILoggingService loggingService;
        private ILogger logger;
        private SeltetecConnectionProfileService profileService;
        private ProfileEncryptionProvider encryptionProvider;
        /// <summary>
        /// True while CompareTemplatesAsync runs. OnDocumentOpen then skips protection and the
        /// permission check for the compare windows it opens, and the enablement getters return
        /// false.
        /// </summary>
        private bool compareInProgress = false;
        /// <summary>
        /// True for the whole of SetActiveProfileAsync. The ribbon getters check it to disable
        /// actions while the connection is being replaced.
        /// </summary>
        private bool profileSwitchInProgress = false;
        /// <summary>
        /// Stores the user's accept or reject choice for each certificate serial number, for the
        /// life of the process. It is shared by every request thread and guarded by a lock on
        /// itself.
        /// </summary>
        private static Dictionary<string, bool> certificateExceptions = new Dictionary<string, bool>();
        /// <summary>
        /// Set in the constructor to a folder under local application data. CompleteUISetup creates
        /// the promotion repository and backup folders beneath it.
        /// </summary>
        private string appDataRoot = "";
        /// <summary>
        /// Holds one in-flight permission check per key of the form
        /// "controlId-CheckName-documentName". Repeated synchronous ribbon callbacks reuse the
        /// pending check instead of starting another. When the check completes, the control is
        /// invalidated so Word queries it again, and then the entry is removed.
        /// </summary>
        private ConcurrentDictionary<string, ConfiguredTaskAwaitable<bool>.ConfiguredTaskAwaiter> pendingAwaiters = new ConcurrentDictionary<string, ConfiguredTaskAwaitable<bool>.ConfiguredTaskAwaiter>();

        /// <summary>
        /// Set while the add-in closes or saves documents itself. OnBeforeDocumentClose and
        /// OnDocumentSave then return without prompting, so those programmatic operations raise no
        /// dialogs.
        /// </summary>
        private bool suspendDocumentCloseEvent = false;
        private bool suspendDocumentSaveEvent = false;
        #endregion

        /// <summary>
        /// Raised by SetActiveProfileAsync after the new profile becomes active and before the
        /// reconnect starts.
        /// </summary>
        public event EventHandler<SwitchedProfileEventArgs> ProfileSwitched;

        /// <summary>
        /// Runs once, before the first Connect instance exists. It sets process-wide state: the
        /// certificate callback, a WinForms synchronization context on the thread that first
        /// touches the type, TLS settings and binding redirects.
        /// </summary>
        static Connect()
        {
            // ServicePointManager's callback applies to every HttpWebRequest-based connection in
            // the process, not only this add-in's.
            ServicePointManager.ServerCertificateValidationCallback = RemoteCertificateValidationCallback;
            // AutoInstall is turned off so that creating WinForms controls does not replace the
            // context. The explicit context set next is what awaits in the handlers resume on.
            WindowsFormsSynchronizationContext.AutoInstall = false;
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            ConfigureTls();
            VstoRuntimeBindingManager.ConfigureAssemblyBindingRedirects();
        }

        #region Additional Properties
        /// <summary>
        /// Gets the window handle of the main Word window.
        /// Note: Always retrieving the window handle from the applicationObject
        /// was inconsistent between Word 2007/2010.  Sometimes the value was 0.
        /// The application code can use this property (e.g. in dialog form constructors), and the property itself will
        /// attempt to retrieve the correct Word window handle.
        /// </summary>
        public static IWin32Window WordWindow { get { return WordWindowHandle.Get(applicationObject); } }
        /// <summary>
        /// Uses the process main window handle instead of the Word object model. Error boxes use
        /// this as their owner.
        /// </summary>
        public static IWin32Window WordCurrentWindow { get { return new WindowWrapper(Process.GetCurrentProcess().MainWindowHandle); } }

        /// <summary>
        /// Null until CompleteUISetup creates templateEditor. Each read asks templateEditor for its
        /// current adapter.
        /// </summary>
        private TemplateEditorAdapterBase Api
        {
            get
            {
                return ((templateEditor == null) ? null : templateEditor.GetAdapter());
            }
        }
        #endregion

        /// <summary>
        /// OpenExeConfiguration given the add-in's own dll path opens that dll's .config file. If
        /// the file or the setting is absent, the null-conditional chain passes null as the
        /// override.
        /// </summary>
        private static void ConfigureTls()
        {
            var configuration = ConfigurationManager.OpenExeConfiguration(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.dll"));
            SecurityUtilities.ConfigureTls(SecurityUtilities.DefaultSecurityProtocol, configuration?.AppSettings?.Settings["ServicePointManager.SecurityProtocol"]?.Value);
        }

        /// <summary>
        /// With no policy errors the certificate is accepted at once. Otherwise the user is asked
        /// only the first time a serial number is seen, and the answer is reused. Example: two
        /// requests meet the same untrusted certificate; the first shows the dialog and OK stores
        /// true; the second waits on the lock, finds the key and returns true without a prompt.
        /// </summary>
        private static bool RemoteCertificateValidationCallback(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            if (sslPolicyErrors == SslPolicyErrors.None)
                return true;

            lock (certificateExceptions)
            {
                string serialNumber = certificate.GetSerialNumberString();
                if (!certificateExceptions.ContainsKey(serialNumber))
                {
                    Uri requestUri = null;
                    // Only HttpWebRequest senders supply a URI. For any other sender the form
                    // receives null.
                    if (sender is HttpWebRequest request)
                        requestUri = request.RequestUri;

                    using (var certificateForm = new InvalidCertificateForm(certificate, sslPolicyErrors, chain, requestUri, "PensionGold Template Editor"))
                    {
                        // Only DialogResult.OK accepts the certificate. Closing the form any other
                        // way stores false, and that certificate is then rejected for the rest of
                        // the process.
                        certificateExceptions[serialNumber] = certificateForm.ShowDialog(WordWindow) == DialogResult.OK;
                    }
                }
                return certificateExceptions[serialNumber];
            }
        }

        /// <summary>
        /// Every failure is shown in a message box and swallowed. A failure partway through leaves
        /// the later fields, such as the logger or the profile service, unset.
        /// </summary>
        public Connect()
        {
            appDataRoot = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Example Software, Inc", "PensionGold Template Editor");

            try
            {
                var registryService = new RegistryService();

                //Start up the logger service
                LogLevel logLevel = default(LogLevel);
                using (IRegistryKey regKey = registryService.OpenKey(RegistryRoot))
                {
                    //If the key is missing create it
                    if (regKey == null)
                        registryService.CurrentUser.CreateSubKey(RegistryRoot.Substring(RegistryRoot.IndexOf(@"\") + 1));
                    else
                    {
                        Enum.TryParse<LogLevel>((regKey.GetValue(RegistryValueLogLevel, "Error"))?.ToString(), out logLevel);
                    }
                }

                // The logging service is initialized before the logger is taken, because
                // LogConnectionProfiles below writes through it.
                loggingService = new Log4NetLoggingService();
                var hostInformation = new TemplateEditorHostInformation();
                var runtimeDetails = new SeltetecRuntimeDetails();
                loggingService.Initialize(hostInformation, runtimeDetails, logLevel);
                logger = loggingService.GetLogger(nameof(Connect));

                // The encryption provider is created and initialized before the profile service,
                // which receives it as a dependency.
                encryptionProvider = new ProfileEncryptionProvider(registryService, RegistryRoot, "2NfqZLh9vJCaQLiKO1owJQtxGLtYIUx4MrxA2f0FaK8=");
                encryptionProvider.Initialize();
                profileService = new SeltetecConnectionProfileService(registryService, encryptionProvider, RegistryRoot, RegistryGroupPolicyRoot);
                profileService.Initialize();
                LogConnectionProfiles();
            } catch (Exception ex)
            {
                ErrorMessageBox.Show(ex, WordCurrentWindow);
            }
        }

        private void LogActiveConnectionProfile()
        {
            var active = profileService.ActiveProfile;
            if (active == null)
            {
                logger.Debug("Active profile = <NONE>");
            } else
            {
                logger.Debug("Active Profile = " + active.Name + " (" + active.FacadeUrl + ")");
            }
        }


        private void LogConnectionProfiles()
        {
            logger.Debug("========= Begin:Defined Connection Profiles ==========");
            // Writes one debug line per profile with its name, managed flag and Facade URL.
            foreach (var profile in profileService.GetProfiles())
            {
                logger.Debug(string.Format("Name = {0}, IsManaged = {1}, FacadeUrl = {2}", profile.Name, profile.IsManaged, profile.FacadeUrl));
            }
            logger.Debug("========= End:Defined Connection Profiles ==========");
        }

        /// <summary>
        /// This is an async void Word event handler, so Word regains control at the first await.
        /// The flow is: read the FacadeUrl and PensionGoldUrl custom properties, protect the
        /// document, switch profile if needed, then on a background task wait for the connection
        /// and unprotect the document if the user may edit it.
        /// </summary>
        private async void OnDocumentOpen(Microsoft.Office.Interop.Word.Document document)
        {
            try
            {
                OptionsUtility.GetOptions();

                var facadeUri = OfficeDocumentUtility.Instance.GetFromDocument<string>(document, "FacadeUrl");
                var pensionGoldUri = OfficeDocumentUtility.Instance.GetFromDocument<string>(document, "PensionGoldUrl");

                logger.Debug("OnDocumentOpen, FacadeUri = " + facadeUri + ", PensionGoldUri = " + pensionGoldUri + " ");
                LogActiveConnectionProfile();

                //Protect the document
                bool protectedDocument = false;
                // SELTETEC documents are protected as soon as they open and unprotected later only if
                // the EditDocument check passes. This keeps them read-only while permissions are
                // unknown. Compare windows are left alone.
                if (document.IsSELTETECDocument() && !compareInProgress)
                {
                    document.ActiveWindow.View.ReadingLayout = false;
                    logger.Debug("OnDocumentOpen, password protecting");
                    document.ProtectDocument();
                    protectedDocument = true;
                }

                //If the active profile hasn't already been switched to the facadeUri specified on the document, switch now.
                logger.Debug("About to SwitchProfileForDocumentOpenAsync");
                // The switch may show dialogs, and it may close this document's window when the
                // switch is blocked.
                await SwitchProfileForDocumentOpenAsync(document, facadeUri, pensionGoldUri);

                // Compare windows keep the state they opened in, with no connection wait and no
                // permission check.
                if (compareInProgress) return;

                Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.ExtensionMethods.CustomTaskExtensionMethods.ShowWaitAfter(
                    Task.Run(() =>
                    {
                        // Polls until the status text is non-empty and is not "Connecting", for at
                        // most 30 seconds. SpinUntil's timeout result is ignored: IsConnected
                        // alone decides. Example: if the status stays "Connecting" for the whole
                        // 30 seconds and the adapter is not connected, the permission check is
                        // skipped and the document stays protected.
                        SpinWait.SpinUntil(() =>
                        {
                            if (Api == null)
                                return false;
                            var connectionStatus = Api.GetConnectionStatusText();
                            if (string.IsNullOrEmpty(connectionStatus))
                                return false;
                            return !connectionStatus.Equals("Connecting", StringComparison.OrdinalIgnoreCase);
                        }, TimeSpan.FromSeconds(30));
                        return Api.IsConnected;
                    }).ContinueWith(async t =>
                    {
                        try
                        {
                            if (t.Result)
                            {
                                logger.Debug("OnDocumentOpen - Checking permission for EditDocument");
                                // Unprotection needs both conditions: this handler protected the
                                // document, and the user holds EditDocument for it. In every other
                                // case the document stays read-only.
                                if (await securityService.AuthorizedAsync(document, TemplateEditorPermission.EditDocument) & protectedDocument)
                                {
                                    logger.Debug("Authorized, unprotecting document");
                                    document.UnprotectDocument();
                                }
                                else
                                {
                                    logger.Debug("OnDocumentOpen - Not Authorized");
                                }
                            } else
                            {
                                logger.Debug("OnDocumentOpen - Not connected, not checking permission for EditDocument");
                            }
                        }
                        catch (Exception permissionException)
                        {
                            logger.Error("Exception while checking permission", permissionException);
                            ErrorMessageBox.Show(permissionException, WordCurrentWindow);
                        }
                        // The ribbon is refreshed after the check whatever its outcome, so buttons
                        // that depend on permissions are re-queried.
                        InvalidateTemplateRibbon();
                    }), Talmevio.Seltetec.Facade.Interface.Client.Async.ShowWaitDelay.Long, "Connecting to PensionGold...", null, null).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.Error("Exception in OnDocumentOpen", ex);
                ErrorMessageBox.Show(ex, WordCurrentWindow);
            }
        }

        /// <summary>
        /// Does nothing when the document carries no Facade URL. Otherwise it looks for a profile
        /// whose Facade URL matches. If none matches, and user profiles are allowed, it offers a
        /// new profile prefilled from the server URL, which is created only on OK. A switch that is
        /// needed but not allowed closes this document unsaved.
        /// </summary>
        private async Task SwitchProfileForDocumentOpenAsync(Microsoft.Office.Interop.Word.Document document, string facadeUri, string pensionGoldUri)
        {
            logger.Debug("Called SwithProfileForDocumentOpen(document, facadeUri = " + facadeUri + ", pensionGoldUri = " + pensionGoldUri + ")");
            if (!string.IsNullOrEmpty(facadeUri))
            {
                IWin32Window window = new WindowWrapper(Process.GetCurrentProcess().MainWindowHandle);
                // The first profile whose Facade URL matches wins, so with duplicate URLs the
                // order of GetProfiles decides.
                var profile = profileService.GetProfiles().FirstOrDefault(p => IsUrlMatch(facadeUri, p.FacadeUrl));
                if (profile == null)
                {
                    logger.Debug("No profile found to switch to");
                    if (profileService.AllowUserProfiles)
                    {
                        var newProfile = new SeltetecConnectionProfile(secretStore: null, encryptionProvider: encryptionProvider);
                        // The name is derived from the host of the document's server URL, and the
                        // same URL prefills the profile.
                        newProfile.Name = CreateNewProfileName(pensionGoldUri);
                        newProfile.Url = pensionGoldUri;
                        using (var connectionProfileForm = new ConnectionProfileForm(newProfile))
                        {
                            if (connectionProfileForm.ShowDialog(window) == DialogResult.OK)
                            {
                                profile = newProfile;
                                profileService.CreateProfile(profile);
                            }
                        }
                    }
                    else
                    {
                        // When user profiles are not allowed, the user is only told, and profile
                        // stays null, so no switch is attempted.
                        ErrorMessageBox.Show("You do not have a Profile defined for this environment.  Contact your system Administrator.", window);
                    }
                }

                if (profile != null)
                {
                    logger.Debug("Profile found to swtich to: " + profile.Name);
                    var switchRequiredResult = await SwitchRequiredAsync(profile.Name, document);
                    if (switchRequiredResult.Required)
                    {
                        logger.Debug("Switch required");
                        if (switchRequiredResult.CanSwitch)
                        {
                            logger.Debug("Calling SetActiveProfile");
                            await SetActiveProfileAsync(profile);
                        }
                        else
                        {
                            // Both suspend flags are set so that this close raises no add-in save
                            // or close prompts. The finally block clears them even if Close
                            // throws.
                            suspendDocumentCloseEvent = true;
                            suspendDocumentSaveEvent = true;
                            try
                            {
                                object saveChanges = false;
                                document.ActiveWindow.Close(ref saveChanges, ref missing);
                            }
                            finally
                            {
                                suspendDocumentCloseEvent = false;
                                suspendDocumentSaveEvent = false;
                            }
                        }
                    }
                    else
                    {
                        logger.Debug("Switch not required, connection status = " + Api?.GetConnectionStatusText());
                    }
                }
            }
        }

        private bool IsUrlMatch(string uri1, string uri2)
        {
            if (uri1 == null || uri2 == null)
                return false;

            try
            {
                var u1 = new Uri(uri1);
                var u2 = new Uri(uri2);
                if (u1 == u2) return true;

                //Case insensitive
                return (string.Compare(u1.AbsoluteUri, u2.AbsoluteUri, ignoreCase: true) == 0);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Joins up to the first three host labels with spaces. Example: a host "a.b.c.d" gives "a
        /// b c", and a host "a.b" gives "a b". Null, relative or malformed input falls back to "New
        /// Connection".
        /// </summary>
        private string CreateNewProfileName(string pensionGoldUri)
        {
            if (Uri.TryCreate(pensionGoldUri, UriKind.Absolute, out var uri))
            {
                return string.Join(" ", uri.Host.Split(new[] { '.' }).Take(3));
            }
            return "New Connection";
        }

        /// <summary>
        /// Called when Word loads the add-in. It keeps Word's application object and subscribes the
        /// Word and Facade event handlers.
        /// </summary>
        public void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref System.Array custom)
        {
            // Stored statically so that static helpers and every instance use the same Word
            // object.
            applicationObject = (Microsoft.Office.Interop.Word.Application)application;
            addInInstance = addInInst;
            applicationObject.DocumentOpen += OnDocumentOpen;
            applicationObject.DocumentBeforeClose += OnBeforeDocumentClose;
            applicationObject.DocumentBeforeSave += OnDocumentSave;
            applicationObject.DocumentBeforePrint += OnBeforeDocumentPrint;
            // The Facade raises GetOptions to collect connection options, and OnGetOptions answers
            // it from the active profile.
            FacadeUtility.Instance.GetOptions += OnGetOptions;
            FacadeUtility.Instance.ConnectionStateChanged += OnConnectionStateChanged;
        }

        /// <summary>
        /// Disconnects the Facade connection through the adapter when Word unloads the add-in.
        /// </summary>
        public void OnDisconnection(ext_DisconnectMode disconnectMode, ref System.Array custom)
        {
            Api.Disconnect();
        }

        public void OnAddInsUpdate(ref System.Array custom)
        {
        }

        public void OnStartupComplete(ref System.Array custom)
        {
        }

        /// <summary>
        /// Runs from CTPFactoryAvailable because the three task-pane managers need the factory. The
        /// order matters: templateEditor is created first, because the security service, the
        /// promotion manager and both pane managers take it. Each manager's RequestUpdateRibbon
        /// event is routed to InvalidateTemplateRibbon.
        /// </summary>
        private void CompleteUISetup()
        {
            // Registered here and revoked in OnBeginShutdown, so it stays in place for the
            // add-in's lifetime.
            OleMessageFilter.Register();

            templateEditor = new TemplateEditor(applicationObject, profileService, this, new TemplateEditorHostInformation());
            // When a template opens, the add-in's ribbon tab is brought to the front and every
            // control is re-queried.
            templateEditor.TemplateOpened += (o, e) =>
            {
                templateRibbon.ActivateTab("seltetecTab");
                templateRibbon.Invalidate();
            };
            securityService = new SecurityService(templateEditor, loggingService);

            // Both folders are created if absent before the containers are given their paths. The
            // repository stores templates as folders; the backup container stores them as archive
            // files.
            string repositoryFolder = Path.Combine(this.appDataRoot, "PromotionRepository");
            var archiveFolder = Path.Combine(this.appDataRoot, "Backup");
            if (!Directory.Exists(repositoryFolder))
            {
                Directory.CreateDirectory(repositoryFolder);
            }
            if (!Directory.Exists(archiveFolder))
            {
                Directory.CreateDirectory(archiveFolder);
            }
            promotionManager = new PromotionManager(templateEditor, applicationObject,
                new FolderTemplateContainer(FolderTemplateContainer.StorageStrategy.Folders, repositoryFolder, templateEditor.CreateEdmIndexes)
                , new FolderTemplateContainer(FolderTemplateContainer.StorageStrategy.ArchiveFiles, archiveFolder, templateEditor.CreateEdmIndexes)
                , profileService
                , this
                , securityService
                );
            promotionManager.Initialize(customTaskPaneFactory);
            promotionManager.RequestUpdateRibbon += (o, e) =>
            {
                InvalidateTemplateRibbon();
            };

            templateInformationManager = new TemplateInformationTaskPaneManager(applicationObject, profileService, templateEditor);
            templateInformationManager.Initialize(customTaskPaneFactory);
            templateInformationManager.RequestUpdateRibbon += (o, e) =>
            {
                InvalidateTemplateRibbon();
            };

            templateDesignerManager = new TemplateDesignerTaskPaneManager(applicationObject, profileService, templateEditor);
            templateDesignerManager.Initialize(customTaskPaneFactory);
            templateDesignerManager.RequestUpdateRibbon += (o, e) =>
            {
                InvalidateTemplateRibbon();
            };
        }

        /// <summary>
        /// Pairs with the Register call in CompleteUISetup.
        /// </summary>
        public void OnBeginShutdown(ref System.Array custom)
        {
            OleMessageFilter.Revoke();
        }

        /// <summary>
        /// Marks the document as printed. The save-to-server method reads this property to force
        /// History distribution.
        /// </summary>
        public void OnBeforeDocumentPrint(Microsoft.Office.Interop.Word.Document document, ref bool Cancel)
        {
            Talmevio.Seltetec.Document.OfficeInteroperability.OfficeDocumentUtility.Instance.SetCustomProperty(document, "HasPrinted", true.ToString());
        }

        /// <summary>
        /// The prompting logic runs on a thread-pool task, and Word's thread blocks on GetResult
        /// until it finishes. The outcome comes back through myCancel, because ref parameters
        /// cannot be captured in a lambda. Only documents and templates recognized by the extension
        /// checks are handled; any other document closes normally.
        /// </summary>
        private void OnBeforeDocumentClose(Microsoft.Office.Interop.Word.Document wordDocument, ref bool cancel)
        {
            bool myCancel = cancel;
            var isSeltetecTemplate = DocumentUtility.IsSELTETECTemplate(wordDocument);
            var isSeltetecDocument = DocumentUtility.IsSELTETECDocument(wordDocument);

            try
            {
                Task.Run(async () =>
                {
                    // Skips everything while the add-in itself is closing documents or a template
                    // save is running. The cancel flag then stays as Word passed it.
                    if (suspendDocumentCloseEvent || templateEditor != null && templateEditor.SaveInProgress) return;

                    // Set before prompting so that the nested DocumentBeforeClose raised by
                    // wordDocument.Close below returns at once. The outer finally clears it.
                    suspendDocumentCloseEvent = true;

                    if (isSeltetecDocument)
                    {
                        var docName = Path.GetFileNameWithoutExtension(wordDocument.Name);
                        var message = string.Format("Do you want to save this correspondence to PensionGold?", docName);
                        switch (MessageBox.Show(WordWindowHandle.Get(applicationObject), message, "PensionGold", MessageBoxButtons.YesNoCancel,
                                   MessageBoxIcon.Warning))
                        {
                            case DialogResult.Yes:
                                // The close is cancelled unless the send dialog returns OK, so a
                                // cancelled or failed send keeps the document open.
                                var result = await SaveToPensionGoldAsync(wordDocument);
                                myCancel = (result != DialogResult.OK);
                                break;

                            case DialogResult.No:
                                // The document is closed here without saving, and the close
                                // continues with cancel false.
                                wordDocument.Close(WdSaveOptions.wdDoNotSaveChanges);
                                myCancel = false;
                                break;

                            case DialogResult.Cancel:
                                myCancel = true;
                                break;

                            default:
                                throw new InvalidOperationException("Unsupported dialog result");
                        }
                    }
                    else if (isSeltetecTemplate)
                    {

                        // Only templates tracked in OpenTemplates, keyed by document name, get a
                        // prompt. Untracked templates close normally.
                        if (templateEditor.OpenTemplates.ContainsKey(wordDocument.Name))
                        {
                            //Dont prompt if the document has never been modified from the server copy
                            if (!wordDocument.Saved)
                            {
                                switch (MessageBox.Show(WordWindowHandle.Get(applicationObject), "Changes have been made to the template.  Would you like to save those changes?",
                                    "PensionGold - Save Changes?",
                                    MessageBoxButtons.YesNoCancel))
                                {
                                    case DialogResult.Yes:
                                        {
                                            // Authorship is checked at user level first, then for
                                            // this template ID. The second call runs only if the
                                            // first passes.
                                            bool authorized = securityService.Authorized(TemplateEditorPermission.Author);
                                            if (authorized)
                                            {
                                                authorized = await securityService.AuthorizedAsync(templateEditor.OpenTemplates[wordDocument.Name].TemplateID, TemplateEditorPermission.Author);
                                            }
                                            if (authorized)
                                            {
                                                await templateEditor.SaveTemplateAsync(wordDocument);
                                                wordDocument.Saved = true;
                                                myCancel = false;
                                            }
                                            else
                                            {
                                                ErrorMessageBox.Show("Access Denied", "You do not have permission to save this template.  Please contact your system administrator if you have received this message in error.", null, WordWindowHandle.Get(applicationObject));
                                                // Marking the document Saved stops Word's own save
                                                // prompt, so a denied save discards the changes and
                                                // lets the close go ahead.
                                                wordDocument.Saved = true;
                                                myCancel = false;
                                            }
                                            break;
                                        }
                                    case DialogResult.No:
                                        wordDocument.Saved = true;
                                        myCancel = false;
                                        break;

                                    case DialogResult.Cancel:
                                        myCancel = true;
                                        break;
                                }
                            }

                            // Once the close is not cancelled, the name is removed from
                            // OpenTemplates, so ribbon getters stop treating that name as an open
                            // template.
                            if (!myCancel)
                                templateEditor.OpenTemplates.Remove(wordDocument.Name);
                        }
                    }
                }).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
            finally
            {
                suspendDocumentCloseEvent = false;
                InvalidateTemplateRibbon();
            }

            // Written back after the finally block, so on an exception Word receives whatever
            // cancel value was reached before the failure.
            cancel = myCancel;
        }

        /// <summary>
        /// Uses the same blocking task pattern as the close handler. A Save As on a tracked
        /// template is replaced by Word's own Save As dialog followed by a reopen. A plain save on
        /// a tracked template needs authorship and offers an upload to the server. During a
        /// compatibility upgrade, a plain save also writes a copy into a fresh temporary folder.
        /// </summary>
        private void OnDocumentSave(Microsoft.Office.Interop.Word.Document doc, ref bool saveAsUI, ref bool cancel)
        {
            bool myCancel = cancel;
            bool mySaveAsUI = saveAsUI;

            Task.Run(async () =>
            {
                if (!suspendDocumentSaveEvent && !templateEditor.SaveInProgress && !myCancel && mySaveAsUI && templateEditor.OpenTemplates.ContainsKey(doc.Name))
                {
                    string oldName = doc.Name;
                    // Word's own Save As is cancelled because the dialog is shown here instead.
                    // This also stops the next block from running for this save.
                    myCancel = true;
                    // Dialog.Show returns 0 when the user cancels. On any other result the old
                    // name is untracked, and the document is closed and reopened from its new full
                    // path, not added to recent files.
                    if (applicationObject.Dialogs[WdWordDialog.wdDialogFileSaveAs].Show(ref missing) != 0)
                    {
                        templateEditor.OpenTemplates.Remove(oldName);
                        object fullName = doc.FullName;
                        doc.Close(false);
                        applicationObject.Documents.Open(FileName: fullName, AddToRecentFiles: false);
                    }
                }

                if (!suspendDocumentSaveEvent && !templateEditor.SaveInProgress && !myCancel && !mySaveAsUI && templateEditor.OpenTemplates.ContainsKey(doc.Name))
                {
                    // If either authorship check fails, the local save is cancelled without a
                    // message.
                    if (!securityService.Authorized(TemplateEditorPermission.Author))
                    {
                        myCancel = true;
                        return;
                    }

                    if (!await securityService.AuthorizedAsync(templateEditor.OpenTemplates[doc.Name].TemplateID, TemplateEditorPermission.Author))
                    {
                        myCancel = true;
                        return;
                    }

                    switch (MessageBox.Show(WordWindowHandle.Get(applicationObject), "Would you like to save to PensionGold?", "PensionGold - Save Changes?",
                        MessageBoxButtons.YesNoCancel))
                    {
                        case DialogResult.No:
                            break;

                        case DialogResult.Yes:
                            // Choosing Yes cancels Word's local save and uploads instead. No lets
                            // Word save locally, and Cancel stops both.
                            myCancel = true;
                            await templateEditor.SaveTemplateAsync(doc);
                            break;

                        case DialogResult.Cancel:
                            myCancel = true;
                            break;
                    }
                }

                if (!suspendDocumentSaveEvent && templateEditor.CompatibilityUpgradeInProgress && !mySaveAsUI)
                {
                    string sTemp = Path.GetTempPath();
                    string sTempFileFullPath;
                    // A GUID-named folder lets the copy keep the document's own file name without
                    // collisions. Example: a document named Letter.docx is written to the temp
                    // path, then the new GUID folder, then Letter.docx.
                    Guid temp = Guid.NewGuid();
                    string folder = Path.Combine(sTemp, temp.ToString());
                    Directory.CreateDirectory(folder);
                    sTempFileFullPath = Path.Combine(folder, doc.Name);
                    object filenameValue = sTempFileFullPath;
                    doc.SaveAs2(ref filenameValue
                    , ref missing
                    , ref missing
                    , ref missing
                    , ref missing
                    , ref missing
                    , ref missing
                    , ref missing
                    , ref missing
                    , ref missing
                    , ref missing
                    , ref missing
                    , ref missing
                    , ref missing
                    , ref missing
                    , ref missing
                    , ref missing);
                }
            }).GetAwaiter().GetResult();

            cancel = myCancel;
            saveAsUI = mySaveAsUI;
        }

        /// <summary>
        /// Does nothing before the ribbon has loaded. Any failure goes to the Windows event log,
        /// and a failure to log is ignored, so callers never get an exception from a refresh.
        /// </summary>
        private void InvalidateTemplateRibbon()
        {
            try
            {
                if (templateRibbon != null)
                {
                    templateRibbon.Invalidate();
                }
            }
            catch (Exception ex)
            {
                try
                {
                    EventLog.WriteEntry("PensionGold TemplateEditor", ex.Message);
                }
                catch
                { }
            }
        }

        #region IRibbonExtensibility Members

        /// <summary>
        /// Returns the same embedded ribbon XML for every RibbonID.
        /// </summary>
        public string GetCustomUI(string RibbonID)
        {
            //Load the custom ribbon xml from file: TemplateRibbonUI.xml
            Stream stream = this.GetType().Assembly.GetManifestResourceStream("Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.TemplateRibbonUI.xml");
            StreamReader sr = new StreamReader(stream);
            string sReturn = sr.ReadToEnd();
            sr.Close();
            stream.Close();
            return sReturn;
        }

        /// <summary>
        /// Keeps the IRibbonUI for later invalidation, then connects. Permissions are loaded only
        /// after a successful connection, and the ribbon is refreshed either way.
        /// </summary>
        public async void OnRibbonLoaded(IRibbonUI ribbon)
        {
            templateRibbon = ribbon;
            if (await Api.ConnectAsync())
            {
                if (!await securityService.InitializeAsync())
                {
                    ErrorMessageBox.Show("Failed to retrieve permissions.", WordCurrentWindow);
                }
            }
            InvalidateTemplateRibbon();
        }

        /// <summary>
        /// Post-connection asynchronous setup so the UI doesn't hang during this longer-running action.
        /// </summary>
        private async void OnConnectionStateChanged(object sender, EventArgs e)
        {
            logger.Debug("OnConnectionStateChanged");
            // Permissions are reloaded each time the Facade reports an open connection, including
            // reconnects after a profile switch.
            if (FacadeUtility.Instance.FacadeConnectionState == ConnectionState.Open)
            {
                if (!await securityService.InitializeAsync())
                {
                    ErrorMessageBox.Show("Failed to retrieve permissions.", WordCurrentWindow);
                }
            }
            InvalidateTemplateRibbon();
        }

        public string OnGetTabLabel(IRibbonControl control)
        {
            var tabLabel = "PensionGold";
            if (applicationObject != null)
            {
                try
                {
                    // Example: a version string "15.0" parses to major 15, so the label is shown
                    // in upper case; "16.0" keeps the mixed case. A version that does not parse
                    // keeps the default label.
                    if (Version.Parse(applicationObject.Version).Major <= 15)  //Word 2013 = 15.0 and Word 2016 = 16.0
                        tabLabel = tabLabel.ToUpper();
                }
                catch { }
            }
            return tabLabel;
        }

        /// <summary>
        /// Contributes nothing when the active profile uses OAuth. Otherwise it fills the option
        /// dictionary from the active profile and adds only the keys the event does not already
        /// hold, so values already in the event arguments win. OverrideConfigFile defaults to the
        /// add-in's own dll config file.
        /// </summary>
        private void OnGetOptions(object sender, GetOptionsEventArgs e)
        {
            var options = OptionsUtility.GetOptions();

            var isLiveMode = profileService.ActiveProfile?.OAuth ?? false;
            if (isLiveMode)
                return;
            PopulateFacadeConnectionOptions(options);

            foreach (var option in options.Where(kvp => !e.Options.ContainsKey(kvp.Key))) //only add missing keys
            {
                e.Options.Add(option.Key, option.Value);
            }

            if (!e.Options.ContainsKey("OverrideConfigFile"))
            {
                var directory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                e.Options.Add("OverrideConfigFile", Path.Combine(directory, "Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.dll.config"));
            }
        }

        /// <summary>
        /// "Domain" is always "1". With no active profile the credentials are empty and Windows
        /// authentication is off. The two certificate keys are not written in that case, so any
        /// values already in the dictionary remain.
        /// </summary>
        private void PopulateFacadeConnectionOptions(Dictionary<string, object> options)
        {
            var profile = profileService.ActiveProfile;
            if (profile != null)
            {
                options["FacadeUri"] = profile.FacadeUrl;
                options["Domain"] = "1";
                options["User"] = profile.Username;
                options["Password"] = profile.Password;
                options["WindowsAuth"] = profile.WindowsAuth;
                options["CertificateValidation"] = profile.CertificateValidationMode;
                options["CertificateValidationValue"] = profile.CertificateValidationValue;
            }
            else
            {
                options["FacadeUri"] = string.Empty;
                options["Domain"] = "1";
                options["User"] = string.Empty;
                options["Password"] = string.Empty;
                options["WindowsAuth"] = false;
            }
        }

        public string GetConnectionText(IRibbonControl control)
        {
            return Api.GetConnectionStatusText();
        }

        public void OnOpenTemplate(IRibbonControl control)
        {
            try
            {
                // Opening a template receives the promotion manager, profile service and security
                // service from here, so it can only run after CompleteUISetup.
                templateEditor.OpenTemplate(this, promotionManager, profileService, securityService);
                InvalidateTemplateRibbon();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        public async void OnSaveTemplate(IRibbonControl control) =>
            await ClickGuard.GuardAsync(control, async () =>
                {
                    try
                    {
                        // The stored download ids are loaded from the application before the save
                        // and persisted again after it. If the save throws, the second step is
                        // skipped.
                        DownloadPropertiesStorer dps = new DownloadPropertiesStorer(applicationObject);
                        dps.PromotionDownloadIdItemsPersistentStoreRetrieve();
                        await templateEditor.SaveTemplateAsync(applicationObject.ActiveDocument, dps);
                        dps.PromotionDownloadIdItemsPersistentStore();
                        InvalidateTemplateRibbon();
                    }
                    catch (Exception ex)
                    {
                        ShowError(ex);
                    }
                }
            );

        public async void OnSaveAsTemplate(IRibbonControl control) =>
            await ClickGuard.GuardAsync(control, async () =>
                {
                    // Passes the active document's save format, or null when there is none, so the
                    // Save As form can start from it.
                    WdSaveFormat? newFormat = null;
                    if (applicationObject != null && applicationObject.ActiveDocument != null)
                    {
                        newFormat = (WdSaveFormat?)applicationObject.ActiveDocument.SaveFormat;
                    }
                    using (EditTemplateForm form = await EditTemplateForm.CreateAsync(applicationObject, templateEditor, null, securityService, newFormat))
                    {
                        form.SaveAsMode = true;
                        form.ShowDialog();

                        if (form.NewDocument != null) form.NewDocument.Activate();
                        // After OK, the information pane is refreshed for the new document's
                        // window if that pane is visible there.
                        if (form.DialogResult == DialogResult.OK && templateInformationManager.IsVisible(form.NewDocument.ActiveWindow))
                            DisplayCurrentTemplateInformationPane(form.NewDocument.ActiveWindow);
                        InvalidateTemplateRibbon();
                    }
                });

        public async void OnSaveToPensionGold(IRibbonControl control) =>
            await ClickGuard.GuardAsync(control, async () =>
                {
                    object saveChanges = false;
                    object missing = System.Type.Missing;
                    // The close prompt is suspended so that closing the document after a
                    // successful send does not ask again. The document is closed unsaved only when
                    // the send dialog returns OK.
                    suspendDocumentCloseEvent = true;
                    try
                    {
                        if (await SaveToPensionGoldAsync(applicationObject.ActiveDocument) == DialogResult.OK)
                        {
                            applicationObject.ActiveDocument.Close(ref saveChanges, ref missing, ref missing);
                            InvalidateTemplateRibbon();
                        }
                    }
                    catch (Exception ex)
                    {
                        ShowError(ex);
                    }
                    finally
                    {
                        suspendDocumentCloseEvent = false;
                    }
                });

        /// <summary>
        /// Launch the Documents In Process -- Send To PensionGold Save Dialog
        /// </summary>
        protected async Task<DialogResult> SaveToPensionGoldAsync(Microsoft.Office.Interop.Word.Document wordDocument)
        {
            var result = DialogResult.Cancel;
            var protectionType = wordDocument.ProtectionType;
            try
            {
                wordDocument.UnprotectDocument();
                // Uses a synchronous connect. If it fails, the user is told and Cancel is returned
                // after protection is restored.
                if (!Api.Connect())
                {
                    ErrorMessageBox.Show("Unable to connect to PensionGold.  Please check connection settings.", WordCurrentWindow);
                    return result;
                }

                var distributionMessage = OfficeDocumentUtility.Instance.GetFromDocument<FacadeMessage>(wordDocument, "DistributeCorrespondenceMessage");
                if (distributionMessage != null)
                {
                    var printerNames = await templateEditor.GetSystemPrinterNamesAsync();
                    // Only the first request of the stored message is inspected. An
                    // InterfaceVersion parameter selects the versioned form; only version 2 is
                    // supported and any other value throws.
                    if (distributionMessage.Requests[0].Parameters.Contains("InterfaceVersion"))
                    {
                        var interfaceVersion = Convert.ToInt32(distributionMessage.Requests[0].Parameters["InterfaceVersion"].Value);
                        if (interfaceVersion == 2)
                        {
                            var distributionForm = new SendCorrespondenceFormV2(templateEditor, applicationObject, securityService, wordDocument, printerNames, distributionMessage);
                            result = distributionForm.ShowDialog();
                        }
                        else
                        {
                            throw new ApplicationException($"The Template Editor does not support interface version {interfaceVersion}");
                        }
                    }
                    else
                    {
                        var distributionParameters = new DistributionParameters(distributionMessage);
                        if (distributionParameters.DistributionType.HasValue)
                        {
                            var hasPrintedValue = OfficeDocumentUtility.Instance.GetCustomProperty(wordDocument, "HasPrinted");
                            // OnBeforeDocumentPrint and OnFilePrintCommand write true.ToString(),
                            // which equals bool.TrueString ("True"), so the two compare equal.
                            bool hasPrinted = hasPrintedValue != null && hasPrintedValue.Equals(bool.TrueString);
                            if (hasPrinted)
                            {
                                // A printed document is sent as History regardless of the
                                // distribution type stored in the message.
                                distributionParameters.DistributionType = DistributionMethodType.History;
                            }
                            using (var distributionForm = new SendCorrespondenceForm(templateEditor, applicationObject, wordDocument, printerNames, distributionParameters, hasPrinted))
                            {
                                result = distributionForm.ShowDialog();
                            }
                        }
                        else
                        {
                            // A message without a distribution type falls back to the older send
                            // form.
                            using (var distributionForm = new OldSendCorrespondenceForm(templateEditor, applicationObject, wordDocument, distributionParameters))
                            {
                                result = distributionForm.ShowDialog();
                            }
                        }
                    }
                }
                else
                {
                    ErrorMessageBox.Show("Document could not be saved to PensionGold because it is missing the required parameter DistributeCorrespondenceMessage.", WordCurrentWindow);
                    result = DialogResult.Cancel;
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
            finally
            {
                if (protectionType != WdProtectionType.wdNoProtection)
                    wordDocument.ProtectDocument();

            }

            return result;
        }

        public string GetTemplateName(IRibbonControl control)
        {
            // Returns the tracked template's name only when documents are open and the active
            // document's name is tracked.
            if (templateEditor != null && applicationObject.Documents.Count != 0 &&
                templateEditor.OpenTemplates.ContainsKey(applicationObject.ActiveDocument.Name))
            {
                return templateEditor.OpenTemplates[applicationObject.ActiveDocument.Name].Name;
            }

            return "[No Template Loaded]";

        }

        public async void EditProfilesClick(IRibbonControl control) =>
            await ClickGuard.GuardAsync(control, async () =>
                    {
                        using (var form = new ConnectionProfilesForm(profileService, encryptionProvider))
                        {
                            form.ShowDialog();
                            // SetActiveProfileAsync disconnects and reconnects, so changes to the
                            // active profile take effect. Edits to other profiles need no
                            // reconnect.
                            if (form.ActiveProfileModified && profileService.ActiveProfile != null)
                            {
                                await SwitchToProfileAsync(profileService.ActiveProfile);
                            }
                            templateRibbon.Invalidate();
                        }
                    }
                );

        public async void CompareToProfileClick(IRibbonControl control) =>
            await ClickGuard.GuardAsync(control, async () =>
                    {
                        // The tag carries the profile name that GetAvailableCompareProfiles wrote
                        // into the menu button.
                        var switchTo = control.Tag;
                        var wordWindow = (control.Context as Microsoft.Office.Interop.Word.Window);
                        var profile = profileService.GetProfile(switchTo);
                        var templateId = templateEditor.OpenTemplates[applicationObject.ActiveDocument.Name].TemplateID;

                        // Set for the whole comparison, so documents opened by the compare skip
                        // protection and enablement getters return false. The finally block clears
                        // it even on failure.
                        compareInProgress = true;
                        try
                        {
                            await templateEditor.CompareTemplatesAsync(wordWindow.Document, profile, templateId, null, profileService, this);
                            InvalidateTemplateRibbon();
                        }
                        finally
                        {
                            compareInProgress = false;
                        }
                    }
                );


        public async void SetActiveProfileClick(IRibbonControl control) =>
            await ClickGuard.GuardAsync(control, async () =>
                    {
                        // The tag carries the profile name from GetAvailableProfiles. Picking the
                        // active profile again makes Required false, so nothing happens.
                        string switchTo = control.Tag;
                        var result = await SwitchRequiredAsync(switchTo, null);
                        if (result.Required && result.CanSwitch)
                        {
                            await SetActiveProfileAsync(profileService.GetProfile(switchTo));
                        }
                    }
                );


        /// <summary>
        /// Result rules: Required is true when the target name differs from the active profile
        /// (ignoring case), or when no profile is active and a name is given. CanSwitch is false
        /// only when other SELTETEC windows are open and the user cancels, or closing them fails.
        /// </summary>
        private async Task<ProfileSwitchRequiredResult> SwitchRequiredAsync(string switchTo, Microsoft.Office.Interop.Word.Document documentBeingOpened)
        {
            // CanSwitch starts true so that cases needing no switch report it. Example: active
            // "Prod" with target "prod" compare equal, so Required is false. No active profile
            // with target "Test" gives Required true and CanSwitch true. Active "Prod" with target
            // "Test" and no other windows ends with both true.
            ProfileSwitchRequiredResult result = new ProfileSwitchRequiredResult { CanSwitch = true };
            if (profileService.ActiveProfile != null)
            {
                if (String.Compare(profileService.ActiveProfile.Name, switchTo, ignoreCase: true) != 0)
                {
                    result.Required = true;
                    result.CanSwitch = false;
                    bool otherWordDocumentsExist = false;
                    foreach (Microsoft.Office.Interop.Word.Window wordWindow in applicationObject.Windows)
                    {
                        // The document being opened is excluded so that its own window does not
                        // count as another open document.
                        if (documentBeingOpened == null || (documentBeingOpened != null && wordWindow.Document != documentBeingOpened))
                        {
                            if (wordWindow.Document.IsSELTETECTemplate() || wordWindow.Document.IsSELTETECDocument())
                            {
                                otherWordDocumentsExist = true;
                                break;
                            }
                        }
                    }

                    if (otherWordDocumentsExist)
                    {
                        using (var form = new Forms.CloseTemplatesForm())
                        {
                            // OK closes the other documents without uploading, and Yes uploads
                            // tracked templates first. Cancel, or any other result, leaves
                            // CanSwitch false.
                            switch (form.ShowDialog(WordCurrentWindow))
                            {
                                case DialogResult.OK:
                                    result.CanSwitch = await CloseOpenTemplatesAsync(false, documentBeingOpened);
                                    break;
                                case DialogResult.Yes:
                                    result.CanSwitch = await CloseOpenTemplatesAsync(true, documentBeingOpened);
                                    break;
                                case DialogResult.Cancel:
                                    break;
                            }
                        }
                    }
                    else
                    {
                        result.CanSwitch = true;
                    }
                }
            }
            else if (profileService.ActiveProfile == null && string.IsNullOrEmpty(switchTo) == false)
            {
                result.Required = true;
            }

            return result;
        }

        /// <summary>
        /// Closes every SELTETEC template and document window except skipClosingDocument, optionally
        /// saving tracked templates first. Close and save events are suspended so these closes
        /// raise no prompts. Any exception is shown and reported as false.
        /// </summary>
        private async Task<bool> CloseOpenTemplatesAsync(bool saveFirst, Microsoft.Office.Interop.Word.Document skipClosingDocument)
        {
            try
            {
                suspendDocumentCloseEvent = true;
                suspendDocumentSaveEvent = true;

                // Closing a window never saves to disk. The saveFirst option uploads through
                // SaveTemplateAsync instead.
                object saveChanges = false;
                foreach (Microsoft.Office.Interop.Word.Window wordWindow in applicationObject.Windows)
                {
                    string documentName = wordWindow.Document.Name;
                    //If the document these templates are being switched from is the document being opened, skip closing it.
                    if (skipClosingDocument == null || (skipClosingDocument != null && wordWindow.Document != skipClosingDocument))
                    {
                        // Only templates tracked in OpenTemplates are saved and untracked. Other
                        // SELTETEC documents are closed unsaved.
                        if (wordWindow.Document.IsSELTETECTemplate() && templateEditor.OpenTemplates.ContainsKey(documentName))
                        {
                            if (saveFirst)
                            {
                                await templateEditor.SaveTemplateAsync(wordWindow.Document);
                            }

                            wordWindow.Close(ref saveChanges, ref missing);
                            templateEditor.OpenTemplates.Remove(documentName);
                        }
                        else if (wordWindow.Document.IsSELTETECDocument())
                        {
                            wordWindow.Close(ref saveChanges, ref missing);
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                ShowError(ex);
                return false;
            }
            finally
            {
                suspendDocumentCloseEvent = false;
                suspendDocumentSaveEvent = false;
            }
        }

        /// <summary>
        /// The order matters. The flag is set and the ribbon invalidated so that buttons disable,
        /// the old connection is dropped, the new profile becomes active and ProfileSwitched is
        /// raised, and then the adapter reconnects. Returns false if the connection or the
        /// permission load fails. The flag is cleared in finally.
        /// </summary>
        public async Task<bool> SetActiveProfileAsync(ISeltetecConnectionProfile profile)
        {
            try
            {
                profileSwitchInProgress = true;
                logger.Debug("Called SetActiveProfile(profile = " + profile.Name);
                templateRibbon?.Invalidate();

                //Disconnect from the Facade
                logger.Debug("Disconnecting from Facade...");
                Api.Disconnect();

                logger.Debug("Setting active profile and connecting asynchronously...");
                // OnGetOptions reads ActiveProfile, so it is set before ConnectAsync and any
                // options requested during the connect come from the new profile.
                profileService.ActiveProfile = profile;
                ProfileSwitched?.Invoke(this, new SwitchedProfileEventArgs(profile));
                var success = await Api.ConnectAsync();

                if (success)
                    success = await securityService.InitializeAsync();

                templateRibbon?.Invalidate();
                return success;
            }
            finally
            {
                profileSwitchInProgress = false;
            }
        }

        /// <summary>
        /// Example: an active profile "Prod" whose status text is "Connecting" and which is not
        /// connected shows "Prod (connecting)". A connected one shows "Prod (connected)".
        /// </summary>
        public string GetCurrentProfileLabel(IRibbonControl control) =>
            (profileService.ActiveProfile == null) ? "<select profile>" : profileService.ActiveProfile.Name + (Api.IsConnected ? " (connected)" : " (" + Api.GetConnectionStatusText().ToLower() + ")");

        public string GetAvailableCompareProfiles(IRibbonControl control)
        {
            //<menu>
            //  <button id="index1" .../>
            //  <button id="index2" .../>
            //</menu>
            var availableProfiles = "<menu xmlns=\"http://schemas.microsoft.com/office/2009/07/customui\">";
            int i = 0;
            foreach (var profile in profileService.GetProfiles())
            {
                // Ids run compareTo0, compareTo1 and so on in GetProfiles order. The tag holds the
                // profile name that CompareToProfileClick reads back, and only the active profile
                // gets the connection image.
                availableProfiles += string.Format(@"<button id=""compareTo{0}"" tag=""{1}"" label=""to {1}"" {2} onAction=""CompareToProfileClick""/>", i, profile.Name,
                    (profileService.ActiveProfile == profile) ? "imageMso=\"ServerConnection\"" : "");
                i++;
            }
            availableProfiles += "</menu>";

            return availableProfiles;
        }

        public string GetAvailableProfiles(IRibbonControl control)
        {
            //<menu>
            //  <button id="index1" .../>
            //  <button id="index2" .../>
            //</menu>
            XElement result = new XElement(RibbonXNamespace + "menu");
            int i = 0;
            foreach (var profile in profileService.GetProfiles())
            {
                var xProfile = new XElement(RibbonXNamespace + "button",
                    new XAttribute("id", string.Format("selectProfile{0}", i)),
                    new XAttribute("tag", profile.Name),
                    new XAttribute("label", profile.Name));
                if (profileService.ActiveProfile == profile)
                {
                    xProfile.Add(new XAttribute("imageMso", "ServerConnection"));
                }
                xProfile.Add(new XAttribute("onAction", "SetActiveProfileClick"));
                result.Add(xProfile);

                i++;
            }
            result.Add(
                new XElement(RibbonXNamespace + "menuSeparator", new XAttribute("id", "profileSeparator")),
                new XElement(RibbonXNamespace + "button",
                new XAttribute("id", "editProfilesButton"),
                new XAttribute("imageMso", "FilePrepareMenu"),
                new XAttribute("label", "Edit Profiles..."),
                new XAttribute("onAction", "EditProfilesClick")
                )
            );

            return result.ToString();
        }

        public string GetConnectionSupertip(IRibbonControl control)
        {
            // Detail text is cut to 1024 characters. Example: a 3000-character detail yields its
            // first 1024. With no detail, the status text is returned, or an empty string.
            return (FacadeUtility.Instance.StatusDetail != null) ? FacadeUtility.Instance.StatusDetail.Substring(0, Math.Min(FacadeUtility.Instance.StatusDetail.Length, 1024)) : FacadeUtility.Instance.Status ?? "";
        }

        public string GetTemplateDescription(IRibbonControl control)
        {
            if (templateEditor != null && applicationObject.Documents.Count != 0 &&
                templateEditor.OpenTemplates.ContainsKey(applicationObject.ActiveDocument.Name))
            {
                return templateEditor.OpenTemplates[applicationObject.ActiveDocument.Name].Description;
            }

            return string.Empty;
        }

        private Task<bool> SwitchToProfileAsync(ISeltetecConnectionProfile profile)
        {
            return SetActiveProfileAsync(profile);
        }

        public async void OnDownloadForPromotion(IRibbonControl control) =>
            await ClickGuard.GuardAsync(control, async () =>
                    {
                        var currentWindow = control.Context as Microsoft.Office.Interop.Word.Window;
                        // Downloads the document of the window the control belongs to, opens the
                        // promotion pane for that window, then shows a notice tied to RegistryRoot
                        // and the value name DownloadNoticeIgnore.
                        await promotionManager.DownloadAsync(currentWindow.Document);
                        promotionManager.OpenTaskPane(currentWindow);
                        templateRibbon.Invalidate();

                        var registryService = new RegistryService();
                        Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Forms.NoticeForm.Show(WordWindow, RegistryRoot, "Template Download", "The template has been downloaded into your Pending Promotions.", "DownloadNoticeIgnore");
                    }
                );

        public async void OnEditTemplate(IRibbonControl control) =>
            await ClickGuard.GuardAsync(control, async () =>
                    {
                        if (templateEditor.OpenTemplates.ContainsKey(applicationObject.ActiveDocument.Name))
                        {
                            using (var form = await EditTemplateForm.CreateAsync(applicationObject, templateEditor,
                                templateEditor.OpenTemplates[applicationObject.ActiveDocument.Name], securityService))
                            {
                                if (form.ShowDialog() == DialogResult.OK)
                                {
                                    InvalidateTemplateRibbon();
                                }
                            }
                        }
                        else
                        {
                            ShowError(new InvalidOperationException("No template loaded."));
                        }
                    }
                );

        public async void OnNewTemplate(IRibbonControl control) =>
            await ClickGuard.GuardAsync(control, async () =>
                    {
                        // Only the user-level Author permission is checked here, before any form
                        // is shown.
                        if (!securityService.Authorized(TemplateEditorPermission.Author))
                        {
                            RaiseUnauthorizedError();
                            return;
                        }

                        try
                        {
                            await CreateNewTemplateAsync(WdSaveFormat.wdFormatDocumentDefault);
                        }
                        catch (Exception ex)
                        {
                            ShowError(ex);
                        }
                    }
                );

        /// <summary>
        /// New Legacy Doc
        /// </summary>
        /// <param name="control"></param>
        public async void OnNewLegacyTemplate(IRibbonControl control) =>
            await ClickGuard.GuardAsync(control, async () =>
                {
                    if (!securityService.Authorized(TemplateEditorPermission.Author))
                    {
                        RaiseUnauthorizedError();
                        return;
                    }

                    // wdFormatDocument is Word's legacy binary format, while the default button
                    // uses wdFormatDocumentDefault.
                    await CreateNewTemplateAsync(WdSaveFormat.wdFormatDocument);
                }
            );

        private async Task CreateNewTemplateAsync(WdSaveFormat saveFormat)
        {
            // The form is created asynchronously and shown modally; the document it created, if
            // any, is then activated.
            EditTemplateForm form = await EditTemplateForm.CreateAsync(applicationObject, templateEditor, null, securityService, saveFormat);

            form.ShowDialog();

            if (form.NewDocument != null) form.NewDocument.Activate();
            InvalidateTemplateRibbon();
        }

        private void RaiseUnauthorizedError()
        {
            ErrorMessageBox.Show("You have insufficient privileges to perform this action.", WordCurrentWindow);
        }

        public async void OnLoadDataForTemplate(IRibbonControl control) =>
            await ClickGuard.GuardAsync(control, async () =>
                    {
                        if (templateEditor.OpenTemplates.ContainsKey(applicationObject.ActiveDocument.Name))
                        {
                            // Loads merge data only for a tracked active template; GetLoadDataMenu
                            // then builds its field menus from the loaded MergeDatabase.
                            await MergeDataRetriever.LoadDataForTemplateAsync(templateEditor.OpenTemplates[applicationObject.ActiveDocument.Name], templateEditor, true);
                            InvalidateTemplateRibbon();
                        }
                    }
                );

        /// <summary>
        /// ReviewDocument is checked first; SendDocument is checked only when review is denied.
        /// </summary>
        private async Task<bool> AuthorizedForReviewOrSend(Microsoft.Office.Interop.Word.Document document)
        {
            var result = await securityService.AuthorizedAsync(document, TemplateEditorPermission.ReviewDocument);
            if (!result)
            {
                result = await securityService.AuthorizedAsync(document, TemplateEditorPermission.SendDocument);
            }
            return result;
        }

        /// <summary>
        /// Outside an SELTETEC window, only user-level permissions are consulted.
        /// </summary>
        public bool CanSaveToPensionGold(IRibbonControl control)
        {
            if (compareInProgress || profileSwitchInProgress)
            {
                return false;
            }

            var wordWindow = (control.Context as Microsoft.Office.Interop.Word.Window);
            if (wordWindow != null)
            {
                if (wordWindow.Document.IsSELTETECTemplate() || wordWindow.Document.IsSELTETECDocument())
                {
                    // Example key: control "saveButton" on document Letter.docx gives
                    // "saveButton-CanSaveToPensionGold-Letter.docx". A second callback for the
                    // same key reuses the pending awaiter.
                    string cacheKey = $"{control.Id}-CanSaveToPensionGold-{wordWindow.Document.Name}";
                    var cachedResult = pendingAwaiters.GetOrAdd(cacheKey, awaiterName =>
                    {
                        var awaiter = AuthorizedForReviewOrSend(wordWindow.Document).ConfigureAwait(false).GetAwaiter();
                        awaiter.OnCompleted(() =>
                        {
                            templateRibbon?.InvalidateControl(control.Id);
                            pendingAwaiters.TryRemove(awaiterName, out var _);
                        });
                        return awaiter;
                    });
                    // Reports false while the check is pending. The completion callback then
                    // invalidates this control so that Word asks again.
                    return cachedResult.IsCompleted && cachedResult.GetResult();
                }
            }

            // Either permission at user level enables the button when there is no SELTETEC document
            // context.
            return securityService.Authorized(TemplateEditorPermission.ReviewDocument) ||
                    securityService.Authorized(TemplateEditorPermission.SendDocument);
        }

        /// <summary>
        /// An empty tag means no permission applies, so the result is true. A tag that
        /// RibbonTagData cannot parse is also true. During a compare or switch, or on any
        /// exception, the result is false.
        /// </summary>
        public bool UserHasAccess(IRibbonControl control)
        {
            try
            {
                if (compareInProgress || profileSwitchInProgress)
                {
                    return false;
                }

                if (string.IsNullOrEmpty(control.Tag))
                {
                    return true;
                }

                if (RibbonTagData.TryParse(control.Tag, out var tagData))
                {
                    var wordWindow = (control.Context as Microsoft.Office.Interop.Word.Window);
                    if (wordWindow != null)
                    {
                        if (wordWindow.Document.IsSELTETECTemplate() || wordWindow.Document.IsSELTETECDocument())
                        {
                            string cacheKey = $"{control.Id}-UserHasAccess-{wordWindow.Document.Name}";
                            var cachedResult = pendingAwaiters.GetOrAdd(cacheKey, awaiterName =>
                            {
                                var awaiter = securityService.AuthorizedAsync(wordWindow.Document, tagData.SecurityPermission).ConfigureAwait(false).GetAwaiter();
                                awaiter.OnCompleted(() =>
                                {
                                    templateRibbon?.InvalidateControl(control.Id);
                                    pendingAwaiters.TryRemove(awaiterName, out var _);
                                });
                                return awaiter;
                            });
                            // Pending checks report false until completion invalidates the
                            // control.
                            if (cachedResult.IsCompleted)
                            {
                                return cachedResult.GetResult();
                            }
                            return false;
                        }
                    }

                    // Outside an SELTETEC window, the tag's permission is checked against the user's
                    // general permissions, with no document involved.
                    return securityService.Authorized(tagData.SecurityPermission);
                }
                return true;
            }
            catch (Exception e)
            {
                logger.Error("Error in UserHasAccess", e);
                return false;
            }
        }

        public bool GetLoadDataEnabled(IRibbonControl control)
        {
            // Reports false with no documents open, before setup, or during a compare or profile
            // switch. Otherwise it needs a live connection and a tracked active document.
            if (templateEditor == null || applicationObject.Documents.Count == 0 || compareInProgress || profileSwitchInProgress)
                return false;

            return Api.IsConnected && templateEditor.OpenTemplates.ContainsKey(applicationObject.ActiveDocument.Name);
        }

        public bool GetEditTemplateEnabled(IRibbonControl control)
        {
            try
            {
                if (templateEditor == null || applicationObject.Documents.Count == 0 || compareInProgress || profileSwitchInProgress)
                    return false;

                return Api.IsConnected && templateEditor.OpenTemplates.ContainsKey(applicationObject.ActiveDocument.Name);
            }
            catch (Exception ex)
            {
                ShowError(ex);
                return false;
            }
        }

        public bool GetSaveToPensionGoldEnabled(IRibbonControl control)
        {
            try
            {
                if (applicationObject.Documents.Count == 0 || compareInProgress || profileSwitchInProgress) return false;
                // Save to PensionGold is enabled exactly when the Office menu buttons are hidden,
                // which is when an SELTETEC document is active.
                return !GetOfficeMenuButtonsVisible(control);
            }
            catch (Exception ex)
            {
                ShowError(ex);
                return false;
            }
        }

        public bool GetOfficeMenuButtonsVisible(IRibbonControl control)
        {
            try
            {
                if (applicationObject.Documents.Count == 0)
                    return true;

                // The normal Office menu buttons are hidden only for SELTETEC documents. With no
                // document open they stay visible.
                return !applicationObject.ActiveDocument.IsSELTETECDocument();
            }
            catch (Exception ex)
            {
                ShowError(ex);
                return false;
            }
        }

        public bool GetConnectionErrorVisible(IRibbonControl control)
        {
            return Api?.ConnectionException != null;
        }

        public bool GetRibbonButtonsEnabled(IRibbonControl control)
        {
            try
            {
                // The template buttons are disabled while an SELTETEC document is active (save-to
                // enabled), during a compare or profile switch, and when disconnected.
                if (GetSaveToPensionGoldEnabled(null) || compareInProgress || profileSwitchInProgress) return false;
                return Api.IsConnected;
            }
            catch (Exception ex)
            {
                ShowError(ex);
                return false;
            }
        }

        public IPictureDisp OnLoadImage(string imageName)
        {
            try
            {
                System.Drawing.Image image;
                // Each name is an image file name used in the ribbon XML. An unknown name throws,
                // is shown as an error, and returns null.
                switch (imageName)
                {
                    case "PensionGoldLogo.png":
                        image = Resources.PensionGoldLogo;
                        break;

                    case "information_small.png":
                        image = Resources.information_small;
                        break;

                    case "data_cloud.png":
                        image = Resources.data_cloud;
                        break;

                    case "cloud_upload.png":
                        image = Resources.cloud_upload;
                        break;

                    case "gearwheels_small.png":
                        image = Resources.gearwheels_small;
                        break;

                    case "gearwheels_large.png":
                        image = Resources.gearwheels_large;
                        break;
                    case "package.png":
                        image = Resources.package;
                        break;
                    case "stopwatch.png":
                        image = Resources.stopwatch;
                        break;
                    case "box_into.png":
                        image = Resources.box_into;
                        break;

                    case "information_large.png":
                        image = Resources.information_large;
                        break;

                    case "NewTemplate.png":
                        image = Resources.NewTemplate;
                        break;

                    case "NewTemplateLegacy.png":
                        image = Resources.NewTemplateLegacy;
                        break;

                    case "compasses.png":
                        image = Resources.compasses;
                        break;

                    case "antenna.png":
                        image = Resources.antenna;
                        break;

                    case "PGCompare.png":
                        image = Resources.PGCompare;
                        break;

                    default:
                        throw new NotSupportedException($"Image {imageName} not found.");
                }

                // Office ribbon images must be IPictureDisp, so the bitmap is converted through
                // AxHostConverter.
                return AxHostConverter.ImageToPictureDisp(image);
            }
            catch (Exception ex)
            {
                ShowError(ex);
                return null;
            }
        }

        public void OnAboutBox(IRibbonControl control)
        {
            using (var form = new AboutBoxForm())
            {
                form.ShowDialog();
                InvalidateTemplateRibbon();
            }
        }

        public void OnConnectionError(IRibbonControl control)
        {
            try
            {
                // Acts only when the adapter holds a connection exception, the same condition that
                // makes GetConnectionErrorVisible show the button.
                if (Api?.ConnectionException is Exception ex)
                {
                    using (var errorForm = new ConnectionErrorForm(ex))
                    {
                        errorForm.ShowDialog(WordWindow);
                    }
                    InvalidateTemplateRibbon();
                }
            }
            catch (Exception e)
            {
                this.ShowError(e);
            }
        }

        private void ShowError(Exception ex)
        {
            ShowError(ex, logger);
        }

        /// <summary>
        /// Static so that code without an instance can report errors. With no logger, only the
        /// message box appears.
        /// </summary>
        internal static void ShowError(Exception exception, ILogger logger = null)
        {
            logger?.Error($"{exception.Message}", exception);
            ErrorMessageBox.Show(exception, WordCurrentWindow);
        }

        #endregion IRibbonExtensibility Members

        #region Print

        /// <summary>
        /// Handles Word's built-in FilePrint and FilePrintQuick commands. CancelDefault is set true
        /// so that Word does not also run its own action. If an exception occurs first,
        /// CancelDefault stays unchanged.
        /// </summary>
        public void OnFilePrintCommand(IRibbonControl control, ref bool CancelDefault)
        {
            try
            {
                object missing = Missing.Value;
                var printDialog = applicationObject.Dialogs[WdWordDialog.wdDialogFilePrint];

                switch (control.Id)
                {
                    case "FilePrint":
                        // Results -1 and 1 mark the document as printed. Any other result, such as
                        // 0 when the user cancels, records "False".
                        switch (printDialog.Show(ref missing))
                        {
                            case -1:
                            case 1:
                                OfficeDocumentUtility.Instance.SetCustomProperty(applicationObject.ActiveDocument, "HasPrinted", true.ToString());
                                break;

                            case 2:
                            default:
                                OfficeDocumentUtility.Instance.SetCustomProperty(applicationObject.ActiveDocument, "HasPrinted", false.ToString());
                                break;
                        }
                        break;

                    case "FilePrintQuick":
                        // The property is set before Execute, which runs the print dialog with its
                        // current settings without showing it.
                        OfficeDocumentUtility.Instance.SetCustomProperty(applicationObject.ActiveDocument, "HasPrinted", true.ToString());
                        printDialog.Execute();
                        break;
                }

                CancelDefault = true;
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        #endregion Print

        #region Load Data for Template

        /// <summary>
        /// Returns an empty string when the active document is not a tracked template, or on error.
        /// Without merge data the menu offers Load Data and the generic fields. With merge data it
        /// adds Reload, Preview and one split button per table, with a button per column.
        /// </summary>
        public string GetLoadDataMenu(IRibbonControl control)
        {
            string xml = string.Empty;
            try
            {
                if (applicationObject.ActiveDocument != null &&
                    templateEditor.OpenTemplates.ContainsKey(applicationObject.ActiveDocument.Name))
                {
                    var templateRecord = templateEditor.OpenTemplates[applicationObject.ActiveDocument.Name];
                    if (templateRecord.MergeDatabase == null)
                    {
                        xml = @"
                        <menu xmlns=""http://schemas.microsoft.com/office/2009/07/customui"" >
                            <button id=""loadTemplateDataButton"" label=""Load Data"" onAction=""OnLoadDataForTemplate"" />
                            <menu id=""genericFieldsMenu"" label=""Generic Fields"">
                              <button id=""genericRegionButton""
                                        label=""Region""
                                        onAction=""OnInsertMergeRegion"" tag=""PGTableName""/>
                              <button id=""genericFieldButton""
                                        label=""Field""
                                        onAction=""OnInsertMergeField"" tag=""PGFieldName""/>
                              <button id=""genericBarCodeButton""
                                        label=""Bar Code""
                                        onAction=""OnInsertMergeField"" tag=""seltetec:Barcode""/>
                            </menu>                            
                        </menu>";
                    }
                    else
                    {
                        string tableButtons = string.Empty;
                        int tableCount = 1;
                        foreach (var table in from DataTable table in templateRecord.MergeDatabase.Tables
                                              orderby table.TableName
                                              select table)
                        {
                            string colButtons = string.Empty;
                            int colCount = 1;
                            foreach (var col in from DataColumn col in table.Columns
                                                orderby col.ColumnName
                                                select col)
                            {
                                // Each button is prepended, so columns sorted ascending appear in
                                // descending order. Example: columns A and B get ids
                                // field1_1Button and field1_2Button, and B is listed first.
                                colButtons = string.Format(@"<button id=""field{0}_{1}Button"" label=""{2}"" onAction=""OnInsertMergeField"" tag=""{2}""/>", tableCount, colCount++, col.ColumnName) + colButtons;
                            }

                            // Tables are prepended too. Example: tables "Alpha" and "Beta" become
                            // table1 and table2, and Beta appears above Alpha in the menu.
                            tableButtons = string.Format(@"<splitButton id=""table{0}splitButton"" showLabel=""true"">
                                <button id=""table{0}Button""
                                        label=""{1}""
                                        onAction=""OnInsertMergeRegion"" tag=""{1}""/>
                                <menu id=""fields{0}Menu"">
                                    {2}
                                </menu>
                            </splitButton>", tableCount++, table.TableName, colButtons) + tableButtons;
                        }

                        xml = @"
                        <menu xmlns=""http://schemas.microsoft.com/office/2009/07/customui"" >
                            <button id=""loadTemplateDataButton"" label=""Reload Data"" onAction=""OnLoadDataForTemplate"" tag=""Reload"" />
                            <button id=""previewLetterButton"" label=""Preview Letter"" onAction=""OnPreviewLetter"" />                            
                            <menu id=""genericFieldsMenu"" label=""Generic Fields"">
                              <button id=""genericRegionButton""
                                        label=""Region""
                                        onAction=""OnInsertMergeRegion"" tag=""PGTableName""/>
                              <button id=""genericFieldButton""
                                        label=""Field""
                                        onAction=""OnInsertMergeField"" tag=""PGFieldName""/>
                              <button id=""genericBarCodeButton""
                                        label=""Bar Code""
                                        onAction=""OnInsertMergeField"" tag=""seltetec:Barcode""/>
                            </menu>                                                       
                            <menuSeparator id=""loadTemplateDataSeperator2"" title=""Available Data Fields"" />
                            " + tableButtons + @"
                        </menu>";
                    }
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }

            return xml;
        }

        public async void OnPreviewLetter(IRibbonControl control)
        {
            await ClickGuard.GuardAsync(control, async () =>
                {
                    try
                    {
                        await templateEditor.PreviewCurrentDocumentAsLetterAsync();
                    }
                    catch (Exception ex)
                    {
                        this.ShowError(ex);
                    }
                }
            );
        }

        #endregion Load Data for Template

        public void OnInsertMergeField(IRibbonControl control)
        {
            try
            {
                if (applicationObject.Documents.Count != 0)
                {
                    // The tag holds the field name written into the menu XML, including the
                    // generic PGFieldName and seltetec:Barcode tags.
                    MergeFieldUtility.InsertMergeField(applicationObject, control.Tag);
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        public void OnInsertMergeRegion(IRibbonControl control)
        {
            try
            {
                if (applicationObject.Documents.Count != 0)
                {
                    MergeFieldUtility.InsertMergeRegion(applicationObject, control.Tag);
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        public void OnCloseTemplate(IRibbonControl control)
        {
            try
            {
                // Closes with default options, which raises DocumentBeforeClose, so the save
                // prompts in OnBeforeDocumentClose still apply.
                if (applicationObject.Documents.Count != 0)
                    ((Microsoft.Office.Interop.Word.Document)applicationObject.ActiveDocument).Close(ref missing, ref missing, ref missing);
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        #region ICustomTaskPaneConsumer Members

        public void CTPFactoryAvailable(ICTPFactory CTPFactoryInst)
        {
            try
            {
                logger.Debug("CTPFactoryAvailable");
                // The factory is stored before CompleteUISetup runs, because the task-pane
                // managers are initialized with it. Setup failures are shown, and the fields set
                // later in setup stay null.
                customTaskPaneFactory = CTPFactoryInst;
                CompleteUISetup();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        #endregion ICustomTaskPaneConsumer Members

        #region Promotion Task Pane

        public bool OnGetRepositoryButtonPressed(IRibbonControl control)
        {
            try
            {
                // With no window context, the result is true. With a window, the button is pressed
                // only if the manager exists and its pane is visible there. An exception reports
                // false.
                if (control.Context is Microsoft.Office.Interop.Word.Window window)
                {
                    return ((promotionManager != null) && (promotionManager.IsVisible(window)));
                }
                return true;
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
            return false;
        }

        public void OnRepositoryButtonToggled(IRibbonControl control, bool checkedBox)
        {
            try
            {
                if (checkedBox)
                {
                    // A checked toggle opens the promotion pane for the control's window. An
                    // unchecked toggle closes it only when there is a window.
                    var window = control.Context as Microsoft.Office.Interop.Word.Window;
                    promotionManager.OpenTaskPane(window);
                }
                else
                {
                    var window = control.Context as Microsoft.Office.Interop.Word.Window;
                    if (window != null)
                        promotionManager.CloseTaskPane(window);
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        #endregion Promotion Task Pane

        #region Template Information Task Pane

        /// <summary>
        /// Unlike the repository button, an exception here reports the button as pressed.
        /// </summary>
        public bool OnGetTemplateInformationButtonPressed(IRibbonControl control)
        {
            try
            {
                if (control.Context is Microsoft.Office.Interop.Word.Window window)
                {
                    return ((templateInformationManager != null) && (templateInformationManager.IsVisible(window)));
                }
                return true;
            }
            catch (Exception ex)
            {
                ShowError(ex);
                return true;
            }
        }

        public bool OnGetTemplateDesignerButtonPressed(IRibbonControl control)
        {
            try
            {
                if (control.Context is Microsoft.Office.Interop.Word.Window window)
                {
                    return ((templateDesignerManager != null) && (templateDesignerManager.IsVisible(window)));
                }
                return true;
            }
            catch (Exception ex)
            {
                ShowError(ex);
                return true;
            }
        }

        public void OnTemplateInformationButtonToggled(IRibbonControl control, bool checkedBox)
        {
            try
            {
                if (checkedBox)
                {
                    DisplayCurrentTemplateInformationPane(control.Context as Microsoft.Office.Interop.Word.Window);
                }
                else
                {
                    var window = control.Context as Microsoft.Office.Interop.Word.Window;
                    if (window != null)
                        templateInformationManager.CloseTaskPane(window);
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        public void OnTemplateDesignerButtonToggled(IRibbonControl control, bool checkedBox)
        {
            try
            {
                if (checkedBox)
                {
                    DisplayCurrentTemplateDesignerPane(control.Context as Microsoft.Office.Interop.Word.Window);
                }
                else
                {
                    var window = control.Context as Microsoft.Office.Interop.Word.Window;
                    if (window != null)
                        templateDesignerManager.CloseTaskPane(window);
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Requires the window's document to be tracked in OpenTemplates, since its record feeds
        /// the pane. A null window does nothing.
        /// </summary>
        private void DisplayCurrentTemplateInformationPane(Microsoft.Office.Interop.Word.Window window)
        {
            if (window != null)
            {
                var templateRecord = templateEditor.OpenTemplates[window.Document.Name];
                templateInformationManager.ShowTemplateInformation(window, templateRecord);
            }
        }

        private void DisplayCurrentTemplateDesignerPane(Microsoft.Office.Interop.Word.Window window)
        {
            if (window != null)
            {
                var templateRecord = templateEditor.OpenTemplates[window.Document.Name];
                templateDesignerManager.ShowTemplateDesigner(window, templateRecord);
            }
        }

        #endregion Template Information Task Pane

        #region Property Context Menu

        public bool GetPgContextMenuVisible(IRibbonControl control)
        {
            // The context menu is visible only when documents are open and the active document is
            // a tracked template.
            return templateEditor != null && applicationObject.Documents.Count != 0 && templateEditor.OpenTemplates.ContainsKey(applicationObject.ActiveDocument.Name);
        }

        public string GetPgContextMenuItems(IRibbonControl control)
        {
            // A tracked template builds its own menu XML. Otherwise a fixed no-template menu item
            // is returned.
            if (templateEditor.OpenTemplates.TryGetValue(applicationObject.ActiveDocument.Name, out var record))
            {
                return record.GetPgContextMenuRibbonXml(control);
            }

            return ContextMenuManager.NoTemplateOpenMenuItem.ToString();
        }

        public void InsertMergeFieldClick(IRibbonControl control)
        {
            // These handlers pass the control and the Word application to ContextMenuManager,
            // which reads what it needs from the control.
            ContextMenuManager.InsertMergeFieldClick(control, applicationObject);
        }

        public void InsertGenericMergeFieldClick(IRibbonControl control)
        {
            ContextMenuManager.InsertGenericMergeFieldClick(control, applicationObject);
        }

        public void InsertMergeRegionClick(IRibbonControl control)
        {
            ContextMenuManager.InsertMergeRegionClick(control, applicationObject);
        }

        public void InsertGenericMergeRegionClick(IRibbonControl control)
        {
            ContextMenuManager.InsertGenericMergeRegionClick(control, applicationObject);
        }

        public void FormatMergeFieldClick(IRibbonControl control)
        {
            ContextMenuManager.FormatMergeFieldClick(control, applicationObject);
        }

        #endregion Property Context Menu
    }
}
