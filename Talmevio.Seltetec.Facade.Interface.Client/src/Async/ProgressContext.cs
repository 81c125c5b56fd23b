using System.Threading;


namespace Talmevio.Seltetec.Facade.Interface.Client.Async
{

    /// <summary>
    /// Provides a context for the Progress object used by the ShowWaitAfter extension method.
    /// </summary>
    /// <typeparam name="T">The Task result type</typeparam>
    public class ShowWaitContext<T>
    {
        /// <summary>
        /// This is the same task that was passed to ShowWaitAfter, so the shown action can observe
        /// or await it.
        /// </summary>
        public System.Threading.Tasks.Task<T> Task { get; set; }
        public CancellationTokenSource CancellationTokenSource { get; set; }
        /// <summary>
        /// The same progress instance given to ShowWaitAfter. It may be null.
        /// </summary>
        public ICustomProgress<int> Progress { get; set; }
    }

    /// <summary>
    /// Provides a context for the Progress object used by the ShowWaitAfter extension method
    /// for any methods returning Task (with no result value).
    /// </summary>
    public class ShowWaitContext
    {
        public System.Threading.Tasks.Task Task { get; set; }
        public CancellationTokenSource CancellationTokenSource { get; set; }
        public ICustomProgress<int> Progress { get; set; }
    }

    /// <summary>
    /// Delays in milliseconds for ShowWaitAfter. None (0) makes the action run immediately and
    /// synchronously.
    /// </summary>
    public class ShowWaitDelay
    {
        public const int None = 0;
        public const int Short = 200;
        public const int Long = 500;
        public const int VeryLong = 1000;
    }
}
