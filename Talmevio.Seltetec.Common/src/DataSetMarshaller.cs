using System;
using System.Data;
using System.IO;
using System.Runtime.Serialization;

namespace Talmevio.Seltetec.Common
{
	/// <summary>
	/// Carries a DataSet through serialization as XML with its schema, so a derived DataSet
	/// comes back as a plain DataSet holding the same tables and rows.
	/// </summary>
	[Serializable]
	public class DataSetMarshaller : ISerializable
	{
		private DataSet dataSet;

		public DataSetMarshaller(DataSet dataSet)
		{
			this.dataSet = dataSet;
		}

		public DataSetMarshaller(SerializationInfo info, StreamingContext context)
		{
			this.dataSet = new DataSet();
			using (StringReader reader = new StringReader(info.GetString("dataSet")))
			{
				this.dataSet.ReadXml(reader, XmlReadMode.ReadSchema);
			}
		}

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			using (StringWriter writer = new StringWriter())
			{
				this.dataSet.WriteXml(writer, XmlWriteMode.WriteSchema);
				info.AddValue("dataSet", writer.ToString());
			}
		}

		public DataSet DataSet
		{
			get { return dataSet; }
		}
	}
}
