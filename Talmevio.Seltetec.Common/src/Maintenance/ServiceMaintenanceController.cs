/*
 * Runs a service's maintenance as a series of tasks on a thread-pool thread. Pending work is a
 * flags enum stored in the current service's "MaintenanceMode" configuration value.
 * IsMaintenanceRequired reads and caches that value on its first call. PerformMaintenance queues
 * one worker, which asks the subclass to fill a task queue for the current mode and then runs the
 * tasks in order. Each finished task's flag is XOR-ed out of the mode and written back to
 * configuration, so the stored value shrinks as work completes. Information, Error and
 * MaintenanceComplete are raised on the worker thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

using Talmevio.Seltetec.Audit.Common;


namespace Talmevio.Seltetec.Common.Maintenance
{
    public abstract class ServiceMaintenanceController
    {
        private const string maintenanceModeKey = "MaintenanceMode";

        /// <summary>
        /// Caches the answer from IsMaintenanceRequired. It is null until the first call; after
        /// that, configuration is never read again.
        /// </summary>
        private bool? maintenanceRequired;
        /// <summary>
        /// These flags are volatile because the worker reads them while other threads set them
        /// without a lock.
        /// </summary>
        private volatile bool stopRequested = false;
        private volatile bool isExecuting = false;
        private readonly object performLock = new object();
        private Enum currentMaintenanceMode;

        public abstract Type MaintenanceModesEnumType { get; }

        public abstract void PopulateTaskQueue(Queue<ServiceMaintenanceTask> taskQueue, Enum maintenanceMode);

        public event EventHandler<ServiceMaintenanceEventArgs> MaintenanceComplete;
        public event EventHandler<ServiceMaintenanceModeChangedEventArgs> ModeChanged;
        public event EventHandler<ServiceMaintenanceInformationEventArgs> Information;
        public event EventHandler<ServiceMaintenanceErrorEventArgs> Error;

        protected Enum MaintenanceMode
        {
            get
            {
                return currentMaintenanceMode;
            }
            // Every assignment saves the new mode's ToString() form to the current service's
            // configuration and raises ModeChanged. The value must not be null, since ToString is
            // called on it.
            private set
            {
                var oldValue = currentMaintenanceMode;
                currentMaintenanceMode = value;
                var service = SeltetecServiceManager.CurrentService;
                SeltetecServiceManager.SetServiceConfiguration(service, maintenanceModeKey, value.ToString());
                OnModeChanged(new ServiceMaintenanceModeChangedEventArgs(oldValue, value));
            }
        }

        /// <summary>
        /// Returns false for a zero mode, while a run is executing, or while a nonzero mode is
        /// still pending, so outstanding work is never overwritten. Otherwise the setter stores,
        /// saves and announces the mode, and the method returns true.
        /// </summary>
        public bool SetMaintenanceMode(Enum mode)
        {
            if (mode.CompareTo(Enum.ToObject(mode.GetType(), 0)) == 0)
                return false;

            // No current mode yet (IsMaintenanceRequired has not read it) means none is pending.
            if (isExecuting || (MaintenanceMode != null && MaintenanceMode.CompareTo(Enum.ToObject(MaintenanceMode.GetType(), 0)) != 0))
                return false;

            MaintenanceMode = mode;
            return true;
        }

        /// <summary>
        /// Keys are matched ignoring case, and the first match wins. No current service or no match
        /// returns "", which the parser turns into zero.
        /// </summary>
        string GetConfigurationValue(string key)
        {
            var service = SeltetecServiceManager.CurrentService;
            if (service != null)
            {
                foreach (string k in service.Configuration.Keys)
                    if (String.Compare(key, k, StringComparison.InvariantCultureIgnoreCase) == 0)
                        return service.Configuration[k];
            }
            return "";
        }

        /// <summary>
        /// This only clears the stop flag. The cached maintenanceRequired answer and the current
        /// mode are left as they are.
        /// </summary>
        public void Reset()
        {
            stopRequested = false;
        }

        /// <summary>
        /// The stop takes effect between tasks: the running task finishes, then ExecuteQueue
        /// dequeues no more. A worker that has not started yet returns at once.
        /// </summary>
        public void TerminateMaintenance()
        {
            stopRequested = true;
        }

        /// <summary>
        /// Example: mode 0111 with task flag 0010 gives 0101. XOR clears a bit only when it is set;
        /// a bit that is not set would be turned on.
        /// </summary>
        private static Enum XOr(Enum a, Enum b)
        {
            if (Enum.GetUnderlyingType(a.GetType()) != typeof(UInt64))
                return (Enum)Enum.ToObject(a.GetType(), Convert.ToInt32(a) ^ Convert.ToInt32(b));
            else
                return (Enum)Enum.ToObject(a.GetType(), Convert.ToUInt64(a) ^ Convert.ToUInt64(b));
        }

        public virtual bool IsMaintenanceRequired()
        {
            if(maintenanceRequired == null)
            { 
                // A mode already set through SetMaintenanceMode counts as required without reading
                // configuration.
                if (this.MaintenanceMode != null && !MaintenanceMode.Equals(Enum.ToObject(MaintenanceMode.GetType(), 0)))
                {
                    maintenanceRequired = true;
                }
                else
                {
                    maintenanceRequired = false;
                    var rawValue = GetConfigurationValue(ServiceMaintenanceController.maintenanceModeKey);
                    string[] errors = null;

                    // The field is assigned directly, so loading from configuration neither writes
                    // the value back nor raises ModeChanged.
                    this.currentMaintenanceMode = MaintenanceModeParser.ParseModeString(this.MaintenanceModesEnumType,
                                                                                        rawValue,
                                                                                        out errors);
                    
                    foreach (var error in errors)
                    {
                        // Each parse error becomes an event-log warning. The bad entries are
                        // dropped and the valid ones still count.
                        EventLogHelper.WriteLogEntry(error, EventLogEntryType.Warning);
                    }

                    maintenanceRequired = !currentMaintenanceMode.Equals(Enum.ToObject(currentMaintenanceMode.GetType(), 0));
                }
            }
            return maintenanceRequired.Value;
        }

        /// <summary>
        /// The isExecuting flag is set before the worker is queued, so a second call made before
        /// the worker starts returns without queuing another.
        /// </summary>
        public void PerformMaintenance()
        {
            // The lock makes the check and the set one step, so only one caller passes while
            // isExecuting is true.
            lock (performLock)
            {
                if (isExecuting)
                    return;
                isExecuting = true;
            }

            ThreadPool.QueueUserWorkItem(MaintenanceWorker);
        }

        private void MaintenanceWorker(object state)
        {
            // When a stop was requested before the worker ran, isExecuting is cleared so a later
            // PerformMaintenance can queue again. No events are raised.
            if (stopRequested)
            {
                isExecuting = false;
                return;
            }

            var taskQueue = new Queue<ServiceMaintenanceTask>();
            // The subclass builds tasks from the mode as it stands now. MaintenanceComplete is
            // raised only when the queue runs to empty.
            PopulateTaskQueue(taskQueue, MaintenanceMode);
            if (ExecuteQueue(taskQueue))
                OnMaintenanceComplete(new ServiceMaintenanceEventArgs());
        }

        //Returns whether or not queue completed successfully
        private bool ExecuteQueue(Queue<ServiceMaintenanceTask> maintenanceQueue)
        {
            isExecuting = true;
            // The loop ends when the queue is empty or a stop is requested. After a stop, the
            // remaining tasks stay undone and the method returns false.
            while (maintenanceQueue.Count > 0 &&
                   !stopRequested)
            {
                var task = maintenanceQueue.Dequeue();
                try
                {
                    // The handler is attached for each task and detached in finally, so only
                    // progress raised during that task's Execute is relayed.
                    task.Progress += OnTaskProgress;
                    OnInformation("Starting Maintenance task {0}", task.MaintenanceMode.ToString());
                    task.Execute();
                    // The mode is updated only after Execute returns, so a failed task keeps its
                    // flag in the stored mode.
                    MaintenanceMode = XOr(MaintenanceMode, task.MaintenanceMode);
                    OnInformation("Completed Maintenance task {0}", task.MaintenanceMode.ToString());
                }
                catch (Exception ex)
                {
                    // The first failure raises Error and abandons the rest of the queue.
                    OnTaskFailure(task, ex);
                    isExecuting = false;
                    return false;
                }
                finally
                {
                    task.Progress -= OnTaskProgress;
                }
            }
            isExecuting = false;
            // Example: with three tasks and a stop requested after the first, two tasks remain and
            // the method returns false.
            return maintenanceQueue.Count == 0;
        }

        void OnTaskProgress(object sender, ServiceMaintenanceTaskProgressEventArgs e)
        {
            // A null PercentComplete drops the percentage and relays only the task's flag and
            // text.
            if (e.PercentComplete.HasValue)
                OnInformation("Maintenance task {0}: {1} is now {2} percent complete.",
                              ((ServiceMaintenanceTask)sender).MaintenanceMode,
                              e.Text,
                              e.PercentComplete);
            else
                OnInformation("Maintenance task {0}: {1}",
                              ((ServiceMaintenanceTask)sender).MaintenanceMode,
                              e.Text);
        }

        protected virtual void OnTaskFailure(ServiceMaintenanceTask task, Exception ex)
        {
            if (this.Error != null)
                this.Error(this, new ServiceMaintenanceErrorEventArgs(task, ex));
        }

        /// <summary>
        /// The message goes through String.Format, so braces in its text must be doubled. The
        /// formatting is skipped when Information has no handlers.
        /// </summary>
        protected virtual void OnInformation(string message, params object[] args)
        {
            if (this.Information != null)
                Information(this, new ServiceMaintenanceInformationEventArgs(String.Format(message, args)));
        }

        protected virtual void OnMaintenanceComplete(ServiceMaintenanceEventArgs e)
        {
            if (this.MaintenanceComplete != null)
                this.MaintenanceComplete(this, e);
        }

        protected virtual void OnModeChanged(ServiceMaintenanceModeChangedEventArgs e)
        {
            if (this.ModeChanged != null)
                this.ModeChanged(this, e);
        }
    }
}
