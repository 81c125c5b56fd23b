/*
 * Hands out one thread pool per name, creating and starting it on first request. Creation picks
 * built-in settings by name, then lets ConfigureThreadPool subscribers change them before the pool
 * is built. The static dictionary is the only shared state; all lookups and creation happen under
 * its lock.
 */
namespace Talmevio.Seltetec.Common.Threading
{
	using System;
	using System.Collections.Generic;
	using System.Threading;

	public class ThreadPoolManager
	{
		#region Constants

		public const string PoolPalShortQuery = "PAL Short Query";
		public const string PoolPalLongQuery = "PAL Long Query";
		public const string PoolBapService = "BAP Service";
		public const string PoolBapPreCache = "BAP Pre Cache";
		public const string PoolPalPreCache = "PAL Pre Cache";
		public const string PoolJobExecution = "Job Execution";
		public const string PoolFileExport = "File Export";
		public const string PoolModelerBackground = "SELTETEC Modeler Background Tasks";
		public const string PoolDocumentDistribution = "Document Distribution";
		public const string PoolAuditContextState = "Audit Context State";
		public const string PoolAuditSearch = "Audit Search";

		#endregion Constants

		#region Events
		public static event EventHandler<ConfigureThreadPoolEventArgs> ConfigureThreadPool;

		#endregion Events

		#region Methods

		/// <summary>
		/// Creation runs inside the lock, so concurrent first requests for a name build a single
		/// pool, and event handlers run while the lock is held. If creation throws, nothing is
		/// stored and the next call tries again.
		/// </summary>
		public static TalmevioSeltetecThreadPool GetThreadPool (string name)
		{
			lock (pools)
			{
				if (!pools.ContainsKey(name))
				{
					pools.Add(name, CreateThreadPool(name));
				}
				return pools[name];
			}
		}
		#endregion Methods

		#region Private Methods

		private static TalmevioSeltetecThreadPool CreateThreadPool (string name)
		{
			// These defaults (2 min, 25 max, Normal priority, unmonitored) apply to any name not
			// matched below; for example, an unknown name gets a 2 to 25 thread pool.
			ThreadPoolConfiguration config = new ThreadPoolConfiguration(2, 25, ThreadPriority.Normal, false);
			switch (name)
			{
				case PoolPalShortQuery:
					config.MinThreads = 2;
					config.MaxThreads = 25;
					// Among the built-in settings, only this pool turns monitoring on.
					config.IsMonitored = true;
					break;
				case PoolPalLongQuery:
					config.MinThreads = 2;
					config.MaxThreads = 10;
					break;
				case PoolBapService:
					config.MinThreads = 10;
					config.MaxThreads = 200;
					break;
				case PoolBapPreCache:
					config.MinThreads = 1;
					config.MaxThreads = 5;
					break;
				case PoolPalPreCache:
					config.MinThreads = 1;
					config.MaxThreads = 5;
					break;
				case PoolJobExecution:
					config.MinThreads = 2;
					config.MaxThreads = 25;
					break;
				case PoolFileExport:
					config.MinThreads = 10;
					config.MaxThreads = 200;
					break;
				case PoolModelerBackground:
					config.MinThreads = 1;
					config.MaxThreads = 3;
					config.ThreadPriority = ThreadPriority.BelowNormal;
					break;
				case PoolDocumentDistribution:
					config.MinThreads = 5;
					config.MaxThreads = 20;
					break;
				case PoolAuditContextState:
					config.MinThreads = 2;
					config.MaxThreads = 8;
					config.ThreadPriority = ThreadPriority.AboveNormal;
					break;
				case PoolAuditSearch:
					config.MinThreads = 2;
					config.MaxThreads = 50;
					break;
			}

			CustomizeConfiguration(name, config);

			// The pool is started before GetThreadPool stores and returns it.
			TalmevioSeltetecThreadPool pool = new TalmevioSeltetecThreadPool(config.MinThreads, config.MaxThreads, name) { Priority = config.ThreadPriority, IsMonitored = config.IsMonitored };
			pool.Start();
			return pool;
		}

		private static void CustomizeConfiguration (string name, ThreadPoolConfiguration configuration)
		{
			if (ConfigureThreadPool != null)
			{
				// Each handler gets its own args object but the same configuration instance, so a
				// later handler sees changes made by earlier ones. The first handler to set
				// Handled ends the loop.
				foreach (Delegate handler in ConfigureThreadPool.GetInvocationList())
				{

					ConfigureThreadPoolEventArgs e = new ConfigureThreadPoolEventArgs(name, configuration);
					// DynamicInvoke passes a null sender, and an exception thrown by a handler
					// surfaces wrapped in TargetInvocationException.
					handler.DynamicInvoke(null, e);
					if (e.Handled)
					{
						break;
					}
				}
				// Bounds are validated only when the event has subscribers; for example, a handler
				// that sets MinThreads to 0 makes creation throw.
				if (configuration.MinThreads <= 0)
				{
					throw new InvalidOperationException(string.Format("{0} Min Thread configuration of {1} is invalid", name, configuration.MinThreads));
				}
				if (configuration.MaxThreads <= 0)
				{
					throw new InvalidOperationException(string.Format("{0} Max Thread configuration of {1} is invalid", name, configuration.MaxThreads));
				}
			}
		}
		#endregion Private Methods

		#region Data Members

		static Dictionary<string, TalmevioSeltetecThreadPool> pools = new Dictionary<string, TalmevioSeltetecThreadPool>();
		#endregion Data Members

		#region Constructors
		private ThreadPoolManager () { }
		#endregion Constructors

	} // End Class ThreadPoolManager
}
