using System;
using System.Collections.Generic;

namespace Talmevio.Seltetec.Common.Services
{
	/// <summary>
	/// Reports exceptions; each overload adds context to the previous one, from an id to domain and
	/// user ids to extra properties.
	/// </summary>
	public interface ISeltetecLogException
    {
        /// <summary>
        /// Log exception.
        /// </summary>
        void LogException(Exception ex);

        /// <summary>
        /// Log exception with id.
        /// </summary>
        void LogException(Guid id, Exception ex);

        /// <summary>
        /// Log exception with domain and user ids.
        /// </summary>
        void LogException(Guid id, Exception ex, int seltetecDomainId, int seltetecUserId);

        /// <summary>
        /// Log exception with domain, user ids and list of context properties.
        /// </summary>
        void LogException(Guid id, Exception ex, int seltetecDomainId, int seltetecUserId, Dictionary<string, string> contextProperties);
    }
}
