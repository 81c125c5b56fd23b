using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;
using Talmevio.Seltetec.Common.Id;

namespace Talmevio.Seltetec.Common
{
	/// <summary>
	/// Summary description for request parameters.
	/// </summary>
    [Serializable]
    [KnownType(typeof(SeltetecRequestParameterSource))]
	public class SeltetecRequestParameterCollection : ICollection<SeltetecRequestParameter>
	{
		private List<SeltetecRequestParameter> paramCollection;

		#region public constructors

		public SeltetecRequestParameterCollection()
		{
			paramCollection = new List<SeltetecRequestParameter>();
		}

		/// <summary>
		/// Each parameter is copied, but values are assigned by reference, so both collections
		/// share the same value objects.
		/// </summary>
		public SeltetecRequestParameterCollection(SeltetecRequestParameterCollection toCopy)
		{
			paramCollection = new List<SeltetecRequestParameter>();

			foreach(SeltetecRequestParameter param in toCopy)
			{
				this.Add(new SeltetecRequestParameter(param)); //copy the params
			}
		}

		#endregion
		//---------------------------------------------------------------------
		public SeltetecRequestParameter this[string paramName]
		{
			// Case-insensitive lookup by name that returns null when the name is absent.
			get{ return GetParamByName(paramName); }
		}

		#region ICollection<SeltetecRequestParameter> Members

		public int Count
		{
			get { return paramCollection.Count; }
		}

		public bool IsReadOnly
		{
			get{ return false; }
		}

		#endregion
		//---------------------------------------------------------------------
		#region IEnumerable<SeltetecRequestParameter> Members

		public IEnumerator<SeltetecRequestParameter> GetEnumerator()
		{
			return paramCollection.GetEnumerator();
		}

		#endregion
		//---------------------------------------------------------------------
		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return paramCollection.GetEnumerator();
		}

		#endregion
		//---------------------------------------------------------------------
		#region public methods
		public void Add(SeltetecRequestParameter toAdd)
		{
			SeltetecRequestParameter newParam = new SeltetecRequestParameter(toAdd);
			paramCollection.Add(toAdd);
		}

		public void Add(string name, Guid id, object value)
		{
			SeltetecRequestParameter param = new SeltetecRequestParameter(name, id, value);
			this.Add(param);
		}

		/// <summary>
		/// A null id throws NullReferenceException at id.Value.
		/// </summary>
		public void Add(string name, SeltetecId<Guid> id, ICloneable value)
		{
			SeltetecRequestParameter param = new SeltetecRequestParameter(name, id.Value, value);
			this.Add(param);
		}

		public void Add(string name, SeltetecId<Guid> id, object value)
		{
			SeltetecRequestParameter param = new SeltetecRequestParameter(name, id.Value, value);
			this.Add(param);
		}

		/// <summary>
		/// An argument implementing ICloneable, such as a string, binds here and is cloned. Other
		/// values bind to the object overload and are stored as is.
		/// </summary>
		public void Add(string name, ICloneable value)
		{
			SeltetecRequestParameter param = new SeltetecRequestParameter(name, value);
			this.Add(param);
		}

		public void Add(string name, object value)
		{
			SeltetecRequestParameter param = new SeltetecRequestParameter(name, value);
			this.Add(param);
		}

		public void Clear()
		{
			paramCollection.Clear();
		}

		public bool Contains(SeltetecRequestParameter item)
		{
			return paramCollection.Contains(item);
		}

        /// <summary>
        /// Tests to see if the parameter collection contains a parameter with the name.
        /// </summary>
        /// <param name="name">The name to test</param>
        /// <returns>True if the parameter collection contains the parameter.</returns>
        public bool Contains(string name)
        {
            // Add does not check names, so duplicates can exist. This and every name lookup see
            // only the first match.
            return this[name] != null;
        }

		public void CopyTo(SeltetecRequestParameter[] array, int arrayIndex)
		{
			paramCollection.CopyTo(array, arrayIndex);
		}

