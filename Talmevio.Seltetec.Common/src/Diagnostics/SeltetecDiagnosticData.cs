/*
 * Abstract base for diagnostic payloads, plus a generic name/value pair. The KnownType attributes
 * list the concrete payload and pair types that a data contract serializer may find behind the
 * base type. A closed generic type must appear in that list before it can be carried that way.
 */
using System;

namespace Talmevio.Seltetec.Common.Diagnostics
{
    [Serializable]
    [System.Runtime.Serialization.KnownType(typeof(Data.XmlDiagnosticData))]
    [System.Runtime.Serialization.KnownType(typeof(Data.NameValueDiagnosticData<string>))]
    [System.Runtime.Serialization.KnownType(typeof(Data.NameValueDiagnosticData<int>))]
    [System.Runtime.Serialization.KnownType(typeof(Data.NameValueDiagnosticData<double>))]
    [System.Runtime.Serialization.KnownType(typeof(Data.NameValueDiagnosticData<bool>))]
    [System.Runtime.Serialization.KnownType(typeof(NameValuePair<string>))]
    [System.Runtime.Serialization.KnownType(typeof(NameValuePair<int>))]
    [System.Runtime.Serialization.KnownType(typeof(NameValuePair<double>))]
    public abstract class SeltetecDiagnosticData
    { }

    [Serializable]
    public class NameValuePair<T>
    {
        public string Name { get; set; }
        public T Value { get; set; }

        /// <summary>
        /// The pair has no parameterless constructor, so every instance is built with a name and a
        /// value.
        /// </summary>
        public NameValuePair(string name, T value)
        {
            this.Name = name;
            this.Value = value;
        }
    }
}
