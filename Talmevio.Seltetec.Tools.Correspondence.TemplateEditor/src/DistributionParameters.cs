/*
 * Holds distribution settings for a correspondence request, either set property by property or
 * read from the first request of a facade message. The reading constructor takes the email fields,
 * the distribution method and the default parameter from named request parameters, and maps the
 * method text to a DistributionMethodType. That constructor never sets OverrideDistribution or
 * PreferredDistributionType, so they keep their defaults.
 */
using Talmevio.Seltetec.Facade.Interface;
using System;
using System.Linq;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor
{
    public class DistributionParameters
    {
        public bool OverrideDistribution { get; set; }

        public string? EmailSubject { get; set; }

        public string? EmailBody { get; set; }

        public string? EmailAddress { get; set; }

        public DistributionMethodType? DistributionType { get; set; }

        public DistributionMethodType? PreferredDistributionType { get; set; }

        public string? DefaultDistributionParameter { get; set; }

        public DistributionParameters()
        {
        }

        /// <summary>
        /// Reads only Requests[0]. Subject, email text and default parameter are looked up without
        /// a Contains check, while email address and distribution method are checked before they
        /// are read.
        /// </summary>
        public DistributionParameters(FacadeMessage facadeMessage)
        {
            EmailSubject = facadeMessage.Requests[0].Parameters["AdditionalDistributionParameters$EmailSubject"].Value as string;
            EmailBody = facadeMessage.Requests[0].Parameters["AdditionalDistributionParameters$EmailText"].Value as string;

            if (facadeMessage.Requests[0].Parameters.Contains("AdditionalDistributionParameters$EmailAddress"))
            {
                EmailAddress = facadeMessage.Requests[0].Parameters["AdditionalDistributionParameters$EmailAddress"].Value as string;
            }
            else
            {
                // A missing address becomes an empty string rather than null, though a present
                // value that is not a string still gives null through the as cast.
                EmailAddress = String.Empty;
            }

            // Starts empty so that an absent method parameter fails every comparison below.
            var distributionMethod = String.Empty;
            
            if (facadeMessage.Requests[0].Parameters.Contains("AdditionalDistributionParameters$DistributionMethod"))
            {
               distributionMethod =  facadeMessage.Requests[0].Parameters["AdditionalDistributionParameters$DistributionMethod"].Value as string ?? String.Empty;
            }

            // Matching ignores case; any other text, including an empty string, leaves
            // DistributionType null. A null or non-string value is treated as an empty string and
            // also leaves DistributionType null.
            if (distributionMethod.Equals("Email", StringComparison.OrdinalIgnoreCase))
            {
                DistributionType = DistributionMethodType.Email;
            }
            else if (distributionMethod.Equals("Print", StringComparison.OrdinalIgnoreCase))
            {
                DistributionType = DistributionMethodType.Print;
            }
            else if (distributionMethod.Equals("History", StringComparison.OrdinalIgnoreCase))
            {
                DistributionType = DistributionMethodType.History;
            }

            DefaultDistributionParameter = facadeMessage.Requests[0].Parameters["DefaultDistributionParameter"].Value as string;
        }
    }
}
