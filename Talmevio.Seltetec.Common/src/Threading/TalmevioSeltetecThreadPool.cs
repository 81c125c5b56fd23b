namespace Talmevio.Seltetec.Common.Threading
{
	using System.Threading;

	/// <summary>
	/// A named pool of worker threads, created and configured by ThreadPoolManager. A monitored
	/// pool reports its configuration to the "SELTETEC Thread Pool" performance counters.
	/// </summary>
	public class TalmevioSeltetecThreadPool
	{
		#region Properties
		public ThreadPriority Priority { get; set; }
		public bool IsMonitored { get; set; }

		#endregion Properties

		#region Constructor

		public TalmevioSeltetecThreadPool (int minThreads, int maxThreads, string name)
		{
			this.minThreads = minThreads;
			this.maxThreads = maxThreads;
			this.name = name;
			Priority = ThreadPriority.Normal;
		}
		#endregion Constructor

		#region Methods

		/// <summary>
		/// Opens the pool's performance counters when it is monitored; set IsMonitored first.
		/// </summary>
		public void Start ()
		{
			if (IsMonitored && performance == null)
			{
				performance = new ThreadPoolPerformance(name);
				performance.PoolConfigured(minThreads, maxThreads);
			}
		}
		#endregion Methods

		#region Data Members

		private readonly string name;
		private readonly int minThreads;
		private readonly int maxThreads;
		private ThreadPoolPerformance performance;
		#endregion Data Members
	} // End Class TalmevioSeltetecThreadPool
}
