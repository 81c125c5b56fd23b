/*
 * Every open and create method returns IRegistryKey rather than RegistryKey, so a whole chain of
 * key navigation can be substituted through this interface. Close or Dispose releases the key.
 */
using Microsoft.Win32;
using System;
using System.Security.AccessControl;

namespace Talmevio.Seltetec.Client.Registry
{
    // *************************************************************************************************************
    // Not a 100% wrapper of RegistryKey and notably missing the static members, but extremely close to it.
    // This class is mostly used to allow for testing of the registry levereging tools such as Autofac and Moq.
    //
    public interface IRegistryKey : IDisposable
    {
        string Name { get; }

        int SubKeyCount { get; }

        int ValueCount { get; }

        /// <summary>
        /// Follows RegistryKey, where CreateSubKey opens the subkey if it already exists and
        /// returns it writable.
        /// </summary>
        IRegistryKey CreateSubKey(string name);

        IRegistryKey CreateSubKey(string name, RegistryKeyPermissionCheck permissionCheck);

        IRegistryKey CreateSubKey(string name, RegistryKeyPermissionCheck permissionCheck, RegistryOptions registryOptions);

        IRegistryKey CreateSubKey(string name, RegistryKeyPermissionCheck permissionCheck, RegistrySecurity registrySecurity);

        IRegistryKey CreateSubKey(string name, RegistryKeyPermissionCheck permissionCheck, RegistryOptions registryOptions, RegistrySecurity registrySecurity);

        void DeleteSubKey(string subkey);

        /// <summary>
        /// With throwOnMissingSubKey false, a missing subkey is ignored instead of raising an
        /// error.
        /// </summary>
        void DeleteSubKey(string subkey, bool throwOnMissingSubKey);

        /// <summary>
        /// Removes the subkey together with all of its descendants, whereas DeleteSubKey expects a
        /// key without subkeys.
        /// </summary>
        void DeleteSubKeyTree(string subkey);

        void DeleteSubKeyTree(string subkey, bool throwOnMissingSubKey);

        void DeleteValue(string name);

        void DeleteValue(string name, bool throwOnMissingValue);

        object GetValue(string name);

        /// <summary>
        /// Returns defaultValue when the value name is absent.
        /// </summary>
        object GetValue(string name, object defaultValue);

        /// <summary>
        /// RegistryValueOptions.DoNotExpandEnvironmentNames returns expandable strings with their
        /// environment references left as written.
        /// </summary>
        object GetValue(string name, object defaultValue, RegistryValueOptions options);

        string[] GetSubKeyNames();

        string[] GetValueNames();

        IRegistryKey OpenSubKey(string name);

        /// <summary>
        /// Following RegistryKey, the single-argument form opens the key read-only, and writeable
        /// true asks for write access.
        /// </summary>
        IRegistryKey OpenSubKey(string name, bool writeable);

        IRegistryKey OpenSubKey(string name, RegistryKeyPermissionCheck permissionCheck);

        IRegistryKey OpenSubKey(string name, RegistryKeyPermissionCheck permissionCheck, RegistryRights registryRights);

        void SetValue(string name, object value);

        void SetValue(string name, object value, RegistryValueKind valueKind);

        void Close();
    }
}
