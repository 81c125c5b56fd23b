/*
 * Wraps an audit request with its event type, priority, label and context properties so that the
 * whole object can be sent through MSMQ. AddContext merges context entries in, and ToMsmqMessage
 * hands the wrapper to a formatter as the message body.
 */
using System;
using System.Collections.Generic;

using System.Messaging;

using Talmevio.Seltetec.Audit.Common.MessageBody;

namespace Talmevio.Seltetec.Audit.Common
{
	/// <summary>
	/// Wrapper class for conveying a request
	/// </summary>
	[Serializable]
	public class SeltetecAuditMessage
	{
		#region Constructors
		public SeltetecAuditMessage(SeltetecAuditEventTypeEnum eventType, MessagePriority priority, Talmevio.Seltetec.Audit.Common.MessageBody.SeltetecAuditRequest body, Dictionary<string, string> contextProperties)
		{
			this.eventType = eventType;
			this.priority = priority;
			this.request = body;
			this.label = string.Empty;
			// A null argument is replaced by a new empty dictionary. Otherwise the caller's own
			// dictionary is kept, so later AddContext calls change it too.
			if (contextProperties == null)
			{
				contextProperties = new Dictionary<string, string>();
			}
            this.contextProperties = contextProperties;
		}

		public SeltetecAuditMessage(SeltetecAuditEventTypeEnum eventType, MessagePriority priority, Talmevio.Seltetec.Audit.Common.MessageBody.SeltetecAuditRequest body)
		{
			this.eventType = eventType;
			this.priority = priority;
			this.request = body;
			this.label = string.Empty;
			this.contextProperties = new Dictionary<string, string>();
		}
		#endregion

		#region properties
		public SeltetecAuditEventTypeEnum EventType
		{
			get { return eventType; }
			set { eventType = value; }
		}

		public MessagePriority Priority
		{
			get { return priority; }
			set { priority = value; }
		}

		public Talmevio.Seltetec.Audit.Common.MessageBody.SeltetecAuditRequest Request
		{
			get { return request; }
			set { request = value; }
		}

		public string Label
		{
			get { return label; }
			set { label = value; }
		}

		public Dictionary<string, string> ContextProperties
		{
			get { return contextProperties; }
			protected set
			{
				// Rejecting null keeps AddContext from failing on a missing dictionary.
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				contextProperties = value;
			}
		}
		#endregion properties

		private SeltetecAuditEventTypeEnum eventType;
		private MessagePriority priority;
		private Talmevio.Seltetec.Audit.Common.MessageBody.SeltetecAuditRequest request;
		private string label;
		private Dictionary<string, string> contextProperties;


		#region methods
		/// <summary>
		/// A later value replaces an earlier one for the same key: adding "User"="a" and then
		/// "User"="b" leaves "b".
		/// </summary>
		public void AddContext(string contextKey, string contextValue)
		{
			if (contextProperties.ContainsKey(contextKey))
			{
				contextProperties[contextKey] = contextValue;
			}
			else
			{
				contextProperties.Add(contextKey, contextValue);
			}
		}

		public void AddContext(Dictionary<string, string> contextProperties)
		{
			foreach (KeyValuePair<string, string> context in contextProperties)
			{
				this.AddContext(context.Key, context.Value);
			}
		}

		/// <summary>
		/// The formatter turns the whole wrapper, request included, into the body. The MSMQ
		/// priority is fixed at Normal, so the Priority property travels only inside the body.
		/// </summary>
		public Message ToMsmqMessage(IMessageFormatter formatter)
		{

			Message message = new Message(this, formatter);
			message.Priority = MessagePriority.Normal; //Make sure message priority is not an issue

			// Both constructors set the label to an empty string, but it can be set to null
			// through the property, and then the MSMQ message label is left as it is.
			if (this.label != null)
			{
				message.Label = Label;
			}

			return message;
		}
		#endregion
	}
}
