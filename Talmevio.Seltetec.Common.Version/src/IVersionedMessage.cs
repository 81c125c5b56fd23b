/*
 * Service inputs implementing this are found before each call, and their version string is passed
 * to monitor subscribers.
 */
namespace Talmevio.Seltetec.Common.Version
{
    public interface IVersionedMessage
    {
        /// <summary>
        /// Passed unchanged into VersionedMessageEventArgs and named in the fault message if
        /// rejected.
        /// </summary>
        string CreatedByVersion { get; }
    }
}
