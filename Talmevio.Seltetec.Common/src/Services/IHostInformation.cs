using Talmevio.Seltetec.Common.Logging;

namespace Talmevio.Seltetec.Common.Services
{
	/// <summary>
	/// Contains product, company name, etc.
	/// </summary>
	public interface IHostInformation
	{
		/// <summary>
		/// Product names in long, short and internal forms.
		/// </summary>
		string ProductLongName { get; }

		string ProductShortName { get; }

		string ProductInternalName { get; }

		/// <summary>
		/// Company name as shown and as used under the registry.
		/// </summary>
		string CompanyName { get; }

		string RegistryCompanyName { get; }

		/// <summary>
		/// Registry roots for normal and group policy settings.
		/// </summary>
		string RegistryRoot { get; }

		string RegistryGroupPolicyRoot { get; }

		/// <summary>
		/// Initialize the host's logging
		/// </summary>
		void InitializeLog(ILogger logger);
	}
}
