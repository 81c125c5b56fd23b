using System;
using System.Runtime.Serialization;

namespace Talmevio.Seltetec.Common
{
	/// <summary>
	/// A serializable stand-in for an exception that keeps only its message,
	/// inner exception and stack trace.
	/// </summary>
	[Serializable]
	public class SafeSeltetecError : Exception
	{
		private string stackTrace;

		public SafeSeltetecError(string message, Exception innerException, string stackTrace) : base(message, innerException)
		{
			this.stackTrace = stackTrace;
		}

		public SafeSeltetecError(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			// Throws SerializationException if the data holds no "stackTrace" entry.
			this.stackTrace = info.GetString("stackTrace");
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// This key must match the one read in the serialization constructor.
			info.AddValue("stackTrace", this.stackTrace);
			base.GetObjectData(info, context);
		}

		/// <summary>
		/// Returns the trace passed in, not where this instance was thrown, and null if none was
		/// given.
		/// </summary>
		public override string StackTrace
		{
			get { return stackTrace; }
		}
	}
}
