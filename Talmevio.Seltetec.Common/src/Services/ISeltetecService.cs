using System.Collections.Generic;

namespace Talmevio.Seltetec.Common.Services
{
	/// <summary>
	/// An interface to describe an SELTETEC Service
	/// </summary>
	public interface ISeltetecService
    {
        /// <summary>
        /// Get the configuration of the service.
        /// </summary>
        Dictionary<string, string> Configuration { get; }

        /// <summary>
        /// Get the id of the SELTETEC service.
        /// </summary>
        int SeltetecServiceId { get; }

        /// <summary>
        /// Get the name of the SELTETEC service.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Get the NT service name of the SELTETEC service.
        /// </summary>
        string NTServiceName { get; }

        /// <summary>
        /// Get the name of the service principle.
        /// </summary>
       string ServicePrincipalName { get; }
    }
}
