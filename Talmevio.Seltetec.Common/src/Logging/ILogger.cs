using System;

namespace Talmevio.Seltetec.Common.Logging
{
	/// <summary>
	/// A simple interface for Logging
	/// </summary>
	public interface ILogger
    {
        /// <summary>
        /// Gets the SELTETEC LoggingService object that is controlling
        /// this logger.
        /// </summary>
        ILoggingService LoggingService { get; }
        
        /// <summary>
        /// Write a debug message to the log
        /// </summary>
        void Debug(string message);

        /// <summary>
        /// Write an error message to the log
        /// </summary>
        void Error(string message);

        /// <summary>
        /// Write an error message to the log
        /// </summary>
        void Error(string message, Exception exc);

        /// <summary>
        /// Write an info message to the log
        /// </summary>
        void Info(string message);

        /// <summary>
        /// Write a warning message to the log
        /// </summary>
        void Warn(string message);
    }
}
