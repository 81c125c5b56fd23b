using System;
using Talmevio.Seltetec.Common.Id;

namespace Talmevio.Seltetec.Common.Caching
{
    /// <summary>
    /// Defines the behaviour required to store a key value pair in a cache.
    /// </summary>
    /// <remarks>
    /// This is used for the timestamp cache to allow fast checking of whether a contract has been changed
    /// without having to refer to the RDBMS.
    /// </remarks>
    /// <typeparam name="KeyType">The type used to identify the key part of the key-value pair.</typeparam>
    /// <typeparam name="ValueType">The type of value part, or 'contract'.</typeparam>
    public interface ISeltetecContractKeyValueCache<KeyType, ValueType> : IDisposable
    {
        /// <summary>
        /// The domain scopes the key, so the same key can map to different values in different
        /// domains.
        /// </summary>
        bool TryGetContractValue(SeltetecId<int> seltetecDomainId, KeyType key, out ValueType value);
        /// <summary>
        /// Drops all cached pairs, which forces fresh lookups.
        /// </summary>
        void Flush();
    }
}
