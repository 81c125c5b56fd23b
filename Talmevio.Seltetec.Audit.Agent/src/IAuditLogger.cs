using System;
using System.Collections.Generic;

namespace Talmevio.Seltetec.Audit.Agent
{
    /// <summary>
    /// Interface for performing an audit log exception, warning, trace, security, or notification events.
    /// </summary>
    public interface IAuditLogger
    {
        /// <summary>
        /// Logs an exception.
        /// </summary>
        /// <remarks>Uses the current app domain's user and domain ids.</remarks>
        /// <param name="id">a unique identifier for the exception record</param>
        /// <param name="ex">the exception to log</param>
        void LogException(Guid id, Exception ex);

        /// <summary>
        /// Logs an exception.
        /// </summary>
        /// <param name="id">a unique identifier for the exception record</param>
        /// <param name="ex">the exception to log</param>
        /// <param name="seltetecDomainId">the id of the seltetecDomain</param>
        /// <param name="seltetecUserId">the id of the seltetecUser</param>
        void LogException(Guid id, Exception ex, int seltetecDomainId, int seltetecUserId);

        /// <summary>
        /// Logs an exception.
        /// </summary>
        /// <param name="id">a unique identifier for the exception record</param>
        /// <param name="ex">the exception to log</param>
        /// <param name="seltetecDomainId">the id of the seltetecDomain</param>
        /// <param name="seltetecUserId">the id of the seltetecUser</param>
        /// <param name="contextProperties">a dictionary of additional contextual properties to include with the log entry</param>
        void LogException(Guid id, Exception ex, int seltetecDomainId, int seltetecUserId, Dictionary<string, string> contextProperties);

        /// <summary>
        /// Logs a warning.
        /// </summary>
        /// <remarks>Uses the current app domain's user and domain ids.</remarks>
        /// <param name="id">a unique identifier for the warning record</param>
        /// <param name="ex">the exception to log</param>
        void LogWarning(Guid id, Exception ex);

        /// <summary>
        /// Logs a warning.
        /// </summary>
        /// <param name="id">aunique identifier for the warning record</param>
        /// <param name="ex">the exception to log</param>
        /// <param name="contextProperties">a dictionary of additional contextual properties to include with the log entry</param>
        void LogWarning(Guid id, Exception ex, Dictionary<string, string> contextProperties);

        /// <summary>
        /// Logs a warning.
        /// </summary>
        /// <param name="id">aunique identifier for the warning record</param>
        /// <param name="ex">the exception to log</param>
        /// <param name="seltetecDomainId">the id of the seltetecDomain</param>
        /// <param name="seltetecUserId">the id of the seltetecUser</param>
        void LogWarning(Guid id, Exception ex, int seltetecDomainId, int seltetecUserId);

        /// <summary>
        /// Logs a warning.
        /// </summary>
        /// <param name="id">aunique identifier for the warning record</param>
        /// <param name="ex">the exception to log</param>
        /// <param name="seltetecDomainId">the id of the seltetecDomain</param>
        /// <param name="seltetecUserId">the id of the seltetecUser</param>
        /// <param name="contextProperties">a dictionary of additional contextual properties to include with the log entry</param>
        void LogWarning(Guid id, Exception ex, int seltetecDomainId, int seltetecUserId, Dictionary<string, string> contextProperties);
    }
}
