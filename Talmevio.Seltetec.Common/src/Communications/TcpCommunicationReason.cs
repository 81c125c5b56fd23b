using System;

namespace Talmevio.Seltetec.Common.Communications
{
	/// <summary>
	/// the reason for the communication over the prefix layer
	/// </summary>
    public enum TcpCommunicationReason
	{
        /// <summary>
        /// A request for a service
        /// </summary>
		Request = 0,

        /// <summary>
        ///  A response from a successful service call
        /// </summary>
		ResponseSuccess = 1,

        /// <summary>
		///  A response from an unsuccessful service call
        /// </summary>
		ResponseFailed = 2,

        /// <summary>
		///  An message alerting the client to retry the call because of resource limits in the server
        /// </summary>
		ResponseRetry = 3
	}
}
