/*
 * Wraps a log4net ILog behind the application's ILogger interface, forwarding each message method
 * to the log4net call of the same level and keeping a reference to the ILoggingService that
 * created it. Both dependencies are required, and passing null for either throws
 * ArgumentNullException.
 */
using System;
using log4net;

namespace Talmevio.Seltetec.Common.Logging.Log4Net
{
    public class Log4NetLogger : ILogger
    {
        private ILog log;
        private ILoggingService loggingService;

        public Log4NetLogger(ILoggingService loggingService, ILog log)
        {
            if (loggingService == null)
            {
                throw new ArgumentNullException("loggingService");
            }
            if (log == null)
            {
                throw new ArgumentNullException("log");
            }
            this.loggingService = loggingService;
            this.log = log;
        }

        public ILoggingService LoggingService
        {
            get { return loggingService; }
        }

        /// <summary>
        /// Whether a message reaches the log file is decided by the level filters the logging
        /// service put on the appender, not by this class.
        /// </summary>
        public void Debug(string message)
        {
            log.Debug(message);
        }

        public void Error(string message)
        {
            log.Error(message);
        }

        public void Error(string message, Exception exc)
        {
            log.Error(message, exc);
        }

        public void Info(string message)
        {
            log.Info(message);
        }

        public void Warn(string message)
        {
            log.Warn(message);
        }
    }
}
