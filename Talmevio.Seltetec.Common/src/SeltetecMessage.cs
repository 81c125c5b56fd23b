using System;

namespace Talmevio.Seltetec.Common
{
	/// <summary>
	/// The message a thread is working on. Each thread has its own current message;
	/// SeltetecAsyncCallback carries it over to the thread that runs a callback.
	/// </summary>
	public class SeltetecMessage
	{
		[ThreadStatic]
		private static SeltetecMessage current;

		public static SeltetecMessage Current
		{
			get { return current; }
			set { current = value; }
		}
	}
}
