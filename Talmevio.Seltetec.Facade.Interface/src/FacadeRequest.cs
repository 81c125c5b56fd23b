using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Talmevio.Seltetec.Facade.Interface
{
	/// <summary>
	/// A single request that is processed by the Facade.
	/// </summary>
	[DataContract]
	[Serializable]
	[XmlType(Namespace = "http://www.vendor.example/schemas/edison")]
	public class FacadeRequest : ICloneable
	{
		#region Fields

		private string context;
		private string contractName;
		/// <summary>
		/// "Default" is the starting value; ToString prints whatever value is present.
		/// </summary>
		private string actionType = "Default";

		/// <summary>
		/// Null only when set to null or received that way; the constructors taking a contract name
		/// always supply a collection.
		/// </summary>
		private FacadeRequestParameterCollection parameters;
		private FacadeRequestCollection childRequests = new FacadeRequestCollection();

		private string tagData = string.Empty;
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="FacadeRequest"/> class.
		/// </summary>
		public FacadeRequest() : this(string.Empty, new FacadeRequestParameterCollection()) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="FacadeRequest"/> class initialized with the specified contract name.
		/// </summary>
		/// <param name="contractName">The name of the contract against which the request should process.</param>
		public FacadeRequest(string contractName) : this(contractName, new FacadeRequestParameterCollection()) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="FacadeRequest"/> class.
		/// </summary>
		/// <param name="contractName">Contains the name of the facade interface implementation.</param>
		/// <param name="parameters">Collection of defined parameters to be passed into the implementation method.</param>
		public FacadeRequest(string contractName, FacadeRequestParameterCollection parameters)
		{
			this.contractName = contractName;
			this.parameters = parameters;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FacadeRequest"/> class as a deep copy of the supplied <see cref="FacadeRequest"/> instance.
		/// </summary>
		/// <param name="copy">The instance of <see cref="FacadeRequest"/> to copy.</param>
		public FacadeRequest(FacadeRequest copy)
		{
			this.actionType = copy.actionType;
			this.context = copy.context;
			this.contractName = copy.contractName;
			this.tagData = copy.tagData;

			// A null Parameters stays null on the copy rather than becoming an empty collection.
			if (copy.Parameters != null)
			{
				this.parameters = new FacadeRequestParameterCollection();
				foreach (FacadeRequestParameter parameter in copy.Parameters)
				{
					// The cloned parameter is deep only to the extent that its value implements
					// ICloneable.
					this.parameters.Add(parameter.Clone() as FacadeRequestParameter);
				}
			}

			// Child requests are cloned recursively. A null Requests leaves the copy with an empty
			// collection, and a cycle in the tree never ends.
			if (copy.Requests != null)
			{
				foreach (FacadeRequest request in copy.Requests)
				{
					this.childRequests.Add(request.Clone() as FacadeRequest);
				}
			}
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Gets or sets the name of the contract.
		/// </summary>
		/// <value>The name of the contract.</value>
		[DataMember]
		public string ContractName
		{
			get { return this.contractName; }
			set { this.contractName = value; }
		}

		/// <summary>
		/// Gets or sets the context.
		/// </summary>
		/// <value>The context.</value>
		[DataMember]
		public string Context
		{
			get { return this.context; }
			set { this.context = value; }
		}

		/// <summary>
		/// Gets or sets the type of the action.
		/// </summary>
		/// <value>The type of the action.</value>
		[DataMember]
		public string ActionType
		{
			get { return this.actionType; }
			set { this.actionType = value; }
		}

		/// <summary>
		/// Gets or sets the parameters.
		/// </summary>
		/// <value>The parameters.</value>
		[DataMember]
		public FacadeRequestParameterCollection Parameters
		{
			get { return this.parameters; }
			set { this.parameters = value; }
		}

		/// <summary>
		/// Gets or sets the requests.
		/// </summary>
		/// <value>The requests.</value>
		[DataMember]
		public FacadeRequestCollection Requests
		{
			get { return this.childRequests; }
			set { this.childRequests = value; }
		}

		/// <summary>
		/// Gets or sets the tag.
		/// </summary>
		/// <value>The tag.</value>
		[DataMember]
		public string Tag
		{
			get { return this.tagData; }
			set { this.tagData = value; }
		}

		#endregion
		
		#region ICloneable Members

		/// <summary>
		/// Creates a new object that is a copy of the current instance.
		/// </summary>
		/// <returns>
		/// A new object that is a copy of this instance.
		/// </returns>
		public object Clone()
		{
			return new FacadeRequest(this);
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
			string name = string.Empty;
			string actionValue = string.Empty;

			// Null and empty both print as empty text, so a request without a contract shows only
			// the type name and action.
			if (!string.IsNullOrEmpty(this.contractName))
			{
				name = this.contractName;
			}

			if (!string.IsNullOrEmpty(this.actionType))
			{
				actionValue = this.actionType;
			}

			// For example: "FacadeRequest, Orders Default".
			return string.Format("{0}, {1} {2}", this.GetType().Name, name, actionValue);
		}
		#endregion
	}
}
