/*
 * Holds the thread bounds, priority and monitoring flag used to build a pool. Instances are
 * mutable so name defaults and event handlers can adjust them in place.
 */
namespace Talmevio.Seltetec.Common.Threading
{
	using System.Threading;

	public class ThreadPoolConfiguration
	{
		#region Properties
		public int MinThreads { get; set; }
		public int MaxThreads { get; set; }
		public ThreadPriority ThreadPriority { get; set; }
		public bool IsMonitored { get; set; }

		#endregion Properties

		#region Constructor

		public ThreadPoolConfiguration (int minThreads, int maxThreads, ThreadPriority priority, bool isMonitored)
		{
			MinThreads = minThreads;
			MaxThreads = maxThreads;
			ThreadPriority = priority;
			IsMonitored = isMonitored;
		}
		#endregion Constructor
	} // End Class ThreadPoolConfiguration
}
