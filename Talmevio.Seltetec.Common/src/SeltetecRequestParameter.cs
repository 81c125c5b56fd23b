/*
 * Represents one named request parameter with an optional Guid ID, a value of any type, and a
 * source and source name. Constructors taking an ICloneable value store a clone, while the object
 * overloads store the reference given; int IDs are turned into Guids through SeltetecIdUtil.
 * Serialization is custom: GetObjectData wraps a DataSet value in a DataSetMarshaller and the
 * deserialization constructor unwraps it, so the two must agree on the five key names.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using Talmevio.Seltetec.Common.Id;

namespace Talmevio.Seltetec.Common
{
	/// <summary>
	/// A single parameter that is part of an SeltetecRequest
	/// </summary>
    [Serializable]
	public class SeltetecRequestParameter : ICloneable, ISerializable
	{
		#region private data members
		private object value;
		private SeltetecRequestParameterSource source;
		private string name = "" ;
		private Guid id = Guid.Empty;
		private string sourceName = "";
		#endregion
		//---------------------------------------------------------------------
		#region public constructors

		public SeltetecRequestParameter()
		{
		}

		/// <summary>
		/// Copies the value by reference, not by cloning, so Clone and the collection copy share
		/// any mutable value with the source.
		/// </summary>
		public SeltetecRequestParameter(SeltetecRequestParameter toCopy)
		{
			this.name = toCopy.Name;
			this.id = toCopy.ID;
			this.value = toCopy.Value;
			this.source = toCopy.Source;
			this.sourceName = toCopy.SourceName;
		}

		/// <summary>
		/// A null Value makes the Clone call throw NullReferenceException; an argument whose static
		/// type implements ICloneable, such as a string, selects this overload rather than the
		/// object one.
		/// </summary>
		public SeltetecRequestParameter(string Name, System.Guid ID, ICloneable Value)
		{
			this.name = Name;
			this.id = ID;
			this.value = Value.Clone();
		}

		public SeltetecRequestParameter(string Name, int ID, ICloneable Value)
		{
			this.name = Name;
			// The int goes through SeltetecIdUtil.NewSeltetecIdGuid and that result's Value is
			// kept as the Guid ID.
			this.id = SeltetecIdUtil.NewSeltetecIdGuid(ID).Value;
			this.value = Value.Clone();
		}

		public SeltetecRequestParameter(string name, Guid id, object value)
		{
			this.name = name;
			this.id = id;
			this.value = value;
		}

		public SeltetecRequestParameter(string name, int id, object value)
		{
			this.name = name;
			this.id = SeltetecIdUtil.NewSeltetecIdGuid(id).Value;
			this.value = value;
		}

		/// <summary>
		/// ID, source and source name keep their field defaults.
		/// </summary>
		public SeltetecRequestParameter(string name, object value)
		{
			this.name = name;
			this.value = value;
		}

		public SeltetecRequestParameter(string Name, ICloneable Value)
		{
			this.name = Name;
			this.value = Value.Clone();
		}

        public SeltetecRequestParameter(SerializationInfo info, StreamingContext context)
        {
            this.id = (Guid)info.GetValue("id", typeof(Guid));
            this.name = (string)info.GetValue("name", typeof(string));
            this.source = (SeltetecRequestParameterSource)info.GetValue("source", typeof(SeltetecRequestParameterSource));
            this.sourceName = (string)info.GetValue("sourceName", typeof(string));
            this.value = info.GetValue("value", typeof(object));
            // Reverses the wrapping done in GetObjectData so Value again holds a DataSet.
            if (this.value is DataSetMarshaller)
            {
                this.value = ((DataSetMarshaller)this.value).DataSet;
            }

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

		public object Value
		{
			get{ return value; }
			set{ this.value = value; }
		}

		public SeltetecRequestParameterSource Source
		{
			get{ return source; }
			set{ this.source = value; }
		}

		public string SourceName
		{
			get{ return sourceName; }
			set{ this.sourceName = value; }
		}

		#endregion

		#region ICloneable Members

		public object Clone()
		{
			return new SeltetecRequestParameter(this);
		}

		#endregion
        #region ISerializable Members

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("id", this.id);
            info.AddValue("name", this.name);
            info.AddValue("source", this.source);
            info.AddValue("sourceName", this.sourceName);
            object serializableValue = this.value;
            // DataSet values are handed to the formatter inside a DataSetMarshaller; any other
            // value is written as is and must itself be serializable, or the formatter throws.
            if (this.value is DataSet)
            {
                serializableValue = new DataSetMarshaller((DataSet)this.value);
            }
            info.AddValue("value", serializableValue);
        }

        #endregion
    }
}
