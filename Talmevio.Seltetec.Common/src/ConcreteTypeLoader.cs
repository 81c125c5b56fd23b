using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Data;
using System.Reflection;
using Talmevio.Seltetec.Common.Id;

namespace Talmevio.Seltetec.Common
{
    /// <summary>
    /// Provides run-time type-loading capability.
    /// </summary>
    [DebuggerStepThrough]
    public class ConcreteTypeLoader: IConcreteTypeLoader
    {
        #region Constructors

        /// <summary>
        /// Constructs the concrete type loader.
        /// </summary>
        private ConcreteTypeLoader()
        {
            
        }

        #endregion

        #region Properties

        /// <summary>
        /// Creates the singleton for the concrete type loader.
        /// </summary>
        public static IConcreteTypeLoader Instance
        {
            get { return instance; }
        }
        private readonly static ConcreteTypeLoader instance = new ConcreteTypeLoader();

        #endregion

        #region IConcreteTypeLoader methods

        /// <summary>
        /// Returns a concrete type given for the given id and domain.
        /// Will attempt to load from the cache first...
        /// </summary>
        /// <param name="seltetecDomainId">domain to search for the cell from</param>
        /// <param name="typeId">type to return</param>
        /// <returns>concrete type</returns>
        public Type GetConcreteType(SeltetecId<int> seltetecDomainId, SeltetecId<Guid> typeId)
        {
            // The key combines domain and type id, so the same type id in two domains is cached
            // and loaded separately.
            string cacheKey = GetCacheKey(seltetecDomainId, typeId);

            // Loading runs inside the lock, so concurrent callers for any type wait for one
            // catalog query and assembly load to finish; a failed load throws before Add, leaving
            // nothing cached and the next call retries.
            lock (typesLock)  // multi-threaded access to concreteTypes
            {
                if (!concreteTypes.ContainsKey(cacheKey))
                    concreteTypes.Add(cacheKey, LoadType(seltetecDomainId, typeId));

                return concreteTypes[cacheKey];
            }
        }

        /// <summary>
        /// Creates a concrete object of the specified type for the given id and domain.
        /// </summary>
        /// <typeparam name="ConcreteType">the type the created object is cast to</typeparam>
        /// <param name="seltetecDomainId">domain to search for the cell from</param>
        /// <param name="typeId">type id to create</param>
        /// <returns>a new instance created with the parameterless constructor</returns>
        public ConcreteType CreateConcreteObject<ConcreteType>(SeltetecId<int> seltetecDomainId, SeltetecId<Guid> typeId)
        {
            // Requires a public parameterless constructor; otherwise GetConstructor returns null
            // and the call fails before Invoke.
            return (ConcreteType)GetConcreteType(seltetecDomainId, typeId).GetConstructor(Type.EmptyTypes).Invoke(new object[] { });
        }

        #endregion

        #region private methods

        /// <summary>
        /// Uses the classid, which is different from the typeid, to load the Type from the appropriate assembly.
        /// </summary>
        /// <param name="seltetecDomainId">domain to look for the cell</param>
        /// <param name="typeID">typeid of the cell that should be instantiated.</param>
        /// <returns>an object that represents a handle to the type.</returns>
        private Type LoadType(SeltetecId<int> seltetecDomainId, SeltetecId<Guid> typeID)
        {
            // The catalog connection is per domain and is reused by GetAssembly, so it must stay
            // open until the type is resolved.
            using (var catalogConnection = SeltetecDomainManager.Instance.GetCatalogConnection(seltetecDomainId))
            {
                using (var command = catalogConnection.CreateCommand())
                {
                    command.CommandText = "SELECT assyid, classtype FROM sc_assembly_class WHERE assyclassid = @typeID";
                    typeID.Bind(command, "@typeID");

                    SeltetecId<Guid> assemblyId;
                    string type; 
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        // Only the first matching row is used; no row means the type id is unknown
                        // in this domain and the call throws.
                        if (reader.Read())
                        {
                            assemblyId = new SeltetecId<Guid>(reader["assyid"]);
                            type = (string) reader["classtype"];
                        }
                        else
                            throw new Exception("Type loader could not resolve assembly_class " + typeID + ".");
                    }

                    // Assembly.GetType returns null rather than throwing when the name is absent,
                    // hence the explicit check below.
                    Type loadedType = GetAssembly(seltetecDomainId, assemblyId, catalogConnection).GetType(type);
                    if (loadedType == null)
                        throw new Exception("Type loader could not load type '" + type + "' from assembly.");

                    return loadedType;
                }
            }
        }

