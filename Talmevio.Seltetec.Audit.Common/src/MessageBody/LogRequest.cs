using System;
using System.Collections.Generic;

namespace Talmevio.Seltetec.Audit.Common.MessageBody
{
	/// <summary>
	/// Base for all log requests: domain and user ids, client time stamp and name/value context.
	/// </summary>
	[Serializable]
	public class LogRequest : SeltetecAuditRequest
	{
        //These properties fit the parameters needed for a log method.  They are a logical and reasonable starting place for the API.
        private int seltetecDomainId; //foreign key to SELTETEC catalog for domain-logging requests
        private int seltetecUserId; //forgeign key to SELTETEC catalog for user-logging requests
        private DateTime timeStamp; //time log was generated on the client
        private Dictionary<string, string> contextProperties; //string to be logged as name value
        private string userName;

        #region Methods

        public LogRequest(Guid id, int seltetecDomainId, int seltetecUserId, Dictionary<string, string> contextProperties)
            : base(id)
        {
            this.seltetecDomainId = seltetecDomainId;
            this.seltetecUserId = seltetecUserId;
            // A null context becomes an empty dictionary, so subclasses can enumerate it without a
            // null check.
            if (contextProperties == null)
            {
                this.contextProperties = new Dictionary<string, string>();
            }
            else
            {
                this.contextProperties = contextProperties;
            }
        }
        #endregion Methods

        #region Properties
        public int SeltetecDomainId
        {
            get { return seltetecDomainId; }
            set {this.seltetecDomainId = value;}
        }

        public int SeltetecUserId
        {
            get{return seltetecUserId;}
            set {this.seltetecUserId = value;}
        }
	
        public DateTime TimeStamp
        {
            get{return timeStamp;}
            set {this.timeStamp = value;}
        }
	
        public Dictionary<string, string> ContextProperties
        {
            get{return contextProperties;}
            set {this.contextProperties = value;}
        }
        #endregion Properties

        #region ICanBeAbandoned Members
        /// <summary>
        /// contextCacheType must expose a static ContainsKey that accepts a Guid; it is called
        /// through reflection with no instance.
        /// </summary>
        public override bool CanProcess(Type contextCacheType)
        {
            //if id = guid.empty, no context was supplied in the source code (System.Guid.empty)
            if (this.ID == Guid.Empty)
            {
                return true;
            }

            //context was supplied, check the context cache for the context
            bool retVal = (bool)contextCacheType.InvokeMember("ContainsKey",
                System.Reflection.BindingFlags.InvokeMethod, null, contextCacheType, new object[] { (this.ID) });
            return retVal;
        }

        public override string AbandonedMessageText()
        {
            return "Log request wait time expired: ID=" + this.ID.ToString()
                + " cannot be located in the context cache."
                ;
        }
        #endregion

        /// <summary>
        /// If a LogRequest class is going dest to the database get/insert 'stored procs', we need to let the Comparer know what type of request it is.
        /// </summary>
        public virtual AuditLogTypeEnum AuditLogType
        {
            get
            {
                return AuditLogTypeEnum.Business;
            }
        }

        public virtual string Action
        {
            get
            {
                return string.Empty;
            }
        }

        public virtual string Category
        {
            get
            {
                return string.Empty;
            }
        }

        public virtual string LogXml
        {
            get
            {
                return string.Empty;
            }
        }

        public string UserName
        {
            get { return userName; }
            set { this.userName = value; }
        }
	}
}
