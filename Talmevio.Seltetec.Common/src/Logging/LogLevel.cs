/*
 * Logging levels used by ILoggingService.Level, each named level being one bit.
 */
namespace Talmevio.Seltetec.Common.Logging
{
	public enum LogLevel
	{
		None = 0,
		Error = 1,
		Warn = 2,
		Info = 4,
		Debug = 8,
		/// <summary>
		/// 15 equals 1|2|4|8, so it combines every level.
		/// </summary>
		All = 15
	}
}
