// Stand-in for Word's COM add-in loading: finds the add-in's class by ProgId and calls it in Word's order.
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using Extensibility;
using Microsoft.Office.Core;
using WordHost.Model;

namespace WordHost.Shell
{
    /// <summary>
    /// Start does what Word does when it starts with a COM add-in: creates the class registered
    /// under the ProgId, then OnConnection, GetCustomUI, CTPFactoryAvailable, the ribbon's onLoad
    /// callback and OnStartupComplete, on the calling thread, which becomes Word's user interface
    /// thread. Shutdown calls OnBeginShutdown and OnDisconnection.
    /// Callbacks are called by name, as Office calls them through IDispatch.
    /// </summary>
    public class AddInLoader
    {
        public const string AddInProgId = "SeltetecTemplateEditorWord2007.Connect";

        public const string RibbonId = "Microsoft.Word.Document";

        public static readonly XNamespace CustomUINamespace = "http://schemas.microsoft.com/office/2009/07/customui";

        private string addInFolder;

        public AddInLoader(WordApplication application)
        {
            Application = application;
            TaskPanes = new TaskPaneFactory(application);
        }

        public WordApplication Application { get; }

        public RibbonUI Ribbon { get; } = new RibbonUI();

        public TaskPaneFactory TaskPanes { get; }

        /// <summary>
        /// The add-in's object, null until Start.
        /// </summary>
        public object AddIn { get; private set; }

        /// <summary>
        /// The root element of the add-in's ribbon XML, null when it has none.
        /// </summary>
        public XElement CustomUI { get; private set; }

        /// <summary>
        /// The add-in's build output, from the AddInPath setting (relative to this program's folder).
        /// </summary>
        public static string DefaultAddInPath
        {
            get
            {
                string path = ConfigurationManager.AppSettings["AddInPath"] ?? "Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.dll";
                return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path));
            }
        }

        public void Start(string assemblyPath)
        {
            addInFolder = Path.GetDirectoryName(Path.GetFullPath(assemblyPath));
            AppDomain.CurrentDomain.AssemblyResolve += ResolveFromAddInFolder;
            Assembly assembly = Assembly.LoadFrom(assemblyPath);
            Type type = TypesOf(assembly).FirstOrDefault(t => t.GetCustomAttribute<ProgIdAttribute>()?.Value == AddInProgId);
            if (type == null)
            {
                throw new COMException($"{assemblyPath} has no class registered as {AddInProgId}.");
            }

            AddIn = Activator.CreateInstance(type);
            // After the add-in's static constructor, which puts a Windows Forms context of its own on this
            // thread: Word's thread context runs posts on this thread too, and also while the thread waits.
            WordThreadContext.Install();
            Array custom = new object[0];
            (AddIn as IDTExtensibility2)?.OnConnection(Application, ext_ConnectMode.ext_cm_Startup, this, ref custom);
            if (AddIn is IRibbonExtensibility ribbonExtensibility)
            {
                string customUI = ribbonExtensibility.GetCustomUI(RibbonId);
                CustomUI = string.IsNullOrEmpty(customUI) ? null : XElement.Parse(customUI);
            }

            (AddIn as ICustomTaskPaneConsumer)?.CTPFactoryAvailable(TaskPanes);
            string onLoad = (string)CustomUI?.Attribute("onLoad");
            if (onLoad != null)
            {
                Invoke(onLoad, Ribbon);
            }

            (AddIn as IDTExtensibility2)?.OnStartupComplete(ref custom);
        }

        public void Shutdown()
        {
            if (AddIn is IDTExtensibility2 extensibility)
            {
                Array custom = new object[0];
                extensibility.OnBeginShutdown(ref custom);
                extensibility.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
            }

            AppDomain.CurrentDomain.AssemblyResolve -= ResolveFromAddInFolder;
        }

        /// <summary>
        /// Calls the add-in's public method of that name; ref arguments come back in the array.
        /// </summary>
        public object Invoke(string callback, params object[] arguments)
        {
            MethodInfo method = AddIn.GetType().GetMethod(callback, BindingFlags.Public | BindingFlags.Instance);
            if (method == null)
            {
                throw new MissingMethodException(AddIn.GetType().FullName, callback);
            }

            try
            {
                return method.Invoke(AddIn, arguments);
            }
            catch (TargetInvocationException ex)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }

        /// <summary>
        /// A control callback: (control) for getters and buttons, (control, pressed) for toggles
        /// and (control, ref cancelDefault) for repurposed commands, as the add-in declares it.
        /// cancelDefault comes back changed.
        /// </summary>
        public object InvokeControl(string callback, IRibbonControl control, bool pressed, ref bool cancelDefault)
        {
            MethodInfo method = AddIn.GetType().GetMethod(callback, BindingFlags.Public | BindingFlags.Instance);
            ParameterInfo[] parameters = method?.GetParameters() ?? new ParameterInfo[0];
            if (parameters.Length < 2)
            {
                return Invoke(callback, control);
            }

            object[] arguments = { control, parameters[1].ParameterType.IsByRef ? cancelDefault : pressed };
            object result = Invoke(callback, arguments);
            if (parameters[1].ParameterType.IsByRef)
            {
                cancelDefault = (bool)arguments[1];
            }

            return result;
        }

        public RibbonControl Control(XElement element)
        {
            return new RibbonControl((string)element.Attribute("id") ?? (string)element.Attribute("idMso"), (string)element.Attribute("tag"), Application.ActiveWindow);
        }

        internal static Type[] TypesOf(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return ex.Types.Where(t => t != null).ToArray();
            }
        }

        private Assembly ResolveFromAddInFolder(object sender, ResolveEventArgs args)
        {
            string path = Path.Combine(addInFolder, new AssemblyName(args.Name).Name + ".dll");
            return File.Exists(path) ? Assembly.LoadFrom(path) : null;
        }
    }
}
