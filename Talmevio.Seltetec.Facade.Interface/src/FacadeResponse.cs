using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Data;

namespace Talmevio.Seltetec.Facade.Interface
{
    /// <summary>
    /// Says where a parameter's value comes from. Only the names are defined here; the code that
    /// resolves them is not in this library.
    /// </summary>
    public enum FacadeRequestParameterSource
    {
        /// <summary>
        /// Will use the value supplied to the request parameter
        /// </summary>
        Value,

        /// <summary>
        /// The value comes from the response from the parent request
        /// </summary>
        ParentRequest,

        /// <summary>
        /// Will be the value of the response from the preceding sibling request
        /// </summary>
        PreviousSiblingRequest
    }


    /// <summary>
    /// Response message returned from  the Facade protocol.
    /// </summary>
    [DataContract]
    [Serializable]
    [XmlType(Namespace = "http://www.vendor.example/schemas/edison")]
    public class FacadeResponse
    {
        /// <summary>
        /// This is an int, while FacadeMessage.MessageID is a Guid, so a response is tied to a
        /// request through Tag, not through this id.
        /// </summary>
        private int messageId;
        private FacadeResponseCollection responseCollection = new FacadeResponseCollection();
        /// <summary>
        /// Empty by default, so a response matched by Tag needs the request to have set a tag.
        /// </summary>
        private string tagData = string.Empty;

        /// <summary>
        /// Gets or sets the message id.
        /// </summary>
        /// <value>The message id.</value>
        [DataMember]
        public int MessageId
        {
            get { return this.messageId; }
            set { this.messageId = value; }
        }

        /// <summary>
        /// Gets or sets the tag in the request to which this response corresponds.
        /// </summary>
        /// <value>The tag.</value>
        [DataMember]
        public string Tag
        {
            get { return this.tagData; }
            set { this.tagData = value; }
        }

        /// <summary>
        /// Gets or sets the collection of individual response messages.
        /// </summary>
        /// <value>The response collection.</value>
        [DataMember]
        public FacadeResponseCollection Responses
        {
            get { return this.responseCollection; }
            set { this.responseCollection = value; }
        }

        /// <summary>
        /// Gets or sets the body as a dataset.
        /// </summary>
        /// <value>The body as a dataset.</value>
        [DataMember]
        public DataSet Body { get; set; }
    }
}
