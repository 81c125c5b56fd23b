/*
 * Two dictionaries that keep each stored value's Parent pointing at the dictionary's own Parent:
 * one is typed by the parent class, the other uses object. Every insert path, the indexer setter
 * included, asks BeforeInsert, sets the value's Parent, stores the entry and raises AfterInsert.
 * Every remove path asks BeforeRemove, removes the entry, clears the value's Parent and raises
 * AfterRemove. The events carry the key, not the value. Insert events can carry a tag while remove
 * events never do, and a cancelled insert may throw while a cancelled remove only returns false.
 */
using System;
using System.Collections.Generic;

namespace Talmevio.Seltetec.Common
{
    /// <summary>
    /// ParentType must be a class, so default(ParentType) clears a value's Parent to null.
    /// </summary>
    public class ParentDictionary<ParentType, KeyType, ContainedType> : IDictionary<KeyType, ContainedType>,  IOwnable<ParentType>, ISeltetecCollectionEvents<KeyType>
        where ParentType : class
        where ContainedType : IOwnable<ParentType>
    {
        /// <summary>
        /// All four events carry the entry's key, not its value; by the time AfterRemove runs, that
        /// key no longer finds anything in the dictionary.
        /// </summary>
        public event SeltetecCollectionEventHandler<KeyType> AfterInsert;
        public event SeltetecCollectionEventHandler<KeyType> AfterRemove;
        public event SeltetecCollectionCancelEventHandler<KeyType> BeforeInsert;
        public event SeltetecCollectionCancelEventHandler<KeyType> BeforeRemove;

        /// <summary>
        /// Holds the entries; enumeration and the Keys and Values views read it directly.
        /// </summary>
        Dictionary<KeyType, ContainedType> internalCollection = new Dictionary<KeyType, ContainedType>();
        private ParentType parent = null;

        public ParentDictionary()
        {
        }

        #region IOwnedParent<ParentType> Members

        public ParentType Parent
        {
            get
            {
                return parent;
            }
            set
            {
                parent = value;
            }
        }

        #endregion

        #region ICollection<KeyValuePair> Members


        /// <summary>
        /// A duplicate key makes Dictionary.Add throw after BeforeInsert has run and the value's
        /// Parent has been set; AfterInsert is then not raised.
        /// </summary>
        public void Add(KeyValuePair<KeyType, ContainedType> item, object tag)
        {
            if (OnBeforeInsert(item.Key, tag))
            {
                item.Value.Parent = parent;
                internalCollection.Add(item.Key, item.Value);

                OnAfterInsert(item.Key, tag);
            }
        }

        /// <summary>
        /// Like the KeyValuePair overloads, this overload and the two-argument Add keyed form set
        /// the value's Parent.
        /// </summary>
        public void Add(KeyType key, ContainedType value, object tag)
        {
            // The tag goes to both insert events; with no handlers attached, the check returns
            // true and the add goes ahead.
            if (OnBeforeInsert(key, tag))
            {
                value.Parent = parent;
                internalCollection.Add(key, value);
                OnAfterInsert(key, tag);
            }
        }



        /// <summary>
        /// Same steps as the tagged KeyValuePair overload, with a null tag.
        /// </summary>
        public void Add(KeyValuePair<KeyType, ContainedType> item)
        {
            if (OnBeforeInsert(item.Key, null))
            {
                item.Value.Parent = parent;
                internalCollection.Add(item.Key, item.Value);

                OnAfterInsert(item.Key, null);
            }
        }

        public void Clear()
        {
            // Each key goes through Remove, so the remove events are raised and each value's Parent
            // is cleared; a removal that BeforeRemove cancels keeps its entry.
            foreach (KeyType key in new List<KeyType>(internalCollection.Keys))
            {
                // Removing through a copy of the keys avoids changing the dictionary while its own
                // key collection is being enumerated.
                Remove(key);
            }
        }

        public bool Contains(KeyValuePair<KeyType, ContainedType> item)
        {
            return internalCollection.ContainsKey(item.Key) && internalCollection.ContainsValue(item.Value);
        }

        public void CopyTo(KeyValuePair<KeyType, ContainedType>[] array, int arrayIndex)
        {
        }

        public int Count
        {
            get { return internalCollection.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }


        /// <summary>
        /// Example: with key 7 stored as value A, Remove(7, B) returns false without raising
        /// BeforeRemove, while Remove(7, A) raises both remove events and clears A's Parent.
        /// </summary>
        public bool Remove(KeyValuePair<KeyType, ContainedType> item)
        {
            bool success = false;

            // The entry is removed only when the stored value equals item.Value; the stored value
            // has its Parent cleared.
            ContainedType stored;
            // BeforeRemove is raised only after the key is found and its value matches under
            // EqualityComparer<ContainedType>.Default, because the && stops at the first false
            // test.
            if (internalCollection.TryGetValue(item.Key, out stored) && EqualityComparer<ContainedType>.Default.Equals(stored, item.Value) && OnBeforeRemove(item.Key))
            {
                success = internalCollection.Remove(item.Key);

                if (success)
                {
                    stored.Parent = default(ParentType);
                    OnAfterRemove(item.Key);
                }
            }

            return success;
        }


        #endregion

        #region IEnumerable<KeyValuePair> Members

        public IEnumerator<KeyValuePair<KeyType, ContainedType>> GetEnumerator()
        {
            return internalCollection.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return internalCollection.GetEnumerator();
        }

        #endregion


        #region IDictionary<KeyType,ContainedType> Members

        /// <summary>
        /// Called by IDictionary users and by collection initializers; behaves like the tagged
        /// overload with a null tag.
        /// </summary>
        public void Add(KeyType key, ContainedType value)
        {
            if (OnBeforeInsert(key, null))
            {
                value.Parent = parent;
                internalCollection.Add(key, value);
                OnAfterInsert(key, null);
            }
        }

        public bool ContainsKey(KeyType key)
        {
            return internalCollection.ContainsKey(key);
        }

        /// <summary>
        /// A live view of the dictionary's keys that reflects later adds and removes.
        /// </summary>
        public ICollection<KeyType> Keys
        {
            get { return internalCollection.Keys; }
        }

        /// <summary>
        /// Removing by key raises the events and clears the removed value's Parent.
        /// </summary>
        public bool Remove(KeyType key)
        {
            // BeforeRemove is raised before the key is looked up, so handlers may receive a key
            // that is absent; the method then returns false and no AfterRemove follows.
            if (OnBeforeRemove(key))
            {
                ContainedType removed;
                // The value is fetched first because its Parent must be cleared on the instance
                // that is about to leave the dictionary.
                bool success = internalCollection.TryGetValue(key, out removed) && internalCollection.Remove(key);
                if (success)
                {
                    removed.Parent = default(ParentType);
                    OnAfterRemove(key);
                }

                return success;
            }

            return false;
        }


        public ICollection<ContainedType> Values
        {
            get { return internalCollection.Values; }
        }

        public ContainedType this[KeyType key]
        {
            // Throws KeyNotFoundException for a missing key; TryGetValue avoids that.
            get
            {
                return internalCollection[key];
            }
            // Replacing a key raises only BeforeInsert and AfterInsert, never the remove events,
            // even though the old value leaves the dictionary.
            set
            {
                // The setter raises the insert events, clears the replaced value's Parent and sets
                // the new value's Parent.
                if (OnBeforeInsert(key, null))
                {
                    ContainedType old;
                    if (internalCollection.TryGetValue(key, out old))
                    {
                        // If the key already maps to the same instance, its Parent is cleared here
                        // and set again on the next line.
                        old.Parent = default(ParentType);
                    }
                    value.Parent = parent;
                    internalCollection[key] = value;
                    OnAfterInsert(key, null);
                }
            }
        }

        public bool TryGetValue(KeyType key, out ContainedType value)
        {
            return internalCollection.TryGetValue(key, out value);
        }

        #endregion

        /// <summary>
        /// Insert events carry the tag; the remove helpers below take none.
        /// </summary>
        void OnAfterInsert(KeyType item, object tag)
        {
            if (AfterInsert != null)
            {
                AfterInsert(this, new SeltetecCollectionEventArgs<KeyType>(item, tag));
            }
        }

        /// <summary>
        /// The args are built from the key alone, so AfterRemove handlers receive no tag.
        /// </summary>
        void OnAfterRemove(KeyType item)
        {
            if (AfterRemove != null)
            {
                AfterRemove(this, new SeltetecCollectionEventArgs<KeyType>(item));
            }
        }

        /// <summary>
        /// Several handlers share one args object, so the last Cancel value wins; a cancel with
        /// ThrowException throws ApplicationException with CancelReason.
        /// </summary>
        private bool OnBeforeInsert(KeyType item, object tag)
        {
            if (BeforeInsert != null)
            {
                SeltetecCollectionCancelEventArgs<KeyType> args = new SeltetecCollectionCancelEventArgs<KeyType>(item, tag);
                BeforeInsert(this, args);

                if (args.ThrowException && args.Cancel)
                {
                    throw new ApplicationException("Unable to insert item: " + args.CancelReason);
                }

                return !args.Cancel;
            }

            return true;
        }

        /// <summary>
        /// A cancelled removal just returns false; ThrowException is not read here.
        /// </summary>
        private bool OnBeforeRemove(KeyType item)
        {
            if (BeforeRemove != null)
            {
                SeltetecCollectionCancelEventArgs<KeyType> args = new SeltetecCollectionCancelEventArgs<KeyType>(item);
                BeforeRemove(this, args);
                return !args.Cancel;
            }

            return true;
        }
    }

    /// <summary>
    /// Object-parent variant with the same behaviour; without a ParentType, values are detached by
    /// setting Parent to null.
    /// </summary>
    public class ParentDictionary<KeyType, ContainedType> : IDictionary<KeyType, ContainedType>, IOwnable, ISeltetecCollectionEvents<KeyType>
        where ContainedType : IOwnable
    {
        public event SeltetecCollectionEventHandler<KeyType> AfterInsert;
        public event SeltetecCollectionEventHandler<KeyType> AfterRemove;
        public event SeltetecCollectionCancelEventHandler<KeyType> BeforeInsert;
        public event SeltetecCollectionCancelEventHandler<KeyType> BeforeRemove;

        Dictionary<KeyType, ContainedType> internalCollection = new Dictionary<KeyType, ContainedType>();
        /// <summary>
        /// Copied into each value on insert; changing it later leaves stored values unchanged.
        /// </summary>
        private object parent = null;


        #region IOwnedParent Members

        public object Parent
        {
            get
            {
                return parent;
            }
            set
            {
                parent = value;
            }
        }

        #endregion

        #region ICollection<KeyValuePair> Members


        /// <summary>
        /// A duplicate key makes Dictionary.Add throw after the value's Parent is set and
        /// BeforeInsert has run, so AfterInsert is skipped.
        /// </summary>
        public void Add(KeyValuePair<KeyType, ContainedType> item, object tag)
        {
            if (OnBeforeInsert(item.Key, tag))
            {
                item.Value.Parent = parent;
                internalCollection.Add(item.Key, item.Value);

                OnAfterInsert(item.Key, tag);
            }
        }

        /// <summary>
        /// The tag reaches both insert events; an untagged add passes null instead.
        /// </summary>
        public void Add(KeyType key, ContainedType value, object tag)
        {
            if (OnBeforeInsert(key, tag))
            {
                value.Parent = parent;
                internalCollection.Add(key, value);

                OnAfterInsert(key, tag);
            }
        }



        public void Add(KeyValuePair<KeyType, ContainedType> item)
        {
            if (OnBeforeInsert(item.Key, null))
            {
                item.Value.Parent = parent;
                internalCollection.Add(item.Key, item.Value);

                OnAfterInsert(item.Key, null);
            }
        }

        public void Clear()
        {
            // Each key goes through Remove, so the remove events are raised and each value's Parent
            // is cleared; a removal that BeforeRemove cancels keeps its entry.
            foreach (KeyType key in new List<KeyType>(internalCollection.Keys))
            {
                // Iterates a copy of the keys, because Remove changes the dictionary the loop
                // would otherwise be walking.
                Remove(key);
            }
        }

        public bool Contains(KeyValuePair<KeyType, ContainedType> item)
        {
            return internalCollection.ContainsKey(item.Key) && internalCollection.ContainsValue(item.Value);
        }

        public void CopyTo(KeyValuePair<KeyType, ContainedType>[] array, int arrayIndex)
        {
        }

        public int Count
        {
            get { return internalCollection.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }


        /// <summary>
        /// Unlike Remove(key), a key whose stored value differs from item.Value is left alone and
        /// raises no events.
        /// </summary>
        public bool Remove(KeyValuePair<KeyType, ContainedType> item)
        {
            bool success = false;

            ContainedType stored;
            if (internalCollection.TryGetValue(item.Key, out stored) && EqualityComparer<ContainedType>.Default.Equals(stored, item.Value) && OnBeforeRemove(item.Key))
            {
                success = internalCollection.Remove(item.Key);

                if (success)
                {
                    // The Parent is cleared on the instance that was stored under the key.
                    stored.Parent = null;
                    OnAfterRemove(item.Key);
                }
            }

            return success;
        }


        #endregion

        #region IEnumerable<KeyValuePair> Members

        public IEnumerator<KeyValuePair<KeyType, ContainedType>> GetEnumerator()
        {
            return internalCollection.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return internalCollection.GetEnumerator();
        }

        #endregion


        #region IDictionary<KeyType,ContainedType> Members

        /// <summary>
        /// Same steps as the tagged overload, with a null tag; a duplicate key throws from
        /// Dictionary.Add.
        /// </summary>
        public void Add(KeyType key, ContainedType value)
        {
            if (OnBeforeInsert(key, null))
            {
                value.Parent = parent;
                internalCollection.Add(key, value);
                OnAfterInsert(key, null);
            }
        }

        public bool ContainsKey(KeyType key)
        {
            return internalCollection.ContainsKey(key);
        }

        public ICollection<KeyType> Keys
        {
            get { return internalCollection.Keys; }
        }

        /// <summary>
        /// Removing by key raises the events and clears the removed value's Parent.
        /// </summary>
        public bool Remove(KeyType key)
        {
            bool success = false;

            // BeforeRemove runs even when the key is absent; the method then returns false.
            if (OnBeforeRemove(key))
            {
                ContainedType removed;
                success = internalCollection.TryGetValue(key, out removed) && internalCollection.Remove(key);
                if (success)
                {
                    // Parent is cleared on the instance taken out of the dictionary, not on any
                    // value the caller holds.
                    removed.Parent = null;
                    OnAfterRemove(key);
                }
            }

            return success;
        }


        public ICollection<ContainedType> Values
        {
            get { return internalCollection.Values; }
        }

        public ContainedType this[KeyType key]
        {
            get
            {
                // Throws KeyNotFoundException for a missing key.
                return internalCollection[key];
            }
            // A new key and a replacement both raise only insert events; the replaced value is
            // detached without remove events.
            set
            {
                // The setter raises the insert events, clears the replaced value's Parent and sets
                // the new value's Parent.
                if (OnBeforeInsert(key, null))
                {
                    ContainedType old;
                    if (internalCollection.TryGetValue(key, out old))
                    {
                        // When the same instance is assigned again, this clears its Parent, and
                        // the next line restores it.
                        old.Parent = null;
                    }
                    value.Parent = parent;
                    internalCollection[key] = value;
                    OnAfterInsert(key, null);
                }
            }
        }

        public bool TryGetValue(KeyType key, out ContainedType value)
        {
            return internalCollection.TryGetValue(key, out value);
        }

        #endregion

        /// <summary>
        /// The tag given to Add reaches AfterInsert handlers through these args.
        /// </summary>
        void OnAfterInsert(KeyType item, object tag)
        {
            if (AfterInsert != null)
            {
                AfterInsert(this, new SeltetecCollectionEventArgs<KeyType>(item, tag));
            }
        }

        /// <summary>
        /// Remove events in this class carry only the key.
        /// </summary>
        void OnAfterRemove(KeyType item)
        {
            if (AfterRemove != null)
            {
                AfterRemove(this, new SeltetecCollectionEventArgs<KeyType>(item));
            }
        }

        /// <summary>
        /// Several handlers share the args object, so the Cancel value from the last one decides
        /// whether the insert proceeds.
        /// </summary>
        private bool OnBeforeInsert(KeyType item, object tag)
        {
            if (BeforeInsert != null)
            {
                SeltetecCollectionCancelEventArgs<KeyType> args = new SeltetecCollectionCancelEventArgs<KeyType>(item, tag);
                BeforeInsert(this, args);

                if (args.ThrowException && args.Cancel)
                {
                    throw new ApplicationException("Unable to insert item: " + args.CancelReason);
                }

                return !args.Cancel;
            }

            return true;
        }

        /// <summary>
        /// A cancel here only stops the removal and never throws.
        /// </summary>
        private bool OnBeforeRemove(KeyType item)
        {
            if (BeforeRemove != null)
            {
                SeltetecCollectionCancelEventArgs<KeyType> args = new SeltetecCollectionCancelEventArgs<KeyType>(item);
                BeforeRemove(this, args);
                return !args.Cancel;
            }

            return true;
        }
    }
}
