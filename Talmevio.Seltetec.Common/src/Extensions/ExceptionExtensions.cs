using System;
using System.Collections.Generic;

namespace Talmevio.Seltetec.Common.Extensions
{
	/// <summary>
	/// A collection of extension methods for exceptions.
	/// </summary>
	public static class ExceptionExtensions
	{
		/// <summary>
		/// Get a full message string for the exception, including the messages from any inner exceptions
		/// </summary>
		/// <param name="exception"></param>
		/// <param name="delimiter">String to use between each exception message.</param>
		/// <returns></returns>
		public static string GetFullMessageString(this Exception exception, string delimiter)
		{
			List<string> messages = new List<string>();
			// Messages are collected from the outermost exception inward, so the outermost message
			// comes first.
			exception.BuildFullMessage(messages);

			return string.Join(delimiter, messages.ToArray());
		}

		/// <summary>
		/// The delimiter is not used here; each message is a separate item.
		/// </summary>
		public static ICollection<string> GetFullMessageCollection(this Exception exception, string delimiter)
		{
			List<string> messages = new List<string>();
			exception.BuildFullMessage(messages);

			return messages;
		}

		private static void BuildFullMessage(this Exception exception, ICollection<string> messages)
		{
			messages.Add(exception.Message);
			if (exception.InnerException != null)
			{
				BuildFullMessage(exception.InnerException, messages);
			}
		}
	}
}
