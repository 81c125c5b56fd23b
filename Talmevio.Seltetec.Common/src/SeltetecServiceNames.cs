/*
 * Gathers the names of the services as string constants, each equal to its own identifier.
 */
namespace Talmevio.Seltetec.Common
{
	/// <summary>
	/// Being const, these values are compiled into calling assemblies, so changing one needs those
	/// callers rebuilt.
	/// </summary>
	public class SeltetecServiceNames
	{
		public const string Audit = "Audit";
		public const string AuditSearch = "AuditSearch";
		public const string AVAS = "AVAS";
		public const string Bap = "Bap";
		public const string DocumentDistribution = "DocumentDistribution";
		public const string DocumentRenderer = "DocumentRenderer";
		public const string Facade = "Facade";
		public const string FileImport = "FileImport";
		public const string JobExecution = "JobExecution";
		public const string JobScheduler = "JobScheduler";
		public const string NotificationData = "NotificationData";
		public const string NotificationEvents = "NotificationEvents";
		public const string Pal = "Pal";
	}
}
