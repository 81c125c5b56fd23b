/*
 * Wraps a List so that adding, inserting and removing items raise before-events that can be
 * cancelled, and after-events that notify. Each of these paths first calls OnBeforeInsert or
 * OnBeforeRemove. It changes the inner list only if no handler cancelled, then raises the matching
 * after-event with the same item and optional tag. The indexer setter, Clear and Sort change the
 * list directly and raise no events.
 */
using System;
using System.Collections.Generic;

namespace Talmevio.Seltetec.Common
{
	public class EventList<ContainedType> : IList<ContainedType>, ISeltetecCollectionEvents<ContainedType>
	{
		public event SeltetecCollectionEventHandler<ContainedType> AfterInsert;
		public event SeltetecCollectionEventHandler<ContainedType> AfterRemove;
		public event SeltetecCollectionCancelEventHandler<ContainedType> BeforeInsert;
		public event SeltetecCollectionCancelEventHandler<ContainedType> BeforeRemove;

		#region ISeltetecCollection<ContainedType> Members
		/// <summary>
		/// The tag travels only in the event arguments and is not stored with the item, so handlers
		/// see it but later reads of the list do not.
		/// </summary>
		public void Insert(int index, ContainedType item, object tag)
		{
			if(OnBeforeInsert(item, tag))
			{
				internalCollection.Insert(index, item);
				OnAfterInsert(item, tag);
			}
		}
		public void Add(ContainedType item, object tag)
		{
			if(OnBeforeInsert(item, tag))
			{
				internalCollection.Add(item);
				OnAfterInsert(item, tag);
			}
		}
		/// <summary>
		/// Reorders in place through List.Sort and raises no events; a null comparer falls back to
		/// the default comparer of ContainedType.
		/// </summary>
		public void Sort(IComparer<ContainedType> comparer)
		{
			internalCollection.Sort(comparer);
		}
		#endregion

		#region IList<ContainedType> Members

		public int IndexOf(ContainedType item)
		{
			return internalCollection.IndexOf(item);
		}

		public void Insert(int index, ContainedType item)
		{
			if(OnBeforeInsert(item, null))
			{
				internalCollection.Insert(index, item);
				OnAfterInsert(item, null);
			}
		}

		public void RemoveAt(int index)
		{
			// The item is read before the event so handlers can see what is leaving; an index out
			// of range throws ArgumentOutOfRangeException here, before any handler runs.
			if(OnBeforeRemove(internalCollection[index]))
			{
				ContainedType removedItem = internalCollection[index];
				internalCollection.RemoveAt(index);
				OnAfterRemove(removedItem);
			}
		}

		public ContainedType this[int index]
		{
			get
			{
				return internalCollection[index];

			}
			set
			{
				// Replacing an element raises no events, so subscribers tracking the contents see
				// neither the old item leave nor the new one arrive.
				internalCollection[index] = value;
			}
		}

		#endregion

		#region ICollection<ContainedType> Members

		public void Add(ContainedType item)
		{
			if(OnBeforeInsert(item, null))
			{
				internalCollection.Add(item);
				OnAfterInsert(item, null);

			}
		}

		public void Clear()
		{
			// Empties the list without raising BeforeRemove or AfterRemove for any of the items.
			internalCollection.Clear();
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
			get
			{
				return internalCollection.Count;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		public bool Remove(ContainedType item)
		{
            bool success = false;
			// BeforeRemove fires even for an item that is not in the list, while AfterRemove fires
			// only when List.Remove reports a removal; a cancelled removal returns false, the same
			// as a missing item.
			if(OnBeforeRemove(item))
			{
                success = internalCollection.Remove(item);
                if (success)
                {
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

		#region Helper Methods
		private void OnAfterInsert(ContainedType item, object tag)
		{
			if(this.AfterInsert != null)
			{
				this.AfterInsert(this, new SeltetecCollectionEventArgs<ContainedType>(item, tag));
			}
		}
		private void OnAfterRemove(ContainedType item)
		{
			if(this.AfterRemove != null)
			{
				this.AfterRemove(this, new SeltetecCollectionEventArgs<ContainedType>(item));
			}
		}
		/// <summary>
		/// Returns true when no handler is attached. When a handler sets Cancel, the insert is
		/// skipped silently unless it also set ThrowException, in which case an
		/// ApplicationException carrying CancelReason reaches the caller.
		/// </summary>
		private bool OnBeforeInsert(ContainedType item, object tag)
		{
			if(this.BeforeInsert != null)
			{
				SeltetecCollectionCancelEventArgs<ContainedType>args = new SeltetecCollectionCancelEventArgs<ContainedType>(item, tag);
				this.BeforeInsert(this, args);
				if(args.ThrowException && args.Cancel)
				{
					throw new ApplicationException("Unable to insert item: " + args.CancelReason);
				}
				return !args.Cancel;
			}
			return true;
		}
		/// <summary>
		/// Only Cancel is consulted here, so a cancelled removal never throws.
		/// </summary>
		private bool OnBeforeRemove(ContainedType item)
		{
			if(this.BeforeRemove != null)
			{
				SeltetecCollectionCancelEventArgs<ContainedType> args = new SeltetecCollectionCancelEventArgs<ContainedType>(item);
				this.BeforeRemove(this, args);
				return !args.Cancel;
			}
			return true;
		}

		#endregion

		/// <summary>
		/// Just use a list, why not?
		/// </summary>
		List<ContainedType> internalCollection = new List<ContainedType>();
    }

}
