/*
 * Attaches a logging service to a WCF ServiceHostBase as an extension, so code holding the host
 * can fetch the service through LoggingService. Attach and Detach do nothing.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace Talmevio.Seltetec.Common.Logging.Log4Net
{
    public class LoggingExtension : IExtension<ServiceHostBase>
    {
        private ILoggingService loggingService = null;

        public LoggingExtension(ILoggingService logService)
        {
            if (logService == null)
            {
                throw new ArgumentNullException("logService");
            }
            loggingService = logService;
        }

        public ILoggingService LoggingService
        {
            get { return loggingService; }
        }

        public void Attach(ServiceHostBase owner)
        {
        }

        public void Detach(ServiceHostBase owner)
        {
        }
    }
}
