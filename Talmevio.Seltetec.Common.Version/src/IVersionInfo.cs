namespace Talmevio.Seltetec.Common.Version
{
    /// <summary>
    /// Product details plus version-mask matching. VersionInfo.Instance is the shared
    /// implementation.
    /// </summary>
    public interface IVersionInfo
    {
        /// <summary>
        /// Example: SELTETEC.Common.Version
        /// </summary>
        string ProductTitle { get; }

        /// <summary>
        /// Example: SELTETEC.Common.Version
        /// </summary>
        string Description { get; }

        /// <summary>
        /// The product name of the calling assembly.
        /// </summary>
        string ProductName { get; }

        /// <summary>
        /// The company name of the calling assembly.
        /// </summary>
        string CompanyName { get; }

        /// <summary>
        /// The copyright notice of the calling assembly.
        /// </summary>
        string Copyright { get; }

        /// <summary>
        /// Matching the ProductVersion used for setting the build, e.g. 4.1.1.1
        /// </summary>
        string FileVersion { get; }

        /// <summary>
        /// Compares a version against another version using supplied compatibility mask.
        /// </summary>
        /// <param name="version">version number provided by the calling assembly.</param>
        /// <param name="versionCompatibilityMask">The AssemblyFileVersion used by the called assembly
        /// to indicate which versions are expected/valid e.g. 4.1.1.*</param>
        /// <returns>Validity of the called version by confirming whether the caller's version matches the
        /// called assembly's version mask. The mask can include wildcards replicating the .Net implementation
        /// (*) as well as a suffix "+" - which indicates that any value including or greater than that value
        /// is supported; for example, mask 1.2.3.4+ is supported by version 1.2.3.4 or 1.2.3.5 or 1.2.3.15, any of
        /// which contain an integer which is 4 or more in value at this segment's place.</returns>
        bool IsVersionCompatible(string version, string versionCompatibilityMask);
    }
}
