// Stands in for the back end's Public API and the OpenID Connect sign-in service in front of it: one HTTP
// listener on 127.0.0.1 serving the sign-in under /signin and the Public API under /api/template-editor.
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using FacadeServer;

namespace PublicApiServer
{
    public static class Program
    {
        private static SignIn signIn;
        private static PublicApi publicApi;
        private static string discoveryDocument;

        /// <summary>
        /// Settings come from PublicApiServer.exe.config and may be overridden as --port N, --store DIR,
        /// --data FILE, --user NAME, --client-id ID, --token-minutes N, --facade-url URL. Runs until the process is ended.
        /// </summary>
        public static int Main(string[] args)
        {
            string port = Setting(args, "port", "Port");
            string storeFolder = PathSetting(args, "store", "StoreFolder");
            string dataFile = PathSetting(args, "data", "DataFile");

            FacadeStore store = new FacadeStore(storeFolder, dataFile);
            signIn = new SignIn(store, $"http://127.0.0.1:{port}/signin", Setting(args, "user", "SignInUser"), Setting(args, "client-id", "ClientId"),
                TimeSpan.FromMinutes(double.Parse(Setting(args, "token-minutes", "AccessTokenMinutes"))));
            publicApi = new PublicApi(new FacadeService(store), signIn);
            discoveryDocument = Discovery.Document(Setting(args, "facade-url", "FacadeUrl"), $"http://127.0.0.1:{port}/", signIn.Authority, Setting(args, "application", "Application"),
                Setting(args, "client-id", "ClientId"), Setting(args, "scopes", "Scopes"), PathSetting(args, "discovery-key", "DiscoveryKeyFile"));

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Console.WriteLine($"Public API stand-in listening at http://127.0.0.1:{port}/, sign-in at {signIn.Authority} for '{signIn.UserName}', store {storeFolder}");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                Task.Run(() => Handle(context));
            }
        }

        private static void Handle(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath.Trim('/');
            try
            {
                if (path == "signin" || path.StartsWith("signin/"))
                {
                    signIn.Handle(context, path.Substring("signin".Length).TrimStart('/'));
                }
                else if (path.Equals("Discovery.xml", StringComparison.OrdinalIgnoreCase))
                {
                    Write(context.Response, 200, "text/xml", discoveryDocument);
                }
                else if (path.StartsWith(PublicApi.RoutePrefix))
                {
                    publicApi.Handle(context, path.Substring(PublicApi.RoutePrefix.Length));
                }
                else
                {
                    Write(context.Response, 404, "text/plain", "No such address.");
                }
            }
            catch (Exception ex)
            {
                Write(context.Response, 500, "text/plain", ex.ToString());
            }

            Console.WriteLine($"{context.Request.HttpMethod} /{path} {context.Response.StatusCode}");
            context.Response.Close();
        }

        public static void Write(HttpListenerResponse response, int status, string contentType, string text)
        {
            response.StatusCode = status;
            if (text != null)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(text);
                response.ContentType = contentType + "; charset=utf-8";
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }
        }

        public static string ReadBody(HttpListenerRequest request)
        {
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        private static string Setting(string[] args, string argumentName, string settingName)
        {
            int index = Array.IndexOf(args, "--" + argumentName);
            return index >= 0 && index + 1 < args.Length ? args[index + 1] : ConfigurationManager.AppSettings[settingName];
        }

        private static string PathSetting(string[] args, string argumentName, string settingName)
        {
            return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Setting(args, argumentName, settingName)));
        }
    }
}
