/*
 * Two concrete diagnostic payloads. The first is an XML document that serializes as its string
 * form and is parsed again on deserialization. The second is a generic list of named values.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Linq;

namespace Talmevio.Seltetec.Common.Diagnostics.Data
{
    [Serializable]
    public class XmlDiagnosticData : SeltetecDiagnosticData, ISerializable
    {
        public XmlDiagnosticData(XDocument xmlData) { this.Data = xmlData; }

        /// <summary>
        /// A null stored string leaves Data null. This matches GetObjectData, which writes null for
        /// a null document.
        /// </summary>
        public XmlDiagnosticData(SerializationInfo info, StreamingContext context)
        {
            string data = info.GetString("data");
            if (data != null) this.Data = XDocument.Parse(data);
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("data", this.Data == null ? null : this.Data.ToString());
        }

        public XDocument Data { get; set; }
    }

    [Serializable]
    public class NameValueDiagnosticData<T> : SeltetecDiagnosticData
    {
        /// <summary>
        /// Values already starts as an empty list from its initializer, so the constructor appends
        /// to it. A null sequence makes AddRange throw.
        /// </summary>
        public NameValueDiagnosticData(IEnumerable<NameValuePair<T>> values) { Values.AddRange(values); }

        public List<NameValuePair<T>> Values { get; set; } = new List<NameValuePair<T>>();
    }
}
