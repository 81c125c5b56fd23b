using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Talmevio.Seltetec.Facade.Interface
{
	/// <summary>
	/// Collects response messages and provides a convenience interface for interacting with the collection of data.
	/// </summary>
	[DataContract]
	[Serializable]
	public class FacadeResponseCollection : IList<FacadeResponse>
	{
		#region Fields

		/// <summary>
		/// This list is the only data member, so a data-contract round trip carries just the items.
		/// The initializer does not run when DataContractSerializer creates the object, so the list
		/// comes from the serialized data.
		/// </summary>
		[DataMember]
		private List<FacadeResponse> responseCollection = new List<FacadeResponse>();

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="FacadeResponseCollection"/> class.
		/// </summary>
		public FacadeResponseCollection() { }

		/// <summary>
		/// Initializes a new instance of the <see cref="FacadeResponseCollection"/> class initially populated with the supplied array of <see cref="FacadeResponse"/>.
		/// </summary>
		/// <param name="responses">The array of <see cref="FacadeResponse"/> initially added to the collection.</param>
		public FacadeResponseCollection(FacadeResponse[] responses) : this()
		{
			// A null array throws here. Null elements are added as they are, and the items are
			// shared with the caller, not copied.
			foreach (FacadeResponse response in responses)
			{
				this.Add(response);
			}
		}
		#endregion

		#region IEnumerable<FacadeResponse> Members

		/// <summary>
		/// Returns an enumerator that iterates through the collection.
		/// </summary>
		/// <returns>An enumerator enumerating through the collection.</returns>
		public IEnumerator<FacadeResponse> GetEnumerator()
		{
			// The enumerator is the list's own, so changing the collection during a foreach throws
			// InvalidOperationException.
			return this.responseCollection.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		/// <summary>
		/// Returns an enumerator that iterates through a collection.
		/// </summary>
		/// <returns>An <see cref="T:System.Collections.IEnumerator"></see> object that can be used to iterate through the collection.</returns>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.responseCollection.GetEnumerator();
		}

		#endregion

		#region ICollection<FacadeResponse> Members

		/// <summary>
		/// Adds an item to the <see cref="T:System.Collections.Generic.ICollection`1"/>.
		/// </summary>
		/// <param name="item">The object to add to the <see cref="T:System.Collections.Generic.ICollection`1"/>.</param>
		/// <exception cref="T:System.NotSupportedException">The <see cref="T:System.Collections.Generic.ICollection`1"/> is read-only. </exception>
		public void Add(FacadeResponse item)
		{
			// Null and duplicate entries are accepted; nothing here checks them.
			this.responseCollection.Add(item);
		}

		/// <summary>
		/// Removes all items from the <see cref="T:System.Collections.Generic.ICollection`1"/>.
		/// </summary>
		/// <exception cref="T:System.NotSupportedException">
		/// The <see cref="T:System.Collections.Generic.ICollection`1"/> is read-only. 
		/// </exception>
		public void Clear()
		{
			this.responseCollection.Clear();
		}

		/// <summary>
		/// Determines whether the <see cref="T:System.Collections.Generic.ICollection`1"/> contains a specific value.
		/// </summary>
		/// <param name="item">The object to locate in the <see cref="T:System.Collections.Generic.ICollection`1"/>.</param>
		/// <returns>
		/// true if <paramref name="item"/> is found in the <see cref="T:System.Collections.Generic.ICollection`1"/>; otherwise, false.
		/// </returns>
		public bool Contains(FacadeResponse item)
		{
			// Equality is by reference, because FacadeResponse does not override Equals.
			return this.responseCollection.Contains(item);
		}

		/// <summary>
		/// Copies the elements of the <see cref="T:System.Collections.Generic.ICollection`1"/> to an <see cref="T:System.Array"/>,  starting at a particular <see cref="T:System.Array"/> index.
		/// </summary>
		/// <param name="arrayIndex">The zero-based index in <paramref name="array"/> at which copying begins.</param>
		/// <param name="array">The one-dimensional <see cref="T:System.Array"/> that is the destination of the elements copied from <see cref="T:System.Collections.Generic.ICollection`1"/>. The <see cref="T:System.Array"/> must have zero-based indexing.</param>
		/// <exception cref="T:System.ArgumentNullException">
		/// <paramref name="array"/> is null. 
		/// </exception>
		/// <exception cref="T:System.ArgumentOutOfRangeException">
		/// <paramref name="arrayIndex"/> is less than 0. 
		/// </exception>
		/// <exception cref="T:System.ArgumentException">
		/// The number of elements in the source <see cref="T:System.Collections.Generic.ICollection`1"/> is greater than the available space from <paramref name="arrayIndex"/> to the end of the destination <paramref name="array"/>. 
		/// </exception>
		public void CopyTo(FacadeResponse[] array, int arrayIndex)
		{
			// The argument checks and their exceptions all come from List.CopyTo.
			this.responseCollection.CopyTo(array, arrayIndex);
		}

		/// <summary>
		/// Gets the number of elements contained in the <see cref="T:System.Collections.Generic.ICollection`1"/>.
		/// </summary>
		/// <returns>The number of elements contained in the <see cref="T:System.Collections.Generic.ICollection`1"/>.</returns>
		public int Count
		{
			get { return this.responseCollection.Count; }
		}

		/// <summary>
		/// Gets a value indicating whether the <see cref="T:System.Collections.Generic.ICollection`1"/> is read-only.
		/// </summary>
		/// <returns>true if the <see cref="T:System.Collections.Generic.ICollection`1"/> is read-only; otherwise, false.</returns>
		public bool IsReadOnly
		{
			// Any caller that reads IsReadOnly through ICollection gets an exception here, not a
			// boolean.
			get { throw new Exception("The method or operation is not implemented."); }
		}

		/// <summary>
		/// Removes the first occurrence of a specific object from the <see cref="T:System.Collections.Generic.ICollection`1"/>.
		/// </summary>
		/// <param name="item">The object to remove from the <see cref="T:System.Collections.Generic.ICollection`1"/>.</param>
		/// <returns>
		/// true if <paramref name="item"/> was successfully removed from the <see cref="T:System.Collections.Generic.ICollection`1"/>; otherwise, false. This method also returns false if <paramref name="item"/> is not found in the original <see cref="T:System.Collections.Generic.ICollection`1"/>.
		/// </returns>
		/// <exception cref="T:System.NotSupportedException">
		/// The <see cref="T:System.Collections.Generic.ICollection`1"/> is read-only.
		/// </exception>
		public bool Remove(FacadeResponse item)
		{
			// Only the first entry equal by reference is removed; false means no such entry was
			// found.
			return this.responseCollection.Remove(item);
		}

		#endregion

		#region IList<FacadeResponse> Members

		/// <summary>
		/// Determines the index of a specific item in the <see cref="T:System.Collections.Generic.IList`1"/>.
		/// </summary>
		/// <param name="item">The object to locate in the <see cref="T:System.Collections.Generic.IList`1"/>.</param>
		/// <returns>
		/// The index of <paramref name="item"/> if found in the list; otherwise, -1.
		/// </returns>
		public int IndexOf(FacadeResponse item)
		{
			// The index is found by reference equality and is -1 when the item is absent.
			return this.responseCollection.IndexOf(item);
		}

		/// <summary>
		/// Inserts an item to the <see cref="T:System.Collections.Generic.IList`1"/> at the specified index.
		/// </summary>
		/// <param name="item">The object to insert into the <see cref="T:System.Collections.Generic.IList`1"/>.</param>
		/// <param name="index">The zero-based index at which <paramref name="item"/> should be inserted.</param>
		/// <exception cref="T:System.ArgumentOutOfRangeException">
		/// <paramref name="index"/> is not a valid index in the <see cref="T:System.Collections.Generic.IList`1"/>.</exception>
		/// <exception cref="T:System.NotSupportedException">
		/// The <see cref="T:System.Collections.Generic.IList`1"/> is read-only.
		/// </exception>
		public void Insert(int index, FacadeResponse item)
		{
			// The index may equal Count, which appends; a value above Count throws
			// ArgumentOutOfRangeException.
			this.responseCollection.Insert(index, item);
		}

		/// <summary>
		/// Removes the <see cref="T:System.Collections.Generic.IList`1"/> item at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the item to remove.</param>
		/// <exception cref="T:System.ArgumentOutOfRangeException">
		/// <paramref name="index"/> is not a valid index in the <see cref="T:System.Collections.Generic.IList`1"/>.</exception>
		/// <exception cref="T:System.NotSupportedException">
		/// The <see cref="T:System.Collections.Generic.IList`1"/> is read-only.
		/// </exception>
		public void RemoveAt(int index)
		{
			this.responseCollection.RemoveAt(index);
		}

		/// <summary>
		/// Gets or sets the <see cref="FacadeResponse"/> at the specified index.
		/// </summary>
		public FacadeResponse this[int index]
		{
			// An index outside 0 to Count-1 throws ArgumentOutOfRangeException.
			get { return this.responseCollection[index]; }
			// Replacing an item keeps Count the same; null is stored as given.
			set { this.responseCollection[index] = value; }
		}

		#endregion
	}
}
