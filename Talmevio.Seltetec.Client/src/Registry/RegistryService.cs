using System;
using System.Linq;
using Microsoft.Win32;

namespace Talmevio.Seltetec.Client.Registry
{
    /// <summary>
    /// Registry service
    /// </summary>
    public class RegistryService : IRegistryService
    {
        /// <summary>
        /// Get the current user registry key
        /// </summary>
        public IRegistryKey CurrentUser
        {
            // Each get creates a new wrapper around the same shared root key.
            get { return new RegistryKeyWrapper(Microsoft.Win32.Registry.CurrentUser); }
        }

        /// <summary>
        /// Get the local machine registry key
        /// </summary>
        public IRegistryKey LocalMachine
        {
            get { return new RegistryKeyWrapper(Microsoft.Win32.Registry.LocalMachine); }
        }

        /// <summary>
        /// Get the classes root registry key
        /// </summary>
        public IRegistryKey ClassesRoot
        {
            get { return new RegistryKeyWrapper(Microsoft.Win32.Registry.ClassesRoot); }
        }

        /// <summary>
        /// Gets the current config registry key
        /// </summary>
        public IRegistryKey CurrentConfig
        {
            get { return new RegistryKeyWrapper(Microsoft.Win32.Registry.CurrentConfig); }
        }

        /// <summary>
        /// Open key
        /// </summary>
        /// <param name="name">name</param>
        /// <param name="writable">writable</param>
        public IRegistryKey OpenKey(String name, Boolean writable)
        {
            String root = name;
            String subKeyName = "";
            // The name is split at the first backslash. For example,
            // "HKEY_CURRENT_USER\Software\X" gives root "HKEY_CURRENT_USER" and subKeyName
            // "Software\X". With no backslash, subKeyName stays empty.
            if (name.Contains('\\'))
            {
                root = name.Substring(0, name.IndexOf('\\'));
                subKeyName = name.Substring(name.IndexOf('\\') + 1);
            }

            IRegistryKey registryKey = null;
            // Matching is case-insensitive but needs the full hive name. Short forms such as
            // "HKLM", and HKEY_CURRENT_CONFIG, throw NotSupportedException.
            switch (root.ToUpper())
            {
                case "HKEY_LOCAL_MACHINE":
                    registryKey = LocalMachine;
                    break;
                case "HKEY_CURRENT_USER":
                    registryKey = CurrentUser;
                    break;
                case "HKEY_CLASSES_ROOT":
                    registryKey = ClassesRoot;
                    break;
                default:
                    throw new NotSupportedException();
            }

            // This returns null when the key does not exist. The root wrapper created above is not
            // disposed here.
            return registryKey.OpenSubKey(subKeyName, writable);
        }

        /// <summary>
        /// Open key
        /// </summary>
        /// <param name="name">name</param>
        public IRegistryKey OpenKey(String name)
        {
            // Keys opened through this overload are read-only.
            return OpenKey(name, false);
        }
    }
}
