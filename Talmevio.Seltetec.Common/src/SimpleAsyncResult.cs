/*
 * Implements IAsyncResult for an operation whose finisher calls Complete. That call marks the
 * result done, signals a wait handle created only on request, and then runs the callback. It never
 * reports synchronous completion.
 */
namespace Talmevio.Seltetec.Common
{
	using System;
	using System.Threading;

	public class SimpleAsyncResult : IAsyncResult
	{
		#region Data Members

		AsyncCallback callback;
		object state;
		bool isCompleted;
		ManualResetEvent callCompleteEvent;

		#endregion Data Members

		#region Constructor

		public SimpleAsyncResult(AsyncCallback callback, object state)
		{
			this.callback = callback;
			this.state = state;
		}

		#endregion Constructor

		#region Properties
		/// <summary>
		/// The flag and event are set under the same lock the wait-handle getter takes, so no
		/// waiter misses the signal. The callback runs after the lock is released, once for each
		/// call.
		/// </summary>
		public void Complete()
		{
			lock (this)
			{
				isCompleted = true;

				if (callCompleteEvent != null)
				{
					callCompleteEvent.Set();
				}
			}

			if (callback != null)
			{
				callback(this);
			}
		}

		public object AsyncState
		{
			get
			{
				return state;
			}
		}

		public bool CompletedSynchronously
		{
			get
			{
				return false;
			}
		}

		public bool IsCompleted
		{
			get
			{
				return isCompleted;
			}
		}

		public WaitHandle AsyncWaitHandle
		{
			get
			{
				lock (this)
				{
					if (callCompleteEvent == null)
					{
						// The handle starts signaled if Complete has already run, so a wait made
						// after completion returns at once.
						callCompleteEvent = new ManualResetEvent(isCompleted);
					}
					return callCompleteEvent;
				}
			}
		}

		#endregion Properties
	} // End Class SimpleAsyncResult
}
