using System;
using Microsoft.Win32;
using System.Security.AccessControl;

namespace Talmevio.Seltetec.Client.Registry
{
    /// <summary>
    /// Wrapper of a RegistryKey
    /// </summary>
    public class RegistryKeyWrapper : IRegistryKey, IDisposable
    {
        /// <summary>
        /// The wrapper owns this key: disposing the wrapper disposes it. Members called after
        /// Dispose or Close reach the closed key.
        /// </summary>
        private RegistryKey key;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="registryKey">RegistryKey.</param>
        public RegistryKeyWrapper(RegistryKey registryKey)
        {
            // Rejecting null here lets every member dereference key without a check. Wrap depends
            // on this and returns null itself instead of constructing.
            if (registryKey == null)
            {
                throw new ArgumentNullException("registryKey");
            }

            key = registryKey;
        }

        /// <summary>
        /// Disposes the registry key.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // After explicit disposal, a finalizer in a derived class will not run.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the registry key asking Dispose(bool).
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(Boolean disposing)
        {
            // The disposing == false path releases nothing, so a wrapper that is never disposed
            // leaves the key's handle to RegistryKey's own cleanup.
            if (disposing && key != null)
            {
                key.Dispose();
            }
        }

        /// <summary>
        /// Name
        /// </summary>
        public String Name
        {
            get
            {
                return key.Name;
            }
        }

        /// <summary>
        /// Sub key count
        /// </summary>
        public Int32 SubKeyCount
        {
            get
            {
                return key.SubKeyCount;
            }
        }

        /// <summary>
        /// Value count
        /// </summary>
        public Int32 ValueCount
        {
            get
            {
                return key.ValueCount;
            }
        }

        /// <summary>
        /// Helper method to Warp a RegistryKey
        /// </summary>
        /// <param name="registryKey">registry key</param>
        /// <returns>If the registry key is valid it will return a valid wrapper.
        /// Otherwise returns null.
        /// </returns>
        private IRegistryKey Wrap(RegistryKey registryKey)
        {
            // RegistryKey.OpenSubKey returns null for a missing key. That null is passed on rather
            // than wrapped, so callers must check for null. Each wrapper returned owns a new
            // RegistryKey that the caller must dispose.
            if (registryKey != null)
            {
                return new RegistryKeyWrapper(registryKey);
            }

            return null;
        }

        /// <summary>
        /// Open sub key
        /// </summary>
        /// <param name="name">name</param>
        public IRegistryKey OpenSubKey(String name)
        {
            // This overload opens the key read-only, so writing through the result throws.
            return Wrap(key.OpenSubKey(name));
        }

        /// <summary>
        /// Open sub key
        /// </summary>
        /// <param name="name">name</param>
        /// <param name="writable">writable</param>
        public IRegistryKey OpenSubKey(String name, Boolean writable)
        {
            return Wrap(key.OpenSubKey(name, writable));
        }

        /// <summary>
        /// Open sub key
        /// </summary>
        /// <param name="name">name</param>
        /// <param name="permissionCheck">permission check</param>
        public IRegistryKey OpenSubKey(String name, RegistryKeyPermissionCheck permissionCheck)
        {
            return Wrap(key.OpenSubKey(name, permissionCheck));
        }

        /// <summary>
        /// Open sub key
        /// </summary>
        /// <param name="name">name</param>
        /// <param name="permissionCheck">permission check</param>
        /// <param name="registryRights">registry rights</param>
        public IRegistryKey OpenSubKey(String name, RegistryKeyPermissionCheck permissionCheck, RegistryRights registryRights)
        {
            return Wrap(key.OpenSubKey(name, permissionCheck, registryRights));
        }

        /// <summary>
        /// Creates a sub key
        /// </summary>
        /// <param name="name">name</param>
        public IRegistryKey CreateSubKey(String name)
        {
            // This opens the key if it already exists and creates it otherwise. The result is
            // writable.
            return Wrap(key.CreateSubKey(name));
        }

        /// <summary>
        /// Create a sub key
        /// </summary>
        /// <param name="name">name</param>
        /// <param name="permissionCheck">permission check</param>
        public IRegistryKey CreateSubKey(String name, RegistryKeyPermissionCheck permissionCheck)
        {
            return Wrap(key.CreateSubKey(name, permissionCheck));
        }

        /// <summary>
        /// Create a sub key
        /// </summary>
        /// <param name="name">name</param>
        /// <param name="permissionCheck">permission check</param>
        /// <param name="registryOptions">registry options</param>
        public IRegistryKey CreateSubKey(String name, RegistryKeyPermissionCheck permissionCheck, RegistryOptions registryOptions)
        {
            return Wrap(key.CreateSubKey(name, permissionCheck, registryOptions));
        }

