using Talmevio.Seltetec.Common.Logging;
using Talmevio.Seltetec.Common.Services;

namespace Talmevio.Seltetec.Common
{
    /// <summary>
    /// Base of a host's information. A host names its product and registry company; the company
    /// name and the registry roots follow from them unless the host overrides them.
    /// </summary>
    public abstract class SeltetecHostInformation : IHostInformation
    {
        public abstract string ProductInternalName { get; }

        public abstract string ProductLongName { get; }

        public abstract string ProductShortName { get; }

        public abstract string RegistryCompanyName { get; }

        public virtual string CompanyName
        {
            get { return RegistryCompanyName; }
        }

        /// <summary>
        /// HKEY_CURRENT_USER\Software\company\product, with the internal product name.
        /// </summary>
        public virtual string RegistryRoot
        {
            get { return @"HKEY_CURRENT_USER\Software\" + RegistryCompanyName + @"\" + ProductInternalName; }
        }

        /// <summary>
        /// The same path as RegistryRoot under Software\Policies, where group policy writes.
        /// </summary>
        public virtual string RegistryGroupPolicyRoot
        {
            get { return @"HKEY_CURRENT_USER\Software\Policies\" + RegistryCompanyName + @"\" + ProductInternalName; }
        }

        /// <summary>
        /// Writes the host's names and registry root into the log's startup header.
        /// </summary>
        public virtual void InitializeLog(ILogger logger)
        {
            logger.Info("Host: " + ProductLongName + " (" + ProductInternalName + ")");
            logger.Info("Registry Root: " + RegistryRoot);
        }
    }
}
