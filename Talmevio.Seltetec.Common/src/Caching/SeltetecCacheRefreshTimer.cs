/*
 * Runs two periodic timers that call subscriber callbacks: one at an interval taken from the
 * service configuration (30 seconds by default) and one every 10 minutes. Subscribers attach
 * through the CacheRefresh and UsageStatsRefresh accessors, which change the matching callback
 * list under that list's write lock. On each tick the timer walks its list under the read lock and
 * calls every callback in turn; a failing callback is logged and the rest still run. Initialize
 * builds the lists and timers, Flush disposes the timers and rebuilds everything with no
 * subscribers, and Shutdown disposes the timers and drops the lists.
 */
using Talmevio.Seltetec.Audit.Agent;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Talmevio.Seltetec.Common.Caching
{
	public class SeltetecCacheRefreshTimer : ISeltetecCacheRefreshTimer
	{
		/// <summary>
		/// Key looked up in the current service's configuration; its value is read as a whole
		/// number of seconds.
		/// </summary>
		private static readonly string timerConfigKey = "KeyValueCache.RefreshInterval.Seconds";
		/// <summary>
		/// The usage timer uses this both as its first delay and as its period.
		/// </summary>
		private static readonly TimeSpan usageStatsRefreshTimeSpan = new TimeSpan(0, 10, 0);
		private static SeltetecCacheRefreshTimer instance;
		private Timer cacheRefreshTimer, usageRefreshTimer;
		private List<TimerCallback> cacheRefreshList, usageStatsRefreshList;
		/// <summary>
		/// Each flag is set while its list is being walked, so a tick that arrives during an
		/// earlier pass returns at once instead of running a second pass.
		/// </summary>
		private bool processingCacheList, processingUsageStatsList;
		/// <summary>
		/// Add and remove take the write lock, and a tick holds the read lock for its whole pass,
		/// so a subscription change waits until a running pass has finished.
		/// </summary>
		private System.Threading.ReaderWriterLockSlim cacheLock = new System.Threading.ReaderWriterLockSlim();
		private System.Threading.ReaderWriterLockSlim usageLock = new System.Threading.ReaderWriterLockSlim();

		/// <summary>
		/// This event is invoked by the 30 second timer.
		/// 
		/// It is optimized for the "invoke" code to run as quickly and efficiently as is possible.
		/// </summary>
		public event TimerCallback CacheRefresh
		{
			add
			{
				// With a timeout of -1 the call waits as long as needed and returns only once the
				// lock is held.
				this.cacheLock.TryEnterWriteLock(-1);
				try
				{
					this.cacheRefreshList.Add(value);
				}
				finally
				{
					this.cacheLock.ExitWriteLock();
				}
			}
			remove
			{
				this.cacheLock.TryEnterWriteLock(-1);
				try
				{
					this.cacheRefreshList.Remove(value);
				}
				finally
				{
					this.cacheLock.ExitWriteLock();
				}
			}
		}

		/// <summary>
		/// This event is invoked by the 10 minute usage refresh timer.   The delegate method must not 
		/// perform any class instance write operations.  The application level log caching is used to
		/// track condition changes.
		/// </summary>
		public event TimerCallback UsageStatsRefresh
		{
			add
			{
				this.usageLock.TryEnterWriteLock(-1);
				try
				{
					this.usageStatsRefreshList.Add(value);
				}
				finally
				{
					this.usageLock.ExitWriteLock();
				}
			}
			remove
			{
				this.usageLock.TryEnterWriteLock(-1);
				try
				{
					this.usageStatsRefreshList.Remove(value);
				}
				finally
				{
					this.usageLock.ExitWriteLock();
				}
			}
		}

		public SeltetecCacheRefreshTimer()
		{
			Initialize();
		}

		/// <summary>
		/// Creates the shared instance on first access, and later reads return that same object;
		/// constructing with new gives a separate pair of timers.
		/// </summary>
		public static SeltetecCacheRefreshTimer Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new SeltetecCacheRefreshTimer();
				}
				return instance;
			}
		}

		/// <summary>
		/// The lists are created before the timers start, so the first tick finds them in place.
		/// </summary>
		private void Initialize()
		{
			this.cacheLock.TryEnterWriteLock(-1);
			try
			{
				this.cacheRefreshList = new List<TimerCallback>();
			}
			finally
			{
				this.cacheLock.ExitWriteLock();
			}

			this.usageLock.TryEnterWriteLock(-1);
			try
			{
				this.usageStatsRefreshList = new List<TimerCallback>();
			}
			finally
			{
				this.usageLock.ExitWriteLock();
			}

			TimeSpan interval = GetTimerConfiguration();
			// The interval is both the first delay and the period, so the first refresh runs one
			// interval after construction rather than at once.
			this.cacheRefreshTimer = new Timer(new TimerCallback(this.ProcessCacheRefreshList), null, interval, interval);
			this.usageRefreshTimer = new Timer(new TimerCallback(this.ProcessUsageStatsRefreshList), null, usageStatsRefreshTimeSpan, usageStatsRefreshTimeSpan);
		}

		/// <summary>
		/// A value of "45" gives a 45-second timer. A value of "abc" is logged as invalid and gives
		/// 30 seconds. A missing key, or no current service, gives 30 seconds with nothing logged.
		/// </summary>
		private TimeSpan GetTimerConfiguration()
		{
			TimeSpan interval = new TimeSpan(0, 0, 30);
			if (SeltetecServiceManager.CurrentService == null)
			{
				return interval;
			}

			Dictionary<string, string> config = SeltetecServiceManager.CurrentService.Configuration;
			if (config.ContainsKey(timerConfigKey))
			{
				string val = config[timerConfigKey];
				int secondsval;
				if (int.TryParse(val, out secondsval))
				{
					return new TimeSpan(0, 0, secondsval);
				}
				else
				{
					AuditLogger.Instance.LogException(Guid.NewGuid(), new SeltetecError("Invalid Configuration Data supplied for " + timerConfigKey + ".  Value '" + val + "' cannot be converted to integer.  Using default of " + interval.TotalSeconds + " seconds.", null, SeltetecErrorCategory.System, 0));
				}
			}
			return interval;
		}

		public void Flush()
		{
			// Flush replaces the callback lists and timers, so all subscribers are removed; the
			// old timers are disposed first.
			if (cacheRefreshTimer != null)
			{
				cacheRefreshTimer.Dispose();
			}
			if (usageRefreshTimer != null)
			{
				usageRefreshTimer.Dispose();
			}
			Initialize();
		}

		/// <summary>
		/// After this the lists are null; only a later Flush, through Initialize, creates new lists
		/// and timers.
		/// </summary>
		public void Shutdown()
		{
			if (cacheRefreshTimer != null)
			{
				cacheRefreshTimer.Dispose();
			}
			if (usageRefreshTimer != null)
			{
				usageRefreshTimer.Dispose();
			}
			if (cacheRefreshList != null)
			{
				cacheRefreshList.Clear();
				cacheRefreshList = null;
			}
			if (usageStatsRefreshList != null)
			{
				usageStatsRefreshList.Clear();
				usageStatsRefreshList = null;
			}
		}

		/// <summary>
		/// Callback exceptions are already handled in ProcessTimerRefresh, so this catch only sees
		/// failures from the pass itself.
		/// </summary>
		private void ProcessCacheRefreshList(object state)
		{
			this.cacheLock.TryEnterReadLock(-1);
			try
			{
				// The early return still passes through the outer finally, so the read lock is
				// released.
				if (processingCacheList)
				{
					return;
				}
				processingCacheList = true;
				try
				{
					foreach (TimerCallback cb in cacheRefreshList)
					{
						ProcessTimerRefresh(cb);
					}
				}
				finally
				{
					processingCacheList = false;
				}
			}
			catch
			{
				// Prevents a thread exception on exit
			}
			finally
			{
				this.cacheLock.ExitReadLock();
			}
		}

		private void ProcessUsageStatsRefreshList(object state)
		{
			this.usageLock.TryEnterReadLock(-1);
			try
			{
				if (processingUsageStatsList)
				{
					return;
				}
				processingUsageStatsList = true;
				try
				{
					foreach (TimerCallback cb in usageStatsRefreshList)
					{
						ProcessTimerRefresh(cb);
					}
				}
				finally
				{
					processingUsageStatsList = false;
				}
			}
			catch
			{
				// Prevents a thread exception on exit
			}
			finally
			{
				this.usageLock.ExitReadLock();
			}
		}

		/// <summary>
		/// The callback gets null state. Its exception is wrapped and logged under a new Guid, so
		/// one failing subscriber does not stop the rest of the list.
		/// </summary>
		private void ProcessTimerRefresh(TimerCallback callback)
		{
			try
			{
				callback(null);
			}
			catch (Exception ex)
			{
				AuditLogger.Instance.LogException(Guid.NewGuid(), new Exception("Unexpected error during timer refresh. " + ex.Message, ex));
			}
		}
	}
}
