namespace Talmevio.Seltetec.Common.Services
{
    /// <summary>
    /// A simple interface of the common utilities provided through ISeltetecServiceUtilities
    /// </summary>
    public interface ISeltetecServiceUtilities
    {
        /// <summary>
        /// Gets the utility to log trace events
        /// </summary>
        ISeltetecLogTrace LogTrace { get; }

        /// <summary>
        /// Gets the utility to log exceptions
        /// </summary>
        ISeltetecLogException LogException { get; }
    }
}
