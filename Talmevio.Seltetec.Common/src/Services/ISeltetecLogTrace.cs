using System;
using System.Collections.Generic;

namespace Talmevio.Seltetec.Common.Services
{
	/// <summary>
	/// Reports trace events; the external flag travels with every overload, which add domain and
	/// user ids, context properties, or both.
	/// </summary>
	public interface ISeltetecLogTrace
    {
        /// <summary>
        /// Log trace external.
        /// </summary>
        void LogTraceEvent(Guid id, bool external, string traceIdentifier, string traceMessage);

        /// <summary>
        /// Log trace external with domain and user ids.
        /// </summary>
        void LogTraceEvent(Guid id, bool external, string traceIdentifier, string traceMessage, int seltetecDomainId, int seltetecUserId);

        /// <summary>
        /// Log trace external with list of context properties inside a dictionary.
        /// </summary>
        void LogTraceEvent(Guid id, bool external, string traceIdentifier, string traceMessage, Dictionary<string, string> contextProperties);

        /// <summary>
        /// Log trace external with domain, user ids and list of context properties inside a dictionary.
        /// </summary>
        void LogTraceEvent(Guid id, bool external, string traceIdentifier, string traceMessage, int seltetecDomainId, int seltetecUserId, Dictionary<string, string> contextProperties);
    }
}
