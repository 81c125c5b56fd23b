/*
 * Host information taken from an ISeltetecService. The internal and short names both return the
 * service Name, and the long name returns NTServiceName. The three registry values are empty
 * strings. InitializeLog adds every configuration entry to the base log output.
 */
using Talmevio.Seltetec.Common.Logging;

namespace Talmevio.Seltetec.Common.Services
{
    public class SeltetecServiceHostInfo : SeltetecHostInformation
    {
        public SeltetecServiceHostInfo(ISeltetecService service)
        {
            // A null service is rejected here, so the properties can dereference it without
            // further checks.
            if (service == null) throw new System.ArgumentNullException("service");
            this.seltetecService = service;
        }

        public override void InitializeLog(ILogger logger)
        {
            base.InitializeLog(logger);

            logger.Info("Configuration:");
            foreach (string currKey in this.seltetecService.Configuration.Keys)
            {
                // Each entry is logged at info level as an indented "key: value" line, after
                // whatever the base class logs.
                logger.Info("    " + currKey + ": " + this.seltetecService.Configuration[currKey]);
            }
        }


        private ISeltetecService seltetecService;

        public override string ProductInternalName
        {
            get { return this.seltetecService.Name; }
        }
        public override string ProductLongName
        {
            get { return this.seltetecService.NTServiceName; }
        }
        public override string ProductShortName
        {
            get { return this.seltetecService.Name; }
        }
        public override string RegistryCompanyName
        {
            get { return string.Empty; }
        }
        public override string RegistryGroupPolicyRoot
        {
            get { return string.Empty; }
        }
        public override string RegistryRoot
        {
            get { return string.Empty; }
        }

    }
}
