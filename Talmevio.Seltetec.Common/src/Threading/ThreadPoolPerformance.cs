/*
 * Keeps five performance counters for one thread pool: configured minimum and maximum, current
 * threads, active threads and queue length. The constructor creates them when a current service
 * exists, logging and swallowing unauthorized-access, invalid-operation and Win32 exceptions so
 * that counting simply stays off. Each update method checks the flags, takes syncRoot and checks
 * again before touching a counter. Close sets the closed flag and removes the instances under that
 * same lock.
 */
namespace Talmevio.Seltetec.Common.Threading
{
	using System;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Runtime.CompilerServices;
	using Talmevio.Seltetec.Audit.Agent;

	/// <summary>
	/// Writes per-pool counters to the "SELTETEC Thread Pool" category. Every update is a no-op until
	/// the counters exist and again after Close.
	/// </summary>
	public class ThreadPoolPerformance
	{
		#region Constructors

		public ThreadPoolPerformance(string poolName)
		{
			try
			{
				// If CreateCounters throws, initialized stays false and every update is skipped.
				// Counters created before the failure remain assigned and are still released by
				// Close.
				initialized = CreateCounters(poolName);
			}
			catch (UnauthorizedAccessException unAuthEx)
			{
				LogExceptionEventHelper.LogException(
					new ApplicationException(
						"SELTETEC Thread Pool performance counters failed to initialize and will not be available.", unAuthEx));
			}
			catch (InvalidOperationException invalidOpEx)
			{
				LogExceptionEventHelper.LogException(
					new ApplicationException(
						"SELTETEC Thread Pool performance counter category does not exist or another failure occurred.", invalidOpEx));
			}
			catch (Win32Exception win32Ex)
			{
				LogExceptionEventHelper.LogException(
					new ApplicationException(
						"SELTETEC Thread Pool performance counters failed to initialize and will not be available.", win32Ex));
			}
		}
		#endregion Constructors

		#region Public Methods

		public void WorkRequestQueued()
		{
			// The check outside the lock avoids locking when counting is off. The repeat inside
			// catches a Close that ran while this thread waited, so a closed counter is never
			// changed.
			if (initialized && !closed)
			{
				lock (syncRoot)
				{
					if (initialized && !closed)
					{
						queueLength.Increment();
					}
				}
			}
		}

		public void WorkRequestDequeued()
		{
			if (initialized && !closed)
			{
				lock (syncRoot)
				{
					if (initialized && !closed)
					{
						queueLength.Decrement();
					}
				}
			}
		}

		public void ThreadCreated()
		{
			if (initialized && !closed)
			{
				lock (syncRoot)
				{
					if (initialized && !closed)
					{
						currentThreads.Increment();
					}
				}
			}
		}

		public void ThreadDestroyed()
		{
			if (initialized && !closed)
			{
				lock (syncRoot)
				{
					if (initialized && !closed)
					{
						currentThreads.Decrement();
					}
				}
			}
		}

		public void WorkRequestStarted()
		{
			if (initialized && !closed)
			{
				lock (syncRoot)
				{
					if (initialized && !closed)
					{
						activeThreads.Increment();
					}
				}
			}
		}

		public void WorkRequestCompleted()
		{
			if (initialized && !closed)
			{
				lock (syncRoot)
				{
					if (initialized && !closed)
					{
						activeThreads.Decrement();
					}
				}
			}
		}

		/// <summary>
		/// Synchronized locks the instance itself in addition to syncRoot.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void PoolConfigured(int configuredMinThreads, int configuredMaxThreads)
		{
			if (initialized && !closed)
			{
				lock (syncRoot)
				{
					if (initialized && !closed)
					{
						// RawValue overwrites rather than adjusts, so repeated calls leave the
						// latest configured bounds.
						minThreads.RawValue = configuredMinThreads;
						maxThreads.RawValue = configuredMaxThreads;
					}
				}
			}
		}
		#endregion Pubblic Methods

		#region Private Methods

		private void LogCreationFailure()
		{
			try
			{
				Talmevio.Seltetec.Audit.Common.EventLogHelper.WriteLogEntry(
							"User does not have sufficent privileges to create performance counters");
			}
			catch
			{
			}
		}

		private bool CreateCounters(string poolName)
		{
			// Without a current service there is no service name to build the instance name from,
			// so false is returned and no counters are made.
			if (SeltetecServiceManager.CurrentService == null)
			{
				// only in designer not during service startup
				return false;
			}

			// Instance names take the form service#pool, so the same pool name under different
			// services gets separate instances.
			string instanceName = string.Format(
				"{0}#{1}",
				SeltetecServiceManager.CurrentService.NTServiceName,
				poolName);

			// A name over 127 characters has its pool part replaced by a new GUID, which differs
			// on each construction.
			if (instanceName.Length > 127)
			{
				instanceName = string.Format(
					"{0}#{1}",
					SeltetecServiceManager.CurrentService.NTServiceName,
					Guid.NewGuid().ToString());

			}

			// Each counter is opened writable (readOnly false) and set to zero before any update
			// runs.
			minThreads = new PerformanceCounter
				(categoryName, "Configured Minimum Threads", instanceName, false);
			minThreads.RawValue = 0;

			maxThreads = new PerformanceCounter
				(categoryName, "Configured Maximum Threads", instanceName, false);
			maxThreads.RawValue = 0;

			currentThreads = new PerformanceCounter
				(categoryName, "Current Threads", instanceName, false);
			currentThreads.RawValue = 0;

			activeThreads = new PerformanceCounter
				(categoryName, "Active Threads", instanceName, false);
			activeThreads.RawValue = 0;

			queueLength = new PerformanceCounter
				(categoryName, "Queue Length", instanceName, false);
			queueLength.RawValue = 0;

			return true;
		}

		#endregion Private Methods

		#region Internal Members

		public void Close()
		{
			lock (syncRoot)
			{
				// Setting closed first, under syncRoot, means any update waiting on the lock sees
				// it and skips its counter.
				closed = true;

				// The null checks cover counters that were never created, as when the service was
				// absent or creation failed part way.
				if (minThreads != null)
				{
					minThreads.RemoveInstance();
					minThreads.Close();
				}

				if (maxThreads != null)
				{
					maxThreads.RemoveInstance();
					maxThreads.Close();
				}

				if (currentThreads != null)
				{
					currentThreads.RemoveInstance();
					currentThreads.Close();
				}

				if (activeThreads != null)
				{
					activeThreads.RemoveInstance();
					activeThreads.Close();
				}

				if (queueLength != null)
				{
					queueLength.RemoveInstance();
					queueLength.Close();
				}
			}
		}

		#endregion Internal Members

		#region Data Members

		const string categoryName = "SELTETEC Thread Pool";
		PerformanceCounter minThreads;
		PerformanceCounter maxThreads;
		PerformanceCounter currentThreads;
		PerformanceCounter activeThreads;
		PerformanceCounter queueLength;
		bool initialized;
		bool closed;

		object syncRoot = new object();

		#endregion Data Members
	} // End Class ThreadPoolPerformance
}
