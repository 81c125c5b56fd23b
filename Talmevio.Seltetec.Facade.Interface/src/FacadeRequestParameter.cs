using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace Talmevio.Seltetec.Facade.Interface
{
	/// <summary>
	/// An individual paramater for a <see cref="FacadeRequest"/>.
	/// </summary>
	[DataContract]
	[Serializable]
	public class FacadeRequestParameter
	{
		#region Fields

		/// <summary>
		/// Guid.Empty unless assigned; only the id indexer of the collection uses it.
		/// </summary>
		private Guid id = Guid.Empty;

		private string parameterName;
		private object parameterValue;
        private bool listItem;

		/// <summary>
		/// Defaults to Value, the first member of the enum.
		/// </summary>
		private FacadeRequestParameterSource requestParameterSource;
		private string sourceName = string.Empty;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="FacadeRequestParameter"/> class.
		/// </summary>
		public FacadeRequestParameter() { }

		/// <summary>
		/// Initializes a new instance of the <see cref="FacadeRequestParameter"/> class named <paramref name="parameterName"/> containing the <paramref name="parameterValue"/>.
		/// </summary>
		/// <param name="parameterName">Name of the parameter.</param>
		/// <param name="parameterValue">The parameter value.</param>
		public FacadeRequestParameter(string parameterName, object parameterValue)
		{
			this.parameterName = parameterName;
			this.parameterValue = parameterValue;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FacadeRequestParameter"/> class as a copy of the supplied parameter.
		/// </summary>
		/// <param name="copy">The copy.</param>
		public FacadeRequestParameter(FacadeRequestParameter copy)
		{
			this.id = copy.id;
			this.listItem = copy.listItem;
			this.parameterName = copy.parameterName;
			this.sourceName = copy.sourceName;
			this.requestParameterSource = copy.requestParameterSource;

			// Values that are not cloneable, for example arrays of reference types, stay shared
			// with the source object.
			if (copy.parameterValue is ICloneable)
			{
				this.parameterValue = (copy.parameterValue as ICloneable).Clone();
			}
			else
			{
				this.parameterValue = copy.parameterValue;
			}
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets the ID.
		/// </summary>
		/// <value>The ID.</value>
		[DataMember]
		public Guid ID
		{
			get { return this.id; }
			set { this.id = value; }
		}
		
		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>The name.</value>
		[DataMember]
		public string Name
		{
			get { return this.parameterName; }
			set { this.parameterName = value; }
		}
		
		/// <summary>
		/// Gets or sets the value.
		/// </summary>
		/// <value>The value.</value>
		[DataMember]
		public object Value
		{
			get { return this.parameterValue; }
			set { this.parameterValue = value; }
		}

		/// <summary>
		/// Gets or sets the source.
		/// </summary>
		/// <value>The source.</value>
		[DataMember]
		public FacadeRequestParameterSource Source
		{
			get { return this.requestParameterSource; }
			set { this.requestParameterSource = value; }
		}

		/// <summary>
		/// Gets or sets the name of the source.
		/// </summary>
		/// <value>The name of the source.</value>
		[DataMember]
		public string SourceName
		{
			get { return this.sourceName; }
			set { this.sourceName = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether this instance is a list item.
		/// </summary>
		/// <value><c>true</c> if this instance is list item; otherwise, <c>false</c>.</value>
		[DataMember]
		public bool IsListItem
		{
			get { return listItem; }
			set { listItem = value; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents the current <see cref="System.Object"/>.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> that represents the current <see cref="System.Object"/>.
		/// </returns>
		public override string ToString()
		{
			string name = "name";
			string valueString = "value";

			if (!(string.IsNullOrEmpty(this.parameterName)))
			{
				name = this.parameterName;
			}

			if (this.parameterValue != null && !(string.IsNullOrEmpty(this.parameterValue.ToString())))
			{
				// The text is cut to at most 32 characters. Note that ToString is called three
				// times here.
				valueString = this.parameterValue.ToString().Substring(0, Math.Min(this.parameterValue.ToString().Length, 32));
			}

			return string.Format("{0} {1} {2}", this.GetType().Name, name, valueString);
		}

        #endregion
        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public object Clone()
        {
            return new FacadeRequestParameter(this);
        }
    }
}
