/*
 * Two collections that raise events and keep each item's Parent pointing at the collection's own
 * Parent: one is typed by the parent class, the other uses object. An add asks BeforeInsert first,
 * then stores the item and raises AfterInsert. A removal asks BeforeRemove, drops the item, clears
 * its Parent and raises AfterRemove. A cancelled BeforeInsert skips the add quietly, or throws an
 * ApplicationException when the handler also sets ThrowException; a cancelled BeforeRemove only
 * skips. An optional tag passed to Add or Remove travels in the event arguments to the handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Talmevio.Seltetec.Common
{
    /// <summary>
    /// Generic-parent variant: ParentType must be a class so the field can start as null, and each
    /// item exposes a settable Parent of that type.
    /// </summary>
    public class ParentCollection<ParentType, ContainedType> : ISeltetecCollectionEvents<ContainedType>, ICollection<ContainedType>, IOwnable<ParentType> 
     where ParentType : class
       where ContainedType : IOwnable<ParentType>
    {
        /// <summary>
        /// Handed to each item as it is added; changing it later does not update items already in
        /// the collection.
        /// </summary>
        private ParentType parent = null;
        List<ContainedType> internalCollection = new List<ContainedType>();

        #region ISeltetecCollectionEvents<ContainedType> Members

        public event SeltetecCollectionEventHandler<ContainedType> AfterInsert;
        public event SeltetecCollectionEventHandler<ContainedType> AfterRemove;
        public event SeltetecCollectionCancelEventHandler<ContainedType> BeforeInsert;
        public event SeltetecCollectionCancelEventHandler<ContainedType> BeforeRemove;

        #endregion

        public ParentCollection()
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

        #region ICollection<ContainedType> Members


        /// <summary>
        /// Tagged overload: the tag reaches both the BeforeInsert handlers and the AfterInsert
        /// handlers.
        /// </summary>
        public void Add(ContainedType item, object tag)
        {
            // set the parent of the item, the generic version assumes all objects
            // have this capability via generic binding

            item.Parent = parent;

            // Parent is already assigned when BeforeInsert runs, so handlers see the item linked
            // to this collection's parent.
            if (OnBeforeInsert(item, tag))
            {
                // Duplicates are not checked, so the same item can be stored more than once.
                internalCollection.Add(item);
                OnAfterInsert(item, tag);             
            }
        }

        public void Add(ContainedType item)
        {
            // set the parent of the item, the generic version assumes all objects
            // have this capability via generic binding

            item.Parent = parent;

            if (OnBeforeInsert(item, null))
            {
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
                // Iterating a snapshot lets Remove shrink internalCollection without invalidating
                // the loop's enumerator.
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
        /// Returns false when BeforeRemove cancels or the item is not present, and then no
        /// AfterRemove is raised. For an item added twice, only the first occurrence is removed,
        /// yet its Parent is cleared.
        /// </summary>
        public bool Remove(ContainedType item)
        {
            bool success = false;

            if (OnBeforeRemove(item, null))
            {
                success = internalCollection.Remove(item);

                if (success)
                {
                    // default(ParentType) is null here because ParentType is constrained to a
                    // class.
                    item.Parent = default(ParentType);
                    OnAfterRemove(item, null);
                }
            }

            return success;
        }

        /// <summary>
        /// Same steps as Remove(item), but the tag reaches the BeforeRemove and AfterRemove
        /// handlers.
        /// </summary>
        public bool Remove(ContainedType item, object tag)
        {
            bool success = false;

            if (OnBeforeRemove(item, tag))
            {
                success = internalCollection.Remove(item);

                if (success)
                {
                    item.Parent = default(ParentType);
                    OnAfterRemove(item, tag);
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
        /// Read-only indexer; changes to the contents go through Add and Remove, so the events
        /// always run.
        /// </summary>
        public ContainedType this[int index]
        {
            get
            {
                return internalCollection[index];
            }
        }

        void OnAfterInsert(ContainedType item, object tag)
        {
            if (AfterInsert != null)
            {
                AfterInsert(this, new SeltetecCollectionEventArgs<ContainedType>(item, tag));
            }
        }

        void OnAfterRemove(ContainedType item, object tag)
        {
            if (AfterRemove != null)
            {
                AfterRemove(this, new SeltetecCollectionEventArgs<ContainedType>(item, tag));
            }
        }

        /// <summary>
        /// Several BeforeInsert handlers share one args object, so the Cancel value left by the
        /// last handler decides. Cancel alone returns false; Cancel together with ThrowException
        /// throws, with CancelReason at the end of the message.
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
        /// Unlike the insert check, a cancel here never throws, because ThrowException is not read.
        /// </summary>
        private bool OnBeforeRemove(ContainedType item, object tag)
        {
            if (BeforeRemove != null)
            {
                SeltetecCollectionCancelEventArgs<ContainedType> args = new SeltetecCollectionCancelEventArgs<ContainedType>(item, tag);
                BeforeRemove(this, args);
                return !args.Cancel;
            }

            return true;
        }
    };

    /// <summary>
    /// Object-parent variant for items whose Parent is typed as object. Here Parent is set only
    /// after BeforeInsert agrees, and the class also offers Sort and a settable indexer.
    /// </summary>
    public class ParentCollection<ContainedType> : ICollection<ContainedType>, ISeltetecCollectionEvents<ContainedType>, IOwnable 
        where ContainedType : IOwnable
    {
        public event SeltetecCollectionEventHandler<ContainedType> AfterInsert;
        public event SeltetecCollectionEventHandler<ContainedType> AfterRemove;
        public event SeltetecCollectionCancelEventHandler<ContainedType> BeforeInsert;
        public event SeltetecCollectionCancelEventHandler<ContainedType> BeforeRemove;

        /// <summary>
        /// Assigned to items as they are added; reassigning it leaves the current items unchanged.
        /// </summary>
        private object parent = null;
        List<ContainedType> internalCollection = new List<ContainedType>();

        public ParentCollection()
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

        #region ICollection<ContainedType> Members


        /// <summary>
        /// Parent is set only after BeforeInsert allows the add, so a cancelled add leaves the
        /// item's Parent as it was.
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
        /// Reorders the items in place, with no events and no change to any Parent; a null comparer
        /// falls back to the default comparer for ContainedType.
        /// </summary>
        public void Sort(IComparer<ContainedType> comparer)
        {
            internalCollection.Sort(comparer);
        }

        /// <summary>
        /// Gets or sets the item at the specified index.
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
                // Works on a copy, because removing from internalCollection while enumerating it
                // directly would throw InvalidOperationException.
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
        /// BeforeRemove is raised even for an item that is not in the list; the method then returns
        /// false and no AfterRemove follows.
        /// </summary>
        public bool Remove(ContainedType item)
        {
            bool success = false;

            if (OnBeforeRemove(item, null))
            {
                success = internalCollection.Remove(item);

                if (success)
                {
                    // Parent is cleared only after the list has actually dropped the item.
                    item.Parent = null;
                    OnAfterRemove(item, null);
                }
            }

            return success;
        }

        public bool Remove(ContainedType item, object tag)
        {
            bool success = false;

            if (OnBeforeRemove(item, tag))
            {
                success = internalCollection.Remove(item);

                if (success)
                {
                    item.Parent = null;
                    OnAfterRemove(item, tag);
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
        /// AfterInsert fires after the item is stored, so handlers already see it in Count and
        /// during enumeration.
        /// </summary>
        void OnAfterInsert(ContainedType item, object tag)
        {
            if (AfterInsert != null)
            {
                AfterInsert(this, new SeltetecCollectionEventArgs<ContainedType>(item, tag));
            }
        }

        void OnAfterRemove(ContainedType item, object tag)
        {
            if (AfterRemove != null)
            {
                AfterRemove(this, new SeltetecCollectionEventArgs<ContainedType>(item, tag));
            }
        }

        /// <summary>
        /// All BeforeInsert handlers share one args object, so the last Cancel value wins;
        /// ThrowException matters only together with Cancel.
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
        /// A cancelled removal returns false without throwing, whatever ThrowException holds.
        /// </summary>
        private bool OnBeforeRemove(ContainedType item, object tag)
        {
            if (BeforeRemove != null)
            {
                SeltetecCollectionCancelEventArgs<ContainedType> args = new SeltetecCollectionCancelEventArgs<ContainedType>(item, tag);
                BeforeRemove(this, args);
                return !args.Cancel;
            }

            return true;
        }



    };
}
