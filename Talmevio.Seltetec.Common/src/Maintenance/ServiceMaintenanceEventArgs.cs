/*
 * Empty payload for MaintenanceComplete, which is raised only after a whole queue finishes.
 */
using System;
namespace Talmevio.Seltetec.Common.Maintenance
{
    public class ServiceMaintenanceEventArgs: EventArgs
    {
        public ServiceMaintenanceEventArgs()
        {
        }
    }
}
