namespace Talmevio.Seltetec.Common.Time
{
	using System;

	/// <summary>
	/// Implementation of a system clock.
	/// </summary>
	public class SystemClock : ISystemClock
	{
		#region Methods


		/// <summary>
		/// returns the current system date and time.  Uses DateTime.Now to gather this from the system.
		/// </summary>
		public DateTime Now
		{
			get
			{
				// Local time, not UTC, so values follow the machine's time zone and daylight
				// saving shifts.
				return DateTime.Now;
			}
		}

		#endregion


	}

}
