// Stand-in for what Word's user interface thread gives the add-in: a single-threaded apartment that runs
// queued work while it blocks in a wait.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace WordHost.Shell
{
    /// <summary>
    /// The synchronization context of Word's user interface thread, the one that creates it: posts run in
    /// its message loops, and also while it blocks in a wait, as an STA thread pumps while it waits. Mono
    /// 6.8's HTTP stack resumes its own async steps through the caller's context, so a synchronous Facade
    /// call made on this thread would wait for itself until it timed out: those steps, which need no
    /// thread of the caller's, run on the pool.
    /// </summary>
    public class WordThreadContext : SynchronizationContext
    {
        private readonly ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>> posts = new ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>>();
        private readonly Control messages = new Control();

        private WordThreadContext()
        {
            messages.CreateControl();
            SetWaitNotificationRequired();
        }

        /// <summary>
        /// Makes the calling thread Word's user interface thread, once. Mono's Windows Forms would
        /// otherwise put its own context in place of any other when a control is made.
        /// </summary>
        public static void Install()
        {
            WindowsFormsSynchronizationContext.AutoInstall = false;
            if (!(Current is WordThreadContext))
            {
                SetSynchronizationContext(new WordThreadContext());
            }
        }

        public override SynchronizationContext CreateCopy() => this;

        public override void Post(SendOrPostCallback callback, object state)
        {
            if (IsHttpStackStep(state))
            {
                ThreadPool.QueueUserWorkItem(_ => callback(state));
                return;
            }

            posts.Enqueue(new KeyValuePair<SendOrPostCallback, object>(callback, state));
            messages.BeginInvoke((Action)RunPosts);
        }

        public override void Send(SendOrPostCallback callback, object state)
        {
            if (messages.InvokeRequired)
            {
                messages.Invoke(callback, state);
            }
            else
            {
                callback(state);
            }
        }

        /// <summary>
        /// Whether the post resumes an async method of System.dll, where Mono's HTTP stack is.
        /// </summary>
        private static bool IsHttpStackStep(object state)
        {
            object runner = (state as Delegate)?.Target;
            object stateMachine = runner?.GetType().GetField("m_stateMachine", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(runner);
            return stateMachine?.GetType().Assembly == typeof(HttpWebRequest).Assembly;
        }

        private void RunPosts()
        {
            while (posts.TryDequeue(out var post))
            {
                post.Key(post.Value);
            }
        }

        public override int Wait(IntPtr[] waitHandles, bool waitAll, int millisecondsTimeout)
        {
            var stopwatch = Stopwatch.StartNew();
            int result;
            while ((result = WaitHelper(waitHandles, waitAll, 10)) == 0x102 && (millisecondsTimeout < 0 || stopwatch.ElapsedMilliseconds < millisecondsTimeout))
            {
                RunPosts();
            }

            return result;
        }
    }
}
