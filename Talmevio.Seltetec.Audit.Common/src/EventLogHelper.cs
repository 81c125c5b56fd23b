using System;
using System.Diagnostics;

using Talmevio.Seltetec.Common.UserAccountControl;

namespace Talmevio.Seltetec.Audit.Common
{
	public class EventLogHelper
	{
        private static string sourceApplicationName;
        private const string logName = "Application";
        private const string emptySource = "No Source Application Defined";

        /// <summary>
        /// The event source is only registered when the process is elevated; otherwise the name is
        /// stored and writes rely on the source already existing.
        /// </summary>
        public static void SetApplicationName(string applicationName)
		{
            sourceApplicationName = applicationName;

			if (SeltetecUACHelper.IsElevated())
			{
				if (!EventLog.SourceExists(sourceApplicationName))
					EventLog.CreateEventSource(sourceApplicationName, logName);
			}
		}

		public static string SetServiceName(string serviceName)
		{
			string appName = "Seltetec " + serviceName + " Service";
			SetApplicationName(appName);
			return appName;
		}

		/// <summary>
		/// Writes an entry into the event log.
		/// </summary>
		/// <param name="logText">Event text to write to log.</param>
		/// <param name="ex">The exception being logged.</param>
		public static void WriteLogEntry(string logText, Exception ex)
		{
			WriteLogEntry(string.Join(System.Environment.NewLine, new string[] { logText, ex.ToString() }));
		}

		/// <summary>
		/// Writes an entry into the event log.
		/// </summary>
		/// <param name="logText">Event text to write to log.</param>
		public static void WriteLogEntry(string logText)
		{
            // Without a set name, entries go under a fixed placeholder source.
            if (string.IsNullOrEmpty(sourceApplicationName))
            {
                SetApplicationName(emptySource);
            }

			try
			{
				// Text is cut to 31839 characters, the longest entry kept; a null text is passed
				// through unchanged.
				EventLog.WriteEntry(sourceApplicationName, logText == null ? logText : (logText.Length <= 31839) ? logText : logText.Substring(0, 31839));
			}
            catch (System.Security.SecurityException)
            { }
		}

        /// <summary>
        /// Writes an entry into the event log.
        /// </summary>
        /// <param name="logText">Event text to write to log.</param>
        /// <param name="ex">The exception being logged.</param>
        /// <param name="type">The type of the event log entry.</param>
        public static void WriteLogEntry(string logText, Exception ex, EventLogEntryType type)
        {
            WriteLogEntry(string.Join(System.Environment.NewLine, new string[] { logText, ex.ToString() }), type);
        }

        /// <summary>
        /// Writes an entry into the event log.
        /// </summary>
        /// <param name="logText">Event text to write to log.</param>
        /// <param name="type">The type of the event log entry.</param>
        public static void WriteLogEntry(string logText, EventLogEntryType type)
        {
            // Same placeholder and length rules as the overload without an entry type.
            if (string.IsNullOrEmpty(sourceApplicationName))
            {
                SetApplicationName(emptySource);
            }

            try
            {
                EventLog.WriteEntry(sourceApplicationName, logText == null ? logText : (logText.Length <= 31839) ? logText : logText.Substring(0, 31839), type);
            }
            catch (System.Security.SecurityException)
            { }
        }
	}
}