        /// <summary>
        /// Create a sub key
        /// </summary>
        /// <param name="name">name</param>
        /// <param name="permissionCheck">permission check</param>
        /// <param name="registryOptions">registry options</param>
        /// <param name="registrySecurity">registry security</param>
        public IRegistryKey CreateSubKey(String name, RegistryKeyPermissionCheck permissionCheck, RegistryOptions registryOptions, RegistrySecurity registrySecurity)
        {
            return Wrap(key.CreateSubKey(name, permissionCheck, registryOptions, registrySecurity));
        }

        /// <summary>
        /// Create a sub key
        /// </summary>
        /// <param name="name">name</param>
        /// <param name="permissionCheck">permission check</param>
        /// <param name="registrySecurity">registry security</param>
        public IRegistryKey CreateSubKey(String name, RegistryKeyPermissionCheck permissionCheck, RegistrySecurity registrySecurity)
        {
            return Wrap(key.CreateSubKey(name, permissionCheck, registrySecurity));
        }

        /// <summary>
        /// Close
        /// </summary>
        public void Close()
        {
            // The key is not cleared, so a later Dispose on this wrapper still calls Dispose on
            // the closed key.
            key.Close();
        }

        /// <summary>
        /// Delete sub key.
        /// </summary>
        /// <param name="subkey">sub key</param>
        public void DeleteSubKey(String subkey)
        {
            // This throws if the subkey is missing or still has subkeys of its own.
            // DeleteSubKeyTree removes a whole branch.
            key.DeleteSubKey(subkey);
        }

        /// <summary>
        /// Delete sub key.
        /// </summary>
        /// <param name="subkey">sub key</param>
        /// <param name="throwOnMissingSubKey">throw on missing sub key</param>
        public void DeleteSubKey(String subkey, Boolean throwOnMissingSubKey)
        {
            // Passing false turns a missing subkey into a no-op instead of an exception.
            key.DeleteSubKey(subkey, throwOnMissingSubKey);
        }

        /// <summary>
        /// Delete sub key tree
        /// </summary>
        /// <param name="subkey">sub key</param>
        public void DeleteSubKeyTree(String subkey)
        {
            // This removes the subkey and everything beneath it.
            key.DeleteSubKeyTree(subkey);
        }

        /// <summary>
        /// Delete sub key tree
        /// </summary>
        /// <param name="subkey">sub key</param>
        /// <param name="throwOnMissingSubKey">throw on missing sub key</param>
        public void DeleteSubKeyTree(String subkey, Boolean throwOnMissingSubKey)
        {
            key.DeleteSubKeyTree(subkey, throwOnMissingSubKey);
        }

        /// <summary>
        /// Delete value
        /// </summary>
        /// <param name="name">name</param>
        public void DeleteValue(String name)
        {
            // This throws when the value does not exist. Use the overload with throwOnMissingValue
            // false to ignore that case.
            key.DeleteValue(name);
        }

        /// <summary>
        /// Delete value
        /// </summary>
        /// <param name="name">name</param>
        /// <param name="throwOnMissingValue">Throw on missing value</param>
        public void DeleteValue(String name, Boolean throwOnMissingValue)
        {
            key.DeleteValue(name, throwOnMissingValue);
        }

        /// <summary>
        /// Get value
        /// </summary>
        /// <param name="name">name</param>
        public Object GetValue(String name)
        {
            // This returns null when the value is absent.
            return key.GetValue(name);
        }

        /// <summary>
        /// Get value
        /// </summary>
        /// <param name="name">name</param>
        /// <param name="defaultValue">default value</param>
        public Object GetValue(String name, Object defaultValue)
        {
            return key.GetValue(name, defaultValue);
        }

        /// <summary>
        /// Get value
        /// </summary>
        /// <param name="name">name</param>
        /// <param name="options">options</param>
        /// <param name="defaultValue">default value</param>
        public Object GetValue(String name, Object defaultValue, RegistryValueOptions options)
        {
            // For example, DoNotExpandEnvironmentNames returns an expandable string with %NAME%
            // references left as stored.
            return key.GetValue(name, defaultValue, options);
        }

        /// <summary>
        /// Get sub key names
        /// </summary>
        public String[] GetSubKeyNames()
        {
            return key.GetSubKeyNames();
        }

        /// <summary>
        /// Get value names
        /// </summary>
        public String[] GetValueNames()
        {
            return key.GetValueNames();
        }

        /// <summary>
        /// Set value
        /// </summary>
        /// <param name="name">name</param>
        /// <param name="value">value</param>
        public void SetValue(String name, Object value)
        {
            // The registry kind is inferred from the .NET type, for example int becomes DWord and
            // string becomes String.
            key.SetValue(name, value);
        }

        /// <summary>
        /// Set Value
        /// </summary>
        /// <param name="name">name</param>
        /// <param name="value">value</param>
        /// <param name="valueKind">value kind</param>
        public void SetValue(String name, Object value, RegistryValueKind valueKind)
        {
            // This throws when value cannot be stored as valueKind.
            key.SetValue(name, value, valueKind);
        }
    }
}
