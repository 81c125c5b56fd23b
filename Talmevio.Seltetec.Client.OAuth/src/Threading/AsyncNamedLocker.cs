using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace Talmevio.Seltetec.Client.OAuth.Threading
{
    /// <summary>
    /// See: https://github.com/StephenCleary/AsyncEx/wiki/AsyncLock
    /// </summary>
    internal static class AsyncNamedLocker
    {
        /// <summary>
        /// One semaphore per name, created on first use and never removed, so every distinct name
        /// keeps its entry for the life of the process.
        /// </summary>
        static ConcurrentDictionary<string, SemaphoreSlim> semaphores
            = new ConcurrentDictionary<string, SemaphoreSlim>();

        /// <summary>
        /// Callers must call Release on the returned lease exactly once, normally in a finally
        /// block, or later callers with the same name wait forever.
        /// </summary>
        public static async Task<AsyncNamedLockerLease> LockAsync(string name)
        {
            // GetOrAdd may run the factory twice under a race, but only one semaphore is stored,
            // so all callers of a name share it.
            var semaphore = semaphores.GetOrAdd(name, _ => new SemaphoreSlim(1));
            await semaphore.WaitAsync();
            return new AsyncNamedLockerLease(semaphore);
        }
    }

    /// <summary>
    /// Represents an active lease on a lock.
    /// </summary>
    internal class AsyncNamedLockerLease
    {
        // We *could* implement IDisposable here, but there is little value as this class should encapsulate all used

        public AsyncNamedLockerLease(SemaphoreSlim semaphore)
        {
            // A lease without a semaphore could never be released, so null is rejected up front.
            this.semaphore = semaphore ?? throw new ArgumentNullException(nameof(semaphore));
        }

        /// <summary>
        /// Release the lease and the associated lock.
        /// </summary>
        public void Release()
        {
            // Ensure that the semaphore is released before the lease becomes invalid
            // Gives a more intuitive behavior to the caller
            semaphore.Release();
        }

        #region Private Members

        SemaphoreSlim semaphore;

        #endregion Private Members
    }
}
