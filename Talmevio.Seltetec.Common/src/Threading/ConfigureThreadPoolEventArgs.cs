/*
 * Carries a pool's name and its mutable configuration to ConfigureThreadPool handlers. A handler
 * sets Handled to stop later handlers from being called.
 */
namespace Talmevio.Seltetec.Common.Threading
{
	using System;

	public class ConfigureThreadPoolEventArgs : EventArgs
	{
		#region Properties
		public bool Handled { get; set; }
		public string ThreadPoolName { get; private set; }
		public ThreadPoolConfiguration Configuration { get; private set; }

		#endregion Properties

		#region Constructor 

		public ConfigureThreadPoolEventArgs (string threadPoolName, ThreadPoolConfiguration configuration)
		{
			ThreadPoolName = threadPoolName;
			Configuration = configuration;
		}
		#endregion Constructor
	} // End Class ConfigureThreadPoolEventArgs
}