        /// <summary>
        /// Returns the assembly with the given id, loading it once per domain.
        /// </summary>
        /// <param name="seltetecDomainId">the domain to find the assembly in</param>
        /// <param name="assemblyId">the id of the assembly</param>
        /// <param name="connection">a connection to the database</param>
        /// <returns>a reference to the assembly</returns>
        private Assembly GetAssembly(SeltetecId<int> seltetecDomainId, SeltetecId<Guid> assemblyId, IDbConnection connection)
        {
            // Assemblies are cached per domain as well, keyed the same way as types, so several
            // types from one assembly share one load.
            string cacheKey = GetCacheKey(seltetecDomainId, assemblyId);

            // This lock is taken while typesLock is already held by GetConcreteType, so the order
            // is always types then assemblies.
            lock (assembliesLock)  // multi-threaded access to loadedAssemblies
            {
                if (!loadedAssemblies.ContainsKey(cacheKey))
                    loadedAssemblies.Add(cacheKey, LoadAssembly(assemblyId, connection));

                return loadedAssemblies[cacheKey];
            }
        }

        /// <summary>
        /// Loads the assembly recorded in the catalog under the given id.
        /// </summary>
        /// <param name="connection">database connection used to search</param>
        /// <param name="assemblyID">assembly which will contain the given type</param>
        /// <returns>the loaded assembly</returns>
        [DebuggerStepThrough]
        static private Assembly LoadAssembly(SeltetecId<Guid> assemblyID, IDbConnection connection)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = "SELECT assyname, assyvers, culture, publickey FROM sc_assembly WHERE assyid = @assyid";
                assemblyID.Bind(command, "@assyid");

                using (var reader = new SeltetecDataReader(command.ExecuteReader()))
                {
                    if (reader.Read())
                    {
                        string assemblyName = reader.GetString("assyname");
                        string assemblyVersionString = reader.GetString("assyvers");

                        if (assemblyVersionString == "")
                            return Assembly.Load(new AssemblyName { Name = assemblyName });

                        return Assembly.Load(string.Format("{0}, Version={1}, Culture={2}, PublicKeyToken={3}",
                                                       assemblyName,
                                                       assemblyVersionString,
                                                       reader.GetString("culture"),
                                                       reader.GetString("publickey")));
                    }
                    // Reached only when the catalog has no row for the assembly id.
                    throw new Exception("Type loader could not resolve assembly " + assemblyID + ".");
                }
            }
        }

        private static string GetCacheKey(SeltetecId<int> seltetecDomainId, SeltetecId<Guid> typeID)
        {
            // Uses the raw values, e.g. domain 3 and a guid give "3_" followed by the guid text.
            return string.Format("{0}_{1}",seltetecDomainId.Value, typeID.Value);
        }

        #endregion

        /// <summary>
        /// Entries are never removed, so a loaded type stays cached for the life of the process.
        /// </summary>
        private readonly Dictionary<string, Type> concreteTypes = new Dictionary<string, Type>();
        private readonly Dictionary<string, Assembly> loadedAssemblies = new Dictionary<string, Assembly>();

        private readonly object assembliesLock = new object();
        private readonly object typesLock = new object();
    }

}
