/*
 * Carries the task whose Execute threw, together with the exception, for the Error event raised by
 * the controller's OnTaskFailure.
 */
using System;
namespace Talmevio.Seltetec.Common.Maintenance
{
    public class ServiceMaintenanceErrorEventArgs: EventArgs
    {
        public Exception Exception { get; private set; }
        public ServiceMaintenanceTask Task { get; private set; }

        public ServiceMaintenanceErrorEventArgs(ServiceMaintenanceTask task, Exception failure)
        {
            this.Exception = failure;
            this.Task = task;
        }
    }
}
