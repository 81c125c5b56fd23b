using Talmevio.Seltetec.Common.Logging;

namespace Talmevio.Seltetec.Common.Feature
{
	/// <summary>
	/// Essif feature provider interface.
	/// </summary>
    public interface ISeltetecFeatureProvider
    {
        /// <summary>
        /// Initialize the feature provider.
        /// </summary>
        /// <param name="extService">ExternalService object.</param>
        /// <param name="loggingService">The ILoggingService object.</param>
        void Initialize(ExternalService extService, ILoggingService loggingService);
    }
}
