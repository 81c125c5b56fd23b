/*
 * Base for one unit of maintenance. MaintenanceMode is the flag the controller XORs out of the
 * pending mode after Execute returns. An exception from Execute ends the whole run. OnProgress
 * raises Progress for the controller to relay.
 */
using System;

namespace Talmevio.Seltetec.Common.Maintenance
{
    public abstract class ServiceMaintenanceTask
    {
        public event EventHandler<ServiceMaintenanceTaskProgressEventArgs> Progress;

        public abstract Enum MaintenanceMode { get; }

        public abstract void Execute();

        protected void OnProgress(string text, int? percentComplete)
        {
            if (this.Progress != null)
                this.Progress(this, new ServiceMaintenanceTaskProgressEventArgs(text, percentComplete));
        }
    }
}
