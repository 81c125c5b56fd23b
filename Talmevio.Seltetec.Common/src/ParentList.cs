/*
 * Two lists that raise events and keep each item's Parent pointing at the list's own Parent: one
 * is typed by the parent class and marked Serializable, the other uses object. Add and Insert ask
 * BeforeInsert, store the item, set its Parent and raise AfterInsert. Remove, RemoveAt and Clear
 * ask BeforeRemove, take the item out, clear its Parent and raise AfterRemove. A cancelled insert
 * can be made to throw; a cancelled removal only skips. The indexer setter and Sort change the
 * list without events or Parent updates.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Talmevio.Seltetec.Common
{
    /// <summary>
    /// Serializable is set on this class, not on ParentList&lt;ContainedType&gt;.
    /// </summary>
    [Serializable]
    public class ParentList<ParentType, ContainedType> : IList<ContainedType>, ISeltetecCollectionEvents<ContainedType>, IOwnable<ParentType> 
        where ParentType : class
        where ContainedType : IOwnable<ParentType>
    {

        public event SeltetecCollectionEventHandler<ContainedType> AfterInsert;
        public event SeltetecCollectionEventHandler<ContainedType> AfterRemove;
        public event SeltetecCollectionCancelEventHandler<ContainedType> BeforeInsert;
        public event SeltetecCollectionCancelEventHandler<ContainedType> BeforeRemove;


        /// <summary>
        /// Given to items on Add and Insert; setting it later leaves items already in the list
        /// linked to the old value.
        /// </summary>
        private ParentType parent = null;
        List<ContainedType> internalCollection = new List<ContainedType>();

        public ParentList()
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

        #region IList<ContainedType> Members

        /// <summary>
        /// Inserts at index and shifts later items up. An index outside 0..Count makes List.Insert
        /// throw after BeforeInsert has run and before Parent is set.
        /// </summary>
        public void Insert(int index, ContainedType item, object tag)
        {
            if (OnBeforeInsert(item, tag))
            {
                internalCollection.Insert(index, item);
                // Parent is set after the item is placed, so the item is linked only once the
                // insert has succeeded.
                item.Parent = parent;
                OnAfterInsert(item, tag);
            }
        }

        public void Add(ContainedType item, object tag)
        {
            if (OnBeforeInsert(item, tag))
            {
                item.Parent = parent;
                internalCollection.Add(item);

                OnAfterInsert(item, tag);
            }
        }

        /// <summary>
        /// Reorders in place with no events; the items keep their Parent.
        /// </summary>
        public void Sort(IComparer<ContainedType> comparer)
        {
            internalCollection.Sort(comparer);
        }

        /// <summary>
        /// Uses the default equality for ContainedType and returns -1 when the item is absent.
        /// </summary>
        public int IndexOf(ContainedType item)
        {
            return internalCollection.IndexOf(item);
        }

        public void Insert(int index, ContainedType item)
        {
            if (OnBeforeInsert(item, null))
            {
                internalCollection.Insert(index, item);
                item.Parent = parent;
                OnAfterInsert(item, null);
            }
        }

        /// <summary>
        /// The index is read before BeforeRemove runs, so an out-of-range index throws before any
        /// event; handlers receive the item, not its position.
        /// </summary>
        public void RemoveAt(int index)
        {
            if (OnBeforeRemove(internalCollection[index]))
            {
                // The item is captured before RemoveAt so its Parent can be cleared and it can be
                // passed to AfterRemove.
                ContainedType item = internalCollection[index];
                internalCollection.RemoveAt(index);
                item.Parent = default(ParentType);
                OnAfterRemove(item);
            }
        }

        /// <summary>
        /// Gets or sets the item at the given index.
        /// </summary>
        public ContainedType this[int index]
        {
            get
            {
                return internalCollection[index];
            }
            // Writes straight into the list: no events are raised, the new item's Parent is not
            // set, and the replaced item keeps its Parent.
            set
            {
                internalCollection[index] = value;
            }
        }

        #endregion

        #region ICollection<ContainedType> Members

        /// <summary>
        /// Parent is set before the item is stored, and both happen only after BeforeInsert agrees.
        /// </summary>
        public void Add(ContainedType item)
        {
            if (OnBeforeInsert(item, null))
            {
                item.Parent = parent;
                internalCollection.Add(item);

                OnAfterInsert(item, null);
            }
        }

        public void Clear()
        {
            // Each item goes through Remove, so the remove events are raised and each item's Parent
            // is cleared; a removal that BeforeRemove cancels keeps its item.
            foreach (ContainedType item in new List<ContainedType>(internalCollection))
            {
                // Removing from a snapshot keeps the loop's enumerator valid while
                // internalCollection shrinks.
                Remove(item);
            }
        }

        public bool Contains(ContainedType item)
        {
            return internalCollection.Contains(item);
        }

        public void CopyTo(ContainedType[] array, int arrayIndex)
        {
            internalCollection.CopyTo(array, arrayIndex);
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
        /// Removes the first equal item only. For an item stored twice, its Parent is cleared while
        /// the second copy stays in the list. BeforeRemove is raised even when the item is absent.
        /// </summary>
        public bool Remove(ContainedType item)
        {
            bool success = false;

            if (OnBeforeRemove(item))
            {
                success = internalCollection.Remove(item);

                if (success)
                {
                    item.Parent = default(ParentType);
                    OnAfterRemove(item);
                }
            }

            return success;
        }

        #endregion

        #region IEnumerable<ContainedType> Members

        public IEnumerator<ContainedType> GetEnumerator()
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

        void OnAfterInsert(ContainedType item, object tag)
        {
            if (AfterInsert != null)
            {
                AfterInsert(this, new SeltetecCollectionEventArgs<ContainedType>(item, tag));
            }
        }

        /// <summary>
        /// The args are built from the item alone; remove events in this class never carry a tag.
        /// </summary>
        void OnAfterRemove(ContainedType item)
        {
            if (AfterRemove != null)
            {
                AfterRemove(this, new SeltetecCollectionEventArgs<ContainedType>(item));
            }
        }

        /// <summary>
        /// All handlers see the same args, so the last Cancel value wins; Cancel together with
        /// ThrowException throws ApplicationException with CancelReason.
        /// </summary>
        private bool OnBeforeInsert(ContainedType item, object tag)
        {
            if (BeforeInsert != null)
            {
                SeltetecCollectionCancelEventArgs<ContainedType> args = new SeltetecCollectionCancelEventArgs<ContainedType>(item, tag);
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
        /// A cancelled removal returns false without throwing.
        /// </summary>
        private bool OnBeforeRemove(ContainedType item)
        {
            if (BeforeRemove != null)
            {
                SeltetecCollectionCancelEventArgs<ContainedType> args = new SeltetecCollectionCancelEventArgs<ContainedType>(item);
                BeforeRemove(this, args);
                return !args.Cancel;
            }

            return true;
        }
    };

    /// <summary>
    /// Object-parent variant with the same steps; removal detaches items by setting Parent to null.
    /// </summary>
    public class ParentList<ContainedType> : IList<ContainedType>, ISeltetecCollectionEvents<ContainedType>, IOwnable 
        where ContainedType : IOwnable
    {

        public event SeltetecCollectionEventHandler<ContainedType> AfterInsert;
        public event SeltetecCollectionEventHandler<ContainedType> AfterRemove;
        public event SeltetecCollectionCancelEventHandler<ContainedType> BeforeInsert;
        public event SeltetecCollectionCancelEventHandler<ContainedType> BeforeRemove;


        /// <summary>
        /// Copied into items on Add and Insert; reassigning it leaves existing items as they are.
        /// </summary>
        private object parent = null;
        List<ContainedType> internalCollection = new List<ContainedType>();

        public ParentList()
        {
        }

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

        #region IList<ContainedType> Members

        public int IndexOf(ContainedType item)
        {
            return internalCollection.IndexOf(item);
        }

        /// <summary>
        /// An index outside 0..Count throws from List.Insert after BeforeInsert has run, and the
        /// item's Parent is then left unchanged.
        /// </summary>
        public void Insert(int index, ContainedType item)
        {
            if (OnBeforeInsert(item, null))
            {
                internalCollection.Insert(index, item);
                item.Parent = parent;
                OnAfterInsert(item, null);
            }
        }

        /// <summary>
        /// The tag reaches both insert events.
        /// </summary>
        public void Insert(int index, ContainedType item, object tag)
        {
            if (OnBeforeInsert(item, tag))
            {
                internalCollection.Insert(index, item);
                item.Parent = parent;
                OnAfterInsert(item, tag);
            }
        }

        /// <summary>
        /// Reading internalCollection[index] first means a bad index throws before BeforeRemove is
        /// raised.
        /// </summary>
        public void RemoveAt(int index)
        {
            if (OnBeforeRemove(internalCollection[index]))
            {
                ContainedType item = internalCollection[index];
                internalCollection.RemoveAt(index);
                // The captured item is detached only after it has left the list.
                item.Parent = null;
                OnAfterRemove(item);
            }
        }

        /// <summary>
        /// Gets or sets the item at the given index.
        /// </summary>
        public ContainedType this[int index]
        {
            get
            {
                return internalCollection[index];
            }
            // Stores the value directly, without events and without touching either item's Parent.
            set
            {
                internalCollection[index] = value;
            }
        }

        #endregion

        /// <summary>
        /// The tag reaches BeforeInsert and AfterInsert; Parent is set only if the add is allowed.
        /// </summary>
        public void Add(ContainedType item, object tag)
        {
            if (OnBeforeInsert(item, tag))
            {
                item.Parent = parent;
                internalCollection.Add(item);

                OnAfterInsert(item, tag);
            }
        }

        /// <summary>
        /// Reorders in place; no events are raised and no Parent changes.
        /// </summary>
        public void Sort(IComparer<ContainedType> comparer)
        {
            internalCollection.Sort(comparer);
        }

        #region ICollection<ContainedType> Members

        public void Add(ContainedType item)
        {
            if (OnBeforeInsert(item, null))
            {
                item.Parent = parent;
                internalCollection.Add(item);

                OnAfterInsert(item, null);
            }
        }

        public void Clear()
        {
            // Each item goes through Remove, so the remove events are raised and each item's Parent
            // is cleared; a removal that BeforeRemove cancels keeps its item.
            foreach (ContainedType item in new List<ContainedType>(internalCollection))
            {
                // Iterating a copy lets Remove change the list without invalidating the
                // enumerator.
                Remove(item);
            }
        }

        public bool Contains(ContainedType item)
        {
            return internalCollection.Contains(item);
        }

        public void CopyTo(ContainedType[] array, int arrayIndex)
        {
            internalCollection.CopyTo(array, arrayIndex);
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
        /// Returns false if BeforeRemove cancels or the item is absent. Only the first equal
        /// occurrence is removed.
        /// </summary>
        public bool Remove(ContainedType item)
        {
            bool success = false;

            if (OnBeforeRemove(item))
            {
                success = internalCollection.Remove(item);

                if (success)
                {
                    item.Parent = null;
                    OnAfterRemove(item);
                }
            }

            return success;
        }

        #endregion

        #region IEnumerable<ContainedType> Members

        public IEnumerator<ContainedType> GetEnumerator()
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

        /// <summary>
        /// Raised after the item is stored and linked, so handlers see it in the list with its
        /// Parent set.
        /// </summary>
        void OnAfterInsert(ContainedType item, object tag)
        {
            if (AfterInsert != null)
            {
                AfterInsert(this, new SeltetecCollectionEventArgs<ContainedType>(item, tag));
            }
        }

        /// <summary>
        /// Built from the item alone, so AfterRemove handlers get no tag.
        /// </summary>
        void OnAfterRemove(ContainedType item)
        {
            if (AfterRemove != null)
            {
                AfterRemove(this, new SeltetecCollectionEventArgs<ContainedType>(item));
            }
        }

        /// <summary>
        /// Several BeforeInsert handlers share one args object; the final Cancel value decides, and
        /// ThrowException only matters when Cancel is set.
        /// </summary>
        private bool OnBeforeInsert(ContainedType item, object tag)
        {
            if (BeforeInsert != null)
            {
                SeltetecCollectionCancelEventArgs<ContainedType> args = new SeltetecCollectionCancelEventArgs<ContainedType>(item, tag);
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
        /// A cancel here stops the removal without throwing.
        /// </summary>
        private bool OnBeforeRemove(ContainedType item)
        {
            if (BeforeRemove != null)
            {
                SeltetecCollectionCancelEventArgs<ContainedType> args = new SeltetecCollectionCancelEventArgs<ContainedType>(item);
                BeforeRemove(this, args);
                return !args.Cancel;
            }

            return true;
        }
    };

}
