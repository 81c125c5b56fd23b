using System.Xml;

namespace Talmevio.Seltetec.Common.Services
{
	/// <summary>
	/// An interface to describe an SELTETEC External Service
	/// </summary>
    public interface IExternalService
    {
        /// <summary>
        /// Get or set the SELTETEC External Service Client Id.
        /// </summary>
        int ExternalServiceId { get; set; }

        /// <summary>
        /// Get the name of the extern service.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Get the endpoint of the extern service.
        /// </summary>
        string EndPoint { get; }

        /// <summary>
        /// Get the Id of the user that the code is running under.
        /// </summary>
        string UserId { get; }

        /// <summary>
        /// Get the configuration of the extern service.
        /// </summary>
        XmlDocument Configuration { get; }
    }
}
