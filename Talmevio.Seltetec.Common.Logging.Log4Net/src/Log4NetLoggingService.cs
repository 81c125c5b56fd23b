/*
 * Configures log4net to write to a size-rolling text file under the common application data folder
 * and hands out named ILogger wrappers. Initialize must run before loggers write anywhere. It
 * checks and stores the host and runtime details, builds a per-version log directory, sets up the
 * appender with level filters taken from the LogLevel flags, and writes a startup banner.
 * GetLogger wraps log4net loggers in Log4NetLogger objects that point back to this service.
 * Dispose shuts log4net down for the whole process.
 */
using System;
using System.IO;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Filter;
using log4net.Layout;
using Talmevio.Seltetec.Common.Services;
using log4net.Config;

namespace Talmevio.Seltetec.Common.Logging.Log4Net
{
    public class Log4NetLoggingService : ILoggingService, IDisposable
    {        
        private IHostInformation hostInfo = null;
        private IRuntimeDetails runDetails = null;
        private string logDirectory = String.Empty;
        /// <summary>
        /// Read as a set of flags, and each flag set here admits that level to the file. It keeps
        /// the enum's default value unless the three-argument Initialize is used.
        /// </summary>
        private LogLevel logLevel;

        public Log4NetLoggingService()
        {

        }

        public void Initialize(IHostInformation hostInformation, IRuntimeDetails runtimeDetails, LogLevel logLevel)
        {
            // Set before the shared path runs, because SetupLog4Net reads it to choose which
            // levels pass.
            this.logLevel = logLevel;
            Initialize(hostInformation, runtimeDetails);
        }

        public void Initialize(IHostInformation hostInformation, IRuntimeDetails runtimeDetails)
        {
            if (hostInformation == null)
            {
                throw new ArgumentNullException("hostInformation");
            }
            if (runtimeDetails == null)
            {
                throw new ArgumentNullException("runtimeDetails");
            }
            
            this.hostInfo = hostInformation;
            this.runDetails = runtimeDetails;

            logDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                hostInfo.CompanyName,
                hostInfo.ProductShortName,
                "Log",
                runDetails.VersionInfo.FileVersion);

            if (!Directory.Exists(logDirectory))
            {
                Directory.CreateDirectory(logDirectory);
            }

            // The appender must be configured before LogStartup runs, or the banner lines would
            // not reach the file.
            SetupLog4Net();
            LogStartup();
        }

        private void LogStartup()
        {
            ILogger log = GetLogger("Log4NetLoggingService");
            log.Info("=============================================================");
            log.Info("Starting " + hostInfo.ProductShortName + " on " + runDetails.MachineName);
            log.Info(string.Format("64-Bit Process: {0}", runDetails.Is64BitProcess));
            log.Info(string.Format("64-Bit OS: {0}", runDetails.Is64BitOS));
            log.Info("OS Version: " + runDetails.OSVersion);
            log.Info("User: " + runDetails.User);
            log.Info("Product Name: " + runDetails.VersionInfo.ProductName);
            log.Info("Version: " + runDetails.VersionInfo.FileVersion);
            log.Info("Description: " + runDetails.VersionInfo.Description);
            
            // Lets the host write its own lines between the two separator lines of the banner.
            hostInfo.InitializeLog(log);

            log.Info("=============================================================");

        }

        private void SetupLog4Net()
        {
            RollingFileAppender app = new RollingFileAppender();
            app.File = Path.Combine(logDirectory, hostInfo.ProductShortName + "_" + runDetails.VersionInfo.FileVersion + "-Log.txt");
            app.Name = "RollingFileAppender";
            // The file rolls once it passes 10MB, and up to 20 older files are kept. That is about
            // 210MB at most per version folder.
            app.MaximumFileSize = "10MB";
            app.RollingStyle = RollingFileAppender.RollingMode.Size;
            app.MaxSizeRollBackups = 20;

            PatternLayout layout = new PatternLayout("%timestamp %date{yyyy-MM-dd HH:mm:ss.fff} [%thread] [%logger] %-5level - %message%newline");
            app.Layout = layout;
            layout.ActivateOptions();

            app.ClearFilters();
            // Filters are tried in the order they are added. A message whose level matches an
            // accepted level is written, and any other message falls through to the DenyAllFilter.
            // For Error|Warn, Debug and Info messages are dropped. Enum values other than the four
            // handled below leave filter null and add nothing.
            foreach (LogLevel logLvl in Enum.GetValues(typeof(LogLevel)))
            {
                if ((logLevel & logLvl) == logLvl)
                {
                    LevelMatchFilter filter = null;
                    if (logLvl == LogLevel.Debug)
                    {
                        filter = new LevelMatchFilter();
                        filter.LevelToMatch = log4net.Core.Level.Debug;
                    }
                    else if (logLvl == LogLevel.Error)
                    {
                        filter = new LevelMatchFilter();
                        filter.LevelToMatch = log4net.Core.Level.Error;
                    }
                    else if (logLvl == LogLevel.Info)
                    {
                        filter = new LevelMatchFilter();
                        filter.LevelToMatch = log4net.Core.Level.Info;
                    }
                    else if (logLvl == LogLevel.Warn)
                    {
                        filter = new LevelMatchFilter();
                        filter.LevelToMatch = log4net.Core.Level.Warn;
                    }

                    if (filter != null)
                    {
                        filter.AcceptOnMatch = true;
                        filter.ActivateOptions();
                        app.AddFilter(filter);
                    }
                }
            }
            // Without this final deny, a message that no filter matched would still be written, so
            // every level would be logged.
            app.AddFilter(new log4net.Filter.DenyAllFilter());
            app.ActivateOptions();

            // Attaches the appender to the root logger, so every logger obtained from
            // LogManager.GetLogger writes to this file.
            BasicConfigurator.Configure(app);

            ILog log = LogManager.GetLogger("Log4NetLoggingService");

            log.Debug("Starting");
        }

        public LogLevel Level
        {
            get { return logLevel; }
        }

        public string Location
        {
            get { return logDirectory; }
        }

        /// <summary>
        /// Each call creates a new wrapper, while log4net hands back the same ILog for a repeated
        /// name.
        /// </summary>
        public ILogger GetLogger(string name)
        {
            ILog log = LogManager.GetLogger(name);
            return new Log4NetLogger(this, log);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Shuts down all of log4net whatever the value of disposing, which closes the appenders
        /// used by every logger in the process.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            LogManager.Shutdown();
        }
    }
}
