/*
 * Built by the controller's mode setter with the previous and the new mode. The previous mode is
 * null when no mode has been set or loaded yet.
 */
using System;

namespace Talmevio.Seltetec.Common.Maintenance
{
    public class ServiceMaintenanceModeChangedEventArgs : EventArgs
    {
        Enum oldMaintenanceMode;
        Enum newMaintenanceMode;
        public ServiceMaintenanceModeChangedEventArgs(Enum oldValue, Enum newValue)
        {
            oldMaintenanceMode = oldValue;
            newMaintenanceMode = newValue;
        }
    }
}
