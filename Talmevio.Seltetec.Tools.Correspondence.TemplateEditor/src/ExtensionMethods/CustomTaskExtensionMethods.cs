using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Talmevio.Seltetec.Facade.Interface.Client.Async;
using Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.Properties;

namespace Talmevio.Seltetec.Tools.Correspondence.TemplateEditor.ExtensionMethods
{
    /// <summary>
    /// ShowWaitAfter with a message: if the task is still running after the delay, a small wait
    /// window shows the message until the task ends. The window opens through the invoker, else on
    /// the caller's thread through its synchronization context, or on a thread of its own when there
    /// is neither.
    /// </summary>
    public static class CustomTaskExtensionMethods
    {
        public static Task<T> ShowWaitAfter<T>(this Task<T> task, int milliseconds, string message, ISynchronizeInvoke invoker = null, CancellationTokenSource cancellationTokenSource = null)
        {
            var caller = SynchronizationContext.Current;
            return task.ShowWaitAfter(milliseconds, context => ShowWaitForm(context.Task, message, invoker, caller), cancellationTokenSource, null);
        }

        public static Task ShowWaitAfter(this Task task, int milliseconds, string message, ISynchronizeInvoke invoker = null, CancellationTokenSource cancellationTokenSource = null)
        {
            var caller = SynchronizationContext.Current;
            return task.ShowWaitAfter(milliseconds, context => ShowWaitForm(context.Task, message, invoker, caller), cancellationTokenSource, null);
        }

        private static void ShowWaitForm(Task task, string message, ISynchronizeInvoke invoker, SynchronizationContext caller)
        {
            Action show = () =>
            {
                // The invoker may run this only after the task has ended, when there is nothing to wait for.
                if (task.IsCompleted)
                {
                    return;
                }

                using (var form = new WaitForm(message))
                using (var poll = new System.Windows.Forms.Timer { Interval = 100 })
                {
                    // The window looks for the task's end on every tick, so it closes even when the
                    // task ends first, or while a dialog opened after it is still up.
                    poll.Tick += (sender, e) =>
                    {
                        if (task.IsCompleted)
                        {
                            form.Close();
                        }
                    };
                    poll.Start();
                    form.ShowDialog();
                }
            };

            if (invoker != null)
            {
                invoker.BeginInvoke(show, null);
            }
            else if (caller != null && caller.GetType() != typeof(SynchronizationContext))
            {
                // A context of its own type posts to its thread; the base type posts to the pool.
                caller.Post(state => show(), null);
            }
            else
            {
                var thread = new Thread(() => show());
                thread.SetApartmentState(ApartmentState.STA);
                thread.IsBackground = true;
                thread.Start();
            }
        }

        private class WaitForm : Form
        {
            public WaitForm(string message)
            {
                Text = "PensionGold";
                FormBorderStyle = FormBorderStyle.FixedDialog;
                ControlBox = false;
                ShowInTaskbar = false;
                StartPosition = FormStartPosition.CenterScreen;
                AutoSize = true;
                AutoSizeMode = AutoSizeMode.GrowAndShrink;
                Padding = new Padding(12);
                var panel = new FlowLayoutPanel { AutoSize = true, WrapContents = false };
                panel.Controls.Add(new PictureBox { Image = Resources.hourglass, SizeMode = PictureBoxSizeMode.AutoSize });
                panel.Controls.Add(new Label { Text = message, AutoSize = true, Anchor = AnchorStyles.Left, Font = new Font(Font.FontFamily, 10f) });
                Controls.Add(panel);
            }
        }
    }
}
