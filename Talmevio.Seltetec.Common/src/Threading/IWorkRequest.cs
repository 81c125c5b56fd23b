namespace Talmevio.Seltetec.Common.Threading
{
    /// <summary>
    /// WorkRequestDelegate is the means to deliver work requests to the work item queue
	/// 
	/// This is an Asynchronously called function.
    /// </summary>
    /// <param name="state">Specifies the currently running application context</param>
    /// <param name="enqueTimestamp">when it was put on the queue</param>
    public delegate void WorkRequestDelegate(object state, long enqueTimestamp);

    /// <summary>
    /// ThreadPoolDelegate is the means to start an instance of a thread in the threadpool
    /// </summary>
    public delegate void ThreadPoolDelegate();

    /// <summary>
    /// Represents the essential details about a work request to be performed
    /// by a WorkRequestPool or something similar.
    /// </summary>
    public interface IWorkRequest
    {
        /// <summary>
        /// Attempt to cancel the request and ensure it never runs.
        /// </summary>
        /// <returns>
        /// True if the cancellation succeeded, false otherwise
        /// </returns>
        bool Cancel();
    }
}
