using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace Talmevio.Seltetec.Facade.Interface
{
	/// <summary>
	/// A collection of request parameters.
	/// </summary>
	[DataContract]
	[Serializable]
	public class FacadeRequestParameterCollection : ICollection<FacadeRequestParameter>
	{
		/// <summary>
		/// Gets the <see cref="FacadeRequestParameter"/> with the specified parameter id.
		/// </summary>
		/// <value>The <see cref="FacadeRequestParameter"/>.</value>
		public FacadeRequestParameter this[Guid parameterId]
		{
			// The search is linear and returns the first match, or null. Many parameters share
			// Guid.Empty, so looking up Empty returns the first of them.
			get
			{
				foreach (FacadeRequestParameter parameter in this.parameters)
				{
					if (parameter.ID == parameterId)
					{
						return parameter;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Gets the <see cref="FacadeRequestParameter"/> with the specified parameter name.
		/// </summary>
		/// <value>The <see cref="FacadeRequestParameter"/>.</value>
		public FacadeRequestParameter this[string parameterName]
		{
			get
			{
				foreach (FacadeRequestParameter parameter in this.parameters)
				{
					// Case-insensitive under the current culture; a null name matches only a null
					// name.
					if (string.Compare(parameter.Name, parameterName, true) == 0)
					{
						return parameter;
					}
				}
				// Returns null rather than throwing, so callers must check the result.
				return null;
			}
		}


		#region ICollection<FacadeRequestParameter> Members

		/// <summary>
		/// Adds an item to the <see cref="T:System.Collections.Generic.ICollection`1"></see>.
		/// </summary>
		/// <param name="item">The object to add to the <see cref="T:System.Collections.Generic.ICollection`1"></see>.</param>
		/// <exception cref="T:System.NotSupportedException">The <see cref="T:System.Collections.Generic.ICollection`1"></see> is read-only. </exception>
		public void Add(FacadeRequestParameter item)
		{
			this.parameters.Add(item);
		}

		/// <summary>
		/// Removes all items from the <see cref="T:System.Collections.Generic.ICollection`1"></see>.
		/// </summary>
		/// <exception cref="T:System.NotSupportedException">The <see cref="T:System.Collections.Generic.ICollection`1"></see> is read-only. </exception>
		public void Clear()
		{
			this.parameters.Clear();
		}

		/// <summary>
		/// Determines whether the <see cref="T:System.Collections.Generic.ICollection`1"></see> contains a specific value.
		/// </summary>
		/// <param name="item">The object to locate in the <see cref="T:System.Collections.Generic.ICollection`1"></see>.</param>
		/// <returns>
		/// true if <paramref name="item"></paramref> is found in the <see cref="T:System.Collections.Generic.ICollection`1"></see>; otherwise, false.
		/// </returns>
		public bool Contains(FacadeRequestParameter item)
		{
			return this.parameters.Contains(item);
		}

		/// <summary>
		/// Determines whether the specified parameter name is in the collection.
		/// </summary>
		/// <param name="parameterName">Name of the parameter.</param>
		/// <returns>
		/// 	<c>true</c> if the specified parameter name is in the collection; otherwise, <c>false</c>.
		/// </returns>
		public bool Contains(string parameterName)
		{
			foreach (FacadeRequestParameter parameter in this.parameters)
			{
				// This uses the same comparison as the name indexer, so Contains(name) being true
				// means the indexer finds a parameter.
				if (string.Compare(parameter.Name, parameterName, true) == 0)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Copies the elements of the <see cref="T:System.Collections.Generic.ICollection`1"></see> to an <see cref="T:System.Array"></see>, starting at a particular <see cref="T:System.Array"></see> index.
		/// </summary>
		/// <param name="array">The one-dimensional <see cref="T:System.Array"></see> that is the destination of the elements copied from <see cref="T:System.Collections.Generic.ICollection`1"></see>. The <see cref="T:System.Array"></see> must have zero-based indexing.</param>
		/// <param name="arrayIndex">The zero-based index in <paramref name="array"></paramref> at which copying begins.</param>
		/// <exception cref="T:System.ArgumentNullException"><paramref name="array"></paramref> is null. </exception>
		/// <exception cref="T:System.ArgumentOutOfRangeException"><paramref name="arrayIndex"></paramref> is less than 0. </exception>
		/// <exception cref="T:System.ArgumentException">The number of elements in the source <see cref="T:System.Collections.Generic.ICollection`1"></see> is greater than the available space from <paramref name="arrayIndex"></paramref> to the end of the destination <paramref name="array"></paramref>. </exception>
		public void CopyTo(FacadeRequestParameter[] array, int arrayIndex)
		{
			this.parameters.CopyTo(array, arrayIndex);
		}

		/// <summary>
		/// Gets the number of elements contained in the <see cref="T:System.Collections.Generic.ICollection`1"></see>.
		/// </summary>
		/// <returns>The number of elements contained in the <see cref="T:System.Collections.Generic.ICollection`1"></see>.</returns>
		public int Count
		{
			get { return this.parameters.Count; }
		}

		/// <summary>
		/// Gets a value indicating whether the <see cref="T:System.Collections.Generic.ICollection`1"></see> is read-only.
		/// </summary>
		/// <returns>true if the <see cref="T:System.Collections.Generic.ICollection`1"></see> is read-only; otherwise, false.</returns>
		public bool IsReadOnly
		{
			get { return false; }
		}

		/// <summary>
		/// Removes the first occurrence of a specific object from the <see cref="T:System.Collections.Generic.ICollection`1"></see>.
		/// </summary>
		/// <param name="item">The object to remove from the <see cref="T:System.Collections.Generic.ICollection`1"></see>.</param>
		/// <returns>
		/// true if <paramref name="item"></paramref> was successfully removed from the <see cref="T:System.Collections.Generic.ICollection`1"></see>; otherwise, false. This method also returns false if <paramref name="item"></paramref> is not found in the original <see cref="T:System.Collections.Generic.ICollection`1"></see>.
		/// </returns>
		/// <exception cref="T:System.NotSupportedException">The <see cref="T:System.Collections.Generic.ICollection`1"></see> is read-only. </exception>
		public bool Remove(FacadeRequestParameter item)
		{
			return this.parameters.Remove(item);
		}

		#endregion

		#region IEnumerable<FacadeRequestParameter> Members

		/// <summary>
		/// Returns an enumerator that iterates through the collection.
		/// </summary>
		/// <returns>An enumerator enumerating through the collection.</returns>
		public IEnumerator<FacadeRequestParameter> GetEnumerator()
		{
            return this.parameters.GetEnumerator();
		}
		#endregion

		#region IEnumerable Members
		/// <summary>
		/// Returns an enumerator that iterates through a collection.
		/// </summary>
		/// <returns>An <see cref="T:System.Collections.IEnumerator"></see> object that can be used to iterate through the collection.</returns>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
            return this.parameters.GetEnumerator();
		}

		#endregion

        #region Public Methods

        /// <summary>
        /// Adds a parameter with the specified name and value to this collection.
        /// </summary>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <param name="value">The value.</param>
        public void AddWithValue(string parameterName, object value)
        {
            // The source stays at Value and the id stays at Guid.Empty. Duplicate names are not
            // rejected, and a later duplicate is hidden by the first in name lookups.
            FacadeRequestParameter p = new FacadeRequestParameter();
            p.Name = parameterName;
            p.Value = value;
            this.parameters.Add(p);            
        }

        #endregion

        /// <summary>
        /// Declared after the members that use it; a field initializer still runs before any
        /// constructor body.
        /// </summary>
        [DataMember]
        private List<FacadeRequestParameter> parameters = new List<FacadeRequestParameter>();
    }
}
