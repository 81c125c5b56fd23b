/*
 * Controller for a service with no maintenance work. IsMaintenanceRequired returns false without
 * reading configuration, no tasks are queued, and there is no modes enum.
 */
using System;
using System.Collections.Generic;

namespace Talmevio.Seltetec.Common.Maintenance
{
    public class NoMaintenanceController: ServiceMaintenanceController
    {
        public override Type MaintenanceModesEnumType { get { return null; } }

        public override bool IsMaintenanceRequired()
        {
            return false;
        }

        public override void PopulateTaskQueue(Queue<ServiceMaintenanceTask> taskQueue, Enum maintenanceMode)
        {
            return;
        }
    }
}
