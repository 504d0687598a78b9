/*
 * Wraps a log4net ILog behind ILogger so that logging calls never throw to their caller. Every
 * public method catches any exception and passes its text to LogLogFailure, which writes it to the
 * Windows event log and swallows its own failures. Each level method checks the matching
 * IsXEnabled flag before writing, while LogAlways checks none. The exception overloads flatten the
 * exception chain through GetExceptionStringForLogging and then forward to the string overloads.
 * The static constructor creates DefaultLogger and then loads the log4net XML configuration.
 */
using System;
using System.Diagnostics;
using System.Collections.Specialized;
using System.Text;
using log4net;
using log4net.Config;

namespace ITraveller.Utils.Logging
{
    public class Logger : ILogger
    {
        /// <summary>
        /// Event log source under which LogLogFailure files its entries; LogLogFailure registers it
        /// on first use if it is absent.
        /// </summary>
        internal const string LOG_ERROR_SOURCE = "RalviVioLogger";
        /// <summary>
        /// Stays null if the constructor's GetLogger call failed. Every later log call then throws
        /// a NullReferenceException inside its try block, and that failure is reported through
        /// LogLogFailure instead.
        /// </summary>
        private readonly ILog _logger;
        /// <summary>
        /// Shared instance created once by the static constructor.
        /// </summary>
        public static readonly ILogger DefaultLogger;

        public Logger()
        {
            // If GetLogger throws, the exception text goes to the event log and construction still
            // succeeds, leaving _logger null.
            try
            {
                _logger = LogManager.GetLogger(String.Empty);
            }
            catch (Exception ex)
            {
                LogLogFailure(ex.ToString());
            }
        }

        /// <summary>
        /// Works like the parameterless constructor, but asks log4net for the logger with the given
        /// name.
        /// </summary>
        public Logger(string loggingTypeName)
        {
            try
            {
                _logger = LogManager.GetLogger(loggingTypeName);
            }
            catch (Exception ex)
            {
                LogLogFailure(ex.ToString());
            }
        }

        /// <summary>
        /// Runs once, before the first instance is created or DefaultLogger is read, so any
        /// instance made elsewhere starts after configuration has loaded. An exception from
        /// Configure is not caught here and surfaces as a TypeInitializationException.
        /// </summary>
        static Logger()
        {
            DefaultLogger = new Logger();
            XmlConfigurator.Configure();
        }

        #region ILogger Members

        /// <summary>
        /// This plain overload writes at Fatal level, adds the "Log Always: " prefix and checks no
        /// level. The other LogAlways overloads go through InfoFormat with the same prefix.
        /// </summary>
        public void LogAlways(string message)
        {
            try
            {
                _logger.Fatal("Log Always: " + message);
            }
            catch (Exception ex)
            {
                LogLogFailure(ex.ToString());
            }
        }

        public void LogAlways(string message, object arg1)
        {
            try
            {
                _logger.InfoFormat("Log Always: " + message, arg1);
            }
            catch (Exception ex)
            {
                LogLogFailure(ex.ToString());
            }
        }

        public void LogAlways(string message, object arg1, object arg2)
        {
            try
            {
                _logger.InfoFormat("Log Always: " + message, arg1, arg2);
            }
            catch (Exception ex)
            {
                LogLogFailure(ex.ToString());
            }
        }

        public void LogAlways(string message, object arg1, object arg2, object arg3)
        {
            try
            {
                _logger.InfoFormat("Log Always: " + message, arg1, arg2, arg3);
            }
            catch (Exception ex)
            {
                LogLogFailure(ex.ToString());
            }
        }

        public void LogAlways(string message, object[] args)
        {
            try
            {
                _logger.InfoFormat("Log Always: " + message, args);
            }
            catch (Exception ex)
            {
                LogLogFailure(ex.ToString());
            }
        }

        public void LogError(string message)
        {
            try
            {
                // The IsErrorEnabled check skips the call when the Error level is off. The message
                // is passed to Error as is, so braces in it are printed literally.
                if (_logger.IsErrorEnabled)
                {
                    _logger.Error(message);
                }
            }
            catch (Exception ex)
            {
                LogLogFailure(ex.ToString());
            }
        }

        public void LogError(string message, object arg1)
        {
            try
            {
                if (_logger.IsErrorEnabled)
                {
                    // The message is a composite format string: for example, "Order {0} failed"
                    // with arg1 = 7 gives "Order 7 failed". Any exception raised while logging
                    // lands in the catch below.
                    _logger.ErrorFormat(message, arg1);
                }
            }
            catch (Exception ex)
            {
                LogLogFailure(ex.ToString());
            }
        }

