using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Talmevio.Seltetec.Facade.Interface
{
	/// <summary>
	/// Collection of <see cref="FacadeRequest"/> to be provided to the <see cref="FacadeMessage"/>.
	/// </summary>
	[DataContract]
	[Serializable]
	public class FacadeRequestCollection : IList<FacadeRequest>
	{
		#region Fields

		/// <summary>
		/// This list is the only data member; items keep their order through serialization.
		/// </summary>
		[DataMember]
		private List<FacadeRequest> requestCollection = new List<FacadeRequest>();

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="FacadeRequestCollection"/> class.
		/// </summary>
		public FacadeRequestCollection() { }

		#endregion

		#region IEnumerable<FacadeRequest> Members

		/// <summary>
		/// Returns an enumerator that iterates through the collection.
		/// </summary>
		/// <returns>An enumerator enumerating through the collection.</returns>
		public IEnumerator<FacadeRequest> GetEnumerator()
		{
			return this.requestCollection.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members
		/// <summary>
		/// Returns an enumerator that iterates through a collection.
		/// </summary>
		/// <returns>An <see cref="T:System.Collections.IEnumerator"></see> object that can be used to iterate through the collection.</returns>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.requestCollection.GetEnumerator();
		}

		#endregion
		
		#region ICollection<FacadeRequest> Members
		/// <summary>
		/// Adds an item to the <see cref="T:System.Collections.Generic.ICollection`1"></see>.
		/// </summary>
		/// <param name="item">The object to add to the <see cref="T:System.Collections.Generic.ICollection`1"></see>.</param>
		/// <exception cref="T:System.NotSupportedException">The <see cref="T:System.Collections.Generic.ICollection`1"></see> is read-only. </exception>
		public void Add(FacadeRequest item)
		{
			this.requestCollection.Add(item);
		}

		/// <summary>
		/// Removes all items from the <see cref="T:System.Collections.Generic.ICollection`1"></see>.
		/// </summary>
		/// <exception cref="T:System.NotSupportedException">The <see cref="T:System.Collections.Generic.ICollection`1"></see> is read-only. </exception>
		public void Clear()
		{
			this.requestCollection.Clear();
		}

		/// <summary>
		/// Determines whether the <see cref="T:System.Collections.Generic.ICollection`1"></see> contains a specific value.
		/// </summary>
		/// <param name="item">The object to locate in the <see cref="T:System.Collections.Generic.ICollection`1"></see>.</param>
		/// <returns>
		/// true if <paramref name="item"></paramref> is found in the <see cref="T:System.Collections.Generic.ICollection`1"></see>; otherwise, false.
		/// </returns>
		public bool Contains(FacadeRequest item)
		{
			return this.requestCollection.Contains(item);
		}

		/// <summary>
		/// Copies the elements of the <see cref="T:System.Collections.Generic.ICollection`1"></see> to an <see cref="T:System.Array"></see>, starting at a particular <see cref="T:System.Array"></see> index.
		/// </summary>
		/// <param name="array">The one-dimensional <see cref="T:System.Array"></see> that is the destination of the elements copied from <see cref="T:System.Collections.Generic.ICollection`1"></see>. The <see cref="T:System.Array"></see> must have zero-based indexing.</param>
		/// <param name="arrayIndex">The zero-based index in <paramref name="array"></paramref> at which copying begins.</param>
		/// <exception cref="T:System.ArgumentNullException"><paramref name="array"></paramref> is null. </exception>
		/// <exception cref="T:System.ArgumentOutOfRangeException"><paramref name="arrayIndex"></paramref> is less than 0. </exception>
		/// <exception cref="T:System.ArgumentException">The number of elements in the source <see cref="T:System.Collections.Generic.ICollection`1"></see> is greater than the available space from <paramref name="arrayIndex"></paramref> to the end of the destination <paramref name="array"></paramref>. </exception>
		public void CopyTo(FacadeRequest[] array, int arrayIndex)
		{
			this.requestCollection.CopyTo(array, arrayIndex);
		}

		/// <summary>
		/// Gets the number of elements contained in the <see cref="T:System.Collections.Generic.ICollection`1"></see>.
		/// </summary>
		/// <returns>The number of elements contained in the <see cref="T:System.Collections.Generic.ICollection`1"></see>.</returns>
		public int Count
		{
			get { return this.requestCollection.Count; }
		}

		/// <summary>
		/// Gets a value indicating whether the <see cref="T:System.Collections.Generic.ICollection`1"></see> is read-only.
		/// </summary>
		/// <returns>true if the <see cref="T:System.Collections.Generic.ICollection`1"></see> is read-only; otherwise, false.</returns>
		public bool IsReadOnly
		{
			// Reading IsReadOnly through ICollection throws, the same as in the response
			// collection.
			get { throw new Exception("The method or operation is not implemented."); }
		}

		/// <summary>
		/// Removes the first occurrence of a specific object from the <see cref="T:System.Collections.Generic.ICollection`1"></see>.
		/// </summary>
		/// <param name="item">The object to remove from the <see cref="T:System.Collections.Generic.ICollection`1"></see>.</param>
		/// <returns>
		/// true if <paramref name="item"></paramref> was successfully removed from the <see cref="T:System.Collections.Generic.ICollection`1"></see>; otherwise, false. This method also returns false if <paramref name="item"></paramref> is not found in the original <see cref="T:System.Collections.Generic.ICollection`1"></see>.
		/// </returns>
		/// <exception cref="T:System.NotSupportedException">The <see cref="T:System.Collections.Generic.ICollection`1"></see> is read-only. </exception>
		public bool Remove(FacadeRequest item)
		{
			return this.requestCollection.Remove(item);
		}

		#endregion

		#region IList<FacadeRequest> Members
		/// <summary>
		/// Determines the index of a specific item in the <see cref="T:System.Collections.Generic.IList`1"></see>.
		/// </summary>
		/// <param name="item">The object to locate in the <see cref="T:System.Collections.Generic.IList`1"></see>.</param>
		/// <returns>
		/// The index of <paramref name="item"></paramref> if found in the list; otherwise, -1.
		/// </returns>
		public int IndexOf(FacadeRequest item)
		{
			return this.requestCollection.IndexOf(item);
		}


		/// <summary>
		/// Inserts an item to the <see cref="T:System.Collections.Generic.IList`1"></see> at the specified index.
		/// </summary>
		/// <param name="item">The object to insert into the <see cref="T:System.Collections.Generic.IList`1"></see>.</param>
		/// <param name="index">The zero-based index at which <paramref name="item"></paramref> should be inserted.</param>
		/// <exception cref="T:System.ArgumentOutOfRangeException"><paramref name="index"></paramref> is not a valid index in the <see cref="T:System.Collections.Generic.IList`1"></see>.</exception>
		/// <exception cref="T:System.NotSupportedException">The <see cref="T:System.Collections.Generic.IList`1"></see> is read-only. </exception>
		public void Insert(int index, FacadeRequest item)
		{
			this.requestCollection.Insert(index, item);
		}

		/// <summary>
		/// Removes the <see cref="T:System.Collections.Generic.IList`1"></see> item at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the item to remove.</param>
		/// <exception cref="T:System.ArgumentOutOfRangeException"><paramref name="index"></paramref> is not a valid index in the <see cref="T:System.Collections.Generic.IList`1"></see>.</exception>
		/// <exception cref="T:System.NotSupportedException">The <see cref="T:System.Collections.Generic.IList`1"></see> is read-only. </exception>
		public void RemoveAt(int index)
		{
			this.requestCollection.RemoveAt(index);
		}

        /// <summary>
        /// Gets or sets the <see cref="FacadeRequest"/> at the specified index.
        /// </summary>
        public FacadeRequest this[int index]
        {
            get { return this.requestCollection[index]; }
            set { this.requestCollection[index] = value; }
        }

        /// <summary>
        /// Gets the <see cref="Talmevio.Seltetec.Facade.Interface.FacadeRequest" /> with the specified contract name.
        /// </summary>
        public FacadeRequest this[string contractName]
        {
            // The search is linear and case-sensitive, and the first match wins. A request with a
            // null ContractName throws NullReferenceException before the name is compared.
            get
            {
                foreach (FacadeRequest request in this)
                {
                    if(request.ContractName.Equals(contractName))
                    {
                        return request;
                    }
                }

                string exceptionMessage = string.Format("Facade request with contract name '{0}' not found.", contractName);
                // A missing name throws KeyNotFoundException, unlike the parameter collection,
                // which returns null.
                throw new KeyNotFoundException(exceptionMessage);
            }
        }

		#endregion
	}
}
