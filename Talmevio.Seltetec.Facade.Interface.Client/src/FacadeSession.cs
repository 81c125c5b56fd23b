using System;
using System.Collections.Generic;
using System.Security.Principal;
using System.Xml.Serialization;
using System.Runtime.Serialization;


namespace Talmevio.Seltetec.Facade.Interface.Client
{
    /// <summary>
    /// Contains authentication information to be used when creating a Facade message.
    /// </summary>
    [Serializable]
    public abstract class FacadeSession : ISerializable
    {
        /// <summary>
        /// Set when the object is created and not serialized, so a deserialized session gets a new
        /// start time.
        /// </summary>
        private DateTime startTime = DateTime.Now;
        public DateTime StartTime { get { return startTime; } }
        private int seltetecDomainId;
        public int SeltetecDomainId { get { return seltetecDomainId; } }
        private string userName;
        public string Username { get { return userName; } internal set { userName = value; } }
        private string facadeSessionUsername = string.Empty;
        public string FacadeSessionUsername {get {return facadeSessionUsername;} internal set {facadeSessionUsername = value;}}


        /// <summary>
        /// Keys and values are parallel lists matched by index and may hold duplicate keys.
        /// </summary>
        private List<string> contextPropertyKeys = new List<string>();
        private List<string> contextPropertyValues = new List<string>();

        private Guid id = Guid.Empty;
        public Guid ID
        {
            get { return id; }
            set { id = value; }
        }
        
        [XmlArray("ContextPropertyKeys")]
        public List<string> ContextPropertyKeys
        {
            get
            {
                return contextPropertyKeys;
            }
            set
            {
                // Null is rejected so ContextProperties can always iterate both lists.
                if (value == null)
                {
                    throw new NullReferenceException();
                }
                contextPropertyKeys = value;
            }
        }

        [XmlArray("ContextPropertyValues")]
        public List<string> ContextPropertyValues
        {
            get
            {
                return contextPropertyValues;
            }
            set
            {
                if (value == null)
                {
                    throw new NullReferenceException();
                }
                contextPropertyValues = value;
            }
        }

        [XmlIgnore]
        public Dictionary<string, string> ContextProperties
        {
            get
            {
                Dictionary<string, string> props = new Dictionary<string, string>();
                // Assumes the values list is at least as long as the keys list, or indexing
                // throws. Duplicate keys keep the last value, e.g. keys [ip, ip] with values [a,
                // b] give ip=b.
                for (int i = 0; i < contextPropertyKeys.Count; i++)
                {
                    if (props.ContainsKey(contextPropertyKeys[i]))
                    {
                        props[contextPropertyKeys[i]] = ContextPropertyValues[i];
                    }
                    else
                    {
                        props.Add(contextPropertyKeys[i], contextPropertyValues[i]);
                    }
                }
                return props;
            }
        }
        public FacadeSession(int seltetecDomainId, string userName, string facadeSessionUsername)
        {
            this.seltetecDomainId = seltetecDomainId;
            this.userName = userName;
            this.facadeSessionUsername = facadeSessionUsername;
        }

        /// <summary>
        /// Field names must match GetObjectData exactly; the id is stored as a string and parsed
        /// back.
        /// </summary>
        protected FacadeSession(SerializationInfo info, StreamingContext context)
        {
            if (info == null) throw new ArgumentNullException("info");
            seltetecDomainId = info.GetInt32("seltetecDomainId");
            userName = info.GetString("userName");
            facadeSessionUsername = info.GetString("facadeSessionUsername");
            id = new Guid(info.GetString("id"));
            contextPropertyKeys = info.GetValue("contextPropertyKeys", typeof(List<string>)) as List<string>;
            // These bypass the setters, so a missing list stays null after deserialization.
            contextPropertyValues = info.GetValue("contextPropertyValues", typeof(List<string>)) as List<string>;
        }
        

        /// <summary>
        /// Adds a key/value pair to the current context.  These will be added at the middle- and web-tier for logging purposes, as well as
        /// made available for use in other areas of the service stack if necessary.  For example, this could add the originating IP to the context.
        /// if originatingIp is set in the methods that authenticate, then these will be automatically added to the session context.
        /// </summary>
        /// <param name="contextKey">Key to identify the context value by - will be added as a tag property on logging messages, among other uses.</param>
        /// <param name="contextValue">Value to store as context</param>
        public void AddContext(string contextKey, string contextValue)
        {
            contextPropertyKeys.Add(contextKey);
            contextPropertyValues.Add(contextValue);
        }
        /// <summary>
        /// Adds a bunch of context properties to the session's context context store.
        /// </summary>
        /// <param name="contextProperties">Key-Value pairs to add to the context list.</param>
        public void AddContext(Dictionary<string, string> contextProperties)
        {
            // Iterates the argument, so a null dictionary throws.
            foreach (var pair in contextProperties)
            {
                AddContext(pair.Key, pair.Value);
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("seltetecDomainId", seltetecDomainId);
            info.AddValue("userName", userName);
            info.AddValue("facadeSessionUsername", facadeSessionUsername);
            info.AddValue("id", id.ToString());
            info.AddValue("contextPropertyKeys", contextPropertyKeys, typeof(List<string>));
            info.AddValue("contextPropertyValues", contextPropertyValues, typeof(List<string>));
        }
    }
}
