using System.Messaging;
using Talmevio.Seltetec.Audit.Common;

namespace Talmevio.Seltetec.Audit.Agent
{
	/// <summary>
	/// Posts audit messages to the configured message queue.
	/// </summary>
	internal class MessageProcessor
	{
		/// <summary>
		/// The queue of log entries
		/// </summary>
		static MessageQueue loggerQueue;

		/// <summary>
		/// Add an SeltetecAuditMessage to the log
		/// </summary>
		/// <param name="auditMessage"></param>
		public static void PostMessage(SeltetecAuditMessage auditMessage)
		{
			// validate the queue name
			if (loggerQueue == null || loggerQueue.Path != SeltetecAuditConfiguration.Instance.MessageQueuePath)
			{
				// instantiate the message queue
				SetQueueName(SeltetecAuditConfiguration.Instance.MessageQueuePath);
			}

			// send the message
			loggerQueue.Send(auditMessage.ToMsmqMessage(loggerQueue.Formatter));
		}

		/// <summary>
		/// Set the queue name
		/// </summary>
		/// <param name="queueName"></param>
		public static void SetQueueName(string queueName)
		{
			// instantiate the message queue
			loggerQueue = new MessageQueue(queueName);

			// and use binary as the message formatter
			loggerQueue.Formatter = new BinaryMessageFormatter();
		}
	}
}
