/*
 * Hands out the trace and exception logging adapters. Each one is created on first access and
 * reused afterwards.
 */
namespace Talmevio.Seltetec.Common.Services
{
    public class SeltetecServiceUtilities : ISeltetecServiceUtilities
    {
        #region ISeltetecServiceUtilities Members

        private ISeltetecLogTrace logTrace;
        public ISeltetecLogTrace LogTrace
        {
            get
            {
                // There is no lock, so two threads reading at once may each create an adapter. The
                // adapter classes have no fields, so either instance behaves the same.
                if (logTrace == null)
                {
                    logTrace = new SeltetecLogTrace();
                }
                return logTrace;
            }
        }

        private ISeltetecLogException logException;
        public ISeltetecLogException LogException
        {
            get
            {
                if (logException == null)
                {
                    logException = new SeltetecLogException();
                }
                return logException;
            }
        }
        #endregion
    }
}
