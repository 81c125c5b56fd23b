using System;
using Talmevio.Seltetec.Common.Version;

namespace Talmevio.Seltetec.Common.Services
{
	/// <summary>
	/// Provides details about the user, time,
	/// machine and so forth.
	/// </summary>
	public interface IRuntimeDetails
	{
		/// <summary>
		/// Version information of the running code, from the version namespace; the other members
		/// describe the machine, user, process and current time.
		/// </summary>
		IVersionInfo VersionInfo { get; }

		/// <summary>
		/// Gets the machine name
		/// </summary>
		string MachineName { get; }

		/// <summary>
		/// Gets the user domain name
		/// </summary>
		string UserDomainName { get; }

		/// <summary>
		/// Gets the user name
		/// </summary>
		string User { get; }

		/// <summary>
		/// Gets the current time
		/// </summary>
		DateTime CurrentTime { get; }

		/// <summary>
		/// Gets the OS version
		/// </summary>
		string OSVersion { get; }

		/// <summary>
		/// Gets whether this is 64 bit OS
		/// </summary>
		bool Is64BitOS { get; }

		/// <summary>
		/// Gets whether this is 64 bit process
		/// </summary>
		bool Is64BitProcess { get; }

		/// <summary>
		/// Gets the memory working set
		/// </summary>
		long MemoryWorkingSet { get; }
	}
}