        public void LogError(string message, object arg1, object arg2)
        {
            try
            {
                if (_logger.IsErrorEnabled)
                {
                    _logger.ErrorFormat(message, arg1, arg2);
                }
            }
            catch (Exception ex)
            {
                LogLogFailure(ex.ToString());
            }
        }

        public void LogError(string message, object arg1, object arg2, object arg3)
        {
            try
            {
                if (_logger.IsErrorEnabled)
                {
                    _logger.ErrorFormat(message, arg1, arg2, arg3);
                }
            }
            catch (Exception ex)
            {
                LogLogFailure(ex.ToString());
            }
        }

        public void LogError(string message, object[] args)
        {
            try
            {
                if (_logger.IsErrorEnabled)
                {
                    _logger.ErrorFormat(message, args);
                }
            }
            catch (Exception ex)
            {
                LogLogFailure(ex.ToString());
            }
        }

        public void LogError(Exception ex)
        {
            try
            {
                // Logs the whole exception chain through LogError(string), so the IsErrorEnabled
                // check still applies. A null ex logs an empty string.
                LogError(GetExceptionStringForLogging(ex));
            }
            catch (Exception innerEx)
            {
                LogLogFailure(innerEx.ToString());
            }
        }

        public void LogError(Exception ex, NameValueCollection error)
        {
            try
            {
                var formattedError = new StringBuilder();
                // Each key becomes a "key : value\n" line ahead of the exception text; for
                // example, Page = 3 yields "Page : 3\n". A null collection throws here, and the
                // failure is reported through LogLogFailure.
                foreach (string key in error.Keys)
                {
                    formattedError.AppendFormat("{0} : {1}\n", key, error[key]);
                }
                formattedError.Append(GetExceptionStringForLogging(ex));

                LogError(formattedError.ToString());
            }
            catch (Exception ex1)
            {
                LogLogFailure(ex1.ToString());
            }
        }

        public void LogError(Exception ex, string error)
        {
            try
            {
                // The error text and the exception text are format arguments to "{0}\n{1}", so
                // braces inside either one are printed literally and not parsed.
                LogError("{0}\n{1}", error, GetExceptionStringForLogging(ex));
            }
            catch (Exception innerEx)
            {
                LogLogFailure(innerEx.ToString());
            }
        }

        public void LogWarning(string message)
        {
            try
            {
                // Same pattern as LogError(string), at Warn level.
                if (_logger.IsWarnEnabled)
                {
                    _logger.Warn(message);
                }
            }
            catch (Exception ex)
            {
                LogLogFailure(ex.ToString());
            }
        }

        public void LogWarning(string message, object arg1)
        {
            try
            {
                if (_logger.IsWarnEnabled)
                {
                    _logger.WarnFormat(message, arg1);
                }
            }
            catch (Exception ex)
            {
                LogLogFailure(ex.ToString());
            }
        }

        public void LogWarning(string message, object arg1, object arg2)
        {
            try
            {
                if (_logger.IsWarnEnabled)
                {
                    _logger.WarnFormat(message, arg1, arg2);
                }
            }
            catch (Exception ex)
            {
                LogLogFailure(ex.ToString());
            }
        }

        public void LogWarning(string message, object arg1, object arg2, object arg3)
        {
            try
            {
                if (_logger.IsWarnEnabled)
                {
                    _logger.WarnFormat(message, arg1, arg2, arg3);
                }
            }
            catch (Exception ex)
            {
                LogLogFailure(ex.ToString());
            }
        }

        public void LogWarning(string message, object[] args)
        {
            try
            {
                if (_logger.IsWarnEnabled)
                {
                    _logger.WarnFormat(message, args);
                }
            }
            catch (Exception ex)
            {
                LogLogFailure(ex.ToString());
            }
        }

        public void LogWarning(Exception ex)
        {
            try
            {
                // Flattens the exception the same way as LogError(Exception), but logs at Warn
                // level.
                LogWarning(GetExceptionStringForLogging(ex));
            }
            catch (Exception innerEx)
            {
                LogLogFailure(innerEx.ToString());
            }
        }

        public void LogWarning(Exception ex, string error)
        {
            try
            {
                LogWarning("{0}\n{1}", error, GetExceptionStringForLogging(ex));
            }
            catch (Exception innerEx)
            {
                LogLogFailure(innerEx.ToString());
            }
        }

        public void LogInfo(string message)
        {
            try
            {
                if (_logger.IsInfoEnabled)
                {
                    // Unlike LogError(string) and LogWarning(string), this message goes through
                    // InfoFormat with no arguments. It is therefore read as a format string, and
                    // braces in it count as placeholder syntax.
                    _logger.InfoFormat(message, new Object[] { });
                }
            }
            catch (Exception ex)
            {
                LogLogFailure(ex.ToString());
            }
        }

