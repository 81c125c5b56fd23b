using System;
using System.Security.Principal;

namespace Talmevio.Seltetec.Common.UserAccountControl
{
	public static class SeltetecUACHelper
	{
		/// <summary>
		/// Whether the current process runs with administrator rights.
		/// </summary>
		public static bool IsElevated()
		{
			using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
			{
				return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
			}
		}
	}
}
