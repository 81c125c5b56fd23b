namespace Talmevio.Seltetec.Common.Version
{
    using System;
    using System.Reflection;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Singleton which provides strings extracted from attributes on
    /// the calling assembly, and the file version of the SELTETEC.Common.Version assembly.
    /// </summary>
    public class VersionInfo: IVersionInfo
    {
        private static IVersionInfo instance;
        private static readonly object instanceLock = new object();

        /// <summary>
        /// Private singleton constructor setting readonly properties by reading property attributes
        /// from the calling assembly.
        /// </summary>
        private VersionInfo(Assembly callingAssembly)
        {
            // The calling assembly is whichever assembly first touches Instance, so the product
            // details depend on who calls first. Each of the following lines throws
            // NullReferenceException if that assembly lacks the attribute, and the throw happens
            // inside the Instance getter.
            ProductTitle = (Attribute.GetCustomAttribute(callingAssembly, typeof(AssemblyTitleAttribute), false) as AssemblyTitleAttribute).Title;
            Description = (Attribute.GetCustomAttribute(callingAssembly, typeof(AssemblyDescriptionAttribute), false) as AssemblyDescriptionAttribute).Description;
            ProductName = (Attribute.GetCustomAttribute(callingAssembly, typeof(AssemblyProductAttribute), false) as AssemblyProductAttribute).Product;
            CompanyName = (Attribute.GetCustomAttribute(callingAssembly, typeof(AssemblyCompanyAttribute), false) as AssemblyCompanyAttribute).Company;
            Copyright = (Attribute.GetCustomAttribute(callingAssembly, typeof(AssemblyCopyrightAttribute), false) as AssemblyCopyrightAttribute).Copyright;

            // By contrast, the file version comes from this library's own assembly, not from the
            // caller.
            var thisAssembly = Assembly.GetExecutingAssembly();
            FileVersion = (Attribute.GetCustomAttribute(thisAssembly, typeof(AssemblyFileVersionAttribute), false) as AssemblyFileVersionAttribute).Version;
        }

        /// <summary>
        /// Generic thread-safe singleton instance
        /// </summary>
        public static IVersionInfo Instance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (instance == null)
                {
                    lock (instanceLock)
                    {
                        if (instance == null)
                        {
                            // The constructor runs at most once. If it throws, instance stays null
                            // and the next access retries.
                            instance = new VersionInfo(Assembly.GetCallingAssembly());
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Example: SELTETEC.Common.Version
        /// </summary>
        public string ProductTitle { get; private set; }

        /// <summary>
        /// Example: SELTETEC.Common.Version
        /// </summary>
        public string Description { get; private set; }

        /// <summary>
        /// The product name of the calling assembly.
        /// </summary>
        public string ProductName { get; private set; }

        /// <summary>
        /// The company name of the calling assembly.
        /// </summary>
        public string CompanyName { get; private set; }

        /// <summary>
        /// The copyright notice of the calling assembly.
        /// </summary>
        public string Copyright { get; private set; }

        /// <summary>
        /// Matching the ProductVersion used for setting the build, e.g. 4.1.1.1
        /// </summary>
        public string FileVersion { get; private set; }

        /// <summary>
        /// Used only for unit testing:
        /// 
        /// Overrides the FileVersion read at instantiation, with one provided.
        /// </summary>
        /// <param name="fileVersionOverride">The file version to use instead.</param>
        public void OverrideFileVersion(string fileVersionOverride)
        {
            // This changes the shared singleton, so every later reader in the process sees the
            // override.
            FileVersion = fileVersionOverride;
        }

        /// <summary>
        /// Compares a version against a compatibility mask, segment by segment.
        /// </summary>
        /// <param name="version">version number provided by the calling assembly.</param>
        /// <param name="versionCompatibilityMask">The AssemblyFileVersion used by the called assembly
        /// to indicate which versions are expected/valid e.g. 4.1.1.*</param>
        /// <returns>Validity of the called version by confirming whether the caller's version matches the
        /// called assembly's version mask. The mask can include wildcards replicating the .Net implementation
        /// (*) as well as a suffix "+" - which indicates that any value including or greater than that value
        /// is supported; for example, mask 1.2.3.4+ is supported by version 1.2.3.4 or 1.2.3.5 or 1.2.3.15, any of
        /// which contain an integer which is 4 or more in value at this segment's place.</returns>
        public bool IsVersionCompatible(string version, string versionCompatibilityMask)
        {
            // An empty version is not rejected here. It splits into one empty segment, so it fails
            // unless the mask is a single "*" or "+"-less match.
            if (version == null)
            {
                return false;
            }
            if (string.IsNullOrEmpty(versionCompatibilityMask))
            {
                return false;
            }

            string[] actualVersionNumbers = version.Split('.');
            string[] expectedVersionNumbers = versionCompatibilityMask.Split('.');

            // Segment counts must be equal. For example, "10.2" against mask "10.2.*.*" fails,
            // because a "*" stands for exactly one segment, not for any tail.
            if (expectedVersionNumbers.Length != actualVersionNumbers.Length)
            {
                return false;
            }

            for (int numberPosition = 0; numberPosition < actualVersionNumbers.Length; numberPosition++)
            {
                string actualVersionNum = actualVersionNumbers[numberPosition];
                string expectedVersionNum = expectedVersionNumbers[numberPosition];
                if (expectedVersionNum != "*" && expectedVersionNum != actualVersionNum)
                {
                    // check if the expected version number contains a suffix which indicates it is the lowest version supported at this version number or greater
                    if (expectedVersionNum.EndsWith("+", StringComparison.OrdinalIgnoreCase))
                    {
                        // note that partial semvar match is used, therefore any version number at this position greater than the +-suffixed expected
                        // value is valid, for example, for authors who misuse semvar this could include 2 when 1 is expected at the major version

                        int expectedLowestValidInt;
                        // A "+" without a number before it, such as "*+" or "+", can't be parsed,
                        // and it rejects every version.
                        if (!int.TryParse(expectedVersionNum.Substring(0, expectedVersionNum.Length - 1), out expectedLowestValidInt))
                        {
                            return false;
                        }

                        int actualInt;
                        // int.TryParse allows a sign and surrounding whitespace, so segments like
                        // " 5" or "-1" still parse here.
                        if (!int.TryParse(actualVersionNum, out actualInt))
                        {
                            // the value is a suffixed number and the actual version doesn't contain a number in that version fragment
                            return false;
                        }

                        if (actualInt < expectedLowestValidInt)
                        {
                            // the value is lower than expected
                            return false;
                        }
                    }
                    else
                    {
                        // the strings can't be compared via partial semvar as there is no suffix
                        return false;
                    }
                }
            }
            // Reached only when every segment matched exactly, matched "*", or met its "+"
            // minimum.
            return true;
        }
    }
}
