using System;

namespace Talmevio.Seltetec.Common.Time
{
	/// <summary>
	/// Interface for system clock.  This allows us to mock it
	/// when we don't want to rely on a real system clock.
	/// </summary>
	public interface ISystemClock
	{
		/// <summary>
		/// Get the date and time of the system.
		/// </summary>
		DateTime Now { get; }
	}
}
