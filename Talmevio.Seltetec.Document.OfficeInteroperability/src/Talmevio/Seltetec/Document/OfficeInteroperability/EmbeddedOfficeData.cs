/*
 * Wraps a value as the root element that XmlSerializer writes into, and reads back from, a custom
 * XML part; Save passes it to the shared utility's stream overload.
 */
using System.IO;

namespace Talmevio.Seltetec.Document.OfficeInteroperability
{
    public class EmbeddedOfficeData<T>
    {
        private T value;

        public EmbeddedOfficeData() { }

        public EmbeddedOfficeData(T value)
        {
            Value = value;
        }
        
        public void Save(Stream targetOfficeDocument, string documentName)
        {
            OfficeDocumentUtility.Instance.AddToDocument(targetOfficeDocument, documentName, Value);
        }

        public T Value
        {
            get { return value; }
            set { this.value = value; }
        }
    }
}
