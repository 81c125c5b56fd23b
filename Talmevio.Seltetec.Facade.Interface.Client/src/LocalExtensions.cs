/*
 * Adds typed lookups to a non-generic IDictionary: a present key's value is converted with
 * Convert.ChangeType, and a missing key yields the given default or default(T).
 */
using System;
using System.Collections;

namespace Talmevio.Seltetec.Facade.Interface.Client
{
    internal static class LocalExtensions
    {
        public static T Get<T>(this IDictionary dictionary, object key)
        {
            return dictionary.Get<T>(key, default(T));
        }

        public static T Get<T>(this IDictionary dictionary, object key, T defaultValue)
        {
            if (dictionary.Contains(key))
            {
                return (T)Convert.ChangeType(dictionary[key], typeof(T));
            }

            return defaultValue;
        }
    }
}
