/*
 * Keeps one static flag: constructing a guard makes IsActive true, and disposing any guard
 * instance makes it false again.
 */
using System;

namespace Talmevio.Seltetec.Common
{
	public class ConstructorGuard: IDisposable
	{
		public ConstructorGuard()
        {
            instance = this;
        }

        public static bool IsActive
        {
            get { return (instance != null); }
        }

        public void Dispose()
        {
            instance = null;
        }

        private static ConstructorGuard instance;
    }
}
