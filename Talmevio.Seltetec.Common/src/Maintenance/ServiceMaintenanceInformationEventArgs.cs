/*
 * Carries text that is already formatted for the Information event. The public setter lets
 * handlers replace it.
 */
using System;
namespace Talmevio.Seltetec.Common.Maintenance
{
    public class ServiceMaintenanceInformationEventArgs : EventArgs
    {
        public string Message { get; set; } 

        public ServiceMaintenanceInformationEventArgs(string message)
        {
            this.Message = message;
        }
    }
}
