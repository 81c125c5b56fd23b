using System.Threading;
using System.Threading.Tasks;


namespace Talmevio.Seltetec.Facade.Interface.Client.Async
{
    public static class TaskExtensionMethods
    {
        public delegate void ShowWaitAction<T>(ShowWaitContext<T> context);
        public delegate void ShowWaitAction(ShowWaitContext context);

        /// <summary>
        /// After the specified number of milliseconds, if the task has not completed, invokes the specified action, which presumably will cause the progress
        /// window to open. If the wait time is zero, the action is invoked directly without attaching to the task.
        /// </summary>
        /// <typeparam name="T">The task result type</typeparam>
        public static Task<T> ShowWaitAfter<T>(this Task<T> task, int milliseconds,
            ShowWaitAction<T> showAction, CancellationTokenSource cancellationTokenSource, ICustomProgress<int> progress)
        {
            var context = new ShowWaitContext<T>()
            {
                Task = task,
                CancellationTokenSource = cancellationTokenSource,
                Progress = progress
            };

            // When the delay is zero, the action runs at once on the caller's thread, even if the
            // task has already completed.
            if (milliseconds == 0)
                showAction(context);
            else
            {
                // The timer callback runs on a thread-pool thread, so showAction must marshal any
                // UI work itself.
                var timer = new Timer(o =>
                {
                    // The action is skipped when the task has completed or been canceled, or when
                    // cancellation was requested. A null token source counts as not canceled.
                    if (!task.IsCompleted &&
                        !task.IsCanceled &&
                        (cancellationTokenSource == null ||
                         (cancellationTokenSource != null &&
                          !cancellationTokenSource.Token.IsCancellationRequested)))
                        showAction(context);

                    //Dispose (stop) the timer
                    var e = o as Timer;
                    // The state passed to this callback is the default null, so this cast yields
                    // null and the timer is never disposed here.
                    e?.Dispose();
                });
                // A period of -1 makes the timer fire only once, after the delay. The task is
                // returned unchanged, so callers can chain and await it.
                timer.Change(milliseconds, -1);
            }

            return task;
        }

        /// <summary>
        /// After the specified number of milliseconds, if the task has not completed, invokes the specified action, which presumably will cause the progress
        /// window to open. If the wait time is zero, the action is invoked directly without attaching to the task.
        /// </summary>
        public static Task ShowWaitAfter(this Task task, int milliseconds, ShowWaitAction showAction,
            CancellationTokenSource cancellationTokenSource, ICustomProgress<int> progress)
        {
            var context = new ShowWaitContext()
            {
                Task = task,
                CancellationTokenSource = cancellationTokenSource,
                Progress = progress
            };

            // A zero delay calls showAction synchronously without checking the task's state.
            if (milliseconds == 0)
                showAction(context);
            else
            {
                // The callback runs on a thread-pool thread. showAction must handle its own
                // dispatch to the UI.
                var timer = new Timer(o =>
                {
                    // The wait is shown only when the task is still running and no cancellation
                    // was requested.
                    if (!task.IsCompleted &&
                        !task.IsCanceled &&
                        (cancellationTokenSource == null ||
                         (cancellationTokenSource != null &&
                          !cancellationTokenSource.Token.IsCancellationRequested)))
                        showAction(context);

                    //Dispose (stop) the timer
                    var e = o as Timer;
                    // The timer state here is null, so this cast does not yield the timer.
                    e?.Dispose();
                });
                // This is a one-shot timer; a period of -1 disables repetition.
                timer.Change(milliseconds, -1);
            }

            return task;
        }
    }
}
