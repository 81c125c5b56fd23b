using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.IO;
using Talmevio.Seltetec.Common.Version;

namespace Talmevio.Seltetec.Facade.Interface
{
    /// <summary>
    /// A message that is sent to the Facade.
    /// 
    /// The message contains: 
    /// A collection of requests
    /// Elite Domain and User accounts
    /// An optional Guid identifier that identifies this message on the NSB
    /// An optional Guid identifier that identifies the session this message is a part of
    /// A timestamp indicating when the message was created
    /// The name and version number of the application that created this message
    /// A collection of key/value pairs that represent context that should be applied to all requests.
    /// </summary>
    [DataContract]
    [Serializable]
    [XmlType(Namespace = "http://www.vendor.example/schemas/edison")]
    public class FacadeMessage : IVersionedMessage, ICloneable
    {
        #region Fields

        /// <summary>
        /// Zero unless set, because the parameterless constructor leaves the domain and user ids at
        /// their defaults.
        /// </summary>
        private int seltetecDomain;
        private int seltetecUser;
        private string originatingHost;
        /// <summary>
        /// The explicit name keeps the private field's data-contract element named after the
        /// public property.
        /// </summary>
        [DataMember(Name = "CreatedByVersion")]
        private string createdByVersion;

        /// <summary>
        /// Replaced as a whole by the Requests setter, which allows null; the copy constructor then
        /// throws on it.
        /// </summary>
        private FacadeRequestCollection facadeRequests = new FacadeRequestCollection();

        /// <summary>
        /// Guid.Empty means unset; none of the constructors assign a message id.
        /// </summary>
        private Guid id = Guid.Empty;
        private Guid sessionID = Guid.Empty;

