/*
 * Models one serializable request: an ID, name, context string, action, transaction handle and
 * type, a list of named parameters and a list of nested child requests. The copy constructor,
 * which Clone calls, copies each parameter and recursively each child request into new
 * collections, so edits to a clone's lists do not reach the source. Serialize and Deserialize turn
 * a whole request tree into a byte array and back with BinaryFormatter.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Talmevio.Seltetec.Common
{
	/// <summary>
	/// Summary description for Request.
	/// </summary>
	[Serializable]
	public class SeltetecRequest : ICloneable 
	{
		//---------------------------------------------------------------------
		#region private data members
		private SeltetecRequestActionType action;
		private Guid id = Guid.Empty;
		private string name = "";
		private string context = "";
		private SeltetecRequestParameterCollection paramCollection = new SeltetecRequestParameterCollection();
		private SeltetecRequestCollection childRequests = new SeltetecRequestCollection();
		private Guid transactionHandle = Guid.Empty;

		/// <summary>
		/// Marks the field optional so streams that lack it still deserialize; BinaryFormatter does
		/// not run field initializers, so in that case the field holds the enum's zero value rather
		/// than the value set here.
		/// </summary>
		[OptionalField()]
		private SeltetecTransactionType transactionType = SeltetecTransactionType.Atomic;

		#endregion
		//---------------------------------------------------------------------
		#region public constructors
		public SeltetecRequest()
		{
		}

		public SeltetecRequest(SeltetecRequest toCopy):this()
		{
			this.id = toCopy.ID;
			this.name = toCopy.Name;
			this.context = toCopy.Context;
			this.action = toCopy.Action;
			this.transactionHandle = toCopy.TransactionHandle;
			this.transactionType = toCopy.TransactionType;
			// Each parameter is copied through its copy constructor, but the parameter values
			// themselves are copied by reference, so a mutable value object stays shared between
			// source and clone.
			this.paramCollection = new SeltetecRequestParameterCollection(toCopy.Params);
			// The collection copy constructor builds each child with this same constructor, so the
			// whole subtree is copied level by level.
			this.childRequests = new SeltetecRequestCollection(toCopy.ChildRequests);
		}

		/// <summary>
		/// Only the four given fields are set; transaction handle, transaction type and child
		/// requests keep their field initializers.
		/// </summary>
		public SeltetecRequest(Guid inId, string inName, string inContext,SeltetecRequestActionType inAction)
		{
			this.id = inId;
			this.name = inName;
			this.context = inContext;
			this.action = inAction;
			this.paramCollection = new SeltetecRequestParameterCollection();
		}

		#endregion
		//---------------------------------------------------------------------
		#region public properties

		public Guid ID
		{
			get{ return id; }
			set{ this.id = value; }
		}

		public string Name
		{
			get{ return name; }
			set{ this.name = value; }
		}

		public string Context
		{
			get{ return context; }
			set{ this.context = value; }
		}

		public SeltetecRequestActionType Action
		{
			get{ return action; }
			set{ this.action = value; }
		}

		public SeltetecRequestParameterCollection Params
		{
			// There is no setter, so callers fill the collection made at construction in place,
			// through Params.Add and related calls.
			get{ return paramCollection; }
		}

		public SeltetecRequestCollection ChildRequests
		{
			get{ return childRequests; }
		}

		public Guid TransactionHandle
		{
			get{ return transactionHandle; }
			set{ transactionHandle = value; }
		}

		public SeltetecTransactionType TransactionType
		{
			get{ return transactionType; }
			set{ transactionType = value; }
		}
		#endregion
		//---------------------------------------------------------------------
		#region ICloneable Members

		public object Clone()
		{
			return new SeltetecRequest(this);
		}
		#endregion
		//---------------------------------------------------------------------
		#region public methods

		public byte[] Serialize()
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
		/// Casting the formatter's result throws InvalidCastException when the bytes hold some
		/// other type.
		/// </summary>
		public static SeltetecRequest Deserialize(byte[] serializedData)
		{
			// Create a Binary Formatter to read into.
			BinaryFormatter deserializer = new BinaryFormatter();
			// Create a memory stream to read from the data into.
			MemoryStream strm = new MemoryStream(serializedData);
			//Deserialize to a request collection
			SeltetecRequest result = (SeltetecRequest)deserializer.Deserialize( strm );
			// Close the stream.
			strm.Close();
			// Return the result;
			return result;
		}
		#endregion

	}
}
