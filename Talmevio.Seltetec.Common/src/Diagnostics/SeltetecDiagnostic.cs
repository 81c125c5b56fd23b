using System;

namespace Talmevio.Seltetec.Common.Diagnostics
{
    /// <summary>
    /// Container to serialize diagnostic data
    /// </summary>
    [Serializable]
    public class SeltetecDiagnostic
    {
        //Represents the name of the service that responded with diagnostics ("Enterprise Service Framework", "TDX", ...)
        private string service = "";
        //Represents the time that the service was called (this is a UTC/GMT time)
        private DateTime time = DateTime.MaxValue;

        public SeltetecDiagnostic()
        { }
        /// <summary>
        /// Name of the service responding with diagnostic data
        /// </summary>
        public string Service
        {
            // Defaults to an empty string until a responding service sets it.
            get { return service; }
            set { service = value; }
        }

        /// <summary>
        /// Indicates the current time on the service being accessed
        /// </summary>
        public DateTime CurrentTime
        {
            // DateTime.MaxValue means the time was never set. Set values are UTC.
            get { return time; }
            set { time = value; }
        }

        /// <summary>
        /// Other diagnostic data
        /// </summary>
        public SeltetecDiagnosticData Detail { get; set; }
    }
}