        /// <summary>
        /// Keys and values are parallel lists: a key at index i pairs with the value at index i.
        /// Every writer has to keep both lists the same length.
        /// </summary>
        private List<string> contextPropertyKeys = new List<string>();
        private List<string> contextPropertyValues = new List<string>();
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="FacadeMessage"/> class.
        /// </summary>
        public FacadeMessage()
        {
            // The copy constructor does not chain here, so a clone keeps the original's version
            // string rather than the current one.
            this.createdByVersion = VersionInfo.Instance.FileVersion;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FacadeMessage"/> class with the specified Elite Domain and User IDs.
        /// </summary>
        /// <param name="seltetecDomain">The Elite Domain integer ID.</param>
        /// <param name="seltetecUser">The Elite User integer ID.</param>
        public FacadeMessage(int seltetecDomain, int seltetecUser) : this()
        {
            this.seltetecDomain = seltetecDomain;
            this.seltetecUser = seltetecUser;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FacadeMessage"/> class with the specified Elite Domain and User IDs and a session GUID.
        /// </summary>
        /// <param name="seltetecDomain">The Elite Domain integer ID.</param>
        /// <param name="seltetecUser">The Elite User integer ID.</param>
        /// <param name="sessionID">A Guid identifying this message and the session within which it occurs.</param>
        public FacadeMessage(int seltetecDomain, int seltetecUser, Guid sessionID) : this(seltetecDomain, seltetecUser)
        {
            this.sessionID = sessionID;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FacadeMessage"/> class as a deep copy of the supplied instance.
        /// </summary>
        /// <param name="copy">The instance of <see cref="FacadeMessage"/> to copy.</param>
        public FacadeMessage(FacadeMessage copy)
        {
            this.seltetecDomain = copy.seltetecDomain;
            this.seltetecUser = copy.seltetecUser;

            this.id = copy.id;
            this.originatingHost = copy.originatingHost;
            this.sessionID = copy.sessionID;
            this.createdByVersion = copy.createdByVersion;

            // Each request is cloned, so changing the copy's request tree leaves the source
            // untouched.
            foreach (FacadeRequest request in copy.Requests)
            {
                this.facadeRequests.Add((FacadeRequest)request.Clone());
            }

            // The setters reject null, but a deserializer may assign the fields directly, which is
            // why null is checked here.
            if (copy.contextPropertyKeys != null)
            {
                // Strings are immutable, so copying the references is enough for a deep copy.
                foreach (string contextProperty in copy.contextPropertyKeys)
                {
                    this.contextPropertyKeys.Add(contextProperty);
                }
            }

            if (copy.contextPropertyValues != null)
            {
                foreach (string ContextValue in copy.contextPropertyValues)
                {
                    this.contextPropertyValues.Add(ContextValue);
                }
            }
        }

        #endregion
        
        #region Public Properties
        /// <summary>
        /// Gets or sets the requests.
        /// </summary>
        /// <value>The requests.</value>
        [DataMember]
        public FacadeRequestCollection Requests
        {
            get { return this.facadeRequests; }
            set { this.facadeRequests = value; }
        }

        /// <summary>
        /// Gets or sets the message ID.
        /// </summary>
        /// <value>The message ID.</value>
        [DataMember]
        public Guid MessageID
        {
            get { return this.id; }
            set { this.id = value; }
        }

	    /// <summary>
	    /// Gets or sets the session ID.
	    /// </summary>
	    /// <value>The session ID.</value>
	    [DataMember]
	    public Guid SessionID
	    {
		    get { return this.sessionID; }
		    set { this.sessionID = value; }
	    }

        /// <summary>
        /// Gets or sets the Elite domain ID.
        /// </summary>
        /// <value>The Elite domain ID.</value>
        [DataMember]
        public int SeltetecDomain
        {
            get { return this.seltetecDomain; }
            set { this.seltetecDomain = value; }
        }

	    /// <summary>
	    /// Gets or sets the Elite user ID.
	    /// </summary>
	    /// <value>The Elite user ID.</value>
	    [DataMember]
	    public int SeltetecUser
	    {
		    get { return this.seltetecUser; }
		    set { this.seltetecUser = value; }
	    }

        /// <summary>
        /// Gets or sets the originating host.
        /// </summary>
        /// <value>The originating host.</value>
        [DataMember]
        public string OriginatingHost
        {
            get { return this.originatingHost; }
            set { this.originatingHost = value; }
        }

        /// <summary>
        /// Gets or sets the application verions used to create the message.
        /// </summary>
        /// <value>The created by version.</value>
        public string CreatedByVersion
        {
            get { return this.createdByVersion; }
            set { this.createdByVersion = value; }
        }

        /// <summary>
        /// Gets or sets the context property keys.
        /// </summary>
        /// <exception cref="NullReferenceException">Attempted to assign a null value to context property keys or values.</exception>
        /// <value>The keys.</value>
        [XmlArray("ContextPropertyKeys")]
        [System.Diagnostics.DebuggerHidden]
        [DataMember]
		public List<string> ContextPropertyKeys
        {
            get { return this.contextPropertyKeys; }
            set 
            {
				// NullReferenceException is thrown on purpose so the parallel lists are never
				// null.
				if (value == null)
				{
					throw new NullReferenceException();
				}
				else
				{
					// The caller's list is stored by reference, so later changes to it show up in
					// this message.
					this.contextPropertyKeys = value;
				}
            }
        }

        /// <summary>
        /// Gets or sets the context property values.
        /// </summary>
        /// <exception cref="NullReferenceException">Attempted to assign a null value to context property values or values.</exception>
        /// <value>The values.</value>
        [XmlArray("ContextPropertyValues")]
        [System.Diagnostics.DebuggerHidden]
        [DataMember]
		public List<string> ContextPropertyValues
        {
            get { return this.contextPropertyValues; }
			set 
			{
				if (value == null)
				{
					throw new NullReferenceException();
				}
				else
				{
					this.contextPropertyValues = value;
				}
			}
        }

        /// <summary>
        /// Gets the context property dictionary, containing key/value pairs of context to be applied to all requests.
        /// </summary>
        /// <value>The context property list.</value>
        [XmlIgnore]
        public Dictionary<string, string> ContextProperties
        {
            get
            {
                Dictionary<string, string> contextDictionary = new Dictionary<string, string>();
                // Later duplicates win. For example, keys [a, b, a] with values [1, 2, 3] give {a:
                // 3, b: 2}. A values list shorter than the keys throws
                // ArgumentOutOfRangeException, and a null key throws ArgumentNullException.
                for (int i = 0; i < this.contextPropertyKeys.Count; i++)
                {
                    if (contextDictionary.ContainsKey(this.contextPropertyKeys[i]))
                    {
                        contextDictionary[this.contextPropertyKeys[i]] = this.ContextPropertyValues[i];
                    }
                    else
                    {
                        contextDictionary.Add(this.contextPropertyKeys[i], this.contextPropertyValues[i]);
                    }
                }
                return contextDictionary;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Adds the context.
        /// </summary>
        /// <param name="contextKey">The context key.</param>
        /// <param name="contextValue">The context value.</param>
        public void AddContext(string contextKey, string contextValue)
        {
            // Both lists are appended together to keep the index pairing.
            this.contextPropertyKeys.Add(contextKey);
            this.contextPropertyValues.Add(contextValue);
        }

        /// <summary>
        /// Adds the context.
        /// </summary>
        /// <param name="contextProperties">The context properties.</param>
        public void AddContext(Dictionary<string, string> contextProperties)
        {
            // A null dictionary throws. Entries are appended without checking for duplicates, so a
            // later key overrides an earlier one only when ContextProperties is read.
            foreach (KeyValuePair<string, string> contextProperty in contextProperties)
            {
                this.AddContext(contextProperty.Key, contextProperty.Value);
            }
        }

        /// <summary>
        /// Serialize the FacadeMessage to the specified file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        public void Serialize(string fileName)
        {
            // Each call builds a new XmlSerializer of this type; these generated serializers are
            // cached by the runtime per type.
            System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(FacadeMessage));

            // File.Create overwrites an existing file.
            using (System.IO.FileStream fileStream = System.IO.File.Create(fileName))
            {
                xmlSerializer.Serialize(fileStream, this);
                fileStream.Flush();
            }
        }

        /// <summary>
        /// Serializes this instance to a string.
        /// </summary>
        /// <returns>String representation of the serialized object.</returns>
        public string Serialize()
        {
            System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(FacadeMessage));

            string serializedString = "";

            using (MemoryStream memoryStream = new MemoryStream())
            {
                xmlSerializer.Serialize(memoryStream, this);
                // The position is rewound so the reader starts at the XML that was just written.
                memoryStream.Position = 0;

                // Disposing the reader also disposes the memory stream; the outer using disposes
                // it again, which does nothing more.
                using (TextReader textReader = new StreamReader(memoryStream))
                {
                    serializedString = textReader.ReadToEnd();
                }
            }

            return serializedString;
        }

        /// <summary>
        /// Deserialize the file into a new instance of a <see cref="FacadeMessage"/>.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>A deserialized instance of <see cref="FacadeMessage"/>.</returns>
        public static FacadeMessage Deserialize(string fileName)
        {
            // Here the file stream stays open until deserialization finishes and is then closed.
            using (System.IO.FileStream fileStream = System.IO.File.OpenRead(fileName))
            {
                return Deserialize(fileStream);
            }
        }

        /// <summary>
        /// Deserializes an stream into an instance of <see cref="FacadeMessage"/>.
        /// </summary>
        /// <param name="stream">The stream to deserialize.</param>
        /// <returns>A deserialized instance of <see cref="FacadeMessage"/>.</returns>
        public static FacadeMessage Deserialize(System.IO.Stream stream)
        {
            System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer(typeof(FacadeMessage));
            // A stream that is not valid XML for this type throws InvalidOperationException.
            return (FacadeMessage)xmlSerializer.Deserialize(stream);
        }

        #region ICloneable Members

        /// <summary>
        /// Returns a deep copy of the FacadeMessage.
        /// </summary>
        /// <returns>A deep copy of the FacadeMessage.</returns>
        public object Clone()
        {
            // Cloning goes through the copy constructor, so the copy shares no request objects
            // with the original.
            return new FacadeMessage(this);
        }

        #endregion 

        #endregion
    }
}
