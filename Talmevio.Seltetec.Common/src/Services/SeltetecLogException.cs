/*
 * Routes exception logging from the ISeltetecLogException interface to LogExceptionEventHelper.
 * The overloads differ only in how much context travels with the exception: an event id, domain
 * and user ids, and extra properties.
 */
using System;
using System.Collections.Generic;

using Talmevio.Seltetec.Audit.Agent;

namespace Talmevio.Seltetec.Common.Services
{
    /// <summary>
    /// Adapts the ISeltetecLogException interface to the static audit helper. Each overload forwards its
    /// arguments unchanged.
    /// </summary>
    class SeltetecLogException : ISeltetecLogException
    {
        #region ISeltetecLogException Members

        /// <summary>
        /// No event id is passed, so the helper receives only the exception.
        /// </summary>
        public void LogException(Exception ex)
        {
            LogExceptionEventHelper.LogException(ex);
        }

        public void LogException(Guid id, Exception ex)
        {
            LogExceptionEventHelper.LogException(id, ex);
        }

        public void LogException(Guid id, Exception ex, int seltetecDomainId, int seltetecUserId)
        {
            LogExceptionEventHelper.LogException(id, ex, seltetecDomainId, seltetecUserId);
        }

        /// <summary>
        /// The properties dictionary is handed over as given, so later changes by the caller go
        /// with the same object.
        /// </summary>
        public void LogException(Guid id, Exception ex, int seltetecDomainId, int seltetecUserId, Dictionary<string, string> contextProperties)
        {
            LogExceptionEventHelper.LogException(id, ex, seltetecDomainId, seltetecUserId, contextProperties);
        }

        #endregion ISeltetecLogException Members
    }
}