        public void LogInfo(string message, object arg1)
        {
            try
            {
                if (_logger.IsInfoEnabled)
                {
                    _logger.InfoFormat(message, arg1);
                }
            }
            catch (Exception ex)
            {
                LogLogFailure(ex.ToString());
            }
        }

        public void LogInfo(string message, object arg1, object arg2)
        {
            try
            {
                if (_logger.IsInfoEnabled)
                {
                    _logger.InfoFormat(message, arg1, arg2);
                }
            }
            catch (Exception ex)
            {
                LogLogFailure(ex.ToString());
            }
        }

        public void LogInfo(string message, object arg1, object arg2, object arg3)
        {
            try
            {
                if (_logger.IsInfoEnabled)
                {
                    _logger.InfoFormat(message, arg1, arg2, arg3);
                }
            }
            catch (Exception ex)
            {
                LogLogFailure(ex.ToString());
            }
        }

        public void LogInfo(string message, object[] args)
        {
            try
            {
                if (_logger.IsInfoEnabled)
                {
                    _logger.InfoFormat(message, args);
                }
            }
            catch (Exception ex)
            {
                LogLogFailure(ex.ToString());
            }
        }

        public void LogDebug(string message)
        {
            try
            {
                if (_logger.IsDebugEnabled)
                {
                    // Same format-string handling as LogInfo(string), at Debug level.
                    _logger.DebugFormat(message, new Object[] { });
                }
            }
            catch (Exception ex)
            {
                LogLogFailure(ex.ToString());
            }
        }

        public void LogDebug(string message, object arg1)
        {
            try
            {
                if (_logger.IsDebugEnabled)
                {
                    _logger.DebugFormat(message, arg1);
                }
            }
            catch (Exception ex)
            {
                LogLogFailure(ex.ToString());
            }
        }

        public void LogDebug(string message, object arg1, object arg2)
        {
            try
            {
                if (_logger.IsDebugEnabled)
                {
                    _logger.DebugFormat(message, arg1, arg2);
                }
            }
            catch (Exception ex)
            {
                LogLogFailure(ex.ToString());
            }
        }

        public void LogDebug(string message, object arg1, object arg2, object arg3)
        {
            try
            {
                if (_logger.IsDebugEnabled)
                {
                    _logger.DebugFormat(message, arg1, arg2, arg3);
                }
            }
            catch (Exception ex)
            {
                LogLogFailure(ex.ToString());
            }
        }

        public void LogDebug(string message, object[] args)
        {
            try
            {
                if (_logger.IsDebugEnabled)
                {
                    _logger.DebugFormat(message, args);
                }
            }
            catch (Exception ex)
            {
                LogLogFailure(ex.ToString());
            }
        }

        public void LogLogFailure(string message)
        {
            // Any failure in this method, such as lacking the rights to create the source, is
            // swallowed, so this method never throws.
            try
            {
                // A missing source is registered under the Application log. Otherwise the method
                // looks up the log the source already belongs to, because an entry has to go to
                // the log that owns its source.
                string eventLogName = "Application";

                if (!EventLog.SourceExists(LOG_ERROR_SOURCE))
                {
                    EventLog.CreateEventSource(LOG_ERROR_SOURCE, eventLogName);
                }
                else
                {
                    eventLogName = EventLog.LogNameFromSourceName(LOG_ERROR_SOURCE, Environment.MachineName);
                }

                // The EventLog is disposed when the method ends, and every entry is written as a
                // Warning.
                using var eventLog = new EventLog(eventLogName) {Source = LOG_ERROR_SOURCE};
                eventLog.WriteEntry(message, EventLogEntryType.Warning);
            }
            catch
            { }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Appends the message, a "Stack Trace: " header and the stack trace, each followed by a
        /// line break, then recurses into InnerException. The chain is therefore written outermost
        /// first: an outer "Save failed" wrapping "Disk full" yields both blocks in that order.
        /// Null input, or any exception while building the text, returns an empty string.
        /// </summary>
        internal static string GetExceptionStringForLogging(Exception ex)
        {
            try
            {
                if (ex != null)
                {
                    var exceptionString = new StringBuilder();
                    exceptionString.Append(ex.Message);
                    exceptionString.AppendLine();
                    exceptionString.Append("Stack Trace: ");
                    exceptionString.AppendLine();
                    // StackTrace is null for an exception that was never thrown, and appending
                    // null adds nothing, which leaves the header followed by a blank line.
                    exceptionString.Append(ex.StackTrace);
                    exceptionString.AppendLine();
                    if (ex.InnerException != null)
                    {
                        exceptionString.Append(GetExceptionStringForLogging(ex.InnerException));
                    }
                    return exceptionString.ToString();
                }
                return string.Empty;
            }
            catch
            { }
            return string.Empty;
        }

        #endregion
    }
}
