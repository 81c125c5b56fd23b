/*
 * Keeps up to capacity key-value pairs and evicts the least recently used key when a new key would
 * exceed that limit. A Dictionary holds the values, and a LinkedList holds the keys in use order
 * with the newest first, so the list's tail is the entry to evict. Add and Get move a key to the
 * front. ContainsKey does not reorder but counts hits and misses, which feed HitRate and MissRate.
 * LinkedList.Remove(key) scans the list, so Add and Get take longer as the cache fills.
 */
using System.Collections.Generic;

namespace Talmevio.Seltetec.Common.Caching.Lightweight
{
    public class LruCache<K, V>
    {
        private LinkedList<K> cacheList;
        private Dictionary<K, V> cacheMap;
        private int capacity;
        private int totalGets;
        private int hits;

        public double HitRate
        {
            get
            {
                // Divides the hits counted by ContainsKey by the calls counted by Get; with no Get
                // calls it returns 0 instead of dividing by zero.
                return totalGets == 0 ? 0 : (double)hits / totalGets;
            }
        }

        private int misses;

        public double MissRate
        {
            get
            {
                return totalGets == 0 ? 0 : (double)misses / totalGets;
            }
        }

        public LruCache(int capacity)
        {
            this.capacity = capacity;
            cacheList = new LinkedList<K>();
            cacheMap = new Dictionary<K, V>(capacity);
        }

        private void RemoveOldest()
        {
            if (cacheList.Count > 0)
            {
                K oldest = cacheList.Last.Value;
                cacheMap.Remove(oldest);
                cacheList.RemoveLast();
            }
        }

        /// <summary>
        /// An existing key is unlinked first so it is never listed twice, and eviction happens only
        /// for a new key when the cache is full. With capacity 2 holding [B, A] (B newest), adding
        /// C evicts A and leaves [C, B].
        /// </summary>
        public void Add(K key, V value)
        {
            if (cacheMap.ContainsKey(key))
            {
                cacheList.Remove(key);
            }

            if (cacheList.Count >= capacity)
            {
                RemoveOldest();
            }

            cacheList.AddFirst(key);
            cacheMap[key] = value;
        }

        /// <summary>
        /// A hit moves the key to the front. An absent key throws KeyNotFoundException, so checking
        /// ContainsKey first avoids the exception.
        /// </summary>
        public V Get(K key)
        {
            totalGets++;

            if (cacheMap.ContainsKey(key))
            {
                V value = cacheMap[key];
                cacheList.Remove(key);
                cacheList.AddFirst(key);
                return value;
            }
            else
            {
                throw new KeyNotFoundException();
            }
        }

        public bool ContainsKey(K key)
        {
            bool containsKey = cacheMap.ContainsKey(key);

            if (containsKey)
            {
                hits++;
                return containsKey;
            }
            else
            {
                misses++;
                return containsKey;
            }
        }

        /// <summary>
        /// Empties both the list and the map but leaves the hit, miss and get counters unchanged.
        /// </summary>
        public void Clear()
        {
            cacheList.Clear();
            cacheMap.Clear();
        }
    }
}
