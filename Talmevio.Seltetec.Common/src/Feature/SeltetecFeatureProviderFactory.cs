/*
 * Turns a feature name into an initialized provider object. It reads "<featureName>.Provider" from
 * the service configuration. It then looks that provider name up in the sc_feature_provider table
 * to get an external service id and an assembly class id. Finally it builds the provider through
 * ConcreteTypeLoader. It returns null when the configuration key is missing, no row matches, or
 * the class id is empty.
 */
using System;
using System.Data;

using Talmevio.Seltetec.Audit.Agent;
using Talmevio.Seltetec.Common.Id;
using Talmevio.Seltetec.Common.Logging;
using Talmevio.Seltetec.Common.Services;

namespace Talmevio.Seltetec.Common.Feature
{
    /// <summary>
    /// Provides a factory for creating ISeltetecFeatureProviders.
    /// </summary>
    public class SeltetecFeatureProviderFactory : ISeltetecFeatureProviderFactory
    { 
        #region ISeltetecFeatureProviderFactory Members

        public ISeltetecFeatureProvider GetFeatureProvider(ILoggingService loggingService, ISeltetecService service, string featureName)
        {
            // These are sentinels: assyID stays Empty and extSrvcID stays -1 when the query
            // returns no rows.
            SeltetecId<Guid> assyID = SeltetecId<Guid>.Empty;
            int extSrvcID = -1;

            if (service == null) throw new ArgumentNullException("service"); 
             
            // For example, featureName "Export" looks for the key "Export.Provider". A null
            // featureName concatenates as empty and gives ".Provider".
            if (service.Configuration.ContainsKey(string.Concat(featureName, ".Provider")) == false)
            {
                return null;
            }

            string providerName = service.Configuration[string.Concat(featureName, ".Provider")];
            using (IDbConnection conn = SeltetecDomainManager.Instance.GetCatalogConnection(SeltetecId<int>.Empty))
            { 
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "select p.extsvcid, p.assyclassid from sc_feature_provider p where p.providername = @providerName";
                    IDbDataParameter nameParam = cmd.CreateParameter();
                    nameParam.ParameterName = "@providerName";
                    // The provider name goes in as a command parameter and is not spliced into the
                    // SQL text.
                    nameParam.Value = providerName;
                    cmd.Parameters.Add(nameParam);
                    using (ISeltetecDataReader reader = new SeltetecDataReader(cmd.ExecuteReader()))
                    {
                        // If several rows match, the loop keeps the values from the last row read.
                        while (reader.Read())
                        {
                            extSrvcID = reader.GetInt("extsvcid");
                            assyID = reader.GetSeltetecId<Guid>("assyclassid");
                        }
                    }
                }
            }

            if (!assyID.Equals(SeltetecId<Guid>.Empty))
            {
                try
                {
                    ExternalService extService = null;
                    // A zero or negative id means no external service, and the provider is
                    // initialized with null for it.
                    if (extSrvcID > 0)
                    {
                        extService = ExternalServiceManager.GetService(extSrvcID);
                    }
                    ISeltetecFeatureProvider concreteProvider = ConcreteTypeLoader.Instance.CreateConcreteObject<ISeltetecFeatureProvider>(SeltetecId<int>.Empty, assyID);
                    // A null result from the loader skips Initialize and is returned as null.
                    if (concreteProvider != null)
                    {
                        concreteProvider.Initialize(extService, loggingService);
                    }
                    return concreteProvider;
                }
                catch (Exception ex)
                {
                    // A failure in the service lookup, creation or Initialize is wrapped with the
                    // provider name. It is written to the audit log under a new id and rethrown.
                    Exception failedToLoadConcrete = new Exception("An error occured loading the Feature Provider for (" + providerName + ").", ex);

                    AuditLogger.Instance.LogException(Guid.NewGuid(), failedToLoadConcrete);
                    throw failedToLoadConcrete;
                }
            }

            return null;
        }

        #endregion ISeltetecFeatureProviderFactory Members        
    }    
}
