using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;

namespace Talmevio.Seltetec.Common
{
	/// <summary>
	/// Summary description for SeltetecResponseCollection.
	/// </summary>
	[Serializable]
    public class SeltetecResponseCollection : IList<SeltetecResponse>
	{
        /// <summary>
        /// readonly only stops reassigning the list. Its contents stay mutable through the members
        /// below.
        /// </summary>
        private readonly List<SeltetecResponse> responseCollection = new List<SeltetecResponse>();

		//
		// Public Constructors
		//
		#region constructors
		
		public SeltetecResponseCollection()
		{}

		/// <summary>
		/// Each response is replaced by its Clone() result cast back to SeltetecResponse. A null
		/// toCopy throws, and the cast throws if Clone returns another type.
		/// </summary>
		public SeltetecResponseCollection(SeltetecResponseCollection toCopy)
		{
			responseCollection.Clear();
			foreach(SeltetecResponse resp in toCopy)
			{
				this.Add((SeltetecResponse)resp.Clone());
			}
		}
		#endregion
		//---------------------------------------------------------------------
		#region IList<SeltetecResponse> Members

		public int Count
		{
			get { return this.responseCollection.Count; }
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		#endregion
		//---------------------------------------------------------------------
		#region IEnumerable<SeltetecResponse> Members

		public IEnumerator<SeltetecResponse> GetEnumerator()
		{
			return responseCollection.GetEnumerator();
		}

		#endregion
		//---------------------------------------------------------------------
		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return responseCollection.GetEnumerator() ;
		}

		#endregion
		//---------------------------------------------------------------------
		#region public methods
		/// <summary>
		/// Add a response to the collection
		/// </summary>
		/// <param name="toAdd">reference to the param added</param>
		public void Add(SeltetecResponse toAdd)
		{
			// Stores the given reference without cloning, unlike the copy constructor. Null is
			// accepted.
			responseCollection.Add(toAdd);
		}

		public void Clear()
		{
			this.responseCollection.Clear();
		}

		public bool Contains(SeltetecResponse item)
		{
			return responseCollection.Contains(item);
		}

		public void CopyTo(SeltetecResponse[] array, int arrayIndex)
		{
			responseCollection.CopyTo(array, arrayIndex);
		}

		public bool Remove(SeltetecResponse item)
		{
			return responseCollection.Remove(item);
		}
        #endregion
        #region IList<SeltetecResponse> Members

        /// <summary>
        /// Gets/Sets the Reponse object at the specified index
        /// </summary>
        public SeltetecResponse this[int index]
        {
            get { return this.responseCollection[index]; }
            // Replaces the entry without cloning. An index outside 0 to Count-1 throws
            // ArgumentOutOfRangeException.
            set { this.responseCollection[index] = value; }
        }
        #region IList<SeltetecResponse> Members

		public int IndexOf(SeltetecResponse item)
		{
			return responseCollection.IndexOf(item);
		}

		public void Insert(int index, SeltetecResponse item)
		{
			// An index equal to Count is allowed and appends.
			responseCollection.Insert(index, item);
		}

		public void RemoveAt(int index)
		{
			responseCollection.RemoveAt(index);
		}

		#endregion

		#endregion
		//---------------------------------------------------------------------
		#region public serilization functions
		/// <summary>
		/// converts the entire collection of items into a serilized byte array
		/// </summary>
		/// <returns>a byte array serilization of the request</returns>
		public virtual byte[] Serialize() 
		{
			// Create a Binary Formatter.
			BinaryFormatter serializer = new BinaryFormatter();
			// Create a memory stream to read data into.
			MemoryStream strm = new MemoryStream();
			// Serilize the Item collection.
			serializer.Serialize( strm, this);
			// Close the stream.
			strm.Close();
			// Get the serilized data.
			return strm.ToArray();
		}
		
		/// <summary>
		/// Deserializes a byte array into a Item collection class
		/// </summary>
		/// <param name="serializedData">the byte array to deserialize</param>
		/// <returns>an item collection</returns>
		public static SeltetecResponseCollection Deserialize(byte[] serializedData)
		{		
			// Create a Binary Formatter to read into.
			BinaryFormatter deserializer = new BinaryFormatter();
			// Create a memory stream to read from the data into.
			MemoryStream strm = new MemoryStream(serializedData);
			//Deserialize to a request collection
			SeltetecResponseCollection result = (SeltetecResponseCollection)deserializer.Deserialize( strm );
			// Close the stream.
			strm.Close();
			// Return the result;
			return result;
		}

        /// <summary>
        /// Result order follows this collection, each response contributing the list its own ToList
        /// returns. An empty collection gives an empty list. A new list is built on each call, so
        /// changing it leaves this collection untouched.
        /// </summary>
        public List<SeltetecResponse> ToList()
        {
            List<SeltetecResponse> result = new List<SeltetecResponse>();

            // Recursive function that will add all child responses.
            foreach (SeltetecResponse resp in this)
            {
                result.AddRange(resp.ToList());
            }

            return result;
        }
		#endregion
	}
}
