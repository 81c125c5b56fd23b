/*
 * Wraps a Stopwatch together with a label and a logger. Stopping it writes "<label> execution time
 * (s): <seconds>" at debug level. StartNew starts timing at once and uses the calling member's
 * name as the label when none is given.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Talmevio.Seltetec.Common.Logging
{
    public class LoggingStopwatch
    {
        private readonly Stopwatch stopwatch;
        private readonly ILogger logger;

        private string stopwatchLabel = string.Empty;

        private LoggingStopwatch() => stopwatch = new Stopwatch();

        /// <summary>
        /// This chains to the private constructor, which creates the Stopwatch, then assigns both
        /// fields from a tuple.
        /// </summary>
        public LoggingStopwatch(ILogger logger, string stopwatchLabel)
            : this() => (this.logger, this.stopwatchLabel) = (logger, stopwatchLabel);

        public TimeSpan Elapsed => stopwatch?.Elapsed ?? TimeSpan.MinValue;
        public bool IsRunning => stopwatch?.IsRunning ?? false;

        public void Start() => stopwatch?.Start();

        /// <summary>
        /// Stop() always logs. Stop(false) halts the timing without writing anything.
        /// </summary>
        public void Stop() => Stop(true);

        public void Stop(bool writeLog)
        {
            stopwatch?.Stop();
            if(writeLog)
                LogElapsedTime();
        }

        /// <summary>
        /// This can be called while the stopwatch is running to log the time so far. A null logger
        /// writes nothing.
        /// </summary>
        public void LogElapsedTime() => logger?.Debug(
            $"{stopwatchLabel} execution time (s): {stopwatch?.Elapsed.TotalSeconds}");

        public static LoggingStopwatch StartNew(ILogger logger, [CallerMemberName] string stopwatchLabel = "")
        {
            var result = new LoggingStopwatch(logger, stopwatchLabel);
            result.Start();

            return result;
        }
    }
}
