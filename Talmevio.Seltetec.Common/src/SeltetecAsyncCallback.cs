/*
 *  This class exists to maintain thread context across asynchronous calls.
 */
using System;

namespace Talmevio.Seltetec.Common
{
	public class SeltetecAsyncCallback
	{
		public SeltetecAsyncCallback(AsyncCallback callback)
		{
			// Captures the message current on the constructing thread, so it can be restored later
			// on the thread that runs the callback.
			message = SeltetecMessage.Current;
			this.callback = callback;
		}

		public void Callback(IAsyncResult ar)
		{
			// A null capture leaves the callback thread's current message untouched.
			if( message != null )
				SeltetecMessage.Current = message;

			if (callback != null)
			{
                callback(ar);
			}
		}

		private SeltetecMessage message;
		private AsyncCallback callback;
	}
}
