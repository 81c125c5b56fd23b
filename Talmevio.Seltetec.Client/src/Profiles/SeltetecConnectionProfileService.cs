using Talmevio.Seltetec.Client.Profiles.Security;
using Talmevio.Seltetec.Client.Registry;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Talmevio.Seltetec.Client.Profiles
{
    /// <summary>
    ///     Provides the ability to create, retrieve, update, and delete connection profiles.
    /// </summary>
    public class SeltetecConnectionProfileService : ISeltetecConnectionProfileService
    {
        #region Fields

        /// <summary>
        /// Set only by Initialize. Create, Delete, Update and GetProfiles throw until it is true;
        /// GetProfile and ActiveProfile do not check it.
        /// </summary>
        private bool initialized = false;
        /// <summary>
        /// Cache rebuilt from the registry after every save and delete. Managed (policy) profiles
        /// are loaded first, then user profiles.
        /// </summary>
        private List<ISeltetecConnectionProfile> knownProfiles = new List<ISeltetecConnectionProfile>();

        private IProfileEncryptionProvider encryptionProvider;

        private IRegistryService registry;

        private string registryRootPath = "";

        private string registryGroupPolicyRootPath = "";

        /// <summary>
        /// The active profile is tracked by name, not storage identifier, and matched
        /// case-insensitively.
        /// </summary>
        private string activeProfileName = "";
        #endregion

        #region Constructors

        /// <summary>
        ///     Creates a new instance of the <see cref="SeltetecConnectionProfileService"/> class.
        /// </summary>
        /// <param name="registryService">
        ///     The registry service the profile service will save the profiles to.
        /// </param>
        /// <param name="connectionSettingsRegistryLocation">
        ///     The location within the system registry that the user connection profiles will
        ///     be loaded from.
        /// </param>
        public SeltetecConnectionProfileService(IRegistryService registryService, IProfileEncryptionProvider encryptionProvider, string connectionSettingsRegistryLocation, string groupPolicyRegistryLocation)
        {
            this.registry = registryService;
            this.registryRootPath = connectionSettingsRegistryLocation;
            this.registryGroupPolicyRootPath = groupPolicyRegistryLocation;
            this.encryptionProvider = encryptionProvider;
        }

        #endregion

        #region Implementation

        /// <summary>
        ///     Creates a new connection profile.
        /// </summary>
        /// <param name="profile">
        ///     The details for the profile to create.
        /// </param>
        public void CreateProfile(ISeltetecConnectionProfile profile)
        {
            this.AssertInitialized();
            if (profile == null)
            {
                throw new ArgumentNullException("profile");
            }
            if (String.IsNullOrEmpty(profile.Name))
            {
                throw new ArgumentException("Profile name cannot be empty.");
            }
            if (!this.AllowUserProfiles)
            {
                throw new InvalidOperationException("Custom Connection Profiles are disabled by the system administrator.");
            }
            // The name check is case-insensitive and covers managed as well as user profiles in
            // the cache.
            if (this.knownProfiles.Any(p => String.Compare(p.Name, profile.Name, ignoreCase: true) == 0))
            {
                throw new InvalidOperationException($@"A profile with the name '{profile.Name}' already exists.");
            }
            // The service always assigns the identifier, overwriting any value the caller set.
            profile.StorageIdentifier = this.GenerateStorageIdentifier();
            this.SaveProfile(registryRootPath, profile);
        }

        /// <summary>
        ///     The registry service the profile service will save the profiles to.
        /// </summary>
        protected IRegistryService Registry { get { return this.registry; } }

        /// <summary>
        /// Returns the first unused "CustomProfileN", starting at 1 and compared
        /// case-insensitively. Example: with CustomProfile1 and CustomProfile3 present, it returns
        /// CustomProfile2, so numbers freed by deletion are reused. CreateSubKey also makes sure
        /// the Profiles key exists before SaveProfile opens it.
        /// </summary>
        private string GenerateStorageIdentifier()
        {
            var identifier = 1;
            var found = false;
            var proposedIdentifier = "";
            using (var key = registry.OpenKey(this.registryRootPath, writeable: true))
            {
                using (var profilesRoot = key.CreateSubKey("Profiles"))
                {
                    var existingKeys = profilesRoot.GetSubKeyNames();

                    while (!found && identifier < Int32.MaxValue)
                    {
                        proposedIdentifier = $@"CustomProfile{identifier}";
                        if (!existingKeys.Contains(proposedIdentifier, StringComparer.InvariantCultureIgnoreCase))
                        {
                            found = true;
                        }
                        else
                        {
                            identifier++;
                        }
                    }
                }
            }
            return proposedIdentifier;
        }

        /// <summary>
        ///     Deletes an existing connection profile.
        /// </summary>
        /// <param name="profile">
        ///     The <see cref="ISeltetecConnectionProfile"/> to delete.
        /// </param>
        public void DeleteProfile(ISeltetecConnectionProfile profile)
        {
            this.AssertInitialized();
            if (profile.IsManaged)
            {
                throw new InvalidOperationException("Managed profiles cannot be deleted.");
            }
            else
            {
                // A non-managed profile whose identifier starts with "ManagedProfile" is ignored:
                // nothing is deleted and the cache is not refreshed.
                if (!profile.StorageIdentifier.StartsWith("ManagedProfile", StringComparison.InvariantCultureIgnoreCase))
                {
                    using (var rootKey = this.registry.OpenKey(this.registryRootPath))
                    {
                        if (rootKey != null)
                        {
                            using (var profileRoot = rootKey.OpenSubKey("Profiles", writeable: true))
                            {
                                if (profileRoot != null)
                                {
                                    // false means a missing subkey is not an error.
                                    profileRoot.DeleteSubKeyTree(profile.StorageIdentifier, false);
                                }
                            }
                        }
                    }

                    // Clearing the active profile also persists "" to the registry, so the name of
                    // a deleted profile is not kept.
                    if (String.Compare(profile.Name, this.activeProfileName, ignoreCase: true) == 0)
                    {
                        this.ActiveProfile = null;
                    }

                    this.RefreshProfiles();
                }
            }
        }

        /// <summary>
        ///     Retrieves all of the known connection profiles.
        /// </summary>
        /// <returns>
        ///     A list of the profile instanced that are available.
        /// </returns>
        public IList<ISeltetecConnectionProfile> GetProfiles()
        {
            this.AssertInitialized();
            // Returns a snapshot; later refreshes do not change it, and callers cannot alter the
            // cache through it.
            return this.knownProfiles.ToArray();
        }

        /// <summary>
        ///     Gets a specific profile by name.
        /// </summary>
        /// <param name="name">
        ///     The name of the profile to retrieve.
        /// </param>
        /// <returns>
        ///     The profile with the specified name or null if the profile can not be found.
        /// </returns>
        public ISeltetecConnectionProfile GetProfile(string name)
        {
            return this.knownProfiles.FirstOrDefault(p => String.Compare(name, p.Name, ignoreCase: true) == 0);
        }

        /// <summary>
        ///     Initializes the <see cref="SeltetecConnectionProfileService"/> and prepares it for use.
        /// </summary>
        public void Initialize()
        {
            // Defaults to true when there is no policy key or policy value. Policy may turn it off
            // during the load below.
            this.AllowUserProfiles = true;
            LoadProfiles();
            // Set only after the load succeeds, so a load that throws leaves the service unusable.
            this.initialized = true;
        }

        private void LoadProfiles()
        {
            // Policy is read first because it sets AllowUserProfiles, which gates the user profile
            // load below. It also puts managed profiles at the front of the list.
            if (!String.IsNullOrEmpty(this.registryGroupPolicyRootPath))
            {
                using (var groupPolicyRootKey = this.registry.OpenKey(this.registryGroupPolicyRootPath))
                {
                    if (groupPolicyRootKey != null)
                    {
                        this.AllowUserProfiles = !GetValue<bool>(groupPolicyRootKey, "PreventUserProfiles", false);

                        using (var profilesKey = groupPolicyRootKey.OpenSubKey("Profiles"))
                        {
                            if (profilesKey != null)
                            {
                                this.LoadProfiles(profilesKey, managed: true);
                            }
                        }
                    }
                }
            }

            using (var rootKey = this.registry.OpenKey(this.registryRootPath))
            {
                if (rootKey != null)
                {
                    // Read even when user profiles are disabled, so the active name can refer to a
                    // managed profile.
                    this.activeProfileName = GetValue(rootKey, "ActiveProfile", "");
                    if (this.AllowUserProfiles)
                    {
                        using (var profilesKey = rootKey.OpenSubKey("Profiles"))
                        {
                            if (profilesKey != null)
                            {
                                this.LoadProfiles(profilesKey, managed: false);
                            }
                        }
                    }
                }
            }
        }

        private void LoadProfiles(IRegistryKey root, bool managed)
        {
            foreach(var profileKeyName in root.GetSubKeyNames())
            {
                // In the user location, ManagedProfile1 to 3 hold per-user overrides for managed
                // profiles. LoadOptionsForManagedProfile applies them, so they are not listed
                // here. Only these three names are skipped; for example, ManagedProfile4 would
                // load as a user profile.
                if (managed || (
                    String.Compare("ManagedProfile1", profileKeyName, ignoreCase: true) != 0 &&
                    String.Compare("ManagedProfile2", profileKeyName, ignoreCase: true) != 0 &&
                    String.Compare("ManagedProfile3", profileKeyName, ignoreCase: true) != 0))
                {
                    using (var key = root.OpenSubKey(profileKeyName))
                    {
                        this.LoadProfile(key, managed);
                    }
                }
            }
        }

        private void LoadProfile(IRegistryKey profileKey, bool managed)
        {
            // Subkeys without a "name" value (matched case-insensitively) are not profiles and are
            // skipped.
            if (profileKey.GetValueNames().Contains("name", StringComparer.InvariantCultureIgnoreCase))
            {
                // Key names are full paths; the last segment is the identifier. Example:
                // "...\Profiles\CustomProfile2" gives "CustomProfile2".
                var storageIdentifier = profileKey.Name;
                if (storageIdentifier.LastIndexOf(@"\") > -1)
                {
                    storageIdentifier = storageIdentifier.Substring(storageIdentifier.LastIndexOf(@"\") + 1);
                }

                // Secrets live under <root>\Profiles\<id>\PublicApi. Managed profiles use the
                // policy root.
                string profileRootKey = Path.Combine(managed ? this.registryGroupPolicyRootPath : this.registryRootPath, "Profiles", storageIdentifier, "PublicApi");
                var profile = new SeltetecConnectionProfile(
                    new ProfileSecretStore(this.registry, this.encryptionProvider, profileRootKey),
                    this.encryptionProvider,
                    storageIdentifier);
                profile.Name = GetValue(profileKey, "Name", "");
                profile.Url = GetValue(profileKey, "Url", "");
                profile.FacadeUrl = GetValue(profileKey, "FacadeUrl", "");
                // Missing means Windows auth. Accepts "True"/"False" strings or a DWORD, where any
                // value above 0 means true.
                profile.WindowsAuth = GetValue<bool>(profileKey, "WindowsAuth", true);
                profile.AutoDiscoverySignature = GetValue(profileKey, "AutoDiscoverSignature", "");
                profile.Username = GetValue(profileKey, "Username", "");
                profile.EncryptedPassword = GetValue(profileKey, "Password", "");
                profile.IsManaged = managed;
                profile.CertificateValidationMode = GetValue(profileKey, "CertificateValidationMode", "");
                profile.CertificateValidationValue = GetValue(profileKey, "CertificateValidationValue", "");
                profile.OAuth = GetValue(profileKey, "OAuth", false);
                // The PublicApi values are read only for OAuth profiles. Otherwise
                // PublicApiProfile keeps what the profile constructor set.
                if (profile.OAuth)
                {
                    var publicApiSubKey = profileKey.OpenSubKey("PublicApi");
                    if (publicApiSubKey != null)
                    {
                        profile.PublicApiProfile.Url = GetValue(publicApiSubKey, "Url", "");
                        profile.PublicApiProfile.OAuthAdvertisedName = GetValue(publicApiSubKey, "OAuthAdvertisedName", "");
                        // Stored as the enum name by SaveProfile and parsed back by GetValue<T>.
                        profile.PublicApiProfile.OAuthProviderType = GetValue(publicApiSubKey, "OAuthProviderType", OAuthProviderType.None);
                        profile.PublicApiProfile.AzureInstance = GetValue(publicApiSubKey, "AzureInstance", "");
                        profile.PublicApiProfile.AzureTenantId = GetValue(publicApiSubKey, "AzureTenantId", "");
                        profile.PublicApiProfile.OAuthAuthority = GetValue(publicApiSubKey, "OAuthAuthority", "");
                        profile.PublicApiProfile.OAuthClientId = GetValue(publicApiSubKey, "OAuthClientId", "");
                        profile.PublicApiProfile.OAuthScopes = ParseCommaDelimited(GetValue(publicApiSubKey, "OAuthScopes", ""));
                        profile.PublicApiProfile.OAuthUrlParameters = ParseUrlParameters(GetValue(publicApiSubKey, "OAuthUrlParameters", ""));
                    }
                }
                this.knownProfiles.Add(profile);

                if (managed)
                {
                    // Overrides are applied after the profile is added, which works because the
                    // cached entry is the same instance. Each listed value is replaced, so a value
                    // absent from an existing override key becomes "" rather than keeping the
                    // policy value.
                    LoadOptionsForManagedProfile(storageIdentifier, profile);
                }
            }
        }

        /// <summary>
        /// Example: "a=1&amp;&amp;b=2" gives ["a=1", "b=2"]. GetValue never returns null here
        /// because the default is "".
        /// </summary>
        private string[] ParseUrlParameters(string queryStringValues)
        {
            return queryStringValues.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Example: "read, write," gives ["read", "write"]. Entries are trimmed after empty ones
        /// are removed, so "a, ,b" gives ["a", "", "b"].
        /// </summary>
        private string[] ParseCommaDelimited(string commaDelimited)
        {
            if (commaDelimited == null)
            {
                return new string[] { };
            }
            return commaDelimited.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(value => value.Trim()).ToArray();
        }

        private void LoadOptionsForManagedProfile(string profileKeyName, SeltetecConnectionProfile profile)
        {
            using (var key = this.registry.OpenKey(this.registryRootPath + "\\Profiles\\" + profileKeyName))
            {
                if (key != null)
                {
                    profile.FacadeUrl = GetValue(key, "FacadeUrl", "");
                    profile.Username = GetValue(key, "Username", "");
                    profile.EncryptedPassword = GetValue(key, "Password", "");
                    profile.AutoDiscoverySignature = GetValue(key, "AutoDiscoverSignature", "");
                    profile.CertificateValidationMode = GetValue(key, "CertificateValidationMode", "");
                    profile.CertificateValidationValue = GetValue(key, "CertificateValidationValue", "");
                }
            }
        }

        /// <summary>
        /// Writes per-user overrides for a managed profile under the user root. No Name is written,
        /// so the key is never loaded as a profile of its own. Credential values are written only
        /// without Windows auth; otherwise any earlier stored ones stay as they are.
        /// </summary>
        private void SaveManagedProfile(string registryLocation, ISeltetecConnectionProfile profile)
        {
            using (var key = this.registry.OpenKey(registryLocation + "\\Profiles", writeable: true))
            {
                using (var profileKey = key.CreateSubKey(profile.StorageIdentifier))
                {
                    if (!profile.WindowsAuth)
                    {
                        profileKey.SetValue("AutoDiscoverSignature", profile.AutoDiscoverySignature ?? "");
                        profileKey.SetValue("CertificateValidationMode", profile.CertificateValidationMode ?? "");
                        profileKey.SetValue("CertificateValidationValue", profile.CertificateValidationValue ?? "");
                        profileKey.SetValue("Username", profile.Username ?? "");
                        profileKey.SetValue("Password", profile.EncryptedPassword ?? "");
                    }
                    profileKey.SetValue("FacadeUrl", profile.FacadeUrl ?? "");
                }
            }
            this.RefreshProfiles();
        }

        /// <summary>
        /// Used for both create and update and writes the full value set. Booleans are stored as
        /// DWORD 1/0, which GetValue&lt;bool&gt; reads through its int branch.
        /// </summary>
        private void SaveProfile(string registryLocation, ISeltetecConnectionProfile profile)
        {
            // The Profiles subkey must already exist; for new profiles GenerateStorageIdentifier
            // has created it.
            using (var key = this.registry.OpenKey(registryLocation + "\\Profiles", writeable: true))
            {
                using (var profileKey = key.CreateSubKey(profile.StorageIdentifier))
                {
                    // No null fallback here; CreateProfile guarantees a non-empty name.
                    profileKey.SetValue("Name", profile.Name);
                    profileKey.SetValue("Url", profile.Url ?? "");
                    profileKey.SetValue("FacadeUrl", profile.FacadeUrl ?? "");

                    profileKey.SetValue("AutoDiscoverSignature", profile.AutoDiscoverySignature ?? "");
                    profileKey.SetValue("CertificateValidationMode", profile.CertificateValidationMode ?? "");
                    profileKey.SetValue("CertificateValidationValue", profile.CertificateValidationValue ?? "");
                    profileKey.SetValue("WindowsAuth", profile.WindowsAuth ? 1 : 0);
                    profileKey.SetValue("Username", profile.Username ?? "");
                    profileKey.SetValue("OAuth", profile.OAuth ? 1 : 0);
                    profileKey.SetValue("Password", profile.EncryptedPassword ?? "");

                    var publicApiProfile = profile.PublicApiProfile;

                    if (publicApiProfile != null)
                    {
                        using (var publicApiSubKey = profileKey.CreateSubKey("PublicApi"))
                        {
                            publicApiSubKey.SetValue("Url", publicApiProfile.Url ?? "");
                            publicApiSubKey.SetValue("OAuthAdvertisedName", publicApiProfile.OAuthAdvertisedName ?? "");
                            publicApiSubKey.SetValue("OAuthProviderType", publicApiProfile.OAuthProviderType.ToString());
                            publicApiSubKey.SetValue("AzureInstance", publicApiProfile.AzureInstance ?? "");
                            publicApiSubKey.SetValue("AzureTenantId", publicApiProfile.AzureTenantId ?? "");
                            publicApiSubKey.SetValue("OAuthAuthority", publicApiProfile.OAuthAuthority ?? "");
                            publicApiSubKey.SetValue("OAuthClientId", publicApiProfile.OAuthClientId ?? "");
                            // The separators must match ParseCommaDelimited and
                            // ParseUrlParameters. A scope that contains a comma comes back as two
                            // scopes.
                            publicApiSubKey.SetValue("OAuthScopes", string.Join(",", publicApiProfile.OAuthScopes ?? Array.Empty<string>()));
                            publicApiSubKey.SetValue("OAuthUrlParameters", string.Join("&", publicApiProfile.OAuthUrlParameters ?? Array.Empty<string>()));
                        }
                    }
                }
            }
            // After the reload the cache holds new instances, not the caller's object.
            this.RefreshProfiles();
        }

        private void RefreshProfiles()
        {
            // AllowUserProfiles is re-read only when the policy key exists; otherwise it keeps its
            // current value.
            this.knownProfiles.Clear();
            this.LoadProfiles();
        }

        /// <summary>
        ///     Updates an existing connection profile.
        /// </summary>
        /// <param name="profile">
        ///     The details for the profile to update.
        /// </param>
        public void UpdateProfile(ISeltetecConnectionProfile profile)
        {
            this.AssertInitialized();
            // Matched by storage identifier, so an update may rename a profile. Unlike
            // CreateProfile, name uniqueness is not checked here.
            var existingProfile = this.GetProfileByStorageId(profile.StorageIdentifier);
            if (existingProfile != null)
            {
                // IsManaged and the "ManagedProfile" prefix must agree; a mismatch throws before
                // anything is written.
                if (profile.IsManaged)
                {
                    if (profile.StorageIdentifier.StartsWith("ManagedProfile", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Managed updates go to the user root as overrides; the policy location is
                        // never written.
                        this.SaveManagedProfile(this.registryRootPath, profile);
                    }
                    else
                    {
                        throw new InvalidOperationException("There was a problem with the storage identifier for this profile.  Update aborted.");
                    }
                }
                else
                {
                    if (!profile.StorageIdentifier.StartsWith("ManagedProfile", StringComparison.InvariantCultureIgnoreCase))
                    {
                        this.SaveProfile(this.registryRootPath, profile);
                    }
                    else
                    {
                        throw new InvalidOperationException("There was a problem with the storage identifier for this profile.  Update aborted.");
                    }
                }
            }
            else
            {
                throw new InvalidOperationException($@"Profile '{profile.Name}' does not exist.  Use {nameof(this.CreateProfile)} to add it.");
            }
        }

        /// <summary>
        ///     Gets the profile with the specified storage identifier.
        /// </summary>
        /// <param name="storageIdentifier">
        ///     The storage id of the profile to retrieve.
        /// </param>
        /// <returns>
        ///     The profile with the specified storage id or null if the profile can not be
        ///     found.
        /// </returns>
        private ISeltetecConnectionProfile GetProfileByStorageId(string storageIdentifier)
        {
            return this.knownProfiles.FirstOrDefault(p => String.Compare(p.StorageIdentifier, storageIdentifier, ignoreCase: true) == 0);
        }

        /// <summary>
        ///     Gets or sets the the <see cref="ISeltetecConnectionProfile"/> that is the current
        ///     active profile.
        /// </summary>
        /// <remarks>
        ///     To un-select, or use the default profile, set the property to null.
        /// </remarks>
        public ISeltetecConnectionProfile ActiveProfile
        {
            // Returns null when the stored name is not in the cache, for example a user profile
            // while user profiles are disabled.
            get
            {
                return this.knownProfiles.FirstOrDefault(p => String.Compare(p.Name, this.activeProfileName, ignoreCase: true) == 0);
            }
            set
            {
                // Takes effect in memory even if the root key is missing, in which case nothing is
                // persisted.
                this.activeProfileName = value == null ? "" : value.Name;
                using (var key = registry.OpenKey(this.registryRootPath, writeable: true))
                {
                    if (key != null)
                    {
                        key.SetValue("ActiveProfile", this.activeProfileName);
                    }
                }
            }
        }

        /// <summary>
        ///     Gets whether or not the user is allowed to specify their own custom profiles.
        /// </summary>
        public bool AllowUserProfiles
        {
            get;
            private set;
        }

        /// <summary>
        ///     Gets the value of the registry item with the specified name from the specified
        ///     RegistryKey instance, or a default value you provide if the name does not
        ///     exist.
        /// </summary>
        /// <param name="key">
        ///     The <see cref="IRegistryKey"/> the value will be retrieved from.
        /// </param>
        /// <param name="name">
        ///     The name of the registry value to retrieve
        /// </param>
        /// <param name="defaultValue">
        ///     The default value to return if the specified value name can not be found in the
        ///     specified registry key.
        /// </param>
        /// <returns>
        ///     The value of the requested registry value if it exists; otherwise the
        ///     specified default value.
        /// </returns>
        private string GetValue(IRegistryKey key, string name, string defaultValue)
        {
            // A value of another type, such as a DWORD, yields defaultValue, as does a value name
            // that is absent (matched case-insensitively).
            var valueFound = key.GetValueNames().Contains(name, StringComparer.InvariantCultureIgnoreCase);
            if (valueFound)
            {
                try
                {
                    var value = key.GetValue(name) as string;

                    if (value != null)
                    {
                        return value;
                    }
                }
                catch
                {
                    return defaultValue;
                }
            }

            return defaultValue;
        }

        /// <summary>
        ///     Gets the value of the registry item with the specified name from the specified
        ///     RegistryKey instance, or a default value you provide if the name does not
        ///     exist.
        /// </summary>
        /// <param name="key">
        ///     The <see cref="IRegistryKey"/> the value will be retrieved from.
        /// </param>
        /// <param name="name">
        ///     The name of the registry value to retrieve
        /// </param>
        /// <param name="defaultValue">
        ///     The default value to return if the specified value name can not be found in the
        ///     specified registry key.
        /// </param>
        /// <returns>
        ///     The value of the requested registry value if it exists; otherwise the
        ///     specified default value.
        /// </returns>
        private T GetValue<T>(IRegistryKey key, string name, T defaultValue) where T : struct
        {
            // Examples for bool: "true" (any case) gives true, "yes" gives defaultValue, DWORD 1
            // gives true, and 0 or negative gives false. Enums are parsed from strings. Anything
            // else must unbox to exactly T, otherwise the catch returns defaultValue.
            var valueFound = key
                .GetValueNames()
                .Contains(name, StringComparer.InvariantCultureIgnoreCase);
            if (valueFound)
            {
                try
                {
                    var value = key.GetValue(name);
                    if (typeof(T) == typeof(bool))
                    {
                        if (value is string s)
                        {
                            if (Boolean.TryParse(s, out bool result))
                            {
                                return (T)(object)result;
                            }
                            return defaultValue;
                        }
                        else if (value is int i)
                        {
                            return (T)(object)(i > 0);
                        }
                    }

                    // Enum.TryParse also accepts numeric strings, so "2" gives the value 2 whether
                    // or not it is a defined member.
                    if (typeof(T).IsEnum && value is string enumString)
                    {
                        if (Enum.TryParse<T>(enumString, out var result))
                            return result;
                    }

                    return (T)value;
                }
                catch
                {
                    return defaultValue;
                }
            }

            return defaultValue;
        }

        /// <summary>
        ///     Verifies that the service has been properly initialized.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        ///     The <see cref="SeltetecConnectionProfileService"/> has not been properly initialized.
        /// </exception>
        private void AssertInitialized()
        {
            if (!this.initialized)
            {
                throw new InvalidOperationException($@"{nameof(SeltetecConnectionProfileService)} must be initialized before use.");
            }
        }

        #endregion


        /// <summary>
        /// Stores per-profile secrets, encrypted, under the profile's PublicApi subkey.
        /// </summary>
        private class ProfileSecretStore : IProfileSecretStore
        {
            private readonly string profileRootKey;

            private readonly IProfileEncryptionProvider encryptionProvider;

            private readonly IRegistryService registryService;
            public ProfileSecretStore(IRegistryService registryService, IProfileEncryptionProvider encryptionProvider, string profileRootKey)
            {
                this.registryService = registryService ?? throw new ArgumentNullException(nameof(registryService));
                this.profileRootKey = profileRootKey ?? throw new ArgumentNullException(nameof(profileRootKey));
                this.encryptionProvider = encryptionProvider ?? throw new ArgumentNullException(nameof(encryptionProvider));
            }
            public string ReadSecret(string key)
            {
                using (var sk = this.registryService.OpenKey(this.profileRootKey, writeable: false))
                {
                    // A missing or empty value gives null. A value ProfileEncryptionProvider
                    // cannot decrypt comes back as "".
                    if (sk.GetValue(key) is string encryptedString && encryptedString.Length > 0)
                    {
                        return this.encryptionProvider.Decrypt(encryptedString);
                    }

                    return null;
                }
            }

            public void WriteSecret(string key, string value)
            {
                // null is stored as an empty string, which ReadSecret turns back into null.
                if (value != null)
                {
                    value = this.encryptionProvider.Encrypt(value);
                }

                using (var sk = this.registryService.OpenKey(this.profileRootKey, true))
                {
                    sk.SetValue(key, value ?? String.Empty);
                }
            }

            public string GetInternalIdentifier()
            {
                return this.profileRootKey;
            }
        }
    }

    public class PublicApiProfile : ICloneable
    {
        /// <summary>
        /// Url endpoint to retrieve Public API endpoint information from.
        /// </summary>
        public string Url { get; set; } = "";

        /// <summary>
        ///     Gets or sets the provider type for the configured password grant type.
        /// </summary>
        public OAuthProviderType OAuthProviderType { get; set; }


        /// <summary>
        /// Advertised name to register this entire login set as.
        /// Normally the OAuthClientID
        /// </summary>
        public string OAuthAdvertisedName { get; set; } = "";

        /// <summary>
        ///     Gets or sets the client's Azure Instance.
        /// </summary>
        public string AzureInstance { get; set; } = "";

        /// <summary>
        ///     Gets or sets the client's Azure Tenant ID.
        /// </summary>
        public string AzureTenantId { get; set; } = "";

        /// <summary>
        ///     Gets or sets the authority for the configured password grant type.
        /// </summary>
        public string OAuthAuthority { get; set; } = "";

        /// <summary>
        ///     Gets or sets the client ID for the configured password grant type.
        /// </summary>
        public string OAuthClientId { get; set; } = "";

        /// <summary>
        ///     Gets or sets the scopes for the configured password grant type.
        /// </summary>
        public string[] OAuthScopes { get; set; } = Array.Empty<string>();

        /// <summary>
        ///     Gets or sets the URL parameters for the configured password grant type.
        /// </summary>
        public string[] OAuthUrlParameters { get; set; } = Array.Empty<string>();

        /// <summary>
        /// Shallow copy: the clone shares the OAuthScopes and OAuthUrlParameters arrays, so assign
        /// new arrays instead of editing them in place.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
