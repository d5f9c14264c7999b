/*
 * Flattens an exception chain into one string, each inner message nested in parentheses after its
 * outer one.
 */
using System;

namespace NetPublisher
{
	internal static class ExceptionExtensions
	{
		public static string ToStringWithInnerException(this Exception exception)
		{
			var result = exception.Message;
			if (exception.InnerException != null)
				result += " ( " + exception.InnerException.ToStringWithInnerException () + ")";
			return result;
		}
	}
}
