namespace Talmevio.Seltetec.Common.Threading
{
	using System;
	using System.Collections.Concurrent;

	public class ResourceGuard
	{
		private readonly ConcurrentDictionary<string, object> locks = new ConcurrentDictionary<string, object>();

		/// <summary>
		/// Ensures a resource's method is invoked in a thread-safe manner, via the specified lockName
		/// </summary>
		/// <typeparam name="TResult">The expected return type</typeparam>
		/// <param name="lockName">The unique resource instance name</param>
		/// <param name="func">A function that invokes a method of the resource, passing back the expected return type</param>
		/// <returns>The expected return type</returns>
		public TResult Guard<TResult>(string lockName, Func<TResult> func)
		{
			// GetOrAdd may run the factory twice under contention, but every caller gets the one
			// stored object. Entries are never removed, and a null lockName throws
			// ArgumentNullException.
			lock (locks.GetOrAdd(lockName, v => new object()))
			{
				return func();
			}
		}
	}
} // End Class ResourceGuard
