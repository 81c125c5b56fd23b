using System;
using System.Runtime.Serialization;

namespace Talmevio.Seltetec.Common
{
	/// <summary>
	/// An error raised by a Seltetec service, with its category and numeric code. It is
	/// serializable so that it can travel back inside a SeltetecResponse.
	/// </summary>
	[Serializable]
	public class SeltetecError : Exception
	{
		private SeltetecErrorCategory category;
		private int code;

		public SeltetecError(string message, Exception innerException, SeltetecErrorCategory category, int code) : base(message, innerException)
		{
			this.category = category;
			this.code = code;
		}

		public SeltetecError(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			this.category = (SeltetecErrorCategory)info.GetInt32("category");
			this.code = info.GetInt32("code");
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("category", (int)this.category);
			info.AddValue("code", this.code);
			base.GetObjectData(info, context);
		}
	}
}