		public bool Remove(SeltetecRequestParameter item)
		{
			return paramCollection.Remove(item);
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
		public static SeltetecRequestParameterCollection Deserialize(byte[] serializedData)
		{		
			// Create a Binary Formatter to read into.
			BinaryFormatter deserializer = new BinaryFormatter();
			// Create a memory stream to read from the data into.
			MemoryStream strm = new MemoryStream(serializedData);
			//Deserialize to a request collection
			SeltetecRequestParameterCollection result = (SeltetecRequestParameterCollection)deserializer.Deserialize( strm );
			// Close the stream.
			strm.Close();
			// Return the result;
			return result;
		}
		#endregion
		//---------------------------------------------------------------------
		#region public indexers
		//
		// Get a param by name
		//
		public SeltetecRequestParameter GetParamByName(string searchName)
		{
			// The comparison ignores case and follows the current culture. A null searchName
			// matches a parameter whose Name is null.
			foreach (SeltetecRequestParameter param in this)
			{
				if (String.Compare(param.Name,searchName,true)==0)
					return param;
			}
			return null;
		}

		/// <summary>
		/// A parameter matches on either ID or name, and the first in list order wins. With Id
		/// equal to Guid.Empty, any parameter added without an ID matches.
		/// </summary>
		public SeltetecRequestParameter GetMatchingParam(Guid Id, string searchName)
		{
			SeltetecRequestParameter foundParam = null;

			foreach (SeltetecRequestParameter curParam in this.paramCollection)
			{
				if (curParam.ID == Id ||
					String.Compare(searchName,curParam.Name,true)==0)
				{
					foundParam = curParam;
					break;
				}
			}

			return foundParam;
		}
		#endregion

        /// <summary>
        /// Convenience method that will attempt to cast the parameter value to T, and return its value.
        /// </summary>
        /// <param name="name">The name of the parameter</param>
        /// <param name="defaultValue">The default value to return if the parameter doesn't exist or cannot be cast.</param>
        /// <returns>The parameter value, or the default value if it doesn't exist or cannot be cast.</returns>
        public T GetParameterValue<T>(string name, T defaultValue)
        {
            T result;
            // Each this[name] is a linear search, so the name is looked up twice.
            if (this[name] != null)
            {
                try
                {
                    // The cast unboxes only to the exact stored type: an int 5 read with T = long
                    // fails and returns defaultValue. A null value returns null for a reference T,
                    // or defaultValue for a value T.
                    result = (T)this[name].Value;
                }
                catch
                {
                    // Return the default value if the value in the request 
                    //  isn't an assignable value.

                    result = defaultValue;
                }
            }
            else
            {
                // Return the default value if the parameter is missing.

                return defaultValue;
            }
            return result;
        }
        /// <summary>
        /// Convenience method that will attempt to cast the parameter value to T, and return its value. 
        /// Throws an exception if it fails to do so.
        /// </summary>
        /// <example>IList&lt;FooItem&gt; fooItems = GetRequiredParameterValue&lt;IList&lt;FooItem&gt;&gt;("FooList");</example>
        /// <param name="name">The name of the parameter</param>
        /// <returns>The parameter value</returns>
        /// <exception cref="SeltetecError">Thrown when the parameter is missing or its value is not of type T.</exception>
        public T GetRequiredParameterValue<T>(string name)
        {
            T result;
            if (this[name] != null)
            {
                try
                {
                    // A null value passes for a reference T and returns null. For a value T it
                    // fails and throws here.
                    result = (T)this[name].Value;
                }
                catch (Exception ex)
                {
                    // the original exception is maintained as the inner exception of the new one.
                    throw new SeltetecError("Parameter " + name + " was unable to be converted to the required type " + typeof(T).ToString(), ex, SeltetecErrorCategory.System, 0);
                }
            }
            else
            {
                // Both failures use category System and code 0, so callers can tell them apart
                // only by message.
                throw new SeltetecError("Missing required parameter " + name + ".", null, SeltetecErrorCategory.System, 0);
            }

            return result;
        }

        /// <summary>
        /// Convenience method that will attempt to cast the parameter value to T, and return its value.
        /// </summary>
        /// <param name="name">The name of the parameter</param>
        /// <returns>The parameter value, or default(T).</returns>
        /// <exception cref="System.InvalidCastException">Thrown when the value stored in the parameter 
        /// is not of type T.</exception>
        public T GetParameterValue<T>(string name)
        {
            // An absent name returns default(T). A null value with a value-type T throws
            // NullReferenceException, and a mismatched type throws InvalidCastException.
            return this[name] == null ? default(T) : (T)this[name].Value;
        }
	}
}
