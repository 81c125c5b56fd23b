using Talmevio.Seltetec.Common.Logging;
using Talmevio.Seltetec.Common.Services;

namespace Talmevio.Seltetec.Common.Feature
{
	/// <summary>
	/// Common feature provider factory interface to dynamically create an instance of a feature provider.
	/// </summary>
    public interface ISeltetecFeatureProviderFactory
    {
        /// <summary>
        /// Get the feature provider if it already exists.  Otherwise, create a new feature provider object based on featureName.
        /// </summary>
        /// <param name="loggingService">ILoggingService object.</param>
        /// <param name="service">ISeltetecService object.</param>
        /// <param name="featureName">Name of the feature to create a feature provider for.</param>
        /// <returns>A feature provider object.</returns>
        ISeltetecFeatureProvider GetFeatureProvider(ILoggingService loggingService, ISeltetecService service, string featureName);
    }
}
