using System;

namespace Talmevio.Seltetec.Audit.Common
{

	/// <summary>
	/// Represents high level seltetec system message types.
	/// </summary>
	public enum SeltetecAuditEventTypeEnum
	{
		/// <summary>
		/// Data modification events.
		/// </summary>
		DataAudit = 0,
		/// <summary>
		/// Business layer events
		/// </summary>
		BusinessEvent = 1,
		/// <summary>
		/// Notification scheduling events
		/// </summary>
		NotificationEvent = 2,
		/// <summary>
		/// Exception events
		/// </summary>
		ExceptionEvent = 3,
		/// <summary>
		/// Security related events.
		/// </summary>
		SecurityEvent = 4,
		/// <summary>
		/// Tracing events
		/// </summary>
		TraceEvent = 5,
		/// <summary>
		/// Metric events for MS Logging Application Block.
		/// </summary>
		MetricEvent = 6,
		/// <summary>
		/// Intercepted web service messages.
		/// </summary>
		MessageRecorderEvent = 7

	}

	/// <summary>
	/// Enumeration representing a possible value in the AuditLog's AuditLogType property
	/// </summary>
	public enum AuditLogTypeEnum
	{
		/// <summary>
		/// Audit Log is for Business Log purposes
		/// </summary>
		Business = 1,
		/// <summary>
		/// Audit log is for System Log purposes
		/// </summary>
		System = 2
	}


}
