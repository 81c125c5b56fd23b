using System;
using Talmevio.Seltetec.Common.Services;

namespace Talmevio.Seltetec.Common.Logging
{
    /// <summary>
    /// Logging Service for the seltetec service libraries
    /// </summary>
    public interface ILoggingService : IDisposable
    {
        /// <summary>
        /// GetLogger returns a new ILogger object
        /// </summary>
        /// <param name="name">The name of the logger, usually the name of the class using it</param>
        /// <returns>An ILogger object ready</returns>
        ILogger GetLogger(string name);

        /// <summary>
        /// Initialize the logging service and create the logging silo
        /// </summary>
        void Initialize(IHostInformation hostInformation, IRuntimeDetails runtimeDetails);

        /// <summary>
        /// Intialize the logging service with a specific LogLevel and create the logging silo.
        /// </summary>
        void Initialize(IHostInformation hostInformation, IRuntimeDetails runtimeDetails, LogLevel logLevel);

        /// <summary>
        /// Get the current logging level.
        /// </summary>
        LogLevel Level { get; }

        /// <summary>
        /// Get the current logging location.
        /// </summary>
        string Location { get; }
    }
}
