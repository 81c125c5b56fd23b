/*
 * Caches every row of mc_external_service as an ExternalService keyed by name, loading them when
 * the manager class is first used and again on Reset. Callers look services up by name or id. A
 * caller may also mark one service as current, and it stays in a static field until replaced. The
 * service names known in code sit beside it as constants.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.Xml;

namespace Talmevio.Seltetec.Common
{
    public class ExternalServiceNames
    {
        public const string AgilePoint = "AgilePoint";
        public const string EDM = "EDM";
    }

	/// <summary>
	/// Internal manager class to keep track of services
	/// </summary>
	public static class ExternalServiceManager
	{
		private static Dictionary<string, ExternalService> extServices;
		private static ExternalService currentService;

		/// <summary>
		/// An exception from Load here surfaces as a TypeInitializationException and leaves the
		/// class unusable for the rest of the process.
		/// </summary>
		static ExternalServiceManager()
		{
			extServices = new Dictionary<string, ExternalService>();
			currentService = null;
			Load();
		}
		
		/// <summary>
		/// The dictionary is emptied before reloading, so a failing Load leaves only the rows read
		/// so far. currentService is not cleared and still refers to the object from before the
		/// reload.
		/// </summary>
		public static void Reset()
		{
			extServices.Clear();
			Load();
		}

		private static void Load()
		{
			string mcConnectionString = GetMetacatalogConnectionString();

			try
			{
				using (IDbConnection conn = new SqlConnection(mcConnectionString))
				{
					conn.Open();

					using (IDbCommand cmd = conn.CreateCommand())
					{
						cmd.CommandText = "SELECT * FROM mc_external_service";
						cmd.CommandType = CommandType.Text;
						using (ISeltetecDataReader reader = new SeltetecDataReader(cmd.ExecuteReader()))
						{
							while (reader.Read())
							{
								string configXml = reader.GetString("config");

								XmlDocument config = new XmlDocument();
								// A null or empty config column leaves an empty XmlDocument with
								// no root element rather than a null Configuration.
								if (! string.IsNullOrEmpty(configXml))
									config.LoadXml(configXml);

								string serviceName = reader.GetString("name");

								// Dictionary.Add throws on a repeated name and the catch below
								// turns that into an ApplicationException, so names must be unique
								// in the table.
								extServices.Add(serviceName, new ExternalService() {
									ExternalServiceId = reader.GetInt("extsvcid"),
									Name = serviceName,
                                    EndPoint = reader.GetString("endpoint"),
                                    UserId = reader.GetString("userid"),
                                    Password = reader.GetString("password"),
									Configuration = config
                                });
							}
						}
                    }
				}
			}
			catch(Exception e)
			{
				throw new ApplicationException("Error Reading Metacatalog Database", e);
			}

		}

        private static string GetMetacatalogConnectionString()
        {
            return Talmevio.Seltetec.Common.Configuration.BootstrapSettings.Instance.ConnectionString;
        }

		public static void SetCurrentService(string serviceName)
		{
			currentService = GetService(serviceName);
		}

		public static int CurrentServiceID
		{
			get
			{
                if (currentService == null)
                    return -1;
                else
					return currentService.ExternalServiceId;
			}
		}

		public static ExternalService CurrentService
		{
			get
			{
				return currentService;
			}
		}

		public static int Count
		{
			get
			{
				return extServices.Count;
			}
		}

		public static ExternalService GetService(string name)
		{
			if(!extServices.ContainsKey(name))
			{
				throw new ArgumentOutOfRangeException("name", string.Format("Invalid External Service Name, \"{0}\".", name));
			}

			return extServices[name];
		}

		public static ExternalService GetService(int id)
		{
			// Scans the cached services in turn and returns the first one whose id matches.
			foreach(ExternalService service in extServices.Values)
			{
				if(service.ExternalServiceId == id)
				{
					return service;
				}
			}
			throw new ArgumentOutOfRangeException("id", string.Format("Invalid External Service ID, \"{0}\".", id));
		}

		public static int GetServiceId(string name)
		{
			return GetService(name).ExternalServiceId;
		}

		public static IEnumerable<ExternalService> Services
		{
			get
			{
				return extServices.Values;
			}
		}


	}
}
