using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;

namespace Talmevio.Seltetec.Common
{
	/// <summary>
	/// Summary description for RequestCollection.
	/// </summary>
	[Serializable]
	public class SeltetecRequestCollection : IList<SeltetecRequest>
	{
		/// <summary>
		/// This list is serialized with the collection, so the order in which requests were added
		/// or inserted survives a round trip.
		/// </summary>
		private List<SeltetecRequest> requestCollection = new List<SeltetecRequest>();

		#region public constructors

		public SeltetecRequestCollection()
		{
			
		}

		/// <summary>
		/// Each request is copied through the SeltetecRequest copy constructor, so the whole tree
		/// of child requests is duplicated. A null toCopy throws.
		/// </summary>
		public SeltetecRequestCollection(SeltetecRequestCollection toCopy)
		{
			requestCollection.Clear();

			foreach(SeltetecRequest req in toCopy)
			{
				this.Add(new SeltetecRequest(req));
			}
		}

		#endregion
		//---------------------------------------------------------------------
		#region ICollection<SeltetecRequest> Members

		public int Count
		{
			get{ return requestCollection.Count; }
		}

		public bool IsReadOnly
		{
			get{ return false; }
		}

		#endregion
		//---------------------------------------------------------------------
		#region IEnumerable<SeltetecRequest> Members

		public IEnumerator<SeltetecRequest> GetEnumerator()
		{
			return requestCollection.GetEnumerator();
		}

		#endregion
		//---------------------------------------------------------------------
		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return requestCollection.GetEnumerator();
		}

		#endregion
		//---------------------------------------------------------------------
		#region public methods
		public void Add(SeltetecRequest toAdd)
		{
			SeltetecRequest newReq = new SeltetecRequest(toAdd);
			requestCollection.Add(toAdd);
		}

		public void Clear()
		{
			requestCollection.Clear();
		}

		public bool Contains(SeltetecRequest item)
		{
			// SeltetecRequest defines no Equals, so this and Remove and IndexOf match by
			// reference. A copy made by Clone is not found.
			return requestCollection.Contains(item);
		}

		public void CopyTo(SeltetecRequest[] array, int arrayIndex)
		{
			requestCollection.CopyTo(array, arrayIndex);
		}

		public bool Remove(SeltetecRequest item)
		{
			return requestCollection.Remove(item);
		}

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
		public static SeltetecRequestCollection Deserialize(byte[] serializedData)
		{		
			// Create a Binary Formatter to read into.
			BinaryFormatter deserializer = new BinaryFormatter();
			// Create a memory stream to read from the data into.
			MemoryStream strm = new MemoryStream(serializedData);
			//Deserialize to a request collection
			SeltetecRequestCollection result = (SeltetecRequestCollection)deserializer.Deserialize( strm );
			// Close the stream.
			strm.Close();
			// Return the result;
			return result;
		}
		#endregion

		#region public indexers
		public SeltetecRequest this[int index]
		{
			get { return requestCollection[index]; }
			// Stores the given instance without copying it. Insert does the same.
			set { requestCollection[index] = value; }
		}

		#endregion

		#region IList<SeltetecRequest> Members

		public int IndexOf(SeltetecRequest item)
		{
			return requestCollection.IndexOf(item);
		}

		public void Insert(int index, SeltetecRequest item)
		{
			requestCollection.Insert(index, item);
		}

		public void RemoveAt(int index)
		{
			requestCollection.RemoveAt(index);
		}

		#endregion

		#region Convenience methods
		/// <summary>
		/// Searches only this level, not ChildRequests. The first match in list order wins, and
		/// null means no match.
		/// </summary>
		public SeltetecRequest GetRequestById(Guid searchRequestId)
		{
			foreach (SeltetecRequest req in this)
			{
				if (req.ID == searchRequestId)
					return req;
			}
			return null;
		}

		public SeltetecRequest GetRequestByName(string searchName)
		{
			// ToUpper follows the current culture, so matching can differ between cultures. A null
			// searchName throws NullReferenceException, as does a request whose Name is null.
			string search = searchName.ToUpper();

			foreach (SeltetecRequest req in this)
			{
				if (req.Name.ToUpper() == search)
					return req;
			}
			return null;
		}
		#endregion
	}
}
