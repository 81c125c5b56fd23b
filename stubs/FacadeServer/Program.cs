// Stands in for the back end's Facade WCF service: hosts Talmevio.Seltetec.Facade.Interface.Client's IFacadeService (Talmevio.Seltetec.Facade.Interface's types) with Mono's WCF
// on 127.0.0.1 over basicHttpBinding, user name and password sent as HTTP Basic credentials (checked by
// FacadeService, see Refused there).
using System;
using System.Configuration;
using System.IO;
using System.Security.Cryptography;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Text;
using System.Threading;
using System.Xml;
using Talmevio.Seltetec.Facade.Interface.Client.FacadeServiceReference;
using Talmevio.Seltetec.Security.Cryptography;

namespace FacadeServer
{
    public static class Program
    {
        /// <summary>
        /// Settings come from FacadeServer.exe.config and may be overridden as --port N, --store DIR,
        /// --data FILE, --key FILE. Runs until the process is ended.
        /// </summary>
        public static int Main(string[] args)
        {
            string port = Setting(args, "port", "Port");
            string storeFolder = PathSetting(args, "store", "StoreFolder");
            string dataFile = PathSetting(args, "data", "DataFile");
            string keyFile = PathSetting(args, "key", "AuthenticationKeyFile");

            // Mono's HTTP listener accepts connections on pool threads: keep enough of them ready that
            // requests waiting on the store never hold back the accept of a new connection.
            System.Threading.ThreadPool.SetMinThreads(32, 32);
            FacadeStore store = new FacadeStore(storeFolder, dataFile);
            ServiceHost host = new ServiceHost(new FacadeService(store, new PasswordValidator(store, keyFile)), new Uri($"http://127.0.0.1:{port}/FacadeService"));
            BasicHttpBinding binding = new BasicHttpBinding
            {
                MaxReceivedMessageSize = 104857600
            };
            binding.ReaderQuotas.MaxStringContentLength = 104857600;
            binding.ReaderQuotas.MaxArrayLength = 104857600;
            ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IFacadeService), binding, "");
            host.Open();
            Console.WriteLine($"Facade stand-in listening at {endpoint.Address.Uri}, store {storeFolder}");
            Thread.Sleep(Timeout.Infinite);
            return 0;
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

    /// <summary>
    /// Checks the Basic credentials of a request: "domain\user" and the password the client encrypted
    /// with the AuthenticationKey public key, decrypted here with Talmevio.Seltetec.Security's Decryptor from a key container
    /// holding the private half.
    /// </summary>
    public class PasswordValidator
    {
        private const string KeyContainerName = "FacadeServer.AuthenticationKey";
        private readonly FacadeStore store;

        public PasswordValidator(FacadeStore store, string keyFile)
        {
            this.store = store;
            XmlDocument key = new XmlDocument();
            key.Load(keyFile);
            RSACryptoServiceProvider rsa = new KeyContainerManager(false).GetContainer(KeyContainerName).RSACryptoServiceProvider;
            rsa.FromXmlString(key.DocumentElement.OuterXml);
            // Saves the imported key to the container, where Decryptor opens it.
            rsa.PersistKeyInCsp = true;
        }

        /// <summary>
        /// Returns null for a known user with the right password, else the reason for refusing.
        /// </summary>
        public string Check(string authorization)
        {
            if (authorization == null || !authorization.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                return "no credentials";
            }

            string credentials = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring("Basic ".Length)));
            string userName = credentials.Substring(0, credentials.IndexOf(':'));
            string name = userName.Substring(userName.LastIndexOf('\\') + 1);
            try
            {
                string plainText = new Decryptor().Decrypt(KeyContainerName, credentials.Substring(userName.Length + 1));
                return store.CheckPassword(name, plainText) ? null : $"unknown user name or bad password for '{name}'";
            }
            catch (CryptographicException)
            {
                return $"the password of '{name}' could not be decrypted";
            }
        }
    }
}
