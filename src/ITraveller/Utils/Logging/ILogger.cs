/*
 * Logging contract with five levels: Always, Debug, Error, Info and Warning. Each level offers a
 * plain message overload, plus overloads that take one, two or three arguments, or an array, to
 * fill the message's placeholders. Logger implements it on top of log4net.
 */
using System;
using System.Collections.Specialized;

namespace ITraveller.Utils.Logging
{
	public interface ILogger
	{
		void LogAlways(string message, object arg1, object arg2, object arg3);
		void LogAlways(string message, object[] args);
		void LogAlways(string message, object arg1, object arg2);
		void LogAlways(string message);
		void LogAlways(string message, object arg1);

		void LogDebug(string message, object arg1);
		void LogDebug(string message);
		void LogDebug(string message, object arg1, object arg2);
		void LogDebug(string message, object[] args);
		void LogDebug(string message, object arg1, object arg2, object arg3);

		/// <summary>
		/// Error and Warning also accept an Exception, either alone or with a describing text.
		/// Error additionally accepts a NameValueCollection of extra details that is written ahead
		/// of the exception.
		/// </summary>
		void LogError(Exception ex, string error);
		void LogError(Exception ex, NameValueCollection error);
		void LogError(string message, object arg1, object arg2);
		void LogError(string message, object arg1, object arg2, object arg3);
		void LogError(string message, object[] args);
		void LogError(Exception ex);
		void LogError(string message);
		void LogError(string message, object arg1);

		void LogInfo(string message, object arg1, object arg2);
		void LogInfo(string message, object arg1, object arg2, object arg3);
		void LogInfo(string message, object[] args);
		void LogInfo(string message, object arg1);
		void LogInfo(string message);

		void LogWarning(string message, object arg1);
		void LogWarning(string message);
		void LogWarning(Exception ex, string error);
		void LogWarning(string message, object arg1, object arg2);
		void LogWarning(Exception ex);
		void LogWarning(string message, object[] args);
		void LogWarning(string message, object arg1, object arg2, object arg3);
	}
}
