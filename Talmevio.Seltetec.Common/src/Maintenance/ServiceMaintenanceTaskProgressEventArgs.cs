/*
 * Progress payload from a task. A null PercentComplete makes the controller report the text
 * without a percentage.
 */
using System;

namespace Talmevio.Seltetec.Common.Maintenance
{
    public class ServiceMaintenanceTaskProgressEventArgs: EventArgs
    {
        public int? PercentComplete { get; private set; }
        public string Text { get; private set; }

        public ServiceMaintenanceTaskProgressEventArgs(string text, int? percentComplete)
        { 
            this.PercentComplete = percentComplete;
            this.Text = text;
        }
    }
}
