/*
 * Base of the audit requests, holding the id that links a request to its context. CanProcess
 * returns true and the abandoned text is empty unless a subclass, such as LogRequest, overrides
 * them.
 */
using System;

namespace Talmevio.Seltetec.Audit.Common.MessageBody
{
	[Serializable]
	public class SeltetecAuditRequest
	{

        private Guid id; //Unique identifier to link the message to the context

		public SeltetecAuditRequest(Guid id)
		{
            this.id = id;
		}

        public Guid ID
        {
            get { return id; }
            set { id = value; }
        }

        #region ICanBeAbandoned Members

        public virtual bool CanProcess(Type contextCacheType)
        {
            return true;
        }

        public virtual string AbandonedMessageText()
        {
            return string.Empty;
        }

        #endregion
    }
}
